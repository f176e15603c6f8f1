using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

using dorraNo.IO;

namespace dorraNo.iDomain
{
    /// <summary>
    /// The default interface into a list of devices. 
    /// </summary>
    [Guid("01ef1215-cfb7-405d-b20c-d55b6cb8f80a")]
    [ComVisible(true)]
    public interface _Devices
    {
        /// <summary>
        /// How many devices available.
        /// </summary>
        [DispId(1)]
        int Count
        {
            // These DispIds form the COM contract that late-bound clients call by number, so they
            // must not be renumbered.
            get;
        }

        /// <summary>
        /// Check if a specific device is available.
        /// </summary>
        /// <param name="id">Device identifier to check.</param>
        /// <returns>True if device is available.</returns>
        [DispId(2)]
        bool Exists(string id);

        /// <summary>
        /// Get a device for by its unique identifier.
        /// </summary>
        [DispId(0)]
        IDevice this[string id]
        {
            // DispId 0 makes this the default member, so a script client can write devices("id")
            // without naming the indexer.
            get;
        }

        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, which lets COM clients iterate the collection with For
        /// Each.
        /// </summary>
        [DispId(-4)]
        IEnumerator GetEnumerator();

        [DispId(5)]
        void Dispose();
    }
}
