/*
 * Remoting-exposed database server role object whose members mostly return fixed results. Role
 * checks, configuration, backup, restore, usage, clear, enable and disable all report false, and
 * validation reports true. Only IsEnabled queries the machine, through Utils.CheckServiceStartMode
 * for the SQL Server service.
 */
using System;
using System.Management;
using System.Resources;
using System.Text.RegularExpressions;
using System.ServiceProcess;

using Microsoft.Win32;

using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;

namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
	public class DbServer : MarshalByRefObject, IDbServer, IServerRoleState
	{
		private const string SQLSVR_SVCNAME		= "MSSQLSERVER";
		private const string SQLSVRHELPER_SVCNAME = "MSSQLServerADHelper";
		private const string SQLSVRAGENT_SVCNAME	= "SQLSERVERAGENT";
		private const string DB_REGISTRY_LOCATION = @"Software\IxmeZo Group\MAN\SQL Database";
		public static string LOGON_USER = CommonLib.Utils.PROFILE_LOGON_USER;
		public static string LOGON_PWD = CommonLib.Utils.PROFILE_LOGON_PWD;

		private const string SQL_SERVER_VERSION_PATH			= @"Software\Microsoft\MSSQLServer\MSSQLServer\CurrentVersion";

		private CommonLib.Logger m_log = null;

		public DbServer()
		{
			m_log = new Logger();
			m_log.CreateLog("IxmeZo K2 Config");

		}
		public override object InitializeLifetimeService()
		{
			// This is a workaround, client applications cannot block
			// on remoting invocations.  So return null which means
			// the server obj will not time out.
			return null;
		}

		public bool IsDbServer()
		{
			return false;

		}

		public bool GetDbConfiguration(ref bool isInstalled, ref string version)
		{
			return false;
		}

		public bool BackupMediaDatabase(string backupFilePath)
		{
			return false;
		}

		public bool RestoreMediaDatabaseBackup(string backupFilePath)
		{
			return false;

		}


		public bool ValidateDatabaseConfiguration()
		{
			return true;
		}


		/// <summary>
		/// inUse is set to false and the call reports failure.
		/// </summary>
		public bool GetDatabaseUsage(out bool inUse)
		{
					inUse = false;
			return false;
		}

		public bool ClearMediaDatabase()
		{

			return false;
		}


		public bool Enable()
		{
			return false;
		} // Enable()


		/// <summary>
		/// isEnabled is reset to false first. The result is true only when
		/// Utils.CheckServiceStartMode succeeds for MSSQLSERVER; any exception is logged and gives
		/// false.
		/// </summary>
		public bool IsEnabled(ref bool isEnabled)
		{
			isEnabled = false;
			bool result = false;

			try
			{
				if(Utils.CheckServiceStartMode(ref isEnabled, SQLSVR_SVCNAME))
					result = true;

			}
			catch (Exception e)
			{
				m_log.Write(e.Message);
				return false;
			}
			return result;

		}


		public bool Disable()
		{
			return false;
		}



		private bool ClearSqlConnections()
		{
			return false;
		}

	} // end of class

} // end of package (namespace)
