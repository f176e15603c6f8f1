/*
 * Archiver for data grouped by day. By default ArchiveDate ignores the destination and just
 * deletes that day, and CleanUp does nothing unless overridden.
 */
using System;

namespace dorraNo.Console.ArchiveManager
{
  public abstract class DatedArchiver : Archiver
  {
    public abstract DateTime[] GetDates();

    public abstract void DeleteDate(DateTime date);

    public virtual void ArchiveDate(DateTime date, String destination)
    {
      DeleteDate(date);
    }

    public virtual void CleanUp()
    {
    }
  }
}
