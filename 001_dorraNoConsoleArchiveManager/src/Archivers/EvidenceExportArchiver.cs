/*
 * Removes export folders whose last write time is more than 24 hours before now, one folder at a
 * time. For each folder, the Images subfolder is emptied and removed, then Video.avi, then the
 * folder itself. A failure is reported and the next folder is tried.
 */
using System;
using System.IO;

namespace dorraNo.Console.ArchiveManager.Archivers
{
  public class EvidenceExportArchiver : OneOffArchiver
  {
    private DirectoryInfo exportDirectory;

    public EvidenceExportArchiver(String exportPath)
    {
      exportDirectory = new DirectoryInfo(exportPath);
    }

    public override String Description
    {
      get
      {
        return "temporary evidence exports older than 24 hours";
      }
    }

    public override void Delete()
    {
      if (!exportDirectory.Exists)
        return;

      // Uses the local clock: a run at 10:00 deletes folders last written before 10:00 on the
      // previous day.
      DateTime threshold = DateTime.Now.AddHours(-24);

      DirectoryInfo directory;

      foreach (DirectoryInfo file in exportDirectory.GetDirectories())
      {
        if (file.LastWriteTime < threshold)
        {
          try
          {
            directory = new DirectoryInfo(Path.Combine(file.FullName, "Images"));

            if (directory.Exists)
            {
              foreach (FileInfo image in directory.GetFiles())
                image.Delete();
              
              directory.Delete();
            }

            foreach (FileInfo video in file.GetFiles("Video.avi"))
              video.Delete();

            // This delete is non-recursive, so any other leftover file makes it throw and the
            // folder is reported.
            file.Delete();
          }
          catch (IOException ex)
          {
            UpdateStatus(String.Format("Unable to delete the evidence export {0}: {1}", file.Name, ex.Message.TrimEnd(new Char[] { '\r', '\n', ' ' })), true);
          }
        }
      }
    }
  }
}
