/*
 * Reports whether HKLM\Software\ACT\Install exists; any registry error counts as not installed.
 */
using Microsoft.Win32;

namespace Act.Synchronization.Service.Common
{
	public class Utilities
	{
		public static bool IsACTInstalled
		{
			get
			{
				try
				{
					return (Registry.LocalMachine.OpenSubKey(@"Software\ACT\Install") != null);
				}
				catch
				{
				}
				return false;
			}
		}
	}
}
