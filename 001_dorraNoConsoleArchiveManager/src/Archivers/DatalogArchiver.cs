/*
 * Finds and deletes daily CSV data logs whose names end in a space and a yyyy-MM-dd date. GetDates
 * lists each distinct day present, sorted ascending. DeleteDate removes every file for one such
 * day and reports files it cannot delete instead of stopping.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace dorraNo.Console.ArchiveManager.Archivers
{
  public class DatalogArchiver : DatedArchiver
  {
    private DirectoryInfo datalogDirectory;
    
    public DatalogArchiver(String datalogPath)
    {
      datalogDirectory = new DirectoryInfo(datalogPath);
    }

    public override String Description
    {
      get
      {
        return "data logs";
      }
    }

    public override DateTime[] GetDates()
    {
      if (!datalogDirectory.Exists)
        return new DateTime[0];

      List<DateTime> dates = new List<DateTime>();

      foreach (FileInfo file in datalogDirectory.GetFiles("* ????-??-??.csv"))
      {
        // The name needs at least one character, a space and the 14-character date-plus-extension
        // suffix. The substring starts 14 from the end, so a 20-character name yields characters 6
        // to 15.
        if (file.Name.Length >= 16)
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
      if (!datalogDirectory.Exists)
        return;

      foreach (FileInfo file in datalogDirectory.GetFiles(String.Format("* {0:yyyy-MM-dd}.csv", date)))
      {
        try
        {
          file.Delete();
        }
        catch (IOException ex)
        {
          UpdateStatus(String.Format("Unable to delete data log {0}: {1}", file.Name, ex.Message.TrimEnd(new Char[] { '\r', '\n', ' ' })), true);
        }
      }
    }
  }
}
