using System;
using System.IO;

namespace dorraNo.Utils
{
  enum LogFeatures : byte
  {
    Unknown = 0, System = 1, State = 2, Settings = 3, Device = 4, Archive = 5, WebServer = 6, PTZ = 7, IO = 8, WebView = 9, Counter = 10,
    Storage = 11, Camera = 12, Node = 13, Joystick = 16, Authentication = 17, MobileDevices = 19, AutoUpdates = 20, iDomain = 0x15,
  }

  enum LogStatus : byte
  {
    Unknown = 0, Info = 64, Warning = 128, Error = 192,
  }

  static class Logging
  {
    public static void LogEntry( string text )
    {
      LogEntry( text, LogFeatures.Unknown, LogStatus.Unknown );
    }

    public static void LogEntry( string text, LogFeatures feature, LogStatus status )
    {
      LogEntry( text, feature, status, string.Empty );
    }

    public static void LogEntry( string text, LogFeatures feature, LogStatus status, string source )
    {
      // The folder is created on every call, so a deleted log folder comes back on the next entry.
      string dir = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) + @"\i-Catcher Console\Logs\";
      Directory.CreateDirectory( dir );

      string path = dir + "i-Catcher Console " + DateTime.Today.ToString( "yyMMdd" ) + ".log";
      // FileShare.ReadWrite lets other writers and readers keep the daily log open while this
      // entry is appended.
      using( FileStream fs = new FileStream( path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite ) )
      using( TextWriter tw = new StreamWriter( fs ) )
      {
        // Feature sits in the low six bits and status in the top two, so they OR into one byte; IO
        // Warning gives 8|128 = 0x88.
        byte featureHex = (byte)((int)feature | (int)status);
        
        string featureText = "(" + featureHex.ToString( "X2" ) + ")";

        // An empty text writes a bare blank line with no timestamp or source.
        if( text == string.Empty )
          tw.WriteLine();
        else
        {
          string entry = String.Concat(
            DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss" ), "\t",
            source, "\t",
            featureText, " ", 
            text );

          tw.WriteLine( entry );
        }
      }
    }
  }
}
