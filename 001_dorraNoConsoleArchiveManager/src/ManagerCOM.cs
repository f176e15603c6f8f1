/*
 * ManagerCOM exposes a Manager to COM clients. The Add methods register archivers with an
 * ArchiveMethod built from an age in days and an optional destination. The constructor forwards
 * Manager's status, continue, completed and failed events to this class's events. The Perform
 * methods run one of Manager's two archive passes, either on the calling thread or on a new one.
 */
using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.ArchiveManager
{
/// <summary>
/// Merges Manager's completed and failed callbacks: true with an empty message, or false with the
/// exception's message.
/// </summary>
public delegate void ArchiveFinishedDelegate(bool successful, string message);

/// <summary>
/// Event source interface for COM clients; its method names match ManagerCOM's events.
/// </summary>
[Guid("E17DDC5B-FED8-46fc-93B6-5F71A2E2C857")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[ComVisible(true)]
public interface __ManagerCOM
{
    void StatusUpdate(string Message, bool Error);

    void ArchiveFinished(bool Successful, string Message);

    void ArchiveContinue(ref bool Cancel);
}

[ComSourceInterfaces(typeof(__ManagerCOM))]
[Guid("00E2BBB6-6725-4cca-87FA-28A368365265")]
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ComDefaultInterface(typeof(_ManagerCOM))]
public class ManagerCOM : _ManagerCOM
{
	private Manager manager;

	public ManagerCOM()
	{
		// Subscribing here means every Manager event reaches this object's forwarders for its
		// whole lifetime.
		manager = new Manager();
		manager.StatusUpdate += new StatusUpdateDelegate(manager_StatusUpdate);
		manager.ArchiveContinue += new ContinueArchiveDelegate(manager_ArchiveContinue);
		manager.ArchiveCompleted += new ArchiveCompletedDelegate(manager_ArchiveCompleted);
		manager.ArchiveFailed += new ArchiveFailedDelegate(manager_ArchiveFailed);
	}

	/*
	Archivers
	*/
	public void AddHistoryArchivers(string historyPath, int age, string destination)
	{
		// A null or empty destination selects the age-only ArchiveMethod, which makes Manager
		// delete old dates rather than copy them; the two-argument constructor would throw on it.
		if (string.IsNullOrEmpty(destination))
		{
			manager.Add(dorraNo.Console.ArchiveManager.Archivers.FeedDirectoryArchiver.GetHistoryArchivers(historyPath), new ArchiveMethod((uint)age));
		}
		else
		{
			manager.Add(dorraNo.Console.ArchiveManager.Archivers.FeedDirectoryArchiver.GetHistoryArchivers(historyPath), new ArchiveMethod((uint)age, destination));
		}
	}

	public void AddFeedHistoryArchiver(string feedHistoryPath, int age, string destination)
	{
		if (string.IsNullOrEmpty(destination))
		{
			manager.Add(new dorraNo.Console.ArchiveManager.Archivers.FeedDirectoryArchiver(feedHistoryPath), new ArchiveMethod((uint)age));
		}
		else
		{
			manager.Add(new dorraNo.Console.ArchiveManager.Archivers.FeedDirectoryArchiver(feedHistoryPath), new ArchiveMethod((uint)age, destination));
		}
	}

	public void AddExportArchiver(string exportsPath)
	{
		manager.Add(new dorraNo.Console.ArchiveManager.Archivers.EvidenceExportArchiver(exportsPath), null);
	}

	public void AddOldAlertArchiver(string historyPath, int age)
	{
		manager.Add(new OldAlertArchiver(historyPath), new ArchiveMethod((uint)age));
	}

	public void AddEventArchiver(string eventsPath, int age)
	{
		manager.Add(new dorraNo.Console.ArchiveManager.Archivers.EventArchiver(eventsPath), new ArchiveMethod((uint)age));
	}

	public void AddDatalogArchiver(string datalogPath, int age)
	{
		manager.Add(new dorraNo.Console.ArchiveManager.Archivers.DatalogArchiver(datalogPath), new ArchiveMethod((uint)age));
	}

	public void AddLogFileArchiver(string logPath, int age)
	{
		manager.Add(new dorraNo.Console.ArchiveManager.Archivers.LogFileArchiver(logPath), new ArchiveMethod((uint)age));
	}

	/*
	StatusUpdate Event
	*/
	public event StatusUpdateDelegate StatusUpdate;

	private void manager_StatusUpdate(string message, bool error)
	{
		if (StatusUpdate != null)
			StatusUpdate(message, error);
	}

	/*
	ArchiveContinue Event
	*/
	public event ContinueArchiveDelegate ArchiveContinue;

	/// <summary>
	/// Cancel travels by reference, so a client that sets it true stops Manager at its next
	/// continue check.
	/// </summary>
	private void manager_ArchiveContinue(ref bool cancel)
	{
		if (ArchiveContinue != null)
			ArchiveContinue(ref cancel);
	}

	/*
	ArchiveFinished Event
	*/
	public event ArchiveFinishedDelegate ArchiveFinished;

	private void manager_ArchiveCompleted()
	{
		if (ArchiveFinished != null)
			ArchiveFinished(true, string.Empty);
	}

	/// <summary>
	/// Trailing carriage returns, line feeds and spaces are trimmed from the message before it
	/// reaches the client.
	/// </summary>
	private void manager_ArchiveFailed(System.Exception exception)
	{
		if (ArchiveFinished != null)
			ArchiveFinished(false, exception.Message.TrimEnd('\r', '\n', ' '));
	}

	/*
	Perform the archives.
	*/
	public void PerformArchive()
	{
		// Runs on the caller's thread, and an exception propagates to the caller instead of
		// raising ArchiveFinished.
		manager.Archive();
	}

	public void PerformArchiveAsync()
	{
		// Returns at once; the captured SynchronizationContext receives the events, and the result
		// arrives through ArchiveFinished.
		manager.ArchiveAsync();
	}

	public void PerformOldestFirstArchive()
	{
		manager.OldestFirstArchive();
	}

	public void PerformOldestFirstArchiveAsync()
	{
		manager.OldestFirstArchiveAsync();
	}
}
}
