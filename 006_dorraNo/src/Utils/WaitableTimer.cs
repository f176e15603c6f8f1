using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace dorraNo.Utils {
	class WaitableTimer : WaitHandle {
		[DllImport("kernel32.dll")]
		protected static extern IntPtr CreateWaitableTimer(IntPtr lpTimerAttributes, bool bManualReset, string lpTimerName);

		[DllImport("kernel32.dll")]
		protected static extern bool SetWaitableTimer(IntPtr hTimer, [In] ref long pDueTime, int lPeriod, TimerAPCProcDelegate pfnCompletionRoutine, IntPtr lpArgToCompletionRoutine, bool fResume);

		[DllImport("kernel32.dll")]
		protected static extern bool CancelWaitableTimer(IntPtr hTimer);

		protected delegate void TimerAPCProcDelegate(IntPtr lpArgToCompletionRoutine, Int32 dwTimerLowValue, Int32 dwTimerHighValue);

		public WaitableTimer(EventResetMode mode) {
			// Auto-reset unless ManualReset is asked for; the kernel handle is owned by
			// SafeWaitHandle and closed with it.
			this.SafeWaitHandle = new SafeWaitHandle(CreateWaitableTimer(IntPtr.Zero, mode == EventResetMode.ManualReset, null), true);
		}

		/// <summary>
		/// dueTime is in milliseconds and period -1 means one-shot; uint can't be negative, so only
		/// the period check can throw.
		/// </summary>
		public void Change(uint dueTime, int period) {
			if (dueTime < 0) { throw new ArgumentOutOfRangeException("dueTime", dueTime, "dueTime must be a non negative value."); }
			if (period == -1) { period = 0; }
			if (period < 0) { throw new ArgumentOutOfRangeException("period", period, "period must be a positive value."); }
			// A negative due time is relative in 100 ns units: 30000 ms gives -300000000.
			long dueTime100ns = -((long)dueTime * 10000);
			SetWaitableTimer(this.SafeWaitHandle.DangerousGetHandle(), ref dueTime100ns, period, null, IntPtr.Zero, false);
		}
		public void Change(TimeSpan dueTime, TimeSpan period) {
			// Casts truncate fractions; a negative TimeSpan wraps when cast to uint.
			this.Change((uint)dueTime.TotalMilliseconds, (int)period.TotalMilliseconds);
		}
	}
}
