/*
 * Deletes stored alerts grouped by the day held in the first twelve characters of their names,
 * read as yyMMddHHmmss. GetDates reduces each timestamp to its date, so several alerts on one day
 * give one entry. DeleteDate removes every file of that day along with any image folders beside
 * it, reporting failures and moving on.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace dorraNo.Console.ArchiveManager
{
  public class OldAlertArchiver : DatedArchiver
  {
    private DirectoryInfo historyDirectory;
    
    public OldAlertArchiver(String historyPath)
    {
      historyDirectory = new DirectoryInfo(historyPath);
    }

    public override String Description
    {
      get
      {
        return "unprocessed alerts";
      }
    }

    public override DateTime[] GetDates()
    {
      if (!historyDirectory.Exists)
        return new DateTime[0];

      List<DateTime> dates = new List<DateTime>();

      foreach (FileInfo file in historyDirectory.GetFiles("????????????*.*"))
      {
        if (file.Name.Length >= 15)
        {
          DateTime temp;

          if (DateTime.TryParseExact(file.Name.Substring(0, 12), "yyMMddHHmmss", null, System.Globalization.DateTimeStyles.None, out temp))
          {
            // Drops the time, so alerts at 08:15 and 17:40 on the same day count once.
            temp = temp.Date;

            if (!dates.Contains(temp))
              dates.Add(temp);
          }
        }
      }

      dates.Sort();

      return dates.ToArray();
    }

    public override void DeleteDate(DateTime date)
    {
      if (!historyDirectory.Exists)
        return;

      DirectoryInfo imagesDirectory;

      // Six wildcards stand for the HHmmss part, so every time on that day matches.
      foreach (FileInfo file in historyDirectory.GetFiles(String.Format("{0:yyMMdd}??????*.*", date)))
      {
        try
        {
          // .history.images extension.
          imagesDirectory = new DirectoryInfo(file.FullName + ".images");

          if (imagesDirectory.Exists)
          {
            foreach (FileInfo imageFile in imagesDirectory.GetFiles())
              imageFile.Delete();

            imagesDirectory.Delete();
          }
          
          // .images extension.
          imagesDirectory = new DirectoryInfo(Path.ChangeExtension(file.FullName, "images"));

          if (imagesDirectory.Exists)
          {
            foreach (FileInfo imageFile in imagesDirectory.GetFiles())
              imageFile.Delete();

            imagesDirectory.Delete();
          }

          // Image folders go first, so the alert file is removed only after they are gone. An
          // IOException at any step skips the rest of this alert, and other exception types are
          // not caught here.
          file.Delete();
        }
        catch (IOException ex)
        {
          UpdateStatus(String.Format("Unable to delete old alert {0}: {1}", file.Name, ex.Message.TrimEnd(new Char[] { '\r', '\n', ' ' })), true);
        }
      }
    }
  }
}
