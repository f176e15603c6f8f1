namespace dorraNo.Console
{
	/// <summary>
	/// log reference severity code source text: Loging.Writer.toFile with the writer's default
	/// severity threshold.
	/// </summary>
	static class LogCommand
	{
		public static int Run(string[] args)
		{
			if (args.Length < 5)
			{
				Program.Out("usage: log <reference> <severity> <code> <source> <text>");
				return 2;
			}
			Loging.Writer writer = new Loging.Writer(args[0]);
			int severity = int.Parse(args[1]);
			writer.toFile(string.Join(" ", args, 4, args.Length - 4), args[2], args[3], severity);
			Program.Out(severity <= writer.severity ? "Written (severity " + severity + " <= " + writer.severity + ")" : "Filtered out (severity " + severity + " > " + writer.severity + ")");
			return 0;
		}
	}
}
