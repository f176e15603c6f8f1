using System;
using System.IO;

namespace dorraNo.Utils
{
	/// <summary>
	/// Utility to write to the log file.
	/// </summary>
	static class Logging
	{
		/// <summary>
		/// Writes a string of text to the log file.
		/// </summary>
		/// <param name="text">Text to write.</param>
		public static void LogEntry(string text)
		{
			// An entry with no feature, status or source is written with a flags byte of 00 and an
			// empty source column.
			LogEntry(text, LogFeatures.Unknown, LogStatus.Unknown);
		}
		
		/// <summary>
		/// Writes a string of text to the log file, using a specified feature and status.
		/// </summary>
		/// <param name="text">Text to write.</param>
		/// <param name="feature">Feature of the log file entry.</param>
		/// <param name="status">Status of the log file entry.</param>
		public static void LogEntry(string text, LogFeatures feature, LogStatus status)
		{
			LogEntry(text, feature, status, String.Empty);
		}
		
		/// <summary>
		/// Writes a string of text to the log file, using a specified feature and status.
		/// </summary>
		/// <param name="text">Text to write.</param>
		/// <param name="feature">Feature of the log file entry.</param>
		/// <param name="status">Status of the log file entry.</param>
		/// <param name="source">Source of the entry.</param>
		public static void LogEntry(string text, LogFeatures feature, LogStatus status, string source)
		{
			// The folder which will contain the log.
			string logPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\i-Catcher Console\Logs\";
			
			// Ensure the logging folder exists.
			Directory.CreateDirectory(logPath);
			
			// Build the log file path.
			logPath = Path.Combine(logPath, string.Format("i-Catcher Console {0:yyMMdd}.log", DateTime.Today));
			
			// Write to the log file, creating it if it doesn't exist yet.
			using (FileStream log = new FileStream(logPath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
			{
				// Disposing the writer flushes it and closes the stream, so each call appends
				// whole lines and keeps no file handle open between entries.
				using (TextWriter writer = new StreamWriter(log))
				{
					// An empty text writes a bare blank line with no timestamp, source or flags,
					// for use as a separator.
					if (text == String.Empty)
					{
						writer.WriteLine();
					}
					else
					{
						// Feature values stay below 0x40 and status values use only the top two
						// bits, so OR-ing them keeps both readable: Device (0x04) with Error
						// (0xC0) is logged as "(C4)".
						byte logFeatures = (byte)((byte)feature | (byte)status);
						
						writer.WriteLine("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t({2:X2}) {3}", DateTime.Now, source, logFeatures, text);
					}
				}
			}
		}
	}
}
