/*
 * Checks the ManagerCOM archivers against a tree built under a fresh temp root. Touch writes
 * one-character files, creating folders as needed. Feed builds a feed folder whose feedinfo.dat
 * names it "Front door"; for each day it adds a yyyyMMdd folder (image, .invalid file, index.dat)
 * and a Videos/yyyyMMdd.mp4. Manager() copies each StatusUpdate into messages, with "ERROR " in
 * front of errors, so tests can assert on what was reported. Each test adds archivers, runs them
 * once (plain, oldest first or async) and inspects what is left on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using dorraNo.Console.ArchiveManager;
using dorraNo.Utils;
using Xunit;

namespace dorraNo.Tests
{
	public class ArchiveManagerTests : IDisposable
	{
		readonly string root = Path.Combine(Path.GetTempPath(), "archive-" + Guid.NewGuid().ToString("N"));
		readonly List<string> messages = new List<string>();
		/// <summary>
		/// Ten days back, so it is older than the 7-day limit most tests pass.
		/// </summary>
		static readonly DateTime Old = DateTime.Today.AddDays(-10);

		public void Dispose()
		{
			if (Directory.Exists(root))
				Directory.Delete(root, true);
		}

		string Touch(params string[] parts)
		{
			string path = Path.Combine(root, Path.Combine(parts));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, "x");
			return path;
		}

		/// <summary>A feed folder with classic days (images, invalid images, index) and videos.</summary>
		string Feed(string feed, params DateTime[] days)
		{
			Touch("History", feed, "feedinfo.dat");
			// Overwrites the touched placeholder with the INI text whose Name the status messages
			// quote.
			File.WriteAllText(Path.Combine(root, "History", feed, "feedinfo.dat"), "[Feed]\r\nName=Front door\r\n");
			foreach (DateTime day in days)
			{
				string folder = day.ToString("yyyyMMdd");
				Touch("History", feed, folder, day.ToString("yyyyMMdd") + "120000a.jpg");
				Touch("History", feed, folder, "b.jpg.invalid");
				Touch("History", feed, folder, "index.dat");
				Touch("History", feed, "Videos", folder + ".mp4");
			}
			return Path.Combine(root, "History", feed);
		}

		ManagerCOM Manager()
		{
			ManagerCOM manager = new ManagerCOM();
			manager.StatusUpdate += (message, error) => messages.Add((error ? "ERROR " : "") + message);
			return manager;
		}

		[Fact]
		public void DeletesOldFeedHistoryAndRemovesAFeedWhoseDatesAreAllOld()
		{
			string mixed = Feed("Cam1", Old, DateTime.Today);
			string allOld = Feed("Cam2", Old);
			ManagerCOM manager = Manager();
			// An empty destination means old dates are deleted, not moved. Cam2 has only old
			// dates, so the test expects the whole feed folder to go. Cam1 keeps feedinfo.dat and
			// today's files.
			manager.AddHistoryArchivers(Path.Combine(root, "History"), 7, "");
			manager.PerformArchive();

			Assert.False(Directory.Exists(Path.Combine(mixed, Old.ToString("yyyyMMdd"))));
			Assert.False(File.Exists(Path.Combine(mixed, "Videos", Old.ToString("yyyyMMdd") + ".mp4")));
			Assert.True(File.Exists(Path.Combine(mixed, "Videos", DateTime.Today.ToString("yyyyMMdd") + ".mp4")));
			Assert.True(File.Exists(Path.Combine(mixed, "feedinfo.dat")));
			Assert.False(Directory.Exists(allOld));
			// "d" is the current culture's short date, matching how the message is formatted.
			Assert.Contains("Removing Front door, " + Old.ToString("d"), messages);
			Assert.DoesNotContain(messages, m => m.StartsWith("ERROR"));
		}

		[Fact]
		public void MovesOldFeedHistoryUnderTheDestinationWithItsFeedInfo()
		{
			string feed = Feed("Cam1", Old, DateTime.Today);
			string destination = Path.Combine(root, "Archive");
			ManagerCOM manager = Manager();
			// With a destination, the old day folder and its video move to Archive/Cam1 in the
			// same layout. feedinfo.dat appears there and also stays in the feed.
			manager.AddFeedHistoryArchiver(feed, 7, destination);
			manager.PerformArchive();

			string day = Old.ToString("yyyyMMdd");
			Assert.True(File.Exists(Path.Combine(destination, "Cam1", day, day + "120000a.jpg")));
			Assert.True(File.Exists(Path.Combine(destination, "Cam1", day, "b.jpg.invalid")));
			Assert.True(File.Exists(Path.Combine(destination, "Cam1", day, "index.dat")));
			Assert.True(File.Exists(Path.Combine(destination, "Cam1", "Videos", day + ".mp4")));
			Assert.True(File.Exists(Path.Combine(destination, "Cam1", "feedinfo.dat")));
			Assert.False(Directory.Exists(Path.Combine(feed, day)));
			Assert.True(File.Exists(Path.Combine(feed, "feedinfo.dat")));
		}

		[Fact]
		public void TheAgeCutoffIsStrictAndANewerDateKeepsCleanUpFromRunning()
		{
			// A day exactly 7 days old is kept, and the day before it is deleted. Because a newer
			// date remains, feedinfo.dat stays.
			DateTime cutoff = DateTime.Today.AddDays(-7);
			string feed = Feed("Cam1", cutoff.AddDays(-1), cutoff);
			ManagerCOM manager = Manager();
			manager.AddFeedHistoryArchiver(feed, 7, "");
			manager.PerformArchive();

			Assert.False(Directory.Exists(Path.Combine(feed, cutoff.AddDays(-1).ToString("yyyyMMdd"))));
			Assert.True(Directory.Exists(Path.Combine(feed, cutoff.ToString("yyyyMMdd"))));
			Assert.True(File.Exists(Path.Combine(feed, "feedinfo.dat")));
		}

		[Fact]
		public void AnUnexpectedFileIsReportedAsAnErrorAndTheRunGoesOn()
		{
			string odd = Feed("Cam1", Old);
			// The extra file in Cam1's old day is reported as an error and left in place. Cam2 is
			// still removed, which shows the run carried on.
			Touch("History", "Cam1", Old.ToString("yyyyMMdd"), "unexpected.txt");
			string plain = Feed("Cam2", Old);
			ManagerCOM manager = Manager();
			manager.AddHistoryArchivers(Path.Combine(root, "History"), 7, "");
			manager.PerformArchive();

			Assert.Contains(messages, m => m.StartsWith("ERROR Unable to archive the classic feed history for Front door"));
			Assert.True(File.Exists(Path.Combine(odd, Old.ToString("yyyyMMdd"), "unexpected.txt")));
			Assert.False(Directory.Exists(plain));
		}

		[Fact]
		public void DeletesOldAlertsWithTheirImagesFolders()
		{
			// Alert names start with a yyMMdd date, and each alert's images folder has the same
			// name with the .images extension.
			string oldAlert = Touch("History", Old.ToString("yyMMdd") + "101500Cam1.email");
			Touch("History", Old.ToString("yyMMdd") + "101500Cam1.images", "1.jpg");
			string newAlert = Touch("History", DateTime.Today.ToString("yyMMdd") + "101500Cam1.email");
			ManagerCOM manager = Manager();
			manager.AddOldAlertArchiver(Path.Combine(root, "History"), 7);
			manager.PerformArchive();

			Assert.False(File.Exists(oldAlert));
			Assert.False(Directory.Exists(Path.ChangeExtension(oldAlert, "images")));
			Assert.True(File.Exists(newAlert));
		}

		[Fact]
		public void DeletesOldEventsDataLogsAndConsoleLogs()
		{
			// The console's own log file name, as Logging writes it today.
			string today = " " + DateTime.Today.ToString("yyMMdd") + ".log";
			// Gathers today's console logs, minus underscore names, from every *Console\Logs
			// folder under CommonApplicationData. Writing an entry makes sure exactly one exists;
			// it is deleted if this test created it. Its name, redated to Old, then serves as the
			// old log under the temp Logs folder.
			Func<string[]> consoleLogs = () => Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "*Console")
				.SelectMany(d => Directory.GetFiles(Path.Combine(d, "Logs"), "*" + today)).Where(n => Path.GetFileName(n).IndexOf('_') < 0).ToArray();
			string[] before = consoleLogs();
			Logging.LogEntry("archive test");
			string written = consoleLogs().Single();
			if (!before.Contains(written))
				File.Delete(written);
			string consoleLog = Path.GetFileName(written);
			string oldLog = Touch("Logs", consoleLog.Replace(today, " " + Old.ToString("yyMMdd") + ".log"));
			string newLog = Touch("Logs", consoleLog);

			string oldEvents = Touch("Events", Old.ToString("yyyy-MM-dd") + ".csv");
			string newEvents = Touch("Events", DateTime.Today.ToString("yyyy-MM-dd") + ".csv");
			string oldData = Touch("Datalog", "Temp " + Old.ToString("yyyy-MM-dd") + ".csv");
			string newData = Touch("Datalog", "Temp " + DateTime.Today.ToString("yyyy-MM-dd") + ".csv");
			ManagerCOM manager = Manager();
			manager.AddEventArchiver(Path.Combine(root, "Events"), 7);
			manager.AddDatalogArchiver(Path.Combine(root, "Datalog"), 7);
			manager.AddLogFileArchiver(Path.Combine(root, "Logs"), 7);
			manager.PerformArchive();

			Assert.False(File.Exists(oldEvents));
			Assert.False(File.Exists(oldData));
			Assert.False(File.Exists(oldLog));
			Assert.True(File.Exists(newEvents) && File.Exists(newData) && File.Exists(newLog));
		}

		[Fact]
		public void RemovesEvidenceExportsOlderThanADay()
		{
			string stale = Path.GetDirectoryName(Touch("Exports", "stale", "Images", "1.jpg"));
			// The second GetDirectoryName climbs from Images to Exports/stale.
			stale = Path.GetDirectoryName(stale);
			Touch("Exports", "stale", "Video.avi");
			// Set after the last file is written, because adding a file would refresh the folder's
			// write time.
			Directory.SetLastWriteTime(stale, DateTime.Now.AddDays(-2));
			string fresh = Path.GetDirectoryName(Touch("Exports", "fresh", "Video.avi"));
			ManagerCOM manager = Manager();
			manager.AddExportArchiver(Path.Combine(root, "Exports"));
			manager.PerformArchive();

			Assert.False(Directory.Exists(stale));
			Assert.True(Directory.Exists(fresh));
		}

		[Fact]
		public void OldestFirstPurgeRunsOldestDatesFirstUntilCancelled()
		{
			string feed = Feed("Cam1", DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1));
			ManagerCOM manager = Manager();
			int checks = 0;
			manager.ArchiveContinue += (ref bool cancel) => cancel = ++checks > 3;
			// A limit of 0 days makes every date eligible, so only the cancel check stops the
			// purge.
			manager.AddFeedHistoryArchiver(feed, 0, "");
			manager.PerformOldestFirstArchive();

			// One check after gathering the dates, two per date (after the archiver, after the date):
			// the fourth check, after the second date, cancels.
			Assert.False(Directory.Exists(Path.Combine(feed, DateTime.Today.AddDays(-3).ToString("yyyyMMdd"))));
			Assert.False(Directory.Exists(Path.Combine(feed, DateTime.Today.AddDays(-2).ToString("yyyyMMdd"))));
			Assert.True(Directory.Exists(Path.Combine(feed, DateTime.Today.AddDays(-1).ToString("yyyyMMdd"))));
		}

		[Fact]
		public void AnAsyncRunEndsInArchiveFinished()
		{
			string oldEvents = Touch("Events", Old.ToString("yyyy-MM-dd") + ".csv");
			ManagerCOM manager = Manager();
			ManualResetEvent finished = new ManualResetEvent(false);
			bool successful = false;
			string result = null;
			// Signals the event so the test thread can wait up to 10 s for the background run.
			manager.ArchiveFinished += (ok, message) => { successful = ok; result = message; finished.Set(); };
			manager.AddEventArchiver(Path.Combine(root, "Events"), 7);
			manager.PerformArchiveAsync();

			Assert.True(finished.WaitOne(10000));
			Assert.True(successful);
			// The test expects an empty message when the run succeeds.
			Assert.Equal("", result);
			Assert.False(File.Exists(oldEvents));
		}
	}
}
