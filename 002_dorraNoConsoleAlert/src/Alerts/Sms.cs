using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Reflection;

namespace dorraNo.Console.Alert.Alerts
{
	/// <summary>
	/// This class sends a text message alert.
	/// </summary>
	[ComVisible(true)]
	[Guid("5238914E-B7EC-428e-90D6-AB5CD9FCA7F3")]
	[ComDefaultInterface(typeof(ISms))]
	public class Sms : Alert, ISms
	{
		/// <summary>
		/// Default configuration used when sending the alert.
		/// </summary>
		internal static SmsConfig Config = new SmsConfig();

		// =====================================================================
		#region static info

		/// <summary>
		/// The web client used to send the alert
		/// </summary>
		private static dorraNo.Utils.WebClientEx webClient;

		/// <summary>
		/// Initializes static members of the <see cref="Sms"/> class. 
		/// </summary>
		static Sms()
		{
			webClient = new dorraNo.Utils.WebClientEx();
			webClient.UserAgent = ("iCatcher Console Alert library/" + Assembly.GetExecutingAssembly().GetName().Version.ToString());
		} // Sms

		/// <summary>
		/// Strips every character from an address/phone number
		/// other than digits and '+'
		/// </summary>
		/// <param name="destination">email address or phone number</param>
		/// <returns>plain destination</returns>
		private static string CleanDestination(string destination)
		{
			StringBuilder clean = new StringBuilder(destination.Length);

			for (int index = 0; index < destination.Length; index++)
			{
				char c = destination[index];
				char d = c;
				switch (d) {
					case '0':
					case '1':
					case '2':
					case '3':
					case '4':
					case '5':
					case '6':
					case '7':
					case '8':
					case '9':
					case '+':
						clean.Append(c);
						break;
					default:
						break;
				}
			}
			return clean.ToString();
		} // CleanDestination

		/// <summary>
		/// Quotes a value so that it is passed to a started program
		/// as a single command line argument.
		/// </summary>
		/// <param name="value">value to pass</param>
		/// <returns>quoted argument</returns>
		private static string QuoteArgument(string value)
		{
			StringBuilder quoted = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
					quoted.Append('\\', backslashes * 2 + 1);
				else
					quoted.Append('\\', backslashes);
				backslashes = 0;
				quoted.Append(c);
			}//for
			quoted.Append('\\', backslashes * 2);
			quoted.Append('"');
			return quoted.ToString();
		} // QuoteArgument
		#endregion

		// =====================================================================
		#region instance info

		/// <summary>
		/// Initializes a new instance of the <see cref="Sms"/> class. 
		/// </summary>
		/// <param name="source">Source of the alert details.</param>
		/// <param name="message">Content of the message.</param>
		/// <param name="destinations">Array of phone numbers.</param>
		public Sms(IAlertSource source, string message, string[] destinations)
		{
			if (source == null)
				throw new ArgumentException("The source information must be specified.", "source");
			if (String.IsNullOrEmpty(message))
				throw new ArgumentException("The SMS content can not be empty.", "message");
			if (destinations.Length <= 0)
				throw new ArgumentException("The list of destinations can not be empty.", "destinations");
			foreach (string destination in destinations)
			{
				if (String.IsNullOrEmpty(destination))
					throw new ArgumentException("The list of destinations can not contain empty entries.", "destinations");
			}//for

			this.Time = DateTime.Now;
			this.SourceInfo = source;
			this.message = message;
			this.destinations = destinations;
			for (int index = 0; index < this.destinations.Length; index++) {
				this.destinations[index] = CleanDestination(this.destinations[index]);
			}
		} // Sms

		/// <summary>
		/// Initializes a new instance of the <see cref="Sms"/> class. 
		/// </summary>
		/// <param name="backingFile">The name of the file to create the SMS from.</param>
		internal Sms(string backingFile)
		{
			this.LoadBackingFile(backingFile);
		} // Sms

		/// <summary>
		/// Gets or sets the contents of the message being send.
		/// </summary>
		public string Message
		{
			get { return this.message; }
			set { this.message = value; }
		}
		private string message;

		/// <summary>
		/// Gets or sets the phone destinations for the message.
		/// </summary>
		public string[] Destinations
		{
			get { return this.destinations; }
			set { this.destinations = value; }
		}
		private string[] destinations;

		#endregion

		// =====================================================================
		#region file storage

		/// <summary>
		/// Gets the default name of the file to save the alert to.
		/// </summary>
		internal override string BackingFileName
		{
			get { return String.Format("{0:yyMMddHHmmss}{1}.sms", this.Time, this.SourceInfo.ID); }
		} // BackingFileName

		/// <summary>
		/// Saves the SMS alert to file.
		/// </summary>
		/// <param name="fileName">Name of the file to save to.</param>
		internal override void SaveBackingFile(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("alert"));
			root.SetAttribute("type", "sms");

			XmlElement source = (XmlElement)root.AppendChild(doc.CreateElement("feed"));
			source.SetAttribute("id", this.SourceInfo.ID);
			source.SetAttribute("name", this.SourceInfo.Name);

