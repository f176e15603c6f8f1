/*
 * Checks that Loging.Writer writes a message at its severity threshold to today's log file and
 * drops one above it. It finds that file under the Logs folder of any *Console folder in the
 * common application data folder.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace dorraNo.Tests
{
	public class LogWriterTests
	{
		[Fact]
		public void WritesMessagesAtOrBelowTheSeverityThresholdOnly()
		{
			// A unique reference gives the log file a name no earlier run can share, so Single
			// finds exactly one match.
			string reference = "test" + Guid.NewGuid().ToString("N");
			string folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			Func<string[]> logs = () => Directory.GetDirectories(folder, "*Console").SelectMany(d => Directory.GetFiles(Path.Combine(d, "Logs"))).ToArray();
			string[] before = logs();
			Loging.Writer writer = new Loging.Writer(reference);
			writer.toFile("kept", "101", "tests", writer.severity);
			writer.toFile("dropped", "102", "tests", writer.severity + 1);
			string file = logs().Single(f => f.EndsWith("_" + reference + "-" + DateTime.Today.ToString("yyMMdd") + ".log"));
			try
			{
				string text = File.ReadAllText(file);
				Assert.Contains("\ttests\t(101) kept", text);
				Assert.DoesNotContain("dropped", text);
			}
			finally
			{
				// The writer also notes its threshold in a shared file: remove what this test created.
				foreach (string created in logs().Except(before))
					File.Delete(created);
			}
		}
	}
}
