using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Collections.Generic;
using dorraNo.Console.Playback;
using System.Drawing.Imaging;

namespace dorraNo.Console.Alert
{
	using Alerts;

	/// <summary>
	/// Exception to show an alert has not been configured
	/// </summary>
	/// <remarks>This exception should not exit the iCatcher engine.</remarks>
	internal class AlertConfigurationException : ApplicationException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AlertConfigurationException"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		internal AlertConfigurationException(string message) : base(message)
		{
		}
    }

	/// <summary>
	/// Factory class to create alerts
	/// </summary>
	[ComVisible(true)]
	[Guid("EBC2BE57-C37F-4fb0-8978-A3CF43E039C8")]
	[ComDefaultInterface(typeof(IAlertFactory))]
	public class AlertFactory : IAlertFactory
	{
		/// <summary>
		/// A reference to the alert queue to store the alerts
		/// </summary>
		private Queue queue;

		/// <summary>
		/// Gets or sets the alert queue object to populate.
		/// </summary>
		public Queue Queue
		{
			get { return this.queue; }
			set { this.queue = value; }
		}

		/// <summary>
		/// Create an email alert.
		/// </summary>
		/// <param name="source">The source of the alert.</param>
		/// <param name="subject">The email subject.</param>
		/// <param name="message">The email body.</param>
		/// <param name="destinations">List of email destinations.</param>
		public Email CreateEmail(IAlertSource source, string subject, string message, ref string[] destinations)
		{
			var alert = new Email(source, subject, message, destinations);
			return this.Enqueue(alert);
		} // CreateEmail

		/// <summary>
		/// Create a local folder page alert.
		/// </summary>
		/// <param name="source">The source of the alert.</param>
		/// <param name="path">The local path where the images to send are stored.</param>
		public Page CreateLocalPage(IAlertSource source, string path)
		{
			Page alert = new Page(source, path);
			return this.Enqueue(alert);
		} // CreateLocalPage

		/// <summary>
		/// Create an FTP page alert.
		/// </summary>
		/// <param name="source">The source of the alert.</param>
		/// <param name="address">IP address or host name of the web page.</param>
		/// <param name="port">The port address to use. Generally 21. A value of 0 is treated as 21.</param>
		/// <param name="userName">User name for the FTP server. Can be blank if the server has a 'nonymous login.</param>
		/// <param name="password">Password for the FTP account.</param>
		/// <param name="path">The path to the location to store the uploaded images.</param>
		public Page CreateFTPPage(IAlertSource source, string address, int port, string userName, string password, string path)
		{
			Page alert = new Page(source, address, (uint)port, userName, password, path);
			return this.Enqueue(alert);
		} // CreateFTPPage

		/// <summary>
		/// Create an SMS alert.
		/// </summary>
		/// <param name="source">The source of the alert.</param>
		/// <param name="message">The SMS message.</param>
		/// <param name="destinations">List of destinations to send the SMS to.</param>
		public Sms CreateSMS(IAlertSource source, string message, ref string[] destinations)
		{
			Sms alert = new Sms(source, message, destinations);
			return this.Enqueue(alert);
		} // CreateSMS

		/// <summary>
		/// Create a Twitter alert.
		/// </summary>
		/// <param name="source">The source of the alert.</param>
		/// <param name="message">The tweet message.</param>
		public Tweet CreateTweet(IAlertSource source, string message)
		{
			Tweet alert = new Tweet(source, message);
			return this.Enqueue(alert);
		} // CreateTweet

		/// <summary>
		/// Queue the alert to be sent later, or flag that is should 
		/// be send immediately (used on the command line).
		/// </summary>
		/// <param name="alert">The alert to queue</param>
		private Alert Enqueue(Alert alert)
		{
			if (this.queue == null)
				alert.SaveOnSend = true;
			else
				this.queue.Add(alert);
			return alert;
		} // Enqueue

		/// <summary>
		/// Queue the alert to be sent later, or flag that is should 
		/// be send immediately (used on the command line).
		/// </summary>
		/// <param name="alert">The alert to queue</param>
		private TAlert Enqueue<TAlert>(TAlert alert) where TAlert : Alert
		{
			if (this.queue == null)
				alert.SaveOnSend = true;
			else
				this.queue.Add(alert);
			return alert;
		} // Enqueue

		/// <summary>
		/// Create an object to access images based on a time.
		/// </summary>
		/// <param name="sourceType">The playback type of the source.</param>
		/// <param name="path">The path where the images can be obtained from.</param>
		/// <param name="time">The time to get the images that lead up to it.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="interval">The number of milliseconds to ensure between each image captured.</param>
		public AlertImages GetImageExporter(string sourceType, string path, DateTime time, int count, int interval)
		{
			var exporter = new AlertImages(sourceType, path, time, (uint)count, (uint)interval);
			return exporter;
		} // GetImageExporter

		/// <summary>
		/// Create an object to access images based on a time but made to a resized image.
		/// </summary>
		/// <param name="sourceType">The playback type of the source.</param>
		/// <param name="path">The path where the images can be obtained from.</param>
		/// <param name="time">The time to get the images that lead up to it.</param>
		/// <param name="count">The number of images to get.</param>
		/// <param name="interval">The number of milliseconds to ensure between each image captured.</param>
		/// <param name="width">New image width. 0 will take the image as is.</param>
		/// <param name="height">New image height. These will be scaled on the aspect. If width is set they are both ignored.</param>
		public AlertImages GetResizedImageExporter(string sourceType, string path, DateTime time, int count, int interval, int width, int height)
		{
			var exporter = new AlertImagesResized(sourceType, path, time, (uint)count, (uint)interval, new Size(width, height));
            return exporter;
		} // GetResizedImageExporter
	} // AlertFactory
}
