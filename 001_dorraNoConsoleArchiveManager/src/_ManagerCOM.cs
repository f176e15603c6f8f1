using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.ArchiveManager
{
	// COM-visible interface for the primary class.
	[Guid("1D3D5496-56ED-4205-9C18-BE98F1FBE19F")]
	[ComVisible(true)]
	public interface _ManagerCOM
	{
		// Methods to add each archiver.
		void AddHistoryArchivers(string HistoryPath, int Age, string destination);
		void AddFeedHistoryArchiver(string FeedHistoryPath, int Age, string Destination);
		void AddExportArchiver(string ExportsPath);
		void AddOldAlertArchiver(string HistoryPath, int Age);
		void AddEventArchiver(string EventsPath, int Age);
		void AddDatalogArchiver(string DatalogPath, int Age);
		void AddLogFileArchiver(string LogPath, int Age);

		/*
		Methods to perform the actual archiving tasks. The "async" methods use the
		delegates that the client may expose back to the client. This may not work
		as expected if the client isn't expecting them, so use the Synchronous
		method is that's the case.
		*/
		void PerformArchive();
		/// <summary>
		/// Returns immediately; handle ArchiveFinished to learn the outcome.
		/// </summary>
		void PerformArchiveAsync();
		void PerformOldestFirstArchive();
		void PerformOldestFirstArchiveAsync();
	}
}
