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
			// Auto-reset unless ManualReset is asked for; the event's handle is this handle, so
			// WaitHandle.WaitAny waits on it, and the timer signals it when the due time passes.
			this.signal = new EventWaitHandle(false, mode);
			this.SafeWaitHandle = this.signal.SafeWaitHandle;
			this.timer = new Timer(state => this.signal.Set());
		}

		private readonly EventWaitHandle signal;
		private readonly Timer timer;

		/// <summary>
		/// dueTime is in milliseconds and period -1 means one-shot; uint can't be negative, so only
		/// the period check can throw.
		/// </summary>
		public void Change(uint dueTime, int period) {
			if (dueTime < 0) { throw new ArgumentOutOfRangeException("dueTime", dueTime, "dueTime must be a non negative value."); }
			if (period == -1) { period = 0; }
			if (period < 0) { throw new ArgumentOutOfRangeException("period", period, "period must be a positive value."); }
			// Period 0 signals once; a new Change replaces the pending due time and its signal.
			this.signal.Reset();
			this.timer.Change((long)dueTime, period == 0 ? Timeout.Infinite : period);
		}
		public void Change(TimeSpan dueTime, TimeSpan period) {
			// Casts truncate fractions; a negative TimeSpan wraps when cast to uint.
			this.Change((uint)dueTime.TotalMilliseconds, (int)period.TotalMilliseconds);
		}

		protected override void Dispose(bool explicitDisposing) {
			this.timer.Dispose();
			base.Dispose(explicitDisposing);
		}
	}
}
