using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace RENBEMEX.OMS.Common
{
	/// <summary>
	/// Outcome of an operation: Obj holds the exception when it failed.
	/// </summary>
	public class OperationResult
	{
		private bool m_Success;
		private object m_Obj;

		public OperationResult(bool success, object obj)
		{
			m_Success = success;
			m_Obj = obj;
		}

		public bool Success
		{
			get{ return m_Success;}
		}

		public object Obj
		{
			get{ return m_Obj;}
		}
	}

	/// <summary>
	/// Dump files and exception messages.
	/// </summary>
	public class ExceptionMgr
	{
		/// <summary>
		/// Writes the process, the time, the current stack and the loaded assemblies to the file,
		/// creating its folder when missing.
		/// </summary>
		public static OperationResult GenerateDumpFile(string fileName)
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(fileName));
				Process process = Process.GetCurrentProcess();
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("Process: {0} ({1})\nTime: {2}\nStack:\n{3}\nAssemblies:\n", process.ProcessName, process.Id, DateTime.Now, Environment.StackTrace);
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					sb.AppendLine(assembly.FullName);
				}
				File.WriteAllText(fileName, sb.ToString());
				return new OperationResult(true, null);
			}
			catch (Exception ex)
			{
				return new OperationResult(false, ex);
			}
		}

		/// <summary>
		/// Gives the message of the exception and those of its inner exceptions, a line each.
		/// </summary>
		public static string GetExceptionMessage(Exception ex)
		{
			StringBuilder sb = new StringBuilder();
			for (; ex != null; ex = ex.InnerException)
			{
				sb.AppendLine(ex.Message);
			}
			return sb.ToString();
		}
	}
}
