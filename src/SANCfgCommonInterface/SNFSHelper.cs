using System;
using System.ServiceProcess;
using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SnfsCommonUtil;

namespace IxmeZo.Utility.SANConfig.SANCfgCommonInterface
{
	/// <summary>
	/// Where SNFS and its file system's files are, and its file system service.
	/// </summary>
	public class SNFSHelper
	{
		private const string FILESYSTEM_SVC = "FSMPM";

		public static string GetSNFSInstallDirectory()
		{
			return SnfsCommon.GetSnfsInstallDir();
		}

		public string GetFileSystemConfigFilePath()
		{
			return GetSNFSInstallDirectory() + @"\config\" + SnfsCommon.GetFileSystemName() + ".cfg";
		}

		/// <returns>string.Empty when SNFS isn't installed</returns>
		public static string GetSNFSInstallVersion()
		{
			return SnfsCommon.GetSetting(SnfsCommon.SNFS_REG_KEY, "Version");
		}

		/// <summary>
		/// Stops the SNFS file system service; a failure is logged, never thrown.
		/// </summary>
		public static void StopFileSystem()
		{
			try
			{
				using (ServiceController svc = new ServiceController(FILESYSTEM_SVC))
				{
					if (svc.Status != ServiceControllerStatus.Stopped)
					{
						svc.Stop();
						svc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
					}
				}
			}
			catch (Exception e)
			{
				Logger log = new Logger();
				log.CreateLog("IxmeZo K2 Config");
				log.Write("Could not stop the " + FILESYSTEM_SVC + " service: " + e.Message);
			}
		}
	}
}
