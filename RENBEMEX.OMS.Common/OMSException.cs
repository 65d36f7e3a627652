using System;
using System.Text;

namespace RENBEMEX.OMS.Common
{
	/// <summary>
	/// Exception of the OMS components.
	/// </summary>
	public class OMSException : Exception
	{
		/// <summary>
		/// Gives the type and message of the exception and of each inner exception, then the stack trace.
		/// </summary>
		public static string Format(Exception ex)
		{
			StringBuilder sb = new StringBuilder();
			for (Exception e = ex; e != null; e = e.InnerException)
			{
				sb.AppendFormat("{0}: {1}\n", e.GetType().FullName, e.Message);
			}
			sb.Append(ex.StackTrace);
			return sb.ToString();
		}
	}
}
