using System;

using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;


namespace Statistics
{
	/// <summary>
	/// Summary description for FormLog.
	/// </summary>
	public class FormLog : System.Windows.Forms.Form
	{
		private RichTextBox rtfLog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Initializes a new instance of FormLog
		/// </summary>
		public FormLog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			rtfLog = new RichTextBox();
			this.SuspendLayout();
			// 
			// rtfLog
			// 
			rtfLog.BackColor = System.Drawing.Color.LightGray;
			rtfLog.Dock = System.Windows.Forms.DockStyle.Fill;
			rtfLog.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			rtfLog.Location = new System.Drawing.Point(0, 0);
			rtfLog.Name = "rtfLog";
			rtfLog.ReadOnly = true;
			rtfLog.Size = new System.Drawing.Size(496, 165);
			rtfLog.TabIndex = 2;
			rtfLog.Text = "";
			rtfLog.WordWrap = false;
			// 
			// FormLog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(496, 165);
			this.Controls.Add(rtfLog);
			this.Name = "FormLog";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "Logs";
			this.TransparencyKey = System.Drawing.Color.Silver;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormLog_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Handler for UI log messages; it may be called from any thread and always appends on the
		/// UI thread.
		/// </summary>
		public void Log(object sender, UIEventArgs e)
		{
			if (this.InvokeRequired)
			{
				// Invoke blocks the calling thread until the append has run on the UI thread.
				this.Invoke(new UIEventHandler(Log), new object[]{sender, e});
			} 
			else 
			{
			// Each line has the form "dd-MM-yyyy | HH:mm:ss.fff | message", e.g. "05-03-2024 |
			// 14:07:09.123 | Started".
			string screen = DateTime.Now.ToString("dd-MM-yyyy | HH:mm:ss.fff | ") + e.Message;
			rtfLog.AppendText(screen+"\n");
			}
		}

		/// <summary>
		/// Closing by the user only hides the window, so the same instance and its text survive and
		/// the Logs menu can show it again; it closes with the main window.
		/// </summary>
		private void FormLog_Closing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			e.Cancel = true;
			this.Hide();
		}
	}

	/// <summary>
	/// Log EventArgs
	/// </summary>
	public class UIEventArgs : EventArgs
	{
		private string m_Message;
		/// <summary>
		/// Get Message
		/// </summary>
		public string Message
		{
			get{ return m_Message;}
		}
		
		/// <summary>
		/// Set Message
		/// </summary>
		/// <param name="message"></param>
		public UIEventArgs(string message)
		{
			m_Message = message;
		}
		
		/// <summary>
		/// Stays null when the message-only constructor is used.
		/// </summary>
		private object m_MessageObject;
		/// <summary>
		/// Get Message Object
		/// </summary>
		public object MessageObject
		{
			get
			{
				return m_MessageObject ;
			}
		}
		
		/// <summary>
		/// Set Message Object
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="message"></param>
		public UIEventArgs(object obj, string message)
		{
			m_MessageObject = obj ;
			m_Message = message;
		}
	}

	/// <summary>
	/// Declaration of Event handler for logging
	/// </summary>
	public delegate void UIEventHandler(object sender, UIEventArgs e);
}
