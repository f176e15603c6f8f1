using System;
using System.Collections.Generic;
using System.Threading;

namespace dorraNo.Console.ArchiveManager
{
/*
StatusUpdateDelegate allows an archiver to report its current action.
ContinueArchiveDelegate allows a client to cancel a running archive.
*/
public delegate void StatusUpdateDelegate(string message, bool error);
/// <summary>
/// By ref so a handler can set cancel; it starts as false on every check.
/// </summary>
public delegate void ContinueArchiveDelegate(ref bool cancel);

/*
ArchiveCompletedDelegate called when a thread performed each archiver successfully.
ArchiveFailedDelegate called if any archiver throws an Exception.
*/
public delegate void ArchiveCompletedDelegate();
public delegate void ArchiveFailedDelegate(System.Exception exception);

/*
ArchiveMethod describes the age and any destination archive directory.
*/
public class ArchiveMethod
{
	private DateTime archiveDate;
	private string destination;

	public ArchiveMethod(uint archiveAge)
	{
		// The cutoff is midnight today minus the age; for example, an age of 7 removes dates
		// before the start of the day a week ago.
		this.archiveDate = DateTime.Today.AddDays(-(long)archiveAge);
		this.destination = string.Empty;
	}

	public ArchiveMethod(uint archiveAge, string destination)
	{
		// Blank destinations are rejected so that HasDestination alone decides between moving and
		// deleting.
		if (string.IsNullOrEmpty(destination))
			throw new ArgumentException("The destination can not be blank.");
		this.archiveDate = DateTime.Today.AddDays(-(long)archiveAge);
		this.destination = destination;
	}

	public ArchiveMethod(DateTime archiveDate)
	{
		if (archiveDate > DateTime.Now)
			throw new ArgumentException("The archive date can not be in the future.");
		this.archiveDate = archiveDate;
		this.destination = string.Empty;
	}

	public ArchiveMethod(DateTime archiveDate, string destination)
	{
		if (archiveDate > DateTime.Now)
			throw new ArgumentException("The archive date can not be in the future.");
		if (string.IsNullOrEmpty(destination))
			throw new ArgumentException("The destination can not be blank.");
		this.archiveDate = archiveDate;
		this.destination = destination;
	}

	public DateTime ArchiveDate
	{
		get { return archiveDate; }
	}

	public string Destination
	{
		get { return destination; }
	}

	public bool HasDestination
	{
		get { return !string.IsNullOrEmpty(destination); }
	}
}

/*
Manager maintains a list of archivers that will be performed
during the archive process.
*/
public class Manager
{
	private List<Archiver> archivers = new List<Archiver>();
	/// <summary>
	/// Keyed by archiver instance, so adding the same archiver twice throws from Dictionary.Add.
	/// </summary>
	private Dictionary<Archiver, ArchiveMethod> methods = new Dictionary<Archiver, ArchiveMethod>();

	public void Add(Archiver item, ArchiveMethod method)
	{
		archivers.Add(item);
		methods.Add(item, method);
		item.StatusUpdate += UpdateStatus;
	}

	public void Add(IEnumerable<Archiver> items, ArchiveMethod method)
	{
		foreach(Archiver item in items)
		{
			archivers.Add(item);
			methods.Add(item, method);
			item.StatusUpdate += UpdateStatus;
		}
	}

	public event StatusUpdateDelegate StatusUpdate;

	protected void UpdateStatus(string message)
	{
		UpdateStatus(message, false);
	}

	/// <summary>
	/// In async runs the event is raised through Send on the caller's context, which blocks the
	/// worker until the handler returns.
	/// </summary>
	protected void UpdateStatus(string message, bool error)
	{
		UpdateStatusEventArgs args = new UpdateStatusEventArgs(message, error);
		if (mainContext != null)
		{
			mainContext.Send(UpdateStatusCallback, args);
		}
		else
		{
			UpdateStatusCallback(args);
		}
	}

	private class UpdateStatusEventArgs : EventArgs
	{
		public string Message;
		public bool Error;
		public UpdateStatusEventArgs(string message, bool error)
		{
			this.Message = message;
			this.Error = error;
		}
	}

	private void UpdateStatusCallback(object obj)
	{
		UpdateStatusEventArgs args = (UpdateStatusEventArgs)obj;
		if (StatusUpdate != null)
			StatusUpdate(args.Message, args.Error);
	}

	public event ContinueArchiveDelegate ArchiveContinue;

	/*
	Returns whether the archive should continue.
	*/
	private bool CheckContinue()
	{
		CheckContinueEventArgs args = new CheckContinueEventArgs();
		if (mainContext != null)
		{
			mainContext.Send(CheckContinueCallback, args);
		}
		else
		{
			CheckContinueCallback(args);
		}
		return !args.Cancel;
	}

	private class CheckContinueEventArgs
	{
		public bool Cancel = false;
	}

	private void CheckContinueCallback(object obj)
	{
		CheckContinueEventArgs args = (CheckContinueEventArgs)obj;
		if (ArchiveContinue != null)
		{
			// Without handlers Cancel stays false and the run continues.
			bool cancel = false;
			ArchiveContinue(ref cancel);
			args.Cancel = cancel;
		}
	}

	private SynchronizationContext mainContext;
	private Thread archiveThread;