			foreach (string destination in this.destinations)
			{
				root.AppendChild(doc.CreateElement("destination")).InnerText = destination;
			}//for

			root.AppendChild(doc.CreateElement("message")).InnerText = this.message;
			doc.Save(fileName);
		} // SaveBackingFile

		/// <summary>
		/// Loads the SMS alert details from file.
		/// </summary>
		/// <param name="fileName">Name of the file to load from.</param>
		internal override void LoadBackingFile(string fileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(fileName);
		} // LoadBackingFile
		#endregion

		// =====================================================================
		#region update on event

		/// <summary>
		/// Sends an alert message (usually asynchronously) on the alert method
		/// specified by the alert type.
		/// </summary>
		internal override void SendAlert()
		{
			switch (Config.SmsMethod)
			{
				case SmsMethod.Classic:
					this.SendClassic();
					break;
				case SmsMethod.Clickatell:
					this.SendClickatell();
					break;
				case SmsMethod.dorraNoHermes:
					this.SendiCodeHermes();
					break;
				default:
					throw new AlertConfigurationException("The SMS alerts have not yet been configured.");
			}
		} // SendAlert

		/// <summary>
		/// Sends the SMS by starting the configured SMS application.
		/// </summary>
		private void SendClassic()
		{
			foreach (string destination in this.destinations)
			{
				if (String.IsNullOrEmpty(Config.ApplicationPath))
					throw new AlertConfigurationException("The SMS application has not been set.");
				if (String.IsNullOrEmpty(Config.ApplicationParameters))
					throw new AlertConfigurationException("The SMS application parameters have not been set.");

				string param = Config.ApplicationParameters;
				param = param.Replace("[to]", destination);
				string text = QuoteArgument(this.message);
				param = param.Replace("\"[text]\"", text);
				param = param.Replace("[text]", text);
				Process.Start(Config.ApplicationPath, param);
			}//for
		} // SendClassic

		/// <summary>
		/// Sends the SMS using the Clickatell gateway.
		/// </summary>
		private void SendClickatell()
		{
			if (String.IsNullOrEmpty(Config.ClickatellApiID))
				throw new AlertConfigurationException("The Clickatell API ID has not been set.");
			if (String.IsNullOrEmpty(Config.ClickatellUser))
				throw new AlertConfigurationException("The Clickatell user name has not been set.");
			if (String.IsNullOrEmpty(Config.ClickatellPassword))
				throw new AlertConfigurationException("The Clickatell password has not been set.");

			StringBuilder postData = new StringBuilder();
			postData.Append("api_id=" + Uri.EscapeDataString(Config.ClickatellApiID));
			postData.Append("&user=" + Uri.EscapeDataString(Config.ClickatellUser));
			postData.Append("&password=" + Uri.EscapeDataString(Config.ClickatellPassword));
			postData.Append("&to=" + Uri.EscapeDataString(String.Join(",", this.destinations)));
			postData.Append("&text=" + Uri.EscapeDataString(this.message));

			Uri uri = new Uri("http://api.clickatell.com/http/sendmsg");
			string responce = webClient.UploadString(uri, postData.ToString());
			if (responce.Substring(0, 5) == "ERR: ")
				throw new ClickatellSmsException(responce);
			if (responce.Substring(0, 4) != "ID: ")
				throw new Exception(responce);
		} // SendClickatell

		/// <summary>
		/// Sends the SMS using the dorraNo Hermes server.
		/// </summary>
		private void SendiCodeHermes ()
		{
			if (String.IsNullOrEmpty (Config.HermesUser))
				throw new AlertConfigurationException ("The SMS service username has not been set.");
			if (String.IsNullOrEmpty (Config.HermesPassword))
				throw new AlertConfigurationException ("The SMS service password has not been set.");

			foreach (string destination in this.destinations)
			{
				StringBuilder sb = new StringBuilder ();
				sb.Append ("username=" + Uri.EscapeDataString (Config.HermesUser));
				sb.Append ("&password=" + Uri.EscapeDataString (Config.HermesPassword));

				sb.Append ("&to=" + Uri.EscapeDataString (destination));
				sb.Append ("&message=" + Uri.EscapeDataString (this.message));

				Uri uri = new Uri ("http://webapps.hermes.example/Hermes/SendSMS?" + sb.ToString ());
				string responce = webClient.DownloadString (uri);
				if (responce.Substring (0, 5) == "ERR: ")
					throw new ClickatellSmsException (responce);
				if (responce.StartsWith ("ERR:0:", StringComparison.Ordinal))
					throw new Exception (responce.Substring (6));
				if (responce.Substring (0, 4) != "ID: ")
					throw new Exception (responce);
			}//for
		} // SendiCodeHermes

		/// <summary>
		/// A Clickatell SMS exception
		/// </summary>
		private class ClickatellSmsException : Exception 
		{
			public ClickatellSmsException(string reply) : base(reply.Substring(10)) {}
		}

		#endregion

		/// <summary>
		/// Gets a description of the action this alert performs.
		/// </summary>
		public override string Description
		{
			get { return String.Format("Send an SMS to {0:s}", String.Join(", ", this.Destinations)); }
		} // Description
	} // Sms
}
