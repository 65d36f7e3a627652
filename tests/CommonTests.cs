/*
 * These tests check three shared helpers: AutoQueue's delivery order and thread name, the failure
 * result of GenerateDumpFile, and the text that OMSException.Format and
 * ExceptionMgr.GetExceptionMessage build from an exception chain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using RENBEMEX.OMS.Common;
using Xunit;

namespace Statistics.Tests
{
	public class CommonTests
	{
		[Fact]
		public void AutoQueueRaisesEachObjectInOrderOnItsNamedThread()
		{
			List<object> seen = new List<object>();
			string threadName = null;
			AutoQueue queue = new AutoQueue("q", AutoQueue.QueueUseCount.ONE, AutoQueue.ThreadUseCount.ONE);
			// The handler runs on the queue's own thread, so seen and threadName are guarded by a
			// lock on seen, and Pulse wakes the test thread waiting below.
			queue.RegisterEvent += delegate(object sender, PRIORITY ePRIORITY, object obj)
			{
				lock (seen)
				{
					threadName = Thread.CurrentThread.Name;
					seen.Add(obj);
					Monitor.Pulse(seen);
				}
				return true;
			};
			// All 50 items are queued before StartThread, so Run finds them waiting and dequeues
			// them first-in first-out without blocking.
			for (int i = 0; i < 50; i++)
			{
				queue.Add(i, PRIORITY.NORMAL);
			}
			queue.StartThread();
			lock (seen)
			{
				while (seen.Count < 50)
				{
					// Wait returns false when 5 seconds pass with no pulse, which fails the test
					// instead of hanging it.
					Assert.True(Monitor.Wait(seen, 5000));
				}
			}
			for (int i = 0; i < 50; i++)
			{
				Assert.Equal(i, seen[i]);
			}
			Assert.Equal("q", threadName);
		}

		[Fact]
		public void DumpThatCannotBeWrittenGivesItsException()
		{
			// GetTempFileName creates a file, so using it as a folder makes CreateDirectory throw
			// an IOException, which GenerateDumpFile returns in Obj.
			string file = Path.GetTempFileName();
			OperationResult result = ExceptionMgr.GenerateDumpFile(Path.Combine(file, "x.dmp"));
			Assert.False(result.Success);
			Assert.IsAssignableFrom<IOException>(result.Obj);
		}

		[Fact]
		public void FormatAndMessageNameTheInnerException()
		{
			Exception ex = null;
			try
			{
				throw new InvalidOperationException("outer", new ArgumentException("inner"));
			}
			catch (Exception thrown)
			{
				ex = thrown;
			}
			string text = OMSException.Format(ex);
			Assert.Contains("System.InvalidOperationException: outer", text);
			Assert.Contains("FormatAndMessageNameTheInnerException", text);
			Assert.Contains("System.ArgumentException: inner", text);
			// AppendLine ends each line with Environment.NewLine, which is "\r\n" on Windows, so
			// the carriage returns are removed before comparing.
			Assert.Equal("outer\ninner\n", ExceptionMgr.GetExceptionMessage(ex).Replace("\r", ""));
		}
	}
}
