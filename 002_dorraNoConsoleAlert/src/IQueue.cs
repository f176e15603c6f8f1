/*
 * Declares the COM-visible alert queue, which can be switched on, counted, cleared and enumerated.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;

namespace dorraNo.Console.Alert
{
  [ComVisible(true)]
  [Guid("F993B0C5-A68C-4877-B796-CAB85B7777C9")]
  public interface IQueue : System.Collections.Generic.IEnumerable<Alert>
  {
    [DispId(1)]
    bool Enabled { get; set; }

    [DispId(2)]
    int Count { get; }

    [DispId(3)]
    void Clear();

    /// <summary>
    /// DispId -4 is the standard COM new-enumerator ID, so script clients can use For Each over the
    /// queue.
    /// </summary>
    [DispId(-4)]
    new IEnumerator GetEnumerator();
  }
}
