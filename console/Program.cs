using System;
using System.Collections.Generic;
using System.Linq;

namespace dorraNo.Console
{
	/// <summary>
	/// Stands in for the console host that loads the parts: one command per job, each creating the
	/// part's real class (as the host does through COM) and printing what comes back.
	/// </summary>
	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
				return Usage();
			string[] rest = args.Skip(1).ToArray();
			try
			{
				switch (args[0])
				{
					case "alert": return AlertCommand.Run(rest);
					case "tweet-auth": return TweetAuthCommand.Run(rest);
					case "iodevice": return IODeviceCommand.Run(rest);
					case "idomain": return IDomainCommand.Run(rest);
					case "archive": return ArchiveCommand.Run(rest);
					case "log": return LogCommand.Run(rest);
					case "playback": return PlaybackCommand.Run(rest);
					case "tplink-discover": return TPLinkDiscoverCommand.Run(rest);
					case "onvif-discover": return OnvifDiscoverCommand.Run(rest);
					case "onvif": return OnvifCommand.Run(rest);
					case "ptz": return PtzCommand.Run(rest);
					case "iosystem": return IOSystemCommand.Run(rest);
					default:
						return Usage();
				}
			}
			catch (Exception ex)
			{
				Out("Error: " + ex.Message);
				return 1;
			}
		}

		static int Usage()
		{
			Out("usage: dorraNo.Console.exe <command> ...   (README.md lists the commands)");
			return 2;
		}

		/// <summary>Writes a line; System.Console is hidden by this namespace.</summary>
		internal static void Out(string text)
		{
			System.Console.WriteLine(text);
		}

		/// <summary>The value after an option such as --seconds, or the default.</summary>
		internal static string Option(IList<string> args, string name, string defaultValue)
		{
			int i = args.IndexOf(name);
			return i >= 0 && i + 1 < args.Count ? args[i + 1] : defaultValue;
		}
	}
}
