/*
 * Publishes an alert's images to a local directory or an FTP server as timestamped JPEG files,
 * keeps a rolling window of them, and regenerates simple HTML feed and index pages plus a per-feed
 * XML info file. The two public constructors fix the destination (a local directory, or FTP server
 * details), and SendAlert then branches on locationType at every read and write. SendAlert lists
 * the destination, parses the file names through ImageInfo, and reads the feed's .dat file to find
 * the last image already published. It then saves only newer images through SaveImage, deletes the
 * oldest files beyond MaximumImages, and passes the same image list to UpdatePages and
 * UpdateInfoFile. One FtpClient opened in SendAlert is passed to every helper and disconnected
 * when SendAlert ends, while SaveBackingFile records the settings and copies of the images in an
 * XML file with a sibling images directory.
 */
namespace dorraNo.Console.Alert.Alerts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using FluentFTP;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Xml;

    [Guid("21B8A763-6D08-4956-BD3E-5414E3CCB8B8"), ComDefaultInterface(typeof(IPage)), ComVisible(true)]
    public class Page : Alert, IPage
    {
        /// <summary>
        /// XML namespace of the elements in the per-feed .dat info file, which UpdateInfoFile
        /// writes and SendAlert queries under the "default" prefix; both places spell the same URI,
        /// and if they differ the stored state is not found.
        /// </summary>
        private const string AlertInfoNamespaceUri = "http://dorrano.co.uk/icatcher/alert/page/alertinfo";
        /// <summary>
        /// Static, so every Page shares one configuration: SendAlert requires both templates to be
        /// non-empty and reads FtpPassive to choose the FTP data connection mode.
        /// </summary>
        internal static PageConfig Config = new PageConfig();
        /// <summary>
        /// Both page flags start true, so a new Page writes feed and index pages unless they are
        /// turned off.
        /// </summary>
        private bool createFeedPage = true;
        private bool createIndexPage = true;
        private string ftpAddress = string.Empty;
        private string ftpPassword = string.Empty;
        private string ftpPath = string.Empty;
        /// <summary>
        /// 21 is the standard FTP control port; the FTP constructor sets the port it is given.
        /// </summary>
        private int ftpPort = 0x15;
        private string ftpUserName = string.Empty;
        private AlertImages images;
        private IAlertSource imageSource;
        private string localPath = string.Empty;
        private bool saveWebcamImage;
        /// <summary>
        /// Upper bound on the timestamped images kept at the destination, counted across every feed
        /// found there; 0 turns trimming off.
        /// </summary>
        private uint maximumImages = 50;
        /// <summary>
        /// Set only by the constructors, and there is no setter, so a Page never switches between
        /// local and FTP output.
        /// </summary>
        private PageLocationType locationType;

        /// <summary>
        /// Local-directory destination; path must be non-empty, but whether the directory exists is
        /// only found out when SendAlert lists it.
        /// </summary>
        public Page(IAlertSource source, string path)
        {
            if (source == null)
            {
                throw new ArgumentException("The source information must be specified.", "source");
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The path to write the page to must be specified.", "path");
            }
            // Alert creation time; BackingFileName builds its timestamp from it.
            base.Time = DateTime.Now;
            this.SourceInfo = source;
            this.locationType = PageLocationType.Local;
            this.localPath = path;
        }

        /// <summary>
        /// FTP destination; address, port, user name and password are all required, while path may
        /// be empty, in which case SendAlert keeps the server's initial working directory.
        /// </summary>
        public Page(IAlertSource source, string address, uint port, string userName, string password, string path)
        {
            if (source == null)
            {
                throw new ArgumentException("The source information must be specified.", "source");
            }
            if (string.IsNullOrEmpty(address))
            {
                throw new ArgumentException("The FTP server address must be specified.", "server");
            }
            if (port == 0)
            {
                throw new ArgumentException("The FTP server port must be specified.", "port");
            }
            if (string.IsNullOrEmpty(userName))
            {
                throw new ArgumentException("The user name must be specified.", "userName");
            }
            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentException("The password must be specified.", "password");
            }
            base.Time = DateTime.Now;
            this.SourceInfo = source;
            this.locationType = PageLocationType.Ftp;
            this.ftpAddress = address;
            // The constructor already rejects 0, and the uint is cast to int for the FtpClient
            // port.
            this.ftpPort = (int) port;
            this.ftpUserName = userName;
            this.ftpPassword = password;
            this.ftpPath = path;
        }

        internal Page(string backingFile)
        {
            this.LoadBackingFile(backingFile);
        }

        public bool CreateFeedPage
        {
            get
            {
                return this.createFeedPage;
            }
            set
            {
                this.createFeedPage = value;
            }
        }

        public bool CreateIndexPage
        {
            get
            {
                return this.createIndexPage;
            }
            set
            {
                this.createIndexPage = value;
            }
        }

        /// <summary>
        /// Builds a one-line summary of where images go, naming the image source (ImageSourceInfo
        /// if set, else SourceInfo) and the local path or the FTP server and directory.
        /// </summary>
        public override string Description
        {
            get
            {
                PageLocationType locationType = this.locationType;
                if (locationType != PageLocationType.Local)
                {
                    if (locationType == PageLocationType.Ftp)
                    {
                        return string.Format("FTP upload images from {1:s} to {2:s} {3:s}", new object[] { this.images.Count, (this.imageSource ?? this.SourceInfo).Name, this.ftpAddress, this.ftpPath});
                    }
                    return "Unknown page alert";
                }
                return string.Format("Save images from {1:s} to {2:s}", (object)this.images.Count, (object)(this.imageSource ?? this.SourceInfo).Name, (object)this.localPath);
            }
        }

        public string FtpAddress
        {
            get
            {
                return this.ftpAddress;
            }
            set
            {
                this.ftpAddress = value;
            }
        }

        public string FtpPassword
        {
            get
            {
                return this.ftpPassword;
            }
            set
            {
                this.ftpPassword = value;
            }
        }

        public string FtpPath
        {
            get
            {
                return this.ftpPath;
            }
            set
            {
                this.ftpPath = value;
            }
        }

        public int FtpPort
        {
            get
            {
                return this.ftpPort;
            }
            set
            {
                this.ftpPort = value;
            }
        }

        public string FtpUserName
        {
            get
            {
                return this.ftpUserName;
            }
            set
            {
                this.ftpUserName = value;
            }
        }

        /// <summary>
        /// Optional override of whose images are published: when set, its Name becomes the feed
        /// name in SendAlert and the feed id and name in SaveBackingFile, and its ID goes into
        /// BackingFileName.
        /// </summary>
        public IAlertSource ImageSourceInfo
        {
            get
            {
                return this.imageSource;
            }
            set
            {
                // Stores a new AlertSource built from the given value rather than the caller's
                // reference; null clears the override.
                this.imageSource = (value == null) ? null : new AlertSource(value);
            }
        }

        /// <summary>
        /// Twelve digits of base.Time in yyMMddHHmmss, then the ID of ImageSourceInfo or
        /// SourceInfo, then ".page"; two alerts for the same source created in the same second get
        /// the same name.
        /// </summary>
        internal override string BackingFileName
        {
            get
            {
                return string.Format("{0:yyMMddHHmmss}{1}.page", (object)base.Time, (object)((this.imageSource != null) ? this.imageSource.ID : this.SourceInfo.ID));
            }
        }

        public string LocalPath
        {
            get
            {
                return this.localPath;
            }
            set
            {
                this.localPath = value;
            }
        }

        public PageLocationType LocationType
        {
            get
            {
                return this.locationType;
            }
        }

        public uint MaximumImages
        {
            get
            {
                return this.maximumImages;
            }
            set
            {
                this.maximumImages = value;
            }
        }

        public bool SaveWebcamImage
        {
            get
            {
                return this.saveWebcamImage;
            }
            set
            {
                this.saveWebcamImage = value;
            }
        }

        public AlertImages UploadImages
        {
            get
            {
                return this.images;
            }
            set
            {
                this.images = value;
            }
        }

        /// <summary>
        /// Interface view of MaximumImages as int; the casts carry no range check, so in the
        /// default unchecked context -1 becomes 4294967295.
        /// </summary>
        int IPage.MaximumImages
        {
            get
            {
                return (int) this.maximumImages;
            }
            set
            {
                this.maximumImages = (uint) value;
            }
        }

        internal override void LoadBackingFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.XmlResolver = null;
            document.Load(fileName);
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Writes the alert as XML: an alert element of type "page", the feed id and name, a
        /// destination block whose children depend on locationType, the four settings, and one file
        /// entry per image.
        /// </summary>
        internal override void SaveBackingFile(string fileName)
        {
            XmlDocument document = new XmlDocument();
            XmlElement element = (XmlElement) document.AppendChild(document.CreateElement("alert"));
            element.SetAttribute("type", "page");
            XmlElement element2 = (XmlElement) element.AppendChild(document.CreateElement("feed"));
            // The feed element uses ImageSourceInfo when set, the same choice SendAlert makes for
            // the feed name.
            element2.SetAttribute("id", (this.imageSource != null) ? this.imageSource.ID : this.SourceInfo.ID);
            element2.SetAttribute("name", (this.imageSource != null) ? this.imageSource.Name : this.SourceInfo.Name);
            XmlElement element3 = (XmlElement) element.AppendChild(document.CreateElement("destination"));
            switch (this.locationType)
            {
                case PageLocationType.Local:
                    element3.AppendChild(document.CreateElement("directory")).InnerText = this.localPath;
                    break;

                case PageLocationType.Ftp:
                    element3.AppendChild(document.CreateElement("server")).InnerText = this.ftpAddress;
                    element3.AppendChild(document.CreateElement("port")).InnerText = this.ftpPort.ToString();
                    element3.AppendChild(document.CreateElement("user")).InnerText = this.ftpUserName;
                    element3.AppendChild(document.CreateElement("password")).InnerText = this.ftpPassword;
                    element3.AppendChild(document.CreateElement("directory")).InnerText = this.ftpPath;
                    break;
            }
            // Booleans are written as lowercase "true"/"false" text.
            element.AppendChild(document.CreateElement("maxstills")).InnerText = this.maximumImages.ToString();
            element.AppendChild(document.CreateElement("savewebcam")).InnerText = this.saveWebcamImage ? "true" : "false";
            element.AppendChild(document.CreateElement("createindex")).InnerText = this.createIndexPage ? "true" : "false";
            element.AppendChild(document.CreateElement("createfeed")).InnerText = this.createFeedPage ? "true" : "false";
            XmlElement element4 = (XmlElement) element.AppendChild(document.CreateElement("files"));
            // With no images the files element stays empty and no images directory is created.
            if (this.images != null)
            {
                // Images go into a directory next to the backing file, e.g. "x.page" gets
                // "x.page.images"; directoryName keeps only that last segment so the file entries
                // are relative paths such as "x.page.images\\name".
                string path = fileName + ".images";
                string directoryName = Path.GetFileName(path);
                Directory.CreateDirectory(path);
                // Copies GetImages into a list first, so the loop works on a snapshot of the
                // images.
                List<AlertImage> list = new List<AlertImage>(this.images.GetImages());
                foreach (AlertImage image in list)
                {
                    // Each image is stored under its OldName, so two images with the same OldName
                    // collide.
                    string str3 = Path.Combine(path, image.OldName);
                    if (image.HasPath)
                    {
                        // File.Copy without overwrite throws IOException if the target already
                        // exists, ending the save before document.Save.
                        File.Copy(image.Path, str3);
                    }
                    else
                    {
                        // Images without a file path are written from their in-memory ImageData.
                        FileStream stream = new FileStream(str3, FileMode.Create);
                        try
                        {
                            stream.Write(image.ImageData, 0, image.ImageData.Length);
                        }
                        finally
                        {
                            if (stream != null)
                            {
                                stream.Dispose();
                            }
                        }
                    }
                    element4.AppendChild(document.CreateElement("file")).InnerText = Path.Combine(directoryName, image.OldName);
                }
            }
            document.Save(fileName);
        }

        /// <summary>
        /// Publishes the new images for one run; throws AlertConfigurationException before touching
        /// the destination if either template is unset, and with FTP all work happens on one
        /// connection that the finally block closes.
        /// </summary>
        internal override void SendAlert()
        {
            FtpClient client = null;
            if (string.IsNullOrEmpty(Config.FeedPageTemplate))
            {
                throw new AlertConfigurationException("The feed page template has not been selected.");
            }
            if (string.IsNullOrEmpty(Config.IndexPageTemplate))
            {
                throw new AlertConfigurationException("The index page template has not been selected.");
            }
            // The feed name comes from ImageSourceInfo when set, else SourceInfo, with every
            // character that Path.GetInvalidFileNameChars reports removed, so it can prefix image,
            // page and .dat file names; on Windows "Front:Door" becomes "FrontDoor".
            string name = (this.imageSource != null) ? this.imageSource.Name : this.SourceInfo.Name;
            foreach (char ch in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(ch.ToString(), string.Empty);
            }
            try
            {
                if (this.locationType == PageLocationType.Ftp)
                {
                    client = new FtpClient();
                    client.EnableThreadSafeDataConnections = false;
                    // Config.FtpPassive selects passive mode, otherwise active mode.
                    client.DataConnectionType = Config.FtpPassive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
                    client.Host = this.ftpAddress;
                    client.Port = this.ftpPort;
                    client.Credentials = new NetworkCredential(this.ftpUserName, this.ftpPassword);
                    client.Connect();
                    // Set before any listing or transfer, because later calls use bare file names
                    // relative to the working directory.
                    if (!string.IsNullOrEmpty(this.ftpPath))
                    {
                        client.SetWorkingDirectory(this.ftpPath);
                    }
                }
                // Gathers the bare names of every entry at the destination; entries from other
                // feeds are included, which lets the pages list every feed and makes MaximumImages
                // apply to the directory as a whole.
                List<string> list = new List<string>();
                switch (this.locationType)
                {
                    case PageLocationType.Local:
                        // Directory.GetFiles returns full paths, which are cut to file names so
                        // both branches produce the same form.
                        foreach (string str2 in Directory.GetFiles(this.localPath))
                        {
                            list.Add(Path.GetFileName(str2));
                        }
                        break;

                    case PageLocationType.Ftp:
                        // A null path lists the working directory set above.
                        foreach (FtpListItem item in client.GetListing(null, 0))
                        {
                            list.Add(item.Name);
                        }
                        break;
                }
                // Names that match no ImageInfo pattern, such as index.html, the .dat files and
                // the "<feed>.jpg" webcam copy, are dropped here, so they are never shown on pages
                // or deleted by trimming.
                List<ImageInfo> imageList = new List<ImageInfo>();
                foreach (string str3 in list)
                {
                    ImageInfo info;
                    if (ImageInfo.TryParse(str3, out info))
                    {
                        imageList.Add(info);
                    }
                }
                // Oldest first, so the cut-off fallback and the trimming below can rely on the
                // order.
                imageList.Sort(delegate (ImageInfo image1, ImageInfo image2) {
                    return image1.Time.CompareTo(image2.Time);
                });
                // minValue becomes the cut-off time (only images strictly newer are published) and
                // time2 the value written as lastimage.
                DateTime minValue = DateTime.MinValue;
                DateTime time2 = DateTime.MinValue;
                XmlDocument document = null;
                switch (this.locationType)
                {
                    case PageLocationType.Local:
                        // A .dat file that fails to load is treated as missing, which falls back
                        // to deriving the cut-off from the file names.
                        if (File.Exists(Path.Combine(this.localPath, name + ".dat")))
                        {
                            document = new XmlDocument();
                            document.XmlResolver = null;
                            try
                            {
                                document.Load(Path.Combine(this.localPath, name + ".dat"));
                            }
                            catch
                            {
                                document = null;
                            }
                        }
                        break;

                    case PageLocationType.Ftp:
                        // Reads the FTP copy of the info file straight from the data stream.
                        if (client.FileExists(name + ".dat"))
                        {
                            using (Stream stream = client.OpenRead(name + ".dat", FtpDataType.Binary))
                            {
                                document = new XmlDocument();
                                document.XmlResolver = null;
                                try
                                {
                                    document.Load(stream);
                                }
                                catch
                                {
                                    document = null;
                                }
                                // FtpDataStream.Close also reads the server's reply to the transfer.
                                ((FtpDataStream) stream).Close();
                            }
                        }
                        break;
                }
                // With an info file, the cut-off is its lastimage time; if no source element or
                // lastimage matches, minValue stays at DateTime.MinValue and every image of this
                // alert is published again.
                if (document != null)
                {
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
                    nsmgr.AddNamespace("default", "http://dorrano.co.uk/icatcher/alert/page/alertinfo");
                    foreach (XmlElement current in document.DocumentElement.SelectNodes("default:source", nsmgr))
                    {
                        // Only the source element whose id equals the sanitized feed name is used,
                        // matching the id UpdateInfoFile writes.
                        if (current.GetAttribute("id") == name)
                        {
                            XmlElement element3 = (XmlElement)current.SelectSingleNode("default:lastimage", nsmgr);
                            if (element3 != null)
                            {
                                // DateTime.Parse reads back the "yyyy-MM-ddTHH:mm:ss.fff" text
                                // that UpdateInfoFile wrote, with no offset, so it is taken as
                                // local time.
                                DateTime time = DateTime.Parse(element3.GetAttribute("time"));
                                minValue = time;
                            }
                            foreach (XmlElement element4 in current.SelectNodes("default:image", nsmgr))
                            {
                                // Trigger details exist only in the .dat file, not in the names;
                                // copying them back onto the matching ImageInfo by file name keeps
                                // them when UpdateInfoFile rewrites the file.
                                if (element4.HasAttribute("triggerid") || element4.HasAttribute("triggername") || element4.HasAttribute("triggertype"))
                                {
                                    for (int i = 0; i < imageList.Count; i++)
                                    {
                                        if (imageList[i].FileName == element4.GetAttribute("filename"))
                                        {
                                            imageList[i].Trigger = new AlertSource(element4.GetAttribute("triggertype"), element4.GetAttribute("triggerid"), element4.GetAttribute("triggername"));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without an info file, the newest existing image of this feed marks the
                    // cut-off, so images already at the destination are not uploaded again.
                    foreach (ImageInfo info2 in imageList)
                    {
                        if ((info2.Source == name) && (info2.Time >= minValue))
                        {
                            minValue = info2.Time;
                        }
                    }
                }
                // If no image is newer than the cut-off, lastimage is rewritten with the same
                // cut-off.
                time2 = minValue;
                AlertImage image = null;
                foreach (AlertImage image2 in this.images.GetImages())
                {
                    // Strictly newer: an image whose time equals the cut-off is treated as already
                    // published.
                    if (image2.Time > minValue)
                    {
                        // The name "<feed> yyyy-MM-dd HH-mm-ss.fff.jpg" matches ImageInfo's first
                        // pattern, so the next run parses it back to the same time and feed.
                        string imageName = string.Format("{0} {1:yyyy-MM-dd HH-mm-ss.fff}.jpg", (object)name, (object)image2.Time);
                        this.SaveImage(client, image2, imageName);
                        // New entries record SourceInfo as the trigger, even when the feed name
                        // came from ImageSourceInfo.
                        ImageInfo info3 = new ImageInfo(imageName, image2.Time, name) {
                            Trigger = this.SourceInfo
                        };
                        imageList.Add(info3);
                        // Tracks the newest saved image for the webcam copy, whatever order
                        // GetImages returns.
                        if ((image == null) || (image2.Time > image.Time))
                        {
                            image = image2;
                        }
                        // time2 ends as the time of the last image saved in enumeration order.
                        time2 = info3.Time;
                    }
                }
                if (this.saveWebcamImage && (image != null))
                {
                    // Overwritten on each run under a name without a timestamp, so it always holds
                    // the newest image and is left out of the listing and trimming.
                    string webcamImageName = name + ".jpg";
                    this.SaveImage(client, image, webcamImageName);
                }
                // Sorted again because the new entries were appended at the end.
                imageList.Sort(delegate (ImageInfo image1, ImageInfo image2) {
                    return image1.Time.CompareTo(image2.Time);
                });
                // Deletes from the oldest end until the count fits: with MaximumImages 50 and 53
                // entries, the three oldest files are removed; files from any feed in the
                // destination can go.
                if (this.maximumImages > 0)
                {
                    while (imageList.Count > this.maximumImages)
                    {
                        ImageInfo info4 = imageList[0];
                        imageList.RemoveAt(0);
                        switch (this.locationType)
                        {
                            case PageLocationType.Local:
                                File.Delete(Path.Combine(this.LocalPath, info4.FileName));
                                break;

                            case PageLocationType.Ftp:
                                client.DeleteFile(info4.FileName);
                                break;
                        }
                    }
                }
                // The pages are built from the trimmed list, so they never point at deleted files.
                if (this.createFeedPage || this.createIndexPage)
                {
                    this.UpdatePages(client, imageList);
                }
                // Written last, after the images and pages, with the trimmed list and time2.
                this.UpdateInfoFile(client, name, imageList, time2);
            }
            finally
            {
                // Runs even when a step above throws, so the FTP session is always disconnected
                // and disposed.
                if (client != null)
                {
                    client.Disconnect();
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Copies one image to imageName at the destination, reading from the image's file (opened
        /// read-only and shareable) or from its ImageData, in 32768-byte chunks; a local target
        /// with the same name is overwritten.
        /// </summary>
        private void SaveImage(FtpClient client, AlertImage image, string imageName)
        {
            Stream stream = null;
            Stream stream2 = null;
            try
            {
                if (image.HasPath)
                {
                    stream = new FileStream(image.Path, FileMode.Open, FileAccess.Read, FileShare.Read);
                }
                else
                {
                    stream = new MemoryStream(image.ImageData, false);
                }
                switch (this.locationType)
                {
                    case PageLocationType.Local:
                        {
                            string str = Path.Combine(this.LocalPath, imageName);
                            stream2 = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                            break;
                        }
                    case PageLocationType.Ftp:
                        stream2 = client.OpenWrite(imageName, FtpDataType.Binary);
                        break;
                }
                // 0x8000 is 32768 bytes per read; Read returns 0 only at the end of the source.
                byte[] buffer = new byte[0x8000];
                int count = 0;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream2.Write(buffer, 0, count);
                }
            }
            finally
            {
                // Both streams are closed on success or failure, the source first and then the
                // target.
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if (stream2 != null)
                {
                    // FtpDataStream.Close also reads the server's reply to the transfer.
                    if (stream2 is FtpDataStream)
                        ((FtpDataStream) stream2).Close();
                    else
                        stream2.Close();
                    stream2.Dispose();
                }
            }
        }

        /// <summary>
        /// Writes pageData to pageName at the destination with the same chunked copy and cleanup as
        /// SaveImage, overwriting an existing local file.
        /// </summary>
        private void SavePage(FtpClient client, byte[] pageData, string pageName)
        {
            Stream stream = null;
            Stream stream2 = null;
            try
            {
                stream = new MemoryStream(pageData, false);
                switch (this.locationType)
                {
                    case PageLocationType.Local:
                        {
                            string str = Path.Combine(this.LocalPath, pageName);
                            stream2 = new FileStream(str, FileMode.Create, FileAccess.Write, FileShare.None);
                            break;
                        }
                    case PageLocationType.Ftp:
                        stream2 = client.OpenWrite(pageName, FtpDataType.Binary);
                        break;
                }
                byte[] buffer = new byte[0x8000];
                int count = 0;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream2.Write(buffer, 0, count);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
                if (stream2 != null)
                {
                    // FtpDataStream.Close also reads the server's reply to the transfer.
                    if (stream2 is FtpDataStream)
                        ((FtpDataStream) stream2).Close();
                    else
                        stream2.Close();
                    stream2.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds "&lt;feed&gt;.html" listing each image of one feed in list order (oldest first);
        /// file names are URI-escaped for src and HTML-encoded for the caption, so "Cam 1 … .jpg"
        /// gets src "Cam%201 … .jpg".
        /// </summary>
        private void UpdateFeedPage(FtpClient client, string feedName, List<ImageInfo> imageList)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<html><body>");
            // Links back to index.html only when the index page is being written.
            if (this.createIndexPage)
            {
                builder.AppendLine("<p><a href=\"index.html\">Index</a></p>");
            }
            foreach (ImageInfo info in imageList)
            {
                builder.AppendFormat("<p><img src=\"{0}\"><br />{1}</p>\r\n", (object)Uri.EscapeUriString(info.FileName), (object)HttpUtility.HtmlEncode(info.FileName));
            }
            builder.AppendLine("</body></html>");
            // Encoding.UTF8.GetBytes adds no byte order mark.
            byte[] bytes = Encoding.UTF8.GetBytes(builder.ToString());
            this.SavePage(client, bytes, feedName + ".html");
        }

        /// <summary>
        /// Builds index.html with a comma-separated link to each feed page (followed by a trailing
        /// ", ") when feed pages exist, then every image from every feed, oldest first.
        /// </summary>
        private void UpdateIndexPage(FtpClient client, List<string> feedList, List<ImageInfo> imageList)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<html><body>");
            if (this.CreateFeedPage)
            {
                builder.Append("<p>");
                foreach (string str in feedList)
                {
                    builder.AppendFormat("<a href=\"{0}.html\">{1}</a>, ", (object)Uri.EscapeUriString(str), (object)HttpUtility.HtmlEncode(str));
                }
                builder.AppendLine("</p>");
            }
            foreach (ImageInfo info in imageList)
            {
                builder.AppendFormat("<p><img src=\"{0}\"><br />{1}</p>\r\n", (object)Uri.EscapeUriString(info.FileName), (object)HttpUtility.HtmlEncode(info.FileName));
            }
            builder.AppendLine("</body></html>");
            byte[] bytes = Encoding.UTF8.GetBytes(builder.ToString());
            this.SavePage(client, bytes, "index.html");
        }

        /// <summary>
        /// Rewrites the feed's .dat file from scratch with one source element: an image entry per
        /// listed image of this feed, with trigger attributes when known, then a lastimage entry
        /// holding latestImage; entries of other feeds are not written.
        /// </summary>
        private void UpdateInfoFile(FtpClient client, string feedName, List<ImageInfo> imageList, DateTime latestImage)
        {
            XmlDocument document = new XmlDocument();
            XmlElement element = (XmlElement) document.AppendChild(document.CreateElement("sources", "http://dorrano.co.uk/icatcher/alert/page/alertinfo"));
            XmlElement element2 = (XmlElement) element.AppendChild(document.CreateElement("source", "http://dorrano.co.uk/icatcher/alert/page/alertinfo"));
            element2.SetAttribute("id", feedName);
            element2.SetAttribute("name", feedName);
            foreach (ImageInfo info in imageList)
            {
                if (info.Source == feedName)
                {
                    XmlElement element3 = (XmlElement) element2.AppendChild(document.CreateElement("image", "http://dorrano.co.uk/icatcher/alert/page/alertinfo"));
                    // The quoted literals keep the separators fixed whatever the current culture,
                    // so DateTime.Parse in SendAlert reads the text back.
                    element3.SetAttribute("time", info.Time.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));
                    element3.SetAttribute("filename", info.FileName);
                    if (info.Trigger != null)
                    {
                        element3.SetAttribute("triggerid", info.Trigger.ID);
                        element3.SetAttribute("triggername", info.Trigger.Name);
                        element3.SetAttribute("triggertype", info.Trigger.TypeName);
                    }
                }
            }
            // Read by the next SendAlert as the cut-off time for new images.
            XmlElement element4 = (XmlElement) element2.AppendChild(document.CreateElement("lastimage", "http://dorrano.co.uk/icatcher/alert/page/alertinfo"));
            element4.SetAttribute("time", latestImage.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff"));
            switch (this.locationType)
            {
                case PageLocationType.Local:
                    {
                        string filename = Path.Combine(this.LocalPath, feedName + ".dat");
                        document.Save(filename);
                        break;
                    }
                case PageLocationType.Ftp:
                    using (Stream stream = client.OpenWrite(feedName + ".dat", FtpDataType.Binary))
                    {
                        document.Save(stream);
                        ((FtpDataStream) stream).Close();
                    }
                    break;
            }
        }

        /// <summary>
        /// Collects the distinct feed names in order of first appearance, so with images sorted
        /// oldest first the feed whose oldest image is earliest comes first; each feed page gets
        /// only its own images, and the index gets all of them.
        /// </summary>
        private void UpdatePages(FtpClient client, List<ImageInfo> imageList)
        {
            List<string> feedList = new List<string>();
            foreach (ImageInfo info in imageList)
            {
                if (!feedList.Contains(info.Source))
                {
                    feedList.Add(info.Source);
                }
            }
            if (this.createFeedPage)
            {
                foreach (string str in feedList)
                {
                    List<ImageInfo> list2 = new List<ImageInfo>();
                    foreach (ImageInfo info2 in imageList)
                    {
                        if (info2.Source == str)
                        {
                            list2.Add(info2);
                        }
                    }
                    this.UpdateFeedPage(client, str, list2);
                }
            }
            if (this.createIndexPage)
            {
                this.UpdateIndexPage(client, feedList, imageList);
            }
        }

        /// <summary>
        /// Time, feed name and optional trigger of one image file at the destination, parsed from
        /// its name.
        /// </summary>
        private class ImageInfo
        {
            public string FileName;
            public DateTime Time;
            public string Source;
            public IAlertSource Trigger;

            public ImageInfo(string fileName, DateTime time, string source)
            {
                this.FileName = fileName;
                this.Time = time;
                this.Source = source;
            }

            /// <summary>
            /// Tries three name patterns in turn and throws FormatException if none matches; the
            /// regexes are not anchored, so the pattern can match anywhere in the name.
            /// </summary>
            public ImageInfo(string fileName)
            {
                // The form SendAlert writes: "<feed> yyyy-MM-dd HH-mm-ss.fff.jpg"; the greedy
                // first group lets feed names contain spaces.
                Regex regex = new Regex(@"(.*) (\d\d\d\d-[0-1]\d-[0-3]\d [0-2]\d-[0-6]\d-[0-6]\d.\d\d\d).jpg");
                Match match = regex.Match(fileName);
                if (match.Success)
                {
                    this.FileName = fileName;
                    this.Time = DateTime.ParseExact(match.Groups[2].Value, "yyyy-MM-dd HH-mm-ss.fff", null);
                    this.Source = match.Groups[1].Value;
                    this.Trigger = null;
                }
                else
                {
                    // Second form: "yyyyMMdd-HHmmssfff-<feed>.jpg", with milliseconds in the date
                    // part.
                    regex = new Regex(@"(\d\d\d\d[0-1]\d[0-3]\d-[0-2]\d[0-6]\d[0-6]\d\d\d\d)-(.*)\.jpg");
                    match = regex.Match(fileName);
                    if (match.Success)
                    {
                        this.FileName = fileName;
                        this.Time = DateTime.ParseExact(match.Groups[1].Value, "yyyyMMdd-HHmmssfff", null);
                        this.Source = match.Groups[2].Value;
                        this.Trigger = null;
                    }
                    else
                    {
                        // Third form: fourteen digits "yyyyMMddHHmmss", one separator character,
                        // then the feed name.
                        regex = new Regex(@"(\d\d\d\d[0-1]\d[0-3]\d[0-2]\d[0-6]\d[0-6]\d)(.)(.*)\.jpg");
                        match = regex.Match(fileName);
                        if (!match.Success)
                        {
                            throw new FormatException("The file name does not match any expected pattern.");
                        }
                        this.FileName = fileName;
                        this.Time = DateTime.ParseExact(match.Groups[1].Value, "yyyyMMddHHmmss", null);
                        this.Source = match.Groups[3].Value;
                        this.Trigger = null;
                        // A digit separator adds 0 to 9 milliseconds; any other character adds its
                        // code distance from 'W', so 'X' adds 1 and 'V' subtracts 1.
                        if (Regex.Match(match.Groups[2].Value, "[0-9]").Success)
                        {
                            this.Time = this.Time.AddMilliseconds((double) int.Parse(match.Groups[2].Value));
                        }
                        else
                        {
                            char ch = match.Groups[2].Value[0];
                            this.Time = this.Time.AddMilliseconds((double) (ch - 'W'));
                        }
                    }
                }
            }

            public static Page.ImageInfo Parse(string fileName)
            {
                return new Page.ImageInfo(fileName);
            }

            /// <summary>
            /// Catches every exception, not only FormatException; the regexes accept values such as
            /// month 19 that ParseExact then rejects, and those names also return false and are
            /// skipped.
            /// </summary>
            public static bool TryParse(string fileName, out Page.ImageInfo fileInfo)
            {
                try
                {
                    fileInfo = new Page.ImageInfo(fileName);
                    return true;
                }
                catch (Exception)
                {
                    fileInfo = null;
                    return false;
                }
            }
        }
    }
}
