using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using dorraNo.Console.Alert;
using dorraNo.Console.Alert.Alerts;
using Spring.Social.Twitter.Connect;
using stubs;
using Xunit;

namespace dorraNo.Tests
{
	public class AlertTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
		/// and no test sees another's files.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "alert-tests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// The factory hands created alerts to this queue. The retry test reads its Count to tell a
		/// requeued alert from a dropped one.
		/// </summary>
		readonly Queue queue = new Queue { Enabled = true };
		readonly AlertFactory factory;
		readonly IAlertSource source = new AlertSource("Motion", "cam1", "Camera 1");
		/// <summary>The time of the last still of the recorded history the tests make.</summary>
		readonly DateTime last = DateTime.Today.AddHours(12);

		public AlertTests()
		{
			Directory.CreateDirectory(folder);
			factory = new AlertFactory { Queue = queue };
		}

		public void Dispose()
		{
			queue.Enabled = false;
			Directory.Delete(folder, true);
		}

		/// <summary>Records stills of feed cam1 one a second up to the given time; returns the feed's history folder.</summary>
		string History(DateTime until, int count)
		{
			string feed = Path.Combine(folder, "history", "cam1");
			HistoryRecorder.Record(feed, until, count);
			return feed;
		}

		/// <summary>
		/// Waits at most 200 × 50 ms = 10 s. A send still running after that comes back as Ready or
		/// Processing, so a hang fails the caller's assert instead of blocking the run.
		/// </summary>
		static AlertQueueStatus Deliver(Alert alert)
		{
			alert.Send();
			for (int i = 0; i < 200 && (alert.Status == AlertQueueStatus.Ready || alert.Status == AlertQueueStatus.Processing); i++)
				Thread.Sleep(50);
			return alert.Status;
		}

		static void ConfigureEmail(int port)
		{
			Email.Config.EmailMethod = EmailMethod.SMTP;
			Email.Config.SmtpServer = "127.0.0.1";
			Email.Config.SmtpPort = (uint)port;
			Email.Config.SmtpFrom = "console@example.com";
		}

		[Fact]
		public void EmailWaitsForSendThenDeliversWithTheStillsAttached()
		{
			int port = stubs.LoopbackServer.FreePort();
			using (SmtpPeer smtp = new SmtpPeer(port))
			{
				ConfigureEmail(port);
				string[] to = { "alice@example.com", "bob@example.com" };
				Email email = factory.CreateEmail(source, "Motion", "Motion on cam1", ref to);
				// No attachments are set yet, and the test expects the email to stay Pending
				// without being sent.
				Thread.Sleep(200);
				Assert.Equal(AlertQueueStatus.Pending, email.Status);
				email.Attachments = factory.GetImageExporter("classic", History(last, 5), last, 3, 0);

				Assert.Equal(AlertQueueStatus.Processed, Deliver(email));
				KeyValuePair<string[], string> message = smtp.Messages.Single();
				Assert.Equal(to, message.Key);
				// Multiline lets ^ match at every header line of the raw message. Each of the
				// three exported stills gives one attachment part.
				Assert.Equal(3, Regex.Matches(message.Value, "^content-disposition: attachment", RegexOptions.Multiline | RegexOptions.IgnoreCase).Count);
			}
		}

		/// <summary>
		/// Row one records six stills and takes three one second apart (-2, -1, 0 s), left at the
		/// width of 320 the test expects. Row two asks for a 2000 ms interval, giving -4, -2 and 0
		/// s, resized to 160 × 120.
		/// </summary>
		[Theory]
		[InlineData(0, 0, 0, new[] { -2, -1, 0 }, 320)]
		[InlineData(2000, 160, 120, new[] { -4, -2, 0 }, 160)]
		public void ImageExportTakesTheStillsUpToTheEvent(int interval, int width, int height, int[] seconds, int exportedWidth)
		{
			string feed = History(last, 6);
			AlertImages exporter = factory.GetResizedImageExporter("classic", feed, last, 3, interval, width, height);

			List<AlertImage> images = exporter.GetImages().ToList();
			Assert.Equal(seconds.Select(s => last.AddSeconds(s)), images.Select(image => image.Time));
			using (Bitmap still = new Bitmap(new MemoryStream(images[0].ImageData)))
				Assert.Equal(exportedWidth, still.Width);
		}

