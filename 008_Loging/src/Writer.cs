/*
 * Appends timestamped lines to a per-reference, per-day log file in the common application data
 * folder. toFile takes a lock, always logs the current threshold under reference "REF", then logs
 * the message only if its severity passes the threshold.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Loging
{
    public class Writer
    {
        /// <summary>
        /// Threshold set to 2 by the constructor; with 2, message severities 0 to 2 are written and
        /// 3 is dropped.
        /// </summary>
        public int severity { get; set; }
        public string reference { get; set; }      

        /// <summary>
        /// Serialises toFile calls on this instance only; calling LogEntry directly takes no lock.
        /// </summary>
        private object SpinLock = new object();

        public Writer(string reference_)
        {
            reference = reference_;
            severity = 2;

        }

        public void toFile(string text, string code, string source, int message_severity)
        {
            lock (SpinLock)
            {
                LogEntry("REF", "Severity: " + severity.ToString(), "105","");
                if (message_severity <= severity)
                {
                    LogEntry(reference, text, code, source);
                }
            }
        }

        public void LogEntry(string reference, string text, string code, string source)
        {
            string filePath;
            filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\i-Catcher Console\\Logs\\";
            Directory.CreateDirectory(filePath);

            // Each reference gets its own file per day, named from the reference and today's
            // yyMMdd date.
            filePath = filePath + "i-Catcher Console_" + reference + "-" + DateTime.Today.ToString("yyMMdd") + ".log";
            using (FileStream fs = new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            using (TextWriter tw = new StreamWriter(fs))
            {
                string co = "(" + code + ")";

                // Empty text writes a bare blank line, with no timestamp, source or code.
                if (text == String.Empty)
                {
                    tw.WriteLine();
                }
                else
                {
                    string temp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + source + "\t" + co + " " + text;
                    tw.WriteLine(temp);
                }
            }

            return;

        }
    }



}
