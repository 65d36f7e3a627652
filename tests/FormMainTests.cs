/*
 * These tests drive the main window in-process through one shared RunningForm, which runs it on
 * its own STA thread and marshals every access through Invoke. A separate test launches the test
 * assembly as a process of its own, using ProgramTests.Main. Every FormMainTests test uses the
 * same window, so what one test does to it, such as closing the log, is still there for the tests
 * after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Statistics.Tests
{
	/// <summary>
	/// The main window as Program.Main runs it, on a thread of its own, started once for these tests.
	/// </summary>
	public class RunningForm
	{
		public FormMain Form;

		public RunningForm()
		{
			// Form is set on the new thread, so the constructor polls until it is non-null before
			// using it.
			Thread thread = new Thread(delegate() { Form = new FormMain(); Application.Run(Form); });
			// Windows Forms needs a single-threaded apartment, as [STAThread] gives Program.Main.
			thread.SetApartmentState(ApartmentState.STA);
			// A background thread does not keep the test process alive once the tests end.
			thread.IsBackground = true;
			thread.Start();
			// Invoke needs a created handle, and the "Manager" text shows the Manager's start-up
			// message has already reached the log window.
			WaitFor(() => Form != null && Form.IsHandleCreated && LogText().Contains("Manager"));
		}

		public T OnUi<T>(Func<T> f)
		{
			// Invoke runs f on the form's thread, blocks until it finishes, and returns its result
			// as object, which is cast back to T.
			return (T)Form.Invoke(f);
		}

		public string LogText()
		{
			// The log text is the first control of the first MDI child, or empty while no child
			// exists yet.
			return OnUi(() => Form.MdiChildren.Length == 0 ? "" : Form.MdiChildren[0].Controls[0].Text);
		}

		public static MenuItem Item(Form form, int menu, string text)
		{
			// Matches the exact menu text, so "E&xit" needs its ampersand; First throws when no
			// item matches.
			return form.Menu.MenuItems[menu].MenuItems.Cast<MenuItem>().First(m => m.Text == text);
		}

		public void Click(int menu, string text)
		{
			OnUi(() => { Item(Form, menu, text).PerformClick(); return 0; });
		}

		public static void WaitFor(Func<bool> condition)
		{
			// Polls up to 100 times, 100 ms apart, so about 10 seconds, then checks once more so a
			// timeout fails the assertion.
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(100);
			}
			Assert.True(condition());
		}
	}

	/// <summary>
	/// xUnit creates a single RunningForm and passes it to every test in this class.
	/// </summary>
	public class FormMainTests : IClassFixture<RunningForm>
	{
		private RunningForm m_Program;

		public FormMainTests(RunningForm program)
		{
			m_Program = program;
		}

		[Fact]
		public void StartUpLogsTheManagerWithTheCommandLineInTheMdiLogWindow()
		{
			Assert.True(m_Program.OnUi(() => m_Program.Form.MdiChildren[0] is FormLog));
			string line = "Manager started with arguments: " + string.Join(" ", Environment.GetCommandLineArgs());
			// Each line must read like "01-02-2024 | 13:45:07.123 | message"; Multiline lets ^ and
			// $ match at every line of the log.
			Assert.Matches(new Regex(@"^\d\d-\d\d-\d{4} \| \d\d:\d\d:\d\d\.\d{3} \| " + Regex.Escape(line) + "$", RegexOptions.Multiline), m_Program.LogText());
		}

		[Fact]
		public void StartFromTheMenuDoesNotRunInitAgain()
		{
			Form log = m_Program.OnUi(() => m_Program.Form.MdiChildren[0]);
			m_Program.Click(0, "Start");
			// The fixed pause gives the click time to act before checking that there is still
			// exactly one child window and one start-up message.
			Thread.Sleep(500);
			Assert.Same(log, m_Program.OnUi(() => m_Program.Form.MdiChildren.Single()));
			Assert.Single(Regex.Matches(m_Program.LogText(), "Manager started"));
		}

		[Fact]
		public void LogsMenuShowsTheClosedLogWithItsText()
		{
			string text = m_Program.LogText();
			Form log = m_Program.OnUi(() => m_Program.Form.MdiChildren[0]);
			// Once closed, the same form object must become visible again through Logs, still
			// starting with its earlier text, so closing it must not dispose it.
			m_Program.OnUi(() => { log.Close(); return 0; });
			Assert.False(m_Program.OnUi(() => log.Visible));
			m_Program.Click(0, "Logs");
			Assert.True(m_Program.OnUi(() => log.Visible));
			Assert.StartsWith(text, m_Program.LogText());
		}

		[Fact]
		public void LogWindowClosesWithItsMainWindow()
		{
			Assert.True(m_Program.OnUi(() =>
			{
				// A separate parent is used, so closing it leaves the shared window open.
				Form parent = new Form();
				parent.IsMdiContainer = true;
				FormLog log = new FormLog();
				log.MdiParent = parent;
				parent.Show();
				log.Show();
				parent.Close();
				return parent.IsDisposed && log.IsDisposed;
			}));
		}

		[Fact]
		public void InternalsReportsTheManagersFields()
		{
			m_Program.Click(1, "Internals");
			// ObjectRuntimeTracker writes arrays as "{a, b}", so the Manager's m_Args field shows
			// up in that form after the log line's "| " separator.
			RunningForm.WaitFor(() => m_Program.LogText().Contains("| m_Args = {" + string.Join(", ", Environment.GetCommandLineArgs()) + "}"));
		}

		[Fact]
		public void DumpGoesToTheLogsFolder()
		{
			string folder = InNewFolder(delegate
			{
				// GenerateDump is private and static, so it is called through reflection, inside a
				// fresh current directory so its relative Logs folder lands there.
				typeof(FormMain).GetMethod("GenerateDump", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			});
			// The name must be two digits, a capital and two lower-case letters, ten digits, then
			// ".dmp".
			Assert.Matches(@"^\d\d[A-Z][a-z]{2}\d{10}\.dmp$", Path.GetFileName(Directory.GetFiles(Path.Combine(folder, "Logs")).Single()));
		}

		[Fact]
		public void ModuleOnlyInMarketTodayDllsLoadsWhenTheBinFileIsThere()
		{
			Assembly module = null;
			InNewFolder(delegate
			{
				string dlls = Directory.CreateDirectory("MarketTodayDlls").FullName;
				// The Save access writes the assembly to disk in MarketTodayDlls; the later check
				// that the loaded module is not an AssemblyBuilder shows it was read from that
				// file, not taken from memory.
				AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("MarketModule"), AssemblyBuilderAccess.Save, dlls);
				builder.DefineDynamicModule("MarketModule", "MarketModule.dll");
				builder.Save("MarketModule.dll");
				File.WriteAllText("MIS.bin", "");
				module = Assembly.Load("MarketModule, Version=0.0.0.0");
			});
			Assert.Equal("MarketModule", module.GetName().Name);
			Assert.False(module is AssemblyBuilder);
		}

		private static string InNewFolder(Action action)
		{
			string old = Environment.CurrentDirectory;
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			// The current directory is shared by the whole process, so finally restores it even
			// when the action throws.
			Environment.CurrentDirectory = Directory.CreateDirectory(folder).FullName;
			try
			{
				action();
			}
			finally
			{
				Environment.CurrentDirectory = old;
			}
			return folder;
		}
	}

	public class ProgramTests
	{
		/// <summary>
		/// The program in a process of its own: it writes its title, then chooses Application > Exit once shown.
		/// </summary>
		public static void Main(string[] args)
		{
			// Used only when the test assembly is started as a program; the title written here is
			// the first line the process test reads.
			FormMain form = new FormMain();
			Console.WriteLine(form.Text);
			// Shown fires once the window is displayed, and clicking Exit ends Application.Run, so
			// the process stops without anyone closing it.
			form.Shown += delegate { RunningForm.Item(form, 0, "E&xit").PerformClick(); };
			Application.Run(form);
		}

		[Fact]
		public void TitleTakesTheArgumentAndExitEndsTheProcess()
		{
			// Runs this test assembly under mono with the argument 9.9, which the expected title
			// then contains.
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(ProgramTests).Assembly.Location + "\" 9.9");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			Process process = Process.Start(info);
			Assert.True(process.WaitForExit(20000));
			Assert.Equal("Statistics.Tests Ver 9.9 (Powered By Contoso Labs)", process.StandardOutput.ReadLine());
		}
	}
}