		[Fact]
		public void LocalPageAddsOnlyNewerStillsAndKeepsTheCap()
		{
			string site = Path.Combine(folder, "site");
			Directory.CreateDirectory(site);
			Page.Config.FeedPageTemplate = Page.Config.IndexPageTemplate = "standard";
			// Run 0 records stills at last-4…last and exports last-2…last. Run 1 records
			// last-1…last+3 and exports last+1…last+3. That makes six stills against a cap of
			// four, and the test expects only last…last+3 to remain.
			for (int run = 0; run < 2; run++)
			{
				DateTime until = last.AddSeconds(run * 3);
				Page page = factory.CreateLocalPage(source, site);
				page.MaximumImages = 4;
				page.UploadImages = factory.GetImageExporter("classic", History(until, 5), until, 3, 0);
				Assert.Equal(AlertQueueStatus.Processed, Deliver(page));
			}

			string[] stills = Enumerable.Range(0, 4).Select(s => "Camera 1 " + last.AddSeconds(s).ToString("yyyy-MM-dd HH-mm-ss.fff") + ".jpg").ToArray();
			Assert.Equal(stills.Concat(new[] { "Camera 1.dat", "Camera 1.html", "index.html" }).OrderBy(n => n), Directory.GetFiles(site).Select(Path.GetFileName).OrderBy(n => n));
			Assert.Contains(stills[3], File.ReadAllText(Path.Combine(site, "index.html")));
		}

		[Fact]
		public void FtpPageUploadsToTheServerOnThePortGiven()
		{
			int port = stubs.LoopbackServer.FreePort();
			string root = Path.Combine(folder, "ftp");
			Directory.CreateDirectory(Path.Combine(root, "www"));
			using (new FtpPeer(port, root, "alert", "secret"))
			{
				Page.Config.FeedPageTemplate = Page.Config.IndexPageTemplate = "standard";
				Page page = factory.CreateFTPPage(source, "127.0.0.1", port, "alert", "secret", "www");
				page.UploadImages = factory.GetImageExporter("classic", History(last, 3), last, 2, 0);

				Assert.Equal(AlertQueueStatus.Processed, Deliver(page));
				// Two stills plus the three page files the local-page test also expects: the
				// feed's .dat and .html and index.html.
				Assert.Equal(5, Directory.GetFiles(Path.Combine(root, "www")).Length);
				Assert.True(File.Exists(Path.Combine(root, "www", "Camera 1 " + last.ToString("yyyy-MM-dd HH-mm-ss.fff") + ".jpg")));
			}
		}

		[Fact]
		public void ClassicSmsRunsTheProgramOncePerNumber()
		{
			string output = Path.Combine(folder, "sms.txt");
			Sms.Config.SmsMethod = SmsMethod.Classic;
			Sms.Config.ApplicationPath = "/bin/sh";
			// sh receives [to] as $0 and [text] as $1 and appends one line per run. The expected
			// numbers have their spaces and dashes removed.
			Sms.Config.ApplicationParameters = "-c \"echo $0 $1 >> '" + output + "'\" [to] \"[text]\"";
			string[] to = { "+44 7700 900001", "07700-900002" };

			Assert.Equal(AlertQueueStatus.Processed, Deliver(factory.CreateSMS(source, "Motion on cam1", ref to)));
			// The program may still be writing after the alert reports Processed, so the test
			// waits up to 5 s for both lines. It then sorts them, because the two runs can finish
			// in either order.
			for (int i = 0; i < 100 && (!File.Exists(output) || File.ReadAllLines(output).Length < 2); i++)
				Thread.Sleep(50);
			Assert.Equal(new[] { "+447700900001 Motion on cam1", "07700900002 Motion on cam1" }, File.ReadAllLines(output).OrderBy(l => l, StringComparer.Ordinal));
		}

