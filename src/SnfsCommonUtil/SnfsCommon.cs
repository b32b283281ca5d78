using Microsoft.Win32;

namespace IxmeZo.Utility.SnfsCommonUtil
{
	/// <summary>
	/// SNFS's settings: its registry key holds InstallDir, Version and DlcServer.
	/// </summary>
	public class SnfsCommon
	{
		public const string SNFS_REG_KEY = @"Software\SNFS";
		private const string FILESYSTEM_REG_KEY = @"Software\IxmeZo Group\MAN\vfs";

		/// <returns>string.Empty when SNFS isn't installed</returns>
		public static string GetSnfsInstallDir()
		{
			return GetSetting(SNFS_REG_KEY, "InstallDir");
		}

		public static string GetFileSystemName()
		{
			return GetSetting(FILESYSTEM_REG_KEY, "0FileSystemName");
		}

		/// <returns>the registry value as a string, string.Empty when it isn't there</returns>
		public static string GetSetting(string keyName, string valueName)
		{
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
			{
				object value = (key == null) ? null : key.GetValue(valueName);
				return (value == null) ? string.Empty : value.ToString();
			}
		}

		/// <summary>
		/// Records the MAC address of the LAN gateway, SNFS's DLC server.
		/// </summary>
		public void SetDlcServer(string macAddress)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SNFS_REG_KEY))
			{
				key.SetValue("DlcServer", macAddress);
			}
		}
	}
}
