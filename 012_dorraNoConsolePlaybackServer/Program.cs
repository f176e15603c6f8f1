namespace dorraNo.Console.Playback.Server
{
	/// <summary>
	/// The playback server process the console starts per session: PlaybackServer.exe &lt;index&gt;
	/// connects to the console's pipe ICCWPB&lt;index&gt; and runs the session until it closes.
	/// </summary>
	static class Program
	{
		static void Main(string[] args)
		{
			new SessionHandler(int.Parse(args[0])).Run();
		}
	}
}
