/*
 * Appends log lines to a per-day text file under the common application data folder. The shorter
 * LogEntry overloads fill in Unknown feature and status and an empty source. The full overload
 * opens the file again for every entry, in append mode with shared read and write. It writes a
 * timestamped line tagged with a two-digit hex code.
 */
using System;
using System.IO;

namespace dorraNo.Utils
{
  #region Types

  /// <summary>
  /// The feature codes fit in the low six bits (at most 0x3F), which leaves the top two bits for
  /// LogStatus.
  /// </summary>
  internal enum LogFeatures : byte
  {
    Unknown = 0x00,
    System = 0x01,
    State = 0x02,
    Settings = 0x03,
    Device = 0x04,
    Archive = 0x05,
    WebServer = 0x06,
    PTZ = 0x07,
    IO = 0x08,
    WebView = 0x09,
    Counter = 0x0a,
    Storage = 0x0b,
    Camera = 0x0c,
    Node = 0x0d,
    Alert = 0x0e,
    Console = 0x0f,
    Joystick = 0x10,
    Authentication = 0x11,
    MobileDevices = 0x13,
    AutoUpdates = 0x14,
    iDomain = 0x15
  }

  /// <summary>
  /// The status values use only the top two bits, so OR-ing one with a feature gives a distinct
  /// byte.
  /// </summary>
  internal enum LogStatus : byte
  {
    Unknown = 0x00,
    Info = 0x40,
    Warning = 0x80,
    Error = 0xC0
  }

  #endregion // Enums

  internal static class Logging
  {
    public static void LogEntry(string text)
    {
      LogEntry(text, LogFeatures.Unknown, LogStatus.Unknown);
    }

    public static void LogEntry(string text, LogFeatures feature, LogStatus status)
    {
      LogEntry(text, feature, status, string.Empty);
    }

    public static void LogEntry(string text, LogFeatures feature, LogStatus status, string source)
    {
      string logFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\i-Catcher Console\\Logs\\";
      Directory.CreateDirectory(logFolder);

      // The file name holds the local date as yyMMdd, so a new file begins each day.
      string logFile = logFolder + @"i-Catcher Console " + DateTime.Today.ToString("yyMMdd") + ".log";

      using (FileStream stream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
      using (TextWriter writer = new StreamWriter(stream))
      {
        // For example, Alert (0x0E) combined with Error (0xC0) gives 0xCE, which is written as
        // "(CE)".
        byte type = (byte)((byte)feature | (byte)status);
        string featureText = @"(" + type.ToString("X2") + ")";
        string logEntry;

        // An empty text writes a bare blank line, with no timestamp or code.
        if (text == string.Empty)
        {
          writer.WriteLine();
        }
        else
        {
          // The fields are separated by tabs, and source is empty when one of the shorter
          // overloads is used.
          logEntry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source + "\t" + featureText + " " + text;
          writer.WriteLine(logEntry);
        }
      }
    }
  }
}
