/*
 * Handles event files named only by their day, yyyy-MM-dd.csv, in one directory. GetDates returns
 * the distinct days found, sorted. DeleteDate removes that day's single file if it exists and
 * reports an IOException as an error status rather than throwing.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace dorraNo.Console.ArchiveManager.Archivers
{
  public class EventArchiver : DatedArchiver
  {
    private DirectoryInfo eventsDirectory;
    
    public EventArchiver(String eventsPath)
    {
      eventsDirectory = new DirectoryInfo(eventsPath);
    }

    public override String Description
    {
      get
      {
        return "events";
      }
    }

    public override DateTime[] GetDates()
    {
      if (!eventsDirectory.Exists)
        return new DateTime[0];

      List<DateTime> dates = new List<DateTime>();

      foreach (FileInfo file in eventsDirectory.GetFiles("????-??-??.csv"))
      {
        // Only a bare date name is accepted, so the substring below starts at 0 and takes the ten
        // date characters.
        if (file.Name.Length == 14)
        {
          DateTime temp;

          if (DateTime.TryParseExact(file.Name.Substring(file.Name.Length - 14, 10), "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out temp) && !dates.Contains(temp))
            dates.Add(temp);
        }
      }

      dates.Sort();

      return dates.ToArray();
    }

    public override void DeleteDate(DateTime date)
    {
      if (!eventsDirectory.Exists)
        return;

      // The path is built straight from the date rather than searched for, since this naming
      // allows at most one file per day.
      FileInfo eventFile = new FileInfo(Path.Combine(eventsDirectory.FullName, String.Format("{0:yyyy-MM-dd}.csv", date)));

      if (eventFile.Exists)
      {
        try
        {
          eventFile.Delete();
        }
        catch (IOException ex)
        {
          UpdateStatus(String.Format("Unable to delete events from {0:d}: {1}", date, ex.Message.TrimEnd(new Char[] { '\r', '\n', ' ' })), true);
        }
      }
    }
  }
}
