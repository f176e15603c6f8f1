/*
 * Cleans up daily log files whose names end with a space and a yyMMdd date before .log. GetDates
 * collects the distinct days present, sorted ascending. DeleteDate deletes the files for one day
 * and reports undeletable ones as errors.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace dorraNo.Console.ArchiveManager.Archivers
{
  public class LogFileArchiver : DatedArchiver
  {
    private DirectoryInfo logDirectory;
    
    public LogFileArchiver(String logPath)
    {
      logDirectory = new DirectoryInfo(logPath);
    }

    public override String Description
    {
      get
      {
        return "log files";
      }
    }

    public override DateTime[] GetDates()
    {
      if (!logDirectory.Exists)
        return new DateTime[0];

      List<DateTime> dates = new List<DateTime>();

      foreach (FileInfo file in logDirectory.GetFiles("* ??????.log"))
      {
        // The name needs at least a one-character prefix, a space and the ten-character yyMMdd.log
        // suffix. The six date digits start ten characters from the end.
        if (file.Name.Length >= 12)
        {
          DateTime temp;

          // Because the format provider is null, the current culture's calendar maps the two-digit
          // yy to a full year.
          if (DateTime.TryParseExact(file.Name.Substring(file.Name.Length - 10, 6), "yyMMdd", null, System.Globalization.DateTimeStyles.None, out temp) && !dates.Contains(temp))
            dates.Add(temp);
        }
      }

      dates.Sort();

      return dates.ToArray();
    }

    public override void DeleteDate(DateTime date)
    {
      if (!logDirectory.Exists)
        return;

      foreach (FileInfo file in logDirectory.GetFiles(String.Format("i?Catcher * {0:yyMMdd}.log", date)))
      {
        try
        {
          file.Delete();
        }
        catch (IOException ex)
        {
          UpdateStatus(String.Format("Unable to delete {0}: {1}", file.Name, ex.Message.TrimEnd(new Char[] { '\r', '\n', ' ' })), true);
        }
      }
    }
  }
}
