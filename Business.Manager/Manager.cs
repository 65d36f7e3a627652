using System;
using RENBEMEX.OMS.Common;

namespace Business.Manager
{
	/// <summary>
	/// Business manager of the application, started with the program's arguments.
	/// </summary>
	public class Manager
	{
		private string[] m_Args;

		public Manager(string[] args)
		{
			m_Args = args;
			UIChannel.Instance.Send(new UIChannelEventArgs("Manager started with arguments: " + (args == null ? "" : string.Join(" ", args))));
		}
	}
}
