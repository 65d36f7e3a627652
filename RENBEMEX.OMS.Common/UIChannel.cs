using System;

namespace RENBEMEX.OMS.Common
{
	/// <summary>
	/// Receiver of the messages meant for the UI.
	/// </summary>
	public interface IUIChannel
	{
		void Send(UIChannelEventArgs e);
	}

	/// <summary>
	/// Message meant for the UI.
	/// </summary>
	public class UIChannelEventArgs : EventArgs
	{
		private string m_DisplayString;

		public UIChannelEventArgs(string displayString)
		{
			m_DisplayString = displayString;
		}

		/// <summary>
		/// Get the text to display
		/// </summary>
		public string DisplayString
		{
			get{ return m_DisplayString;}
		}
	}

	/// <summary>
	/// The one channel through which any part sends messages to the UI published on it.
	/// </summary>
	public class UIChannel : IUIChannel
	{
		private static UIChannel m_Instance = new UIChannel();

		private IUIChannel m_Publish;

		public static UIChannel Instance
		{
			get{ return m_Instance;}
		}

		/// <summary>
		/// Get or set the UI that receives the messages
		/// </summary>
		public IUIChannel Publish
		{
			get{ return m_Publish;}
			set{ m_Publish = value;}
		}

		public void Send(UIChannelEventArgs e)
		{
			m_Publish.Send(e);
		}
	}
}
