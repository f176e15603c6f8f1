/*
 * Holds alerts and sends them one at a time on a background thread. Add puts an alert into a
 * shared list. The worker polls that list every 10 ms and picks the first alert that is Ready, or
 * FailedRetrying with its retry time passed. It sends that alert and removes it unless a retry is
 * scheduled. Every access to the list locks the list itself, and enumeration works on a copy.
 * Setting Enabled starts or stops the worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using dorraNo.Utils;

namespace dorraNo.Console.Alert
{
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IQueue))]
  [Guid("64FB7653-69B0-44d2-BCEC-68540C625AD1")]
  public class Queue : IQueue
  {
    // Delays in seconds before each retry: 5 minutes, 25 minutes, 1.5 hours.
    int[] retryTimes = new int[] { 5 * 60, 25 * 60, 90 * 60 };

    /// <summary>
    /// This list is shared between the worker and callers, and every read or write of it locks on
    /// it.
    /// </summary>
    List<Alert> alerts = new List<Alert>();
    Thread queueThread;
    /// <summary>
    /// StopThread sets this to true, and the worker checks it after each pass to end its loop.
    /// </summary>
    bool exitThread;

    #region IQueue Members

    public bool Enabled
    {
      // Reads true only while a worker thread exists and is still alive, so it reads false once
      // StopThread clears the reference.
      get
      { return (queueThread == null ? false : queueThread.IsAlive != false); }
      set
      {
        // Setting the current value again does nothing, so a second worker is not started.
        if (value == Enabled)
          return;

        if (value == true)
          StartThread();
        else
          StopThread();
      }
    }

    private void StartThread()
    {
      queueThread = new Thread(queueThreadProc);
      // The flag is reset before Start because a true left over from an earlier stop would
      // otherwise end the new loop after one pass.
      exitThread = false;
      queueThread.Start();
    }

    private void StopThread()
    {
      exitThread = true;
      // Waits at most one second for the worker to finish its current pass, and drops the
      // reference whether or not the thread has exited.
      queueThread.Join(1000);
      queueThread = null;
    }

    private void queueThreadProc()
    {
      do
      {
        Alert alertToSend = null;
        lock (alerts)
        {
          // The scan runs in insertion order, so the earliest eligible alert goes first. A
          // FailedRetrying alert is eligible only once its RetryAfter, in UTC, lies in the past.
          foreach (Alert alert in alerts)
          {
            if (alert.Status == AlertQueueStatus.Ready)
            {
              alertToSend = alert;
              break;
            }
            
            if (alert.Status == AlertQueueStatus.FailedRetrying && alert.RetryAfter < DateTime.UtcNow)
            {
              alertToSend = alert;
              break;
            }
          }
        }

        if (alertToSend != null)
        {
          // The alert is marked Processing before sending, and Clear relies on this to leave the
          // alert being sent in the list.
          alertToSend.Status = AlertQueueStatus.Processing;
          Logging.LogEntry(string.Format("Processing alert: {1} (triggered {0:G})", alertToSend.Time, alertToSend.Description), LogFeatures.Alert, LogStatus.Info);

          try
          {
            alertToSend.SendAlert();
            alertToSend.Status = AlertQueueStatus.Processed;
            Logging.LogEntry(string.Format("Processed alert successfully"), LogFeatures.Alert, LogStatus.Info);
          }
          catch (AlertConfigurationException ex)
          {
            // A configuration error fails the alert at once, with no retries.
            alertToSend.Status = AlertQueueStatus.Failed;
            Logging.LogEntry(string.Format("Error processing alert: {0}", ex.Message), LogFeatures.Alert, LogStatus.Error);
          }
          catch (Exception ex)
          {
            // Any other exception counts as one failed attempt. With three delays, the first three
            // failures wait 300, 1500 and 5400 seconds. On the fourth failure SendAttempts is 4,
            // which is greater than 3, so the alert is marked Failed.
            alertToSend.SendAttempts++;
            if (alertToSend.SendAttempts > retryTimes.Length)
            {
              alertToSend.Status = AlertQueueStatus.Failed;
              Logging.LogEntry(string.Format("Error processing alert on final attempt: {0}", ex.Message), LogFeatures.Alert, LogStatus.Error);
            }
            else
            {
              // SendAttempts - 1 picks the delay: after the first failure SendAttempts is 1, so
              // the alert waits retryTimes[0], 300 seconds.
              alertToSend.RetryAfter = DateTime.UtcNow.AddSeconds(retryTimes[alertToSend.SendAttempts - 1]);
              alertToSend.Status = AlertQueueStatus.FailedRetrying;
              Logging.LogEntry(string.Format("Error processing alert: {0} (attempt {1})", ex.Message, alertToSend.SendAttempts), LogFeatures.Alert, LogStatus.Error);
            }
          }

          // Processed and Failed alerts leave the queue, while a FailedRetrying alert stays so
          // that a later pass can pick it up again.
          if (alertToSend.Status != AlertQueueStatus.FailedRetrying)
          {
            lock (alerts)
              alerts.Remove(alertToSend);
          }
        }

        // The 10 ms pause between passes keeps an empty or waiting queue from spinning the CPU.
        Thread.Sleep(10);
      }
      while (exitThread == false);
    }

    internal void Add(Alert alert)
    {
      lock (alerts)
      {
        // Add leaves the alert's status as it is, and the worker picks up only alerts that are
        // already Ready or FailedRetrying.
        alerts.Add(alert);
      }
    }

    public void Clear()
    {
      lock (alerts)
      {
        // Keeps only the alert in Processing, the one the worker is sending. All others are
        // dropped, including alerts waiting to retry.
        alerts.RemoveAll(alert => alert.Status != AlertQueueStatus.Processing);
      }
    }

    private List<Alert> CloneAlerts
    {
      get
      {
        List<Alert> alertsCopy;

        // The copy is taken under the lock so that callers can enumerate without holding the lock
        // while the worker adds or removes alerts.
        lock (alerts)
          alertsCopy = new List<Alert>(alerts);

        return alertsCopy;
      }
    }

    public int Count
    {
      get
      {
        int alertsCount;

        lock (alerts)
          alertsCount = alerts.Count;

        return alertsCount;
      }
    }

    #endregion

    /// <summary>
    /// All three enumerators walk a snapshot, so later additions and removals don't show. The alert
    /// objects in it are the same ones, and their status can still change.
    /// </summary>
    public IEnumerator<Alert> GetEnumerator()
    {
      return CloneAlerts.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return CloneAlerts.GetEnumerator();
    }

    System.Collections.IEnumerator IQueue.GetEnumerator()
    {
      return CloneAlerts.GetEnumerator();
    }
  }
}
