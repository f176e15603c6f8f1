/*
 * Checks that an auto-reset WaitableTimer set by Change(due, -1) signals once and not again. It
 * also checks that a later Change replaces a pending one: the 5000 ms due time is dropped for 50
 * ms.
 */
using System;
using System.Threading;
using dorraNo.Utils;
using Xunit;

namespace dorraNo.Tests
{
	public class WaitableTimerTests
	{
		[Fact]
		public void SignalsOncePerChangeAndANewChangeReplacesThePendingOne()
		{
			using (WaitableTimer timer = new WaitableTimer(EventResetMode.AutoReset))
			{
				timer.Change(50, -1);
				Assert.Equal(0, WaitHandle.WaitAny(new WaitHandle[] { timer }, 2000));
				Assert.Equal(WaitHandle.WaitTimeout, WaitHandle.WaitAny(new WaitHandle[] { timer }, 200));

				timer.Change(5000, -1);
				timer.Change(50, -1);
				Assert.Equal(0, WaitHandle.WaitAny(new WaitHandle[] { timer }, 2000));
			}
		}
	}
}
