using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace dorraNo.Console.ArchiveManager
{
/*
Copier provides several file copy methods that allow the specification
of a copy rate.
*/
static class Copier
{
	public const int MaximumRate = 0;
	public static int Rate = MaximumRate;

	public static void Copy(string source, string destination)
	{
		Copy(source, destination, Rate);
	}

	public static void Copy(string source, string destination, int rate)
	{
		byte[] buffer = new byte[1024 * 1024];
		Stopwatch timer = new Stopwatch();
		long lastReset = 0;
		int copyCount = 0;
		int extraCount = 0;
		// Stays at most 1 MB, the buffer size, so a read never overruns the buffer.
		int chunkSize = 1024 * 1024; //Start at the maximum chunk size.
		FileStream inputStream = null;
		FileStream outputStream = null;
		try
		{
			inputStream = new FileStream(source, FileMode.Open);
			outputStream = new FileStream(destination, FileMode.Create);
			timer.Start();
			while (true)
			{
				int throttle = 1024 * 1024;
				// Rate is a byte budget per second. For example, with rate 500000 the copy stops
				// for the second once copyCount reaches 500000.
				if (rate > 0)  //If its 0, no throttle needed.
				{
					/*
					Manage the rate.
					1) If the timer exceeds a second, reset the copy count.
					2) If we havent copied much, increase the chunk size.
					3) If we have copied lots, decrease the chunk size.
					4) Remember to reset the chunk size counters at least.
					*/
					if ((timer.ElapsedMilliseconds - lastReset) > 1000)
					{
						//Reset the count and timer.
						lastReset = timer.ElapsedMilliseconds;
						copyCount = 0;
						//Adjust the chunk size has needed
						if (extraCount < 5)
						{
							// The chunk grows by 512 bytes after a second with fewer than 5 waits
							// and shrinks by 512 after more than 10, but never drops below 512
							// bytes.
							chunkSize += 512;
							if (chunkSize > (1024 * 1024))
								chunkSize = (1024 * 1024);
						}
						else if (extraCount > 10)
						{
							chunkSize -= 512;
							if (chunkSize <= 0)
								chunkSize = 512;
						}
						extraCount = 0;
					}
					//Compute how much we can do.
					throttle = Math.Min(chunkSize, rate - copyCount);
				}
				//See if we should copy the chunk.
				if (throttle <= 0)
				{
					//We can't copy at the moment, so wait a moment and wait.
					Thread.Sleep(10);
					// Each 10 ms sleep counts toward the wait total that tunes the chunk size.
					extraCount += 1;
				}
				else
				{	//We can copy, so read the chunk and write it out.
					// A zero-byte read marks the end of the source and ends the loop.
					int readCount = inputStream.Read(buffer, 0, throttle);
					if (readCount == 0)
					{
						break;
					}
					outputStream.Write(buffer, 0, readCount);
					if (rate > 0)
					{
						copyCount += readCount;
					}
				}
			}
			System.Console.WriteLine(string.Format("Finished in {0}", timer.Elapsed.ToString()));
		}
		finally
		{
			timer.Stop();
			if (inputStream != null)
				inputStream.Close();
			if (outputStream != null)
				outputStream.Close();
		}
	}
}
}
