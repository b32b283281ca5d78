using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace IxmeZo.Utility.SANConfig.CommonLib
{
	public class Utils
	{
		/// <summary>
		/// Folder of the server's backup copy of SANconfig.xml.
		/// </summary>
		public static string sanConfigFileDir = @"C:";

		/// <summary>
		/// SQL logon of the server, set by the host from its profile.
		/// </summary>
		public static string PROFILE_LOGON_USER = string.Empty;
		public static string PROFILE_LOGON_PWD = string.Empty;

		private const string SERVICES_REG_KEY = @"SYSTEM\CurrentControlSet\Services\";
		private const int SERVICE_DISABLED = 4;
		private static readonly string[] START_MODES = { "Automatic", "Manual", "Disabled" };	// start types 2, 3 and 4

		/// <summary>
		/// Splits DOMAIN\user or user@domain; a bare name has an empty domain.
		/// </summary>
		public static void ExtractDomain(string account, out string domain, out string user)
		{
			domain = string.Empty;
			user = account;

			int index = account.IndexOf('\\');
			if (index >= 0)
			{
				domain = account.Substring(0, index);
				user = account.Substring(index + 1);
				return;
			}

			index = account.IndexOf('@');
			if (index >= 0)
			{
				user = account.Substring(0, index);
				domain = account.Substring(index + 1);
			}
		}

		/// <summary>
		/// Tells whether the service is registered, and whether it is not disabled.
		/// </summary>
		public static bool CheckServiceStartMode(ref bool isEnabled, string service)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVICES_REG_KEY + service))
			{
				if (key == null)
					return false;

				isEnabled = (int)key.GetValue("Start") != SERVICE_DISABLED;
			}
			return true;
		}

		/// <summary>
		/// Sets the start type of the service to Automatic, Manual or Disabled;
		/// an automatic service starts delayed when delayedAutoStart is set.
		/// </summary>
		public static bool ChangeServiceStartMode(string service, string mode, bool delayedAutoStart)
		{
			int start = Array.IndexOf(START_MODES, mode) + 2;
			if (start < 2)
				return false;

			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVICES_REG_KEY + service, true))
			{
				if (key == null)
					return false;

				key.SetValue("Start", start, RegistryValueKind.DWord);
				if (start == 2)
					key.SetValue("DelayedAutostart", delayedAutoStart ? 1 : 0, RegistryValueKind.DWord);
			}
			return true;
		}

		/// <summary>
		/// Starts the program; its output can be read from the reader returned.
		/// </summary>
		/// <returns>null when the program can't be started</returns>
		public static StreamReader Execute(string program, string arguments)
		{
			try
			{
				return Start(program, arguments).StandardOutput;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Runs the program to its end.
		/// </summary>
		/// <returns>all that it wrote to its standard output</returns>
		public static string ExecuteGetResult(string program, string arguments)
		{
			using (Process process = Start(program, arguments))
			{
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output;
			}
		}

		private static Process Start(string program, string arguments)
		{
			// Mono splits the arguments the Unix way, where a backslash escapes: keep the Windows paths whole
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				arguments = arguments.Replace(@"\", @"\\");

			ProcessStartInfo startInfo = new ProcessStartInfo(program, arguments);
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.CreateNoWindow = true;
			return Process.Start(startInfo);
		}

		/// <summary>
		/// Connects a share with the credentials given, for as long as the helper lives.
		/// </summary>
		public class UNCHelper : IDisposable
		{
			[StructLayout(LayoutKind.Sequential)]
			private class NETRESOURCE
			{
				public int dwScope = 0;
				public int dwType = 1;		// RESOURCETYPE_DISK
				public int dwDisplayType = 0;
				public int dwUsage = 0;
				public string lpLocalName = null;
				public string lpRemoteName = null;
				public string lpComment = null;
				public string lpProvider = null;
			}

			[DllImport("mpr.dll")]
			private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string userName, int flags);

			[DllImport("mpr.dll")]
			private static extern int WNetCancelConnection2(string name, int flags, bool force);

			private string m_uncPath;

			public UNCHelper(string uncPath, string domain, string password, string user)
			{
				NETRESOURCE netResource = new NETRESOURCE();
				netResource.lpRemoteName = uncPath;

				string userName = string.IsNullOrEmpty(domain) ? user : domain + @"\" + user;
				int rc = WNetAddConnection2(netResource, password, userName, 0);
				if (rc != 0)
					throw new System.ComponentModel.Win32Exception(rc, "Could not connect " + uncPath);

				m_uncPath = uncPath;
			}

			public void Dispose()
			{
				WNetCancelConnection2(m_uncPath, 0, true);
			}
		}
	}
}