	public void ArchiveAsync()
	{
		// Captured on the calling thread; it is null without a UI message loop, and then events
		// fire on the worker thread.
		mainContext = SynchronizationContext.Current;
		archiveThread = new Thread(ArchiveThreadStart);
		archiveThread.Start(ArchiveOrder.ArchiverFirst);
	}

	public void Archive()
	{
		foreach (Archiver item in archivers)
		{
			DatedArchiver datedArchiver = item as DatedArchiver;
			if (datedArchiver != null)
			{
				ArchiveMethod method = methods[item];
				DateTime archiveDate = method.ArchiveDate;
				UpdateStatus(string.Format("Archiving {0} older than {1:d}", item.Description, archiveDate));

				DateTime[] dates = datedArchiver.GetDates();
				// The folder is cleaned only when every date was handled and no cancel came.
				bool cleanup = true;
				foreach (DateTime date in dates)
				{
					if (date < archiveDate)
					{
						if (method.HasDestination)
						{
							datedArchiver.ArchiveDate(date, method.Destination);
						}
						else
						{
							datedArchiver.DeleteDate(date);
						}
					}
					else
					{
						// A newer date remains, so the cleanup must not run.
						cleanup = false;
					}
					if (!CheckContinue())
					{
						cleanup = false;
						break;
					}
				}

				if (cleanup)
				{
					datedArchiver.CleanUp();
				}
			}
			else
			{
				OneOffArchiver oneOff = item as OneOffArchiver;
				if (oneOff != null)
				{
					ArchiveMethod method = methods[item];
					UpdateStatus(string.Format("Archiving {0}", item.Description));
					oneOff.Delete();
				}
			}
			if (!CheckContinue())
			{
				break;
			}
		}
	}

	public void OldestFirstArchiveAsync()
	{
		mainContext = SynchronizationContext.Current;
		archiveThread = new Thread(ArchiveThreadStart);
		archiveThread.Start(ArchiveOrder.OldestFirst);
	}

	/// <summary>
	/// Unlike Archive, this ignores ArchiveDate, so every date found is archived or deleted until
	/// the run is cancelled. One-off archivers and CleanUp are never run here.
	/// </summary>
	public void OldestFirstArchive()
	{
		//Throughout the archive process, check whether user will to continue.

		//First get a list of all dates, without duplicates.
		List<DateTime> dates = new List<DateTime>();
		foreach (Archiver item in archivers)
		{
			DatedArchiver datedArchiver = item as DatedArchiver;
			if (datedArchiver != null)
			{
				foreach (DateTime date in datedArchiver.GetDates())
				{
					// List.Contains makes this O(n²) in the number of distinct dates.
					if (!dates.Contains(date))
					{
						dates.Add(date);
					}
				}
			}
			if (!CheckContinue())
			{
				break;
			}
		}

		//Sort the list.
		dates.Sort();

		//Archive each selected date for all archivers, oldest first.
		foreach (DateTime date in dates)
		{
			UpdateStatus(string.Format("Archiving some data from {0:d}", date));

			foreach (Archiver item in archivers)
			{
				DatedArchiver datedArchiver = item as DatedArchiver;
				if (datedArchiver != null)
				{
					ArchiveMethod method = methods[item];
					if (method.HasDestination)
					{
						datedArchiver.ArchiveDate(date, method.Destination);
					}
					else
					{
						datedArchiver.DeleteDate(date);
					}
				}
				if (!CheckContinue())
				{
					// This only leaves the archiver loop; the outer check sees the cancel again
					// and stops the date loop.
					break;
				}
			}
			if (!CheckContinue())
			{
				break;
			}
		}
	}

	/*
	The archive thread uses different methods to perform the archiving process, so
	its passed this enumeration constant to have it perform the right one.
	*/
	private enum ArchiveOrder
	{
		ArchiverFirst,
		OldestFirst
	}

	public event ArchiveCompletedDelegate ArchiveCompleted;

	public event ArchiveFailedDelegate ArchiveFailed;

	/// <summary>
	/// Any exception from an archiver ends the whole run and reports failure instead of completion.
	/// </summary>
	private void ArchiveThreadStart(object obj)
	{
		try
		{
			ArchiveOrder order = (ArchiveOrder)obj;
			switch (order)
			{
				case ArchiveOrder.ArchiverFirst:
					this.Archive();
					break;
				case ArchiveOrder.OldestFirst:
					this.OldestFirstArchive();
					break;
				default:
					//Quietly do nothing if no enumeration was involved.
					break;
			}
			// Update the UI thread with the CompletedEventHandler.
			if (mainContext != null)
			{
				mainContext.Send(ArchiveThreadCompleted, null);
			}
			else
			{
				ArchiveThreadCompleted(null);
			}
		}
		catch (Exception e)
		{
			// Update the UI thread with the exception message.
			if (mainContext != null)
			{
				mainContext.Send(ArchiveThreadFailed, e);
			}
			else
			{
				ArchiveThreadFailed(e);
			}
		}
	}

	private void ArchiveThreadCompleted(object obj)
	{
		// Code added to this method will be able to invoke members of the UI.
		if (ArchiveCompleted != null)
			ArchiveCompleted();
	}

	private void ArchiveThreadFailed(object obj)
	{
		// Code added to this method will be able to invoke members of the UI.
		if (ArchiveFailed != null)
			ArchiveFailed((Exception)obj);
	}
}
}
