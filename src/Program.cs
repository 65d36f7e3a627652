using System;
using System.Windows.Forms;

namespace Statistics
{
	/// <summary>
	/// Entry point of the application.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
