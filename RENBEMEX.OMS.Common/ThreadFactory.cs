using System;
using System.Threading;

namespace RENBEMEX.OMS.Common
{
	/// <summary>
	/// Makes the named threads of the application.
	/// </summary>
	public class ThreadFactory
	{
		private static ThreadFactory m_Instance = new ThreadFactory();

		public static ThreadFactory Instance
		{
			get{ return m_Instance;}
		}

		/// <summary>
		/// Gives a new thread with that name, not started.
		/// </summary>
		public Thread GetNewThread(ThreadStart start, string name)
		{
			Thread thread = new Thread(start);
			thread.Name = name;
			return thread;
		}
	}
}
