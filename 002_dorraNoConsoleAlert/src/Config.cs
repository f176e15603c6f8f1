using System;
using System.Runtime.InteropServices;

namespace dorraNo.Console.Alert
{
	using Alerts;

	/// <summary>
	/// This class defines the various settings that can be used to
	/// create differnet types of notification.
	/// </summary>
	[ComVisible(true),
	Guid("F8AAC2D3-03A5-4c72-ABB2-9FA90B37E097"),
	ComDefaultInterface(typeof(IConfig))]
	public class Config : IConfig
	{
		/// <summary>
		/// Gets the static configuration of Email alerts.
		/// </summary>
		public EmailConfig Email
		{
			get { return Alerts.Email.Config; }
		} // Email

		/// <summary>
		/// Gets the static configuration of FTP page alerts.
		/// </summary>
		public PageConfig Page
		{
			get { return Alerts.Page.Config; }
		} // Page

		/// <summary>
		/// Gets the static configuration of SMS alerts.
		/// </summary>
		public SmsConfig SMS
		{
			get { return Alerts.Sms.Config; }
		} // SMS

		/// <summary>
		/// Gets the static configuration of Twitter alerts.
		/// </summary>
		public Alerts.TweetConfig Twitter
		{
			get { return Alerts.Tweet.Config; }
		} // Twitter
	}
}
