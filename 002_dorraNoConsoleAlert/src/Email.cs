/*
 * Builds and delivers email alerts over SMTP, and writes a history copy of each as an XML file
 * with its images beside it. The public constructor checks and captures the source, subject,
 * message and recipients, and stamps the current time. SendAlert checks the shared static
 * EmailConfig, builds a MailMessage with any attachments and sends it through one static
 * SmtpClient. Alert.Send calls SaveBackingFile when SaveOnSend is set. When an image source is
 * set, it replaces SourceInfo in the file name, the feed element and the description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Xml;
using System.Reflection;
using dorraNo.Console.Alert.Alerts;

namespace dorraNo.Console.Alert.Alerts
{
    [Guid("F96B45C4-1B01-4e10-84FF-9A02BC76B0C4")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IEmail))]
    public class Email : Alert, IEmail
    {
        // STATIC MEMBERS

        internal static EmailConfig Config;

        /// <summary>
        /// Every Email instance shares this client. SendSMTP sets its host, port, SSL and
        /// credentials from Config just before each send, so config changes take effect on the next
        /// send.
        /// </summary>
        static SmtpClient mailClient = null;
        static string mailUserAgent = string.Empty;

        static Email()
        {
            Config = new EmailConfig();
            mailClient = new SmtpClient();
            mailUserAgent = "iCatcher Console Alert library/" +
                Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }


        // LOCAL MEMBERS

        string subject = string.Empty;
        string message = string.Empty;
        string[] destinations;
        AlertImages attachments;
        IAlertSource imageSource = null;

        public Email(IAlertSource source, string subject, string message, string[] destinations)
        {
            // A null source, an empty recipient list, or any null or empty recipient raises
            // ArgumentException; subject and message are not checked.
            if (source == null)
                throw new ArgumentException("The source information must be specified.", "source");
            if (destinations.Length <= 0)
                throw new ArgumentException("The list of destinations can not be empty.", "destinations");
            foreach (string destination in destinations)
            {
                if (string.IsNullOrEmpty(destination))
                    throw new ArgumentException("The list of destinations can not contain empty entries.", "destinations");
            }

            Time = DateTime.Now;
            SourceInfo = source;
            this.subject = subject;
            this.message = message;
            this.destinations = destinations;
        }

        internal Email(string backingFile)
        {
            LoadBackingFile(backingFile);
        }

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        public string[] Destinations
        {
            get { return this.destinations; }
            set { this.destinations = value; }
        }

        public AlertImages Attachments
        {
            get { return this.attachments; }
            set { this.attachments = value; }
        }

        public IAlertSource ImageSourceInfo
        {
            get { return imageSource; }
            // Null clears the image source, so SourceInfo is used again for naming and
            // description.
            set { imageSource = (value == null) ? null : new AlertSource(value); }
        }


        internal override string BackingFileName
        {
            get
            {
                // The name is twelve digits, two each for year, month, day, hour, minute and
                // second, then the source ID and .email; an ID of cam1 gives twelve digits
                // followed by cam1.email.
                return string.Format("{0:yyMMddHHmmss}{1}.email",
                    Time, (imageSource ?? SourceInfo).ID);
            }
        }

        internal override void SaveBackingFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // The root element is an alert typed email. It holds a feed element with the source id
            // and name, one destination element per recipient, the subject, the message, and a
            // files element that is written even with no attachments.
            XmlElement root = (XmlElement) doc.AppendChild(doc.CreateElement("alert"));
            root.SetAttribute("type", "email");
            
            XmlElement feedElement = (XmlElement) root.AppendChild(doc.CreateElement("feed"));
            feedElement.SetAttribute("id", (imageSource ?? SourceInfo).ID);
            feedElement.SetAttribute("name", (imageSource ?? SourceInfo).Name);

            foreach (string destination in destinations)
                root.AppendChild(doc.CreateElement("destination")).InnerText = destination;

            root.AppendChild(doc.CreateElement("subject")).InnerText = subject;
            root.AppendChild(doc.CreateElement("message")).InnerText = message;
            XmlElement filesElement = (XmlElement) root.AppendChild(doc.CreateElement("files"));

            if (attachments != null)
            {
                // Images go into a sibling folder named after the XML file plus .images. Each file
                // element stores a path relative to the XML file's folder: for X.email, an image
                // shot.jpg is recorded as X.email.images\shot.jpg.
                string directory = fileName + ".images";
                string relativeDirectory = Path.GetFileName(directory);
                Directory.CreateDirectory(directory);

                List<AlertImage> files = new List<AlertImage>(attachments.GetImages());
                foreach (AlertImage file in files)
                {
                    string path = Path.Combine(directory, file.SimpleName);
                    // Images on disk are copied and in-memory images are written from their bytes.
                    // File.Copy does not overwrite, so an existing file of that name makes it
                    // throw.
                    if (file.HasPath)
                        File.Copy(file.Path, path);
                    else
                    {
                        using (FileStream newFile = new FileStream(path, FileMode.Create))
                        {
                            newFile.Write(file.ImageData, 0, file.ImageData.Length);
                        }
                    }

                    filesElement.AppendChild(doc.CreateElement("file")).InnerText =
                        Path.Combine(relativeDirectory, file.SimpleName);
                }
            }

            doc.Save(fileName);
        }

        internal override void LoadBackingFile(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, loading does not fetch external entities or DTDs that the file
            // references.
            doc.XmlResolver = null;
            doc.Load(fileName);
        }

        internal override void SendAlert()
        {
            EmailMethod method = Config.EmailMethod;
            // Only the SMTP method sends; None or any other value throws
            // AlertConfigurationException.
            if (method == EmailMethod.SMTP)
                SendSMTP();
            else throw new AlertConfigurationException("The email alerts have not yet been configured.");
        }

        void SendSMTP()
        {
            if(string.IsNullOrEmpty(Config.SmtpFrom))
                throw new AlertConfigurationException("The sender address for email alerts has not been set.");
            if(string.IsNullOrEmpty(Config.SmtpServer))
                throw new AlertConfigurationException("The SMTP server address has not been set.");
            // SmtpPort is unsigned, so this check catches only zero.
            if(Config.SmtpPort <= 0)
                throw new AlertConfigurationException("The SMTP server port is invalid.");
            

            using (MailMessage message = new MailMessage())
            {
                message.Headers.Add("X-Mailer", mailUserAgent);

                message.Subject = subject;
                message.Body = this.message;
                foreach(string recpt in destinations)
                    message.To.Add(recpt);
                message.From = new MailAddress(Config.SmtpFrom);

                if (attachments != null)
                {
                    foreach (AlertImage file in attachments.GetImages())
                    {
                        // Files on disk are attached by path, while in-memory images are wrapped
                        // in a MemoryStream and named with SimpleName. Disposing the message at
                        // the end of the using block disposes these attachments too.
                        if (file.HasPath)
                            message.Attachments.Add(new Attachment(file.Path));
                        else message.Attachments.Add(
                            new Attachment(new MemoryStream(file.ImageData), file.SimpleName));
                    }
                }

                mailClient.Host = Config.SmtpServer;
                mailClient.Port = (int) Config.SmtpPort;
                mailClient.EnableSsl = Config.SmtpUseSsl;
                mailClient.Credentials = new NetworkCredential(
                    Config.SmtpAuthUser, Config.SmtpAuthPassword);

                // If the SmtpException wraps another exception, that inner exception is thrown
                // instead, so callers see the underlying cause; otherwise the original is
                // rethrown.
                try { mailClient.Send(message); }
                catch (SmtpException ex)
                {
                    if (ex.InnerException != null)
                        throw ex.InnerException;
                    else throw;
                }
            }
        }

        
        public override string Description
        {
            get
            {
                // For recipients d1 and d2 and three images from a source named Front, this
                // yields: Send an email to d1, d2 with 3 images from Front. The image part is left
                // out when there are no images.
                string description = string.Format("Send an email to {0:s}", string.Join(", ", destinations));
                if (attachments != null && attachments.Count > 0)
                    description += string.Format(" with {0:d} images from {1:s}",
                        attachments.Count, (imageSource ?? SourceInfo).Name);
                return description;
            }
        }
    }
}
