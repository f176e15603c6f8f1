/*
 * Runs one alert from the command line and reports how it ended. Run reads the shared options into
 * a source, recipients, a message and optional history stills. For the chosen kind it fills in the
 * Config settings before the factory creates the alert. It then either sends the alert through the
 * queue and polls its status, or, with no queue, sends it and prints where its file was saved.
 * Exit codes are 0 for processed or saved, 1 for any other final status, and 2 for an unknown
 * kind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using dorraNo.Console.Alert;
using dorraNo.Console.Alert.Alerts;

namespace dorraNo.Console
{
	/// <summary>
	/// alert email|page|sms|tweet [options] [--save]: sets the alerts' Config, creates a Queue
	/// (none with --save) and an AlertFactory, creates the alert, attaches stills from a classic
	/// recorded history (--history), calls Send() and prints the alert's final status, or with
	/// --save the History file that Send() wrote.
	/// </summary>
	static class AlertCommand
	{
		internal static int Run(string[] args)
		{
			List<string> a = args.ToList();
			// --save is found anywhere in the arguments, not only at the end.
			bool save = a.Contains("--save");
			Config config = new Config();
			Queue queue = save ? null : new Queue { Enabled = true };
			AlertFactory factory = new AlertFactory { Queue = queue };
			string feed = Program.Option(a, "--feed", "cam1");
			// The name defaults to the feed id, so "--feed cam2" alone gives a source named cam2.
			IAlertSource source = new AlertSource("Motion", feed, Program.Option(a, "--name", feed));
			AlertImages images = Images(factory, a);
			// Empty entries are dropped, so "a@x,,b@y" gives two recipients and no --to gives an
			// empty array. The array is passed by ref, so the factory may replace it.
			string[] to = Program.Option(a, "--to", "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			string message = Program.Option(a, "--message", "Motion detected on " + source.Name);
			Alert.Alert alert;
			try
			{
				// The kind must be the first argument; a leading option such as --save falls
				// through to the usage message.
				switch (args.Length > 0 ? args[0] : "")
				{
					case "email":
						config.Email.EmailMethod = EmailMethod.SMTP;
						config.Email.SmtpServer = Program.Option(a, "--server", "127.0.0.1");
						// A port that is not a number makes uint.Parse throw out of Run, after the
						// finally block has disabled the queue.
						config.Email.SmtpPort = uint.Parse(Program.Option(a, "--port", "25"));
						config.Email.SmtpFrom = Program.Option(a, "--from", "");
						config.Email.SmtpAuthUser = Program.Option(a, "--user", "");
						config.Email.SmtpAuthPassword = Program.Option(a, "--password", "");
						config.Email.SmtpUseSsl = a.Contains("--ssl");
						Email email = factory.CreateEmail(source, Program.Option(a, "--subject", "Alert from " + source.Name), message, ref to);
						email.Attachments = images;
						alert = email;
						break;
					case "page":
						config.Page.FtpPassive = a.Contains("--passive");
						// A single template setting fills both the feed page and the index page.
						config.Page.FeedPageTemplate = config.Page.IndexPageTemplate = Program.Option(a, "--template", "standard");
						// --ftp selects the upload form. Its port defaults to 21 here, not 25,
						// because each case reads --port for itself.
						Page page = a.Contains("--ftp")
							? factory.CreateFTPPage(source, Program.Option(a, "--ftp", ""), int.Parse(Program.Option(a, "--port", "21")), Program.Option(a, "--user", ""), Program.Option(a, "--password", ""), Program.Option(a, "--path", ""))
							: factory.CreateLocalPage(source, Program.Option(a, "--folder", ""));
						page.MaximumImages = uint.Parse(Program.Option(a, "--max", "50"));
						page.SaveWebcamImage = a.Contains("--webcam");
						page.UploadImages = images;
						alert = page;
						break;
					case "sms":
						// The method name is parsed case-insensitively and defaults to None; an
						// unknown name throws ArgumentException.
						config.SMS.SmsMethod = (SmsMethod)Enum.Parse(typeof(SmsMethod), Program.Option(a, "--method", "None"), true);
						config.SMS.ApplicationPath = Program.Option(a, "--app", "");
						config.SMS.ApplicationParameters = Program.Option(a, "--params", "");
						config.SMS.ClickatellApiID = Program.Option(a, "--api-id", "");
						// The same --user and --password fill the user fields of both providers.
						config.SMS.ClickatellUser = config.SMS.HermesUser = Program.Option(a, "--user", "");
						config.SMS.ClickatellPassword = config.SMS.HermesPassword = Program.Option(a, "--password", "");
						alert = factory.CreateSMS(source, message, ref to);
						break;
					case "tweet":
						config.Twitter.AccessToken = Program.Option(a, "--token", "");
						config.Twitter.AccessSecret = Program.Option(a, "--secret", "");
						alert = factory.CreateTweet(source, message);
						break;
					default:
						Program.Out("usage: alert email|page|sms|tweet [options] [--save]   (README.md lists the options)");
						return 2;
				}
				if (save)
				{
					// The history folder is created first because Send writes into it; if the
					// folder already exists, nothing changes.
					Directory.CreateDirectory(Alert.Alert.HistoryFolder);
					alert.Send();
					Program.Out("Saved " + Path.Combine(Alert.Alert.HistoryFolder, alert.BackingFileName));
					return 0;
				}
				Program.Out(alert.Description);
				alert.Send();
				// Polls every 50 ms until the status leaves Ready and Processing, with no time
				// limit.
				while (alert.Status == AlertQueueStatus.Ready || alert.Status == AlertQueueStatus.Processing)
					Thread.Sleep(50);
				// Only FailedRetrying adds the retry time, converted to local time.
				Program.Out("Status: " + alert.Status + (alert.Status == AlertQueueStatus.FailedRetrying ? ", retry after " + alert.RetryAfter.ToLocalTime() + " (see the alert log)" : ""));
				return alert.Status == AlertQueueStatus.Processed ? 0 : 1;
			}
			finally
			{
				// Runs on every exit, including the usage return and any parse exception, so the
				// queue is never left enabled.
				if (queue != null)
					queue.Enabled = false;
			}
		}

		/// <summary>
		/// The stills before --at (default now) from the recorded history of a feed (--history):
		/// --count, --interval (ms), --type (playback type, classic by default), --size WxH.
		/// </summary>
		static AlertImages Images(AlertFactory factory, List<string> a)
		{
			// Without --history no stills are made, and the alert's images stay null.
			string history = Program.Option(a, "--history", null);
			if (history == null)
				return null;
			// The default is the current time in the sortable "s" format, which DateTime.Parse
			// reads back.
			DateTime at = DateTime.Parse(Program.Option(a, "--at", DateTime.Now.ToString("s")));
			int count = int.Parse(Program.Option(a, "--count", "3"));
			int interval = int.Parse(Program.Option(a, "--interval", "0"));
			string type = Program.Option(a, "--type", "classic");
			string size = Program.Option(a, "--size", null);
			if (size == null)
				return factory.GetImageExporter(type, history, at, count, interval);
			// "320x240" gives a width of 320 and a height of 240. A value without an 'x' makes
			// wh[1] throw.
			string[] wh = size.Split('x');
			return factory.GetResizedImageExporter(type, history, at, count, interval, int.Parse(wh[0]), int.Parse(wh[1]));
		}
	}
}
