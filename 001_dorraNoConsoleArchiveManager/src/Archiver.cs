/*
 * Base for cleanup jobs, giving each a description and a StatusUpdate event that subclasses raise
 * through UpdateStatus to report progress or errors.
 */
using System;
using System.Diagnostics;

namespace dorraNo.Console.ArchiveManager
{
  public abstract class Archiver
  {
    public abstract string Description { get; }

    public event StatusUpdateDelegate StatusUpdate;

    protected void UpdateStatus(string message)
    {
      UpdateStatus(message, false);
    }

    protected void UpdateStatus(string message, bool error)
    {
      if (StatusUpdate != null)
        StatusUpdate(message, error);
    }

    /// <summary>
    /// Calls to this method are dropped from builds without the DEBUG symbol.
    /// </summary>
    [Conditional("DEBUG")]
    protected void VerboseStatus(string message)
    {
      UpdateStatus("Debug: " + message);
    }
  }
}
