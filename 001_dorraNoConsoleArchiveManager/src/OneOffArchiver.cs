/*
 * Job with no dates: by default Archive just calls Delete and ignores the destination.
 */
using System;

namespace dorraNo.Console.ArchiveManager
{
  public abstract class OneOffArchiver : Archiver
  {
    public abstract void Delete();

    public virtual void Archive(String destination)
    {
      Delete();
    }
  }
}
