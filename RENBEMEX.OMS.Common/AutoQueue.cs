using System;
using System.Collections;
using System.Threading;

namespace RENBEMEX.OMS.Common
{
	public enum PRIORITY
	{
		NORMAL
	}

	/// <summary>
	/// Declaration of the handler of each queued object
	/// </summary>
	public delegate bool DataFlowEvent(object sender, PRIORITY ePRIORITY, object obj);

	/// <summary>
	/// Queue served by its own thread, which raises RegisterEvent for each object in the order it was added.
	/// </summary>
	public class AutoQueue
	{
		public enum QueueUseCount
		{
			ONE
		}

		public enum ThreadUseCount
		{
			ONE
		}

		public event DataFlowEvent RegisterEvent;

		private string m_Name;
		private Queue m_Queue = new Queue();

		public AutoQueue(string name, QueueUseCount queueUseCount, ThreadUseCount threadUseCount)
		{
			m_Name = name;
		}

		public void StartThread()
		{
			ThreadFactory.Instance.GetNewThread(new ThreadStart(Run), m_Name).Start();
		}

		public void Add(object obj, PRIORITY ePRIORITY)
		{
			lock (m_Queue)
			{
				m_Queue.Enqueue(new object[]{obj, ePRIORITY});
				Monitor.Pulse(m_Queue);
			}
		}

		private void Run()
		{
			while (true)
			{
				object[] item;
				lock (m_Queue)
				{
					while (m_Queue.Count == 0)
					{
						Monitor.Wait(m_Queue);
					}
					item = (object[])m_Queue.Dequeue();
				}
				RegisterEvent(this, (PRIORITY)item[1], item[0]);
			}
		}
	}
}
