/*
 * Parses the archive flags and adds one archiver to a ManagerCOM for each kind=path item, then
 * runs the archive synchronously or asynchronously. Handlers print status messages, count continue
 * checks so the run can be cancelled after --stop-after, and signal an event on finish, which only
 * the async path waits for.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using dorraNo.Console.ArchiveManager;

namespace dorraNo.Console
{
	/// <summary>
	/// archive [--async] [--oldest-first [--stop-after N]] kind=path[,age[,destination]] ...
	/// Adds the archivers to a ManagerCOM, runs them and prints what it reports.
	/// </summary>
	static class ArchiveCommand
	{
		public static int Run(string[] args)
		{
			List<string> list = new List<string>(args);
			// Remove takes the flag out of the list so it is not parsed as an item, and returns
			// whether it was there.
			bool async = list.Remove("--async");
			bool oldestFirst = list.Remove("--oldest-first");
			// -1 means no limit.
			int stopAfter = int.Parse(Program.Option(list, "--stop-after", "-1"));
			if (stopAfter >= 0)
				list.RemoveRange(list.IndexOf("--stop-after"), 2);
			int checks = 0;

			ManagerCOM manager = new ManagerCOM();
			manager.StatusUpdate += (message, error) => Program.Out((error ? "ERROR: " : "") + message);
			manager.ArchiveContinue += (ref bool cancel) =>
			{
				checks++;
				// With --stop-after 2, the first two checks pass and the third sets cancel.
				if (stopAfter >= 0 && checks > stopAfter)
				{
					cancel = true;
					Program.Out("Cancelled after " + stopAfter + " checks");
				}
			};
			ManualResetEvent finished = new ManualResetEvent(false);
			manager.ArchiveFinished += (successful, message) =>
			{
				Program.Out("ArchiveFinished: " + successful + " " + message);
				finished.Set();
			};

			foreach (string item in list)
			{
				// The split stops at the first '=', so a path may itself contain '='.
				string[] kind = item.Split(new char[] { '=' }, 2);
				if (kind.Length < 2)
					return Usage();
				string[] parts = kind[1].Split(',');
				string path = parts[0];
				// "history=D:\h,30,E:\a" gives the path D:\h, an age of 30 and the destination
				// E:\a. A missing age is 0 and a missing destination is empty.
				int age = parts.Length > 1 ? int.Parse(parts[1]) : 0;
				string destination = parts.Length > 2 ? parts[2] : string.Empty;
				switch (kind[0])
				{
					case "history": manager.AddHistoryArchivers(path, age, destination); break;
					case "feed": manager.AddFeedHistoryArchiver(path, age, destination); break;
					// Only history and feed use a destination; exports takes only the path.
					case "alerts": manager.AddOldAlertArchiver(path, age); break;
					case "events": manager.AddEventArchiver(path, age); break;
					case "datalog": manager.AddDatalogArchiver(path, age); break;
					case "logs": manager.AddLogFileArchiver(path, age); break;
					case "exports": manager.AddExportArchiver(path); break;
					// An unknown kind returns the usage message before anything runs, even if
					// earlier items were already added.
					default: return Usage();
				}
			}

			if (async)
			{
				if (oldestFirst)
					manager.PerformOldestFirstArchiveAsync();
				else
					manager.PerformArchiveAsync();
				// The async methods return at once, so this wait keeps the command alive until
				// ArchiveFinished fires.
				finished.WaitOne();
			}
			else if (oldestFirst)
				manager.PerformOldestFirstArchive();
			else
				manager.PerformArchive();
			return 0;
		}

		static int Usage()
		{
			Program.Out("usage: archive [--async] [--oldest-first [--stop-after N]] history|feed|alerts|events|datalog|logs|exports=<path>[,<age>[,<destination>]] ...");
			return 2;
		}
	}
}
