/*
 * The main MDI window hooks assembly resolving and global exception reporting when it is
 * constructed, then runs a one-time initialization, either from a one-second timer or from the
 * Start menu. That initialization opens the log child window, starts a single-threaded queue,
 * registers this form as the UI channel publisher and creates the Manager with the command-line
 * arguments. Text sent through IUIChannel.Send is queued, and the queue thread calls
 * ProcessUIQueue, which moves onto the UI thread and appends the text to the log window. Exit or
 * closing the window ends the process.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using RENBEMEX.OMS.Common;
using System.Runtime.InteropServices;
using System.Timers;
using Statistics;
using System.Threading;
using System.Reflection;
using System.IO;
using Business.Manager;

namespace Statistics
{

	/// <summary>
	/// Main MDI window of the application.
	/// </summary>
	public class FormMain : System.Windows.Forms.Form, IUIChannel
	{
		/// <summary>
		/// Stays null until Init runs; StartInpection checks for that.
		/// </summary>
		Manager m_Manager = null;

		/// <summary>
		/// Element 0 is the executable path; element 1, when present and non-empty, is shown as the
		/// version in the title, and the whole array is passed to the Manager.
		/// </summary>
		private string[] mainArgs;

		#region Data Members
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemApp;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemStart;
		
		private System.Windows.Forms.MenuItem menuItemDisplay;

		private System.Windows.Forms.MenuItem menuItemLogs;
		/// <summary>
		/// Fires once, 1000 ms after construction, on the UI thread because its SynchronizingObject
		/// is this form.
		/// </summary>
		private System.Timers.Timer timerStart;
		private System.Windows.Forms.MenuItem menuItemInternals;
		private System.Windows.Forms.MenuItem menuItemSeparator;

		// Queue to serialize access to UI control
		private AutoQueue m_UIQueue;

		// Log Form
		private FormLog m_Log;

		#endregion

		[DllImport("ObfuscateUtilityDll.dll", EntryPoint="?fnResolveAssembly@@YG_NPADPAEAAH2@Z", CharSet=CharSet.Ansi)]
		public static extern bool fnResolveAssembly(string cBinFileName,ref byte arrData,ref int narrDataLen,ref int nErrNumber);

		public FormMain()
		{
			try 
			{	
				// Registered before InitializeComponent so that assemblies the runtime cannot
				// locate can be served from the MarketTodayDlls folder.
				Thread.GetDomain().AssemblyResolve+=new ResolveEventHandler(this.MarketToday_AssemblyResolve);
				AppDomain.CurrentDomain.UnhandledException +=new UnhandledExceptionEventHandler(this.CurrentDomain_UnhandledException);	
				Application.ThreadException+=new ThreadExceptionEventHandler(this.Application_ThreadException);

				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();
			
				timerStart.Enabled = true;
				
				mainArgs = System.Environment.GetCommandLineArgs();
				// A non-empty first argument replaces the product version in the caption; with no
				// argument or an empty one, ProductVersion is used.
				if (mainArgs.Length > 1 && mainArgs[1].Length>0 )
				{
					Text = Application.ProductName + " Ver "+ mainArgs[1] + " (Powered By Contoso Labs)";
				}
				else
				{
					Text = Application.ProductName + " Ver "+ Application.ProductVersion + " (Powered By Contoso Labs)";
				}
			}
			catch (OMSException ex)
			{
				Console.WriteLine(OMSException.Format(ex));
			}
		}
		/// <summary>
		/// Lets Init run at most once, whether Start is reached from the timer or from the menu.
		/// </summary>
		bool firstTime = true;

		private System.Reflection.Assembly MarketToday_AssemblyResolve(object sender, ResolveEventArgs args)
		{
		
			// Resolved against the current directory, not the executable's folder.
			string sBinFileName = Environment.CurrentDirectory + "\\" +"MIS.bin";
			try
			{
				AppDomain domain = (AppDomain) sender;

				// args.Name is a full display name, so "Foo, Version=..., Culture=neutral" becomes
				// the file MarketTodayDlls\Foo.dll.
				byte[] rawAssembly =loadFile(Environment.CurrentDirectory + @"\MarketTodayDlls\"+args.Name) ;
				int dataLen=rawAssembly.Length;	

				if(rawAssembly != null && rawAssembly.Length > 0)
				{

					int nErrNumber=-2;
					// The native call works on the buffer in place from its first element and
					// writes the resulting length back into dataLen; an error number of -1 means
					// the bin file was missing.
					fnResolveAssembly(sBinFileName,ref rawAssembly[0],ref dataLen, ref nErrNumber) ;
					if(nErrNumber==-1)
					{
						MessageBox.Show("ResolveHandler : Bin File Not Found","",MessageBoxButtons.OK);
						return null;
					}

					// Only the first dataLen bytes are loaded, since the result can be shorter
					// than the file read.
					byte[] correctAssembly = new byte[dataLen];
					Buffer.BlockCopy(rawAssembly,0,correctAssembly,0,dataLen);
				
					return domain.Load(correctAssembly);
				}
			}
			catch(Exception)
			{
				// Returning null lets the runtime report its usual load failure.
				return null;
			}
			return null;
		}

		static byte[] loadFile(string filename)
		{
			try
			{
				// A comma at position 0 is not taken as the name separator, because the test is
				// greater than zero.
				if (filename.IndexOf(",",0)>0)
					filename =filename.Substring(0,filename.IndexOf(",",0)) +".dll";
				else
					filename= filename  +".dll";
				FileStream fs = new FileStream(filename, FileMode.Open);
				byte[] buffer = new byte[(int)fs.Length];
				fs.Read(buffer, 0, buffer.Length);
				fs.Close();
				return buffer;
			}
			catch(Exception)
			{
			}
			return null;
		}

		private static void GenerateDump()
		{


			// Written to the Logs folder under the current directory, named from the current date
			// and time.
			string sFileName = System.Environment.CurrentDirectory + @"\Logs\" + DateTime.Now.ToString("ddMMMyyyyhhmmss") + ".dmp";

			OperationResult opResult = ExceptionMgr.GenerateDumpFile(sFileName);

			if (opResult.Success == true)
			{
				Console.WriteLine("Dump File Generated");

			}

			else
			{

				Console.WriteLine("Error while generating dump file");
				Console.WriteLine(ExceptionMgr.GetExceptionMessage((Exception)opResult.Obj));

			}




		}


		public void  Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			System.Windows.Forms.MessageBox.Show(OMSException.Format(e.Exception));
			Console.WriteLine("{0}   - Application Error ",OMSException.Format(e.Exception));
			

			// The dump is taken after the message box is dismissed.
			GenerateDump();
		}

		/// <summary>
		/// Only reports the exception; unlike the thread handler it writes no dump.
		/// </summary>
		public void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			System.Windows.Forms.MessageBox.Show(e.ExceptionObject.ToString());
			Console.WriteLine("{0}   - IsTerminating = {1}",e.ExceptionObject.ToString(),e.IsTerminating);
		}


		private void Start()
		{
			
			try
			{
				if(firstTime)
				{
					Init();
					firstTime = false;
				}
			}
				
			catch (OMSException ex)
			{
				Console.WriteLine(OMSException.Format(ex));

			}
		}

		private void Init()
		{
			// Logs UI
			m_Log = new FormLog();
			// Makes the log a child inside this window; its own closing handler hides it instead
			// of closing it, so menuItemLogs can show it again.
			m_Log.MdiParent = this;
			m_Log.Show();

			// Queue
			m_UIQueue = new AutoQueue("m_UIQueue", AutoQueue.QueueUseCount.ONE, AutoQueue.ThreadUseCount.ONE);
			// One queue and one worker thread, so UI messages are handled strictly one at a time
			// and in order.
			m_UIQueue.RegisterEvent += new DataFlowEvent(ProcessUIQueue);
			m_UIQueue.StartThread();

			// Register for UI publish
			UIChannel.Instance.Publish = this;

			// Created last, after the queue is running and this form is the publisher, so any
			// UIChannel message sent from here on has a queue to land in.
			m_Manager = new Manager(mainArgs);
		}

		#region IUIChannel Members

		/// <summary>
		/// May be called from any thread; it only enqueues, and the display work happens later in
		/// ProcessUIQueue.
		/// </summary>
		void IUIChannel.Send(UIChannelEventArgs e)
		{
			// queue requests
			m_UIQueue.Add(e, PRIORITY.NORMAL);
		}

		#endregion

		private bool ProcessUIQueue(object sender, PRIORITY ePRIORITY, object obj)
		{
			try
			{
				// On the queue thread, Invoke blocks until the UI thread has re-entered this
				// method with the same arguments.
				if (this.InvokeRequired)
				{
					this.Invoke(new DataFlowEvent(ProcessUIQueue), new object[]{sender, ePRIORITY, obj});
					return true;
				}

				// Any other object type gives null here, and the resulting exception is caught
				// below and written to the console.
				UIChannelEventArgs e = obj as UIChannelEventArgs;

					
				m_Log.Log(this, new UIEventArgs( e.DisplayString));
			}
			catch (Exception ex)
			{

				Console.WriteLine(ex.Message);
			}
			return true;
		}

		private void CloseAction()
		{
			try 
			{

				// Ends the whole process with exit code 0, including the queue thread and any
				// Internals thread.
				Environment.Exit(0);
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		#region Menu Events
		private void menuItemStart_Click(object sender, System.EventArgs e)
		{
			Start();
		}

		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			CloseAction();
		}

		private void menuItemLogs_Click(object sender, System.EventArgs e)
		{
			if(m_Log != null)
				m_Log.Show();
		}
		private void timerStart_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Disabled before Start so the timer fires only once.
			timerStart.Enabled = false;
			Start();
		}
			
		#endregion Events
		private void menuItemInternals_Click(object sender, System.EventArgs e)
		{
			// Inspection runs on its own thread so the UI stays responsive; the Display menu
			// holding this item is hidden.
			Thread thr = ThreadFactory.Instance.GetNewThread(new ThreadStart (StartInpection),"Internals");
			thr.Start();
		}

		public void StartInpection()
		{
			if (m_Manager != null)
			{
				ObjectRuntimeTracker ot = new ObjectRuntimeTracker();
				ot.Inspect(m_Manager);
			}
		}

		private void FormMain_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			CloseAction();
		}
		#region Dispose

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

		
		#endregion Dispose

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.menuItemApp = new System.Windows.Forms.MenuItem();
			this.menuItemStart = new System.Windows.Forms.MenuItem();
			this.menuItemLogs = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemDisplay = new System.Windows.Forms.MenuItem();
			this.menuItemInternals = new System.Windows.Forms.MenuItem();
			this.timerStart = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.timerStart)).BeginInit();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuItemApp,
																					 this.menuItemDisplay});
			// 
			// menuItemApp
			// 
			this.menuItemApp.Index = 0;
			this.menuItemApp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemStart,
																						this.menuItemLogs,
																						this.menuItemSeparator,
																						this.menuItemExit});
			this.menuItemApp.Text = "&Application";
			// 
			// menuItemStart
			// 
			this.menuItemStart.Index = 0;
			this.menuItemStart.Text = "Start";
			this.menuItemStart.Click += new System.EventHandler(this.menuItemStart_Click);
			// 
			// menuItemLogs
			// 
			this.menuItemLogs.Index = 1;
			this.menuItemLogs.Text = "Logs";
			this.menuItemLogs.Click += new System.EventHandler(this.menuItemLogs_Click);
			// 
			// menuItemSeparator
			// 
			this.menuItemSeparator.Index = 2;
			this.menuItemSeparator.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 3;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemDisplay
			// 
			this.menuItemDisplay.Index = 1;
			this.menuItemDisplay.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemInternals});
			this.menuItemDisplay.Text = "Dis&play";
			this.menuItemDisplay.Visible = false;
			// 
			// menuItemInternals
			// 
			this.menuItemInternals.Index = 0;
			this.menuItemInternals.Text = "Internals";
			this.menuItemInternals.Click += new System.EventHandler(this.menuItemInternals_Click);
			// 
			// timerStart
			// 
			this.timerStart.Interval = 1000;
			this.timerStart.SynchronizingObject = this;
			this.timerStart.Elapsed += new System.Timers.ElapsedEventHandler(this.timerStart_Elapsed);
			// 
			// FormMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(598, 380);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu;
			this.Name = "FormMain";
			this.Text = "Market Today ( Integrated )"; 
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.timerStart)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion Designer generated code
	}
}
