/*
 * Archives or deletes the per-day content of one feed history folder, where each day is either a
 * subfolder named yyyyMMdd or files in the Videos subfolder whose names start with that date.
 * GetHistoryArchivers creates one archiver per feed folder. Each archiver takes its display name
 * from the [Feed] Name entry of feedinfo.dat. GetDates lists the days found, and ArchiveDate or
 * DeleteDate then processes one day at a time through ArchiveClassic and ArchiveVideos. CleanUp
 * removes what is left of the feed folder once its days have been handled, and reports an I/O
 * failure through UpdateStatus instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace dorraNo.Console.ArchiveManager.Archivers
{
    public class FeedDirectoryArchiver : DatedArchiver
    {
        /// <summary>
        /// The feed folder is the feed ID joined under the history root, so the ID passed in is the
        /// folder name and is later reused as the subfolder name at the destination.
        /// </summary>
        public FeedDirectoryArchiver(string historyPath, string feedID) : this(Path.Combine(historyPath, feedID))
        { }

        public FeedDirectoryArchiver(string feedHistoryPath)
        {
            this.feedHistoryDirectory = new DirectoryInfo(feedHistoryPath);
            this.feedVideosDirectory = new DirectoryInfo(Path.Combine(feedHistoryPath, "Videos"));
            // The ID is taken from the last path segment, so both constructors end up with the
            // same ID for the same folder.
            this.feedID = Path.GetFileName(this.feedHistoryDirectory.FullName);

            uint x = 1024;
            StringBuilder name = new StringBuilder((int)x);
            // A buffer of 1024 allows at most 1023 characters of name, and a missing file, section
            // or key yields the empty default.
            x = GetPrivateProfileString("Feed", "Name", string.Empty, name, x, Path.Combine(feedHistoryPath, "feedinfo.dat"));
            // Cuts the builder to the character count that the lookup reports.
            name.Length = (int)x;
            this.feedName = name.ToString();

            // An empty or absent Name entry falls back to the folder name, so Description and
            // status messages always have something to show.
            if (string.IsNullOrEmpty(this.feedName))
            {
                this.feedName = this.feedID;
            }
        }

        public override string Description
        {
            get { return string.Format("feed history for {0}", this.feedName); }
        }

        public override DateTime[] GetDates()
        {
            List<DateTime> dates = new List<DateTime>();
            DateTime date;
            if (this.feedHistoryDirectory.Exists)
            {
                // The wildcard only narrows the listing, and the length check below keeps just
                // names of exactly eight characters.
                foreach (DirectoryInfo directory in this.feedHistoryDirectory.GetDirectories("????????"))
                {
                    // TryParseExact rejects names that are not a real date, such as 19991301 with
                    // month 13, so stray folders are ignored.
                    if ((directory.Name.Length == 8) && DateTime.TryParseExact(directory.Name, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                    {
                        // A day can appear both as a folder and as video files, so duplicates are
                        // dropped to report each day once.
                        if (!dates.Contains(date))
                        {
                            dates.Add(date);
                        }
                    }
                }

                // Videos are looked for only when the feed folder itself exists.
                if (this.feedVideosDirectory.Exists)
                {
                    foreach (FileInfo file in this.feedVideosDirectory.GetFiles("????????.*"))
                    {
                        // Only the first eight characters of a video file name carry the date, and
                        // anything after them, such as an extension or a suffix, is ignored.
                        if ((file.Name.Length >= 8) && DateTime.TryParseExact(file.Name.Substring(0, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out date))
                        {
                            if (!dates.Contains(date))
                            {
                                dates.Add(date);
                            }
                        }
                    }
                }
            }

            // Sorting gives callers the days in ascending order whatever order the directory
            // listings returned.
            dates.Sort();
            return dates.ToArray();
        }

        public override void DeleteDate(DateTime date)
        {
            // An empty destination is the signal that ArchiveClassic and ArchiveVideos use to
            // delete files instead of moving them.
            ArchiveDate(date, string.Empty);
        }

        public override void ArchiveDate(DateTime date, string destination)
        {
            if (string.IsNullOrEmpty(destination))
            {
                UpdateStatus(string.Format("Removing {0}, {1:d}", this.feedName, date));
            }
            else
            {
                UpdateStatus(string.Format("Moving {0}, {1:d}", this.feedName, date));
            }

            if (!string.IsNullOrEmpty(destination))
            {
                // Files are placed under a subfolder named by the feed ID, so several feeds can
                // share one destination root.
                destination = Path.Combine(destination, this.feedID);
                DirectoryInfo destinationDirectory = new DirectoryInfo(destination);
                destinationDirectory.Create();
                string source = Path.Combine(this.feedHistoryDirectory.FullName, "Desktop.ini");

                if (File.Exists(source))
                {
                    // The folder customization file is copied over any existing one.
                    File.Copy(source, Path.Combine(destination, "Desktop.ini"), true);
                    // Explorer only applies a Desktop.ini to a folder that has the read-only or
                    // system attribute, so the flag is set on the destination folder.
                    destinationDirectory.Attributes |= FileAttributes.ReadOnly;
                }

                source = Path.Combine(this.feedHistoryDirectory.FullName, "feedinfo.dat");

                if (File.Exists(source))
                {
                    // Copying feedinfo.dat keeps the display name readable from the archived
                    // folder.
                    File.Copy(source, Path.Combine(destination, "feedinfo.dat"), true);
                }
            }

            // The day folder and the video files are handled independently, so a day present in
            // only one of them still gets processed.
            if (Directory.Exists(Path.Combine(this.feedHistoryDirectory.FullName, date.ToString("yyyyMMdd"))))
            {
                ArchiveClassic(date, destination);
            }

            if (this.feedVideosDirectory.Exists)
            {
                ArchiveVideos(date, destination);
            }
        }

        private void ArchiveClassic(DateTime date, string destinationPath)
        {
            bool archive = !string.IsNullOrEmpty(destinationPath);
            DirectoryInfo source = new DirectoryInfo(Path.Combine(this.feedHistoryDirectory.FullName, date.ToString("yyyyMMdd")));
            DirectoryInfo destination = null;

            if (archive)
            {
                destination = new DirectoryInfo(Path.Combine(destinationPath, date.ToString("yyyyMMdd")));
            }

            bool sameVolume = false;
            if (archive)
            {
                // Drive roots are compared case-insensitively. On the same volume a rename is
                // enough, while across volumes each file is copied and then deleted.
                sameVolume = string.Compare(source.Root.FullName, destination.Root.FullName, true) == 0;

                if (!destination.Exists)
                {
                    destination.Create();
                }
            }

            try
            {
                // GetFiles returns arrays that are filled before iteration, so moving or deleting
                // files during the loop does not disturb the enumeration.
                foreach (FileInfo file in GetClassicFiles(source))
                {
                    if (!archive)
                    {
                        file.Delete();
                        continue;
                    }

                    if (sameVolume)
                    {
                        file.MoveTo(Path.Combine(destination.FullName, file.Name));
                    }
                    else
                    {
                        Copier.Copy(file.FullName, Path.Combine(destination.FullName, file.Name));
                        file.Delete();
                    }
                }

                // Thumbnail cache and browser index files are deleted rather than archived, even
                // when a destination is given.
                foreach (FileInfo file in GetClassicFilesGarbage(source))
                {
                    file.Delete();
                }

                // Delete without recursion fails if anything else remains in the day folder. The
                // IOException is caught below, and the files already moved stay moved.
                source.Delete();
            }
            catch (IOException e)
            {
                UpdateStatus(string.Format("Unable to archive the classic feed history for {0}, {1:d}: {2}", this.feedName, date, e.Message.TrimEnd('\r', '\n', ' ')), true);
            }
        }

        private IEnumerable<FileInfo> GetClassicFiles(DirectoryInfo source)
        {
            FileInfo image;
            FileInfo invalid;
            FileInfo index;

            // Images come first, then images marked .jpg.invalid, and index.dat last, if it
            // exists.
            foreach (FileInfo file in source.GetFiles("*.jpg"))
            {
                image = file;
                yield return image;
            }

            foreach (FileInfo file in source.GetFiles("*.jpg.invalid"))
            {
                invalid = file;
                yield return invalid;
            }

            index = new FileInfo(Path.Combine(source.FullName, "index.dat"));
            if (index.Exists)
            {
                yield return index;
            }
        }

        private IEnumerable<FileInfo> GetClassicFilesGarbage(DirectoryInfo source)
        {
            string[] garbage = new string[] { "thumbs.db", "pspbrwse.jbf" };

            foreach (string name in garbage)
            {
                FileInfo file = new FileInfo(Path.Combine(source.FullName, name));

                if (file.Exists)
                {
                    yield return file;
                }
            }
        }

        private void ArchiveVideos(DateTime date, string destinationPath)
        {
            // All video files sit in one shared folder, so only the files for this date are picked
            // out, and the folder itself is left for CleanUp.
            DirectoryInfo source = this.feedVideosDirectory;
            bool archive = !string.IsNullOrEmpty(destinationPath);
            DirectoryInfo destination = null;

            if (archive)
            {
                // Videos go into a Videos subfolder under the feed's destination folder, which
                // mirrors the source layout.
                destination = new DirectoryInfo(Path.Combine(destinationPath, "Videos"));
            }

            bool sameVolume = false;
            if (archive)
            {
                sameVolume = string.Compare(source.Root.FullName, destination.Root.FullName, true) == 0;

                if (!destination.Exists)
                {
                    destination.Create();
                }
            }

            try
            {
                foreach (FileInfo file in this.GetVideoFiles(source, date))
                {
                    if (!archive)
                    {
                        file.Delete();
                        continue;
                    }

                    if (sameVolume)
                    {
                        file.MoveTo(Path.Combine(destination.FullName, file.Name));
                    }
                    else
                    {
                        Copier.Copy(file.FullName, Path.Combine(destination.FullName, file.Name));
                        file.Delete();
                    }
                }
            }
            catch (IOException e)
            {
                UpdateStatus(string.Format("Unable to archive the feed history for {0}, {1:d}: {2}", this.feedName, date, e.Message.TrimEnd('\r', '\n', ' ')), true);
            }
        }

        private IEnumerable<FileInfo> GetVideoFiles(DirectoryInfo source, DateTime date)
        {
            FileInfo video;
            // The pattern is the eight-digit date followed by a dot and any extension, so files
            // whose ninth character is not a dot are not matched here even though GetDates counts
            // them.
            foreach (FileInfo file in source.GetFiles(string.Format("{0:yyyyMMdd}.*", date)))
            {
                video = file;
                yield return video;
            }
        }

        public override void CleanUp()
        {
            UpdateStatus(string.Format("Removing {0}", this.feedName));

            try
            {
                // The Videos folder is emptied of its bookkeeping files and removed first, because
                // the feed folder cannot be deleted while it still contains it.
                if (this.feedVideosDirectory.Exists)
                {
                    foreach (FileInfo file in GetGeneralGarbage(this.feedVideosDirectory))
                    {
                        file.Delete();
                    }

                    this.feedVideosDirectory.Delete();
                }

                foreach (FileInfo file in GetGeneralGarbage(this.feedHistoryDirectory))
                {
                    file.Delete();
                }

                // Clearing the attributes removes the read-only flag that ArchiveDate may set on a
                // feed folder, because a read-only directory cannot be deleted.
                this.feedHistoryDirectory.Attributes = FileAttributes.Normal;
                // This is a non-recursive delete, so it fails while any day folder or other file
                // remains. In that case an error status is reported instead.
                this.feedHistoryDirectory.Delete();
            }
            catch (IOException e)
            {
                UpdateStatus(string.Format("Unable to clean up the feed history for {0}: {1}", this.feedName, e.Message.TrimEnd('\r', '\n', ' ')), true);
            }
        }

        private IEnumerable<FileInfo> GetGeneralGarbage(DirectoryInfo source)
        {
            // Unlike the day-folder garbage, this list includes feedinfo.dat and Desktop.ini,
            // since those are only removed once the feed folder itself is deleted.
            string[] garbage = new string[] { "thumbs.db", "feedinfo.dat", "Desktop.ini" };

            foreach (string name in garbage)
            {
                FileInfo file = new FileInfo(Path.Combine(source.FullName, name));

                if (file.Exists)
                {
                    yield return file;
                }
            }
        }

        public static IEnumerable<Archiver> GetHistoryArchivers(string historyPath)
        {
            DirectoryInfo history = new DirectoryInfo(historyPath);

            if (history.Exists)
            {
                DirectoryInfo feed;
                // Archivers are yielded lazily, so each feed folder's feedinfo.dat is read only as
                // the caller reaches it.
                foreach (DirectoryInfo directory in history.GetDirectories())
                {
                    feed = directory;
                    // System and recycle-bin folders and any folder ending in .images are skipped.
                    // The length check keeps Substring in range and means a folder named exactly
                    // .images is not skipped.
                    if (feed.Name.Equals("System Volume Information", StringComparison.InvariantCultureIgnoreCase) ||
                        feed.Name.Equals("Recycler", StringComparison.InvariantCultureIgnoreCase) ||
                        feed.Name.Equals("Recovery", StringComparison.InvariantCultureIgnoreCase) ||
                        feed.Name.Equals("$Recycle.Bin", StringComparison.InvariantCultureIgnoreCase) ||
                        ((feed.Name.Length > 7) && feed.Name.Substring(feed.Name.Length - 7).Equals(".images", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        continue;
                    }

                    yield return new FeedDirectoryArchiver(historyPath, feed.Name);
                }
            }
        }

        private string feedID = string.Empty;
        private string feedName = string.Empty;
        private DirectoryInfo feedHistoryDirectory;
        private DirectoryInfo feedVideosDirectory;

        /// <summary>
        /// Managed body of the kernel32 call, which Mono lacks: copies the value of lpKeyName under
        /// [lpAppName] in the INI file (or lpDefault) into lpReturnedString, cut to nSize - 1
        /// characters, and returns the count of characters copied.
        /// </summary>
        static uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, uint nSize, string lpFileName)
        {
            string value = lpDefault;
            string section = null;
            // A missing file is treated as having no lines, so the default is returned.
            foreach (string line in File.Exists(lpFileName) ? File.ReadAllLines(lpFileName) : new string[0])
            {
                // Lines are trimmed first, so indented headers and keys still match.
                string text = line.Trim();
                int equals = text.IndexOf('=');
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    // Keys are only matched after a section header has been seen, because section
                    // starts as null.
                    section = text.Substring(1, text.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(section, lpAppName, StringComparison.OrdinalIgnoreCase) && string.Equals(text.Substring(0, equals).Trim(), lpKeyName, StringComparison.OrdinalIgnoreCase))
                {
                    // The first matching key wins. For the line "Name =  Evening News ", the key
                    // and value are trimmed and the result is "Evening News".
                    value = text.Substring(equals + 1).Trim();
                    break;
                }
            }
            // The value is capped at nSize - 1 characters. For example, with nSize 1024 a
            // 2000-character value keeps its first 1023 characters.
            value = value.Substring(0, Math.Min(value.Length, (int)nSize - 1));
            // The builder is cleared before the value is appended, so whatever it held before is
            // discarded.
            lpReturnedString.Length = 0;
            lpReturnedString.Append(value);
            return (uint)value.Length;
        }
    }
}
