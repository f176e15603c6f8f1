using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

namespace dorraNo.iDomain
{
    /// <summary>
    /// The default interface into a list of feeds. 
    /// </summary>
    [Guid("294334DC-37AF-4106-AFA8-577747BFB8A2")]
    [ComVisible(true)]
    public interface _Feeds
    {
        /// <summary>
        /// How many Feeds available.
        /// </summary>
        [DispId(1)]
        int Count
        {
            // These DispIds form the COM contract that late-bound clients call by number, so they
            // must not be renumbered.
            get;
        }

        /// <summary>
        /// Check for existence of specific feed.
        /// </summary>
        [DispId(2)]
        bool Exists(string id);

        /// <summary>
        /// Get a feed for by its unique identifier.
        /// </summary>
        [DispId(0)]
        Feed this[string id]
        {
            // DispId 0 is the default member, so a script client can index the feeds directly with
            // an id.
            get;
        }

        /// <summary>
        /// DispId -4 is DISPID_NEWENUM, which lets COM clients iterate the feeds with For Each.
        /// </summary>
        [DispId(-4)]
        IEnumerator GetEnumerator();

        [DispId(5)]
        void Dispose();
    }
}
