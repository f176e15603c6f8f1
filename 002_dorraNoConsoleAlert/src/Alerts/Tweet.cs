using System;
using System.Runtime.InteropServices;
using System.Xml;
using Spring.Social.Twitter.Api;
using Spring.Social.Twitter.Connect;

namespace dorraNo.Console.Alert.Alerts
{
	/// <summary>
	/// This class sends a tweet as a alert.
	/// </summary>
	[ComVisible(true)]
	[Guid("866D6F67-B06A-4a2f-A949-A6D17560D993")]
	[ComDefaultInterface(typeof(ITweet))]
	public class Tweet : Alert, ITweet
	{
		internal const string ConsumerKey    = "YOUR_TWITTER_CONSUMER_KEY";
		internal const string ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET";

		/// <summary>
		/// Default configuration used when sending the alert.
		/// </summary>
		internal static TweetConfig Config = new TweetConfig();

		// =====================================================================
		#region static info

		/// <summary>
		/// The OAuth connect object for Twitter.
		/// </summary>
		static TwitterServiceProvider serviceProvider;
		
		/// <summary>
		/// Initializes static members of the <see cref="Tweet"/> class. 
		/// </summary>
		static Tweet()
		{
			Tweet.serviceProvider = new TwitterServiceProvider(Tweet.ConsumerKey, Tweet.ConsumerSecret);
		} // Tweet
		#endregion

		// =====================================================================
		#region instance info

		/// <summary>
		/// Initializes a new instance of the <see cref="Tweet"/> class. 
		/// </summary>
		/// <param name="source">Source of the alert details.</param>
		/// <param name="message">Content of the tweet.</param>
		public Tweet (IAlertSource source, string message)
		{
			if (source == null)
				throw new ArgumentException ("The source information must be specified.", "source");
			if (String.IsNullOrEmpty (message))
				throw new ArgumentException ("The SMS content can not be empty.", "message");

			this.Time = DateTime.Now;
			this.SourceInfo = source;
			this.message = message;
		} // Tweet 

		/// <summary>
		/// Initializes a new instance of the <see cref="Tweet"/> class. 
		/// </summary>
		/// <param name="backingFile">The name of the file to create the tweet from.</param>
		internal Tweet (string backingFile)
		{
			LoadBackingFile (backingFile);
		} // Tweet

		/// <summary>
		/// Gets or sets the contents of the message being send.
		/// </summary>
		public string Message
		{
			get { return this.message; }
			set { this.message = value; }
		}
		private string message;
		#endregion

		// =====================================================================
		#region file storage
		
		/// <summary>
		/// Gets the default name of the file to save the alert to.
		/// </summary>
		internal override string BackingFileName
		{
			get { return String.Format ("{0:yyMMddHHmmss}{1}.tweet", this.Time, this.SourceInfo.ID); }
		} // BackingFileName

		/// <summary>
		/// Saves the tweet alert to file.
		/// </summary>
		/// <param name="fileName">Name of the file to save to.</param>
		internal override void SaveBackingFile (string fileName)
		{
			XmlDocument doc = new XmlDocument ();
			XmlElement root = (XmlElement)doc.AppendChild (doc.CreateElement ("alert"));
			root.SetAttribute ("type", "tweet");

			XmlElement source = (XmlElement)root.AppendChild (doc.CreateElement ("feed"));
			source.SetAttribute ("id", this.SourceInfo.ID);
			source.SetAttribute ("name", this.SourceInfo.Name);

			root.AppendChild (doc.CreateElement ("message")).InnerText = this.message;
			doc.Save (fileName);
		} // SaveBackingFile

		/// <summary>
		/// Loads the tweet alert details from file.
		/// </summary>
		/// <param name="fileName">Name of the file to load from.</param>
		internal override void LoadBackingFile (string fileName)
		{
			XmlDocument doc = new XmlDocument ();
			doc.Load (fileName);
		} // LoadBackingFile
		#endregion

		// =====================================================================
		#region update on event

		/// <summary>
		/// Gets an instance of the Twitter interface object.
		/// </summary>
		/// <returns>The Twitter object to perform actions with.</returns>
		private static ITwitter TwitterObject()
		{
			if (String.IsNullOrEmpty(Config.AccessToken) || String.IsNullOrEmpty(Config.AccessSecret))
				throw new AlertConfigurationException("The access token details have not been set");
			ITwitter api = Tweet.serviceProvider.GetApi(Config.AccessToken, Config.AccessSecret);
			return api;
		} // TwitterObject

		/// <summary>
		/// Sends an alert message (usually asynchronously) on the alert method
		/// specified by the alert type.
		/// </summary>
		[ComVisible(true)]
		internal override void SendAlert()
		{
			ITwitter api = Tweet.TwitterObject();
			api.TimelineOperations.UpdateStatus(this.message);
		} // SendAlert
		#endregion

		/// <summary>
		/// Gets a description of the action this alert performs.
		/// </summary>
		public override string Description
		{
			get { return String.Format("Send a tweet containing '{0:s}'", this.message); }
		} // Description
	} // Tweet
}