		[Theory]
		[InlineData(SmsMethod.Clickatell, "http://api.clickatell.com/http/sendmsg to=+447700900001,+447700900002 text=Motion on cam1")]
		[InlineData(SmsMethod.dorraNoHermes, "http://webapps.hermes.example/Hermes/SendSMS to=+447700900001 text=Motion on cam1")]
		public void GatewaySmsReachesTheGateway(SmsMethod method, string firstMessage)
		{
			int port = stubs.LoopbackServer.FreePort();
			// DefaultWebProxy is process-wide. The finally block puts the old proxy back so later
			// tests reach real addresses directly.
			IWebProxy proxy = WebRequest.DefaultWebProxy;
			WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", port);
			try
			{
				using (SmsGatewayPeer gateway = new SmsGatewayPeer(port))
				{
					Sms.Config.SmsMethod = method;
					Sms.Config.ClickatellApiID = "1";
					Sms.Config.ClickatellUser = Sms.Config.HermesUser = "user";
					Sms.Config.ClickatellPassword = Sms.Config.HermesPassword = "password";
					string[] to = { "+447700900001", "+447700900002" };

					Assert.Equal(AlertQueueStatus.Processed, Deliver(factory.CreateSMS(source, "Motion on cam1", ref to)));
					// Only the first message is checked. The Clickatell row expects both numbers
					// in one request, and the Hermes row expects one request whose first number is
					// the first one given.
					Assert.Equal(firstMessage, gateway.Messages[0]);
				}
			}
			finally
			{
				WebRequest.DefaultWebProxy = proxy;
			}
		}

		[Fact]
		public void TweetGoesOutOnTheAuthorisedAccount()
		{
			TwitterServiceProvider.Folder = Path.Combine(folder, "twitter");
			TweetAuth auth = new TweetAuth();
			// The authentication URL is read as a local file, and its "PIN: n" text completes the
			// authorisation.
			string page = File.ReadAllText(new Uri(auth.AuthenticationURL).LocalPath);
			auth.Authenticate(Regex.Match(page, "PIN: (\\d+)").Groups[1].Value);

			Assert.Equal(AlertQueueStatus.Processed, Deliver(factory.CreateTweet(source, "Motion on cam1")));
			Assert.EndsWith("\t@" + auth.AccountName + "\tMotion on cam1", File.ReadAllLines(Path.Combine(TwitterServiceProvider.Folder, "statuses.txt")).Single());
		}

		[Theory]
		[InlineData(true, AlertQueueStatus.FailedRetrying, 1)]
		[InlineData(false, AlertQueueStatus.Failed, 0)]
		public void AFailedSendIsRetriedLaterUnlessTheAlertIsNotConfigured(bool configured, AlertQueueStatus status, int queued)
		{
			// Nothing listens on a fresh free port, so the SMTP send fails. Configured, the email
			// is requeued with RetryAfter 290–300 s ahead. With EmailMethod.None it fails for good
			// and the queue stays empty.
			ConfigureEmail(stubs.LoopbackServer.FreePort());
			if (!configured)
				Email.Config.EmailMethod = EmailMethod.None;
			string[] to = { "alice@example.com" };
			Email email = factory.CreateEmail(source, "Motion", "Motion on cam1", ref to);

			Assert.Equal(status, Deliver(email));
			Assert.Equal(queued, queue.Count);
			if (configured)
				Assert.InRange(email.RetryAfter, DateTime.UtcNow.AddSeconds(290), DateTime.UtcNow.AddSeconds(300));
		}

		[Fact]
		public void SendWithNoQueueSavesTheAlertInTheHistoryFolder()
		{
			Directory.CreateDirectory(Alert.HistoryFolder);
			string[] to = { "alice@example.com" };
			// This factory has no Queue, and the test expects Send to write the alert and its two
			// stills under Alert.HistoryFolder.
			Email email = new AlertFactory().CreateEmail(source, "Motion", "Motion on cam1", ref to);
			email.Attachments = factory.GetImageExporter("classic", History(last, 2), last, 2, 0);
			string file = Path.Combine(Alert.HistoryFolder, email.BackingFileName);
			try
			{
				email.Send();

				Assert.Contains("<destination>alice@example.com</destination>", File.ReadAllText(file));
				Assert.Equal(2, Directory.GetFiles(file + ".images").Length);
			}
			finally
			{
				// Removes the saved alert and its images folder whether or not the asserts passed.
				File.Delete(file);
				if (Directory.Exists(file + ".images"))
					Directory.Delete(file + ".images", true);
			}
		}
	}
}
