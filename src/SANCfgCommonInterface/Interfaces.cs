/*
 * Declares the contracts the configuration server's objects expose to clients: purging a role,
 * taking a device on- or offline, enabling a role, the SAN server's XML, software and role
 * configuration, the failover monitor's settings, the database server's backup and checks, and the
 * iSCSI bridge and LAN gateway HBA settings. Most methods report success as a bool and pass data
 * back through ref or out parameters.
 */
using System.Collections;

namespace IxmeZo.Utility.SANConfig.SANCfgCommonInterface
{
	/// <summary>
	/// Removes what a server role configured, before the software is reinstalled.
	/// </summary>
	public interface IPurge
	{
		bool Purge();
	}

	public interface IDeviceState
	{
		bool TakeOffline();
		bool IsOnline();
		bool BringOnline();
	}

	public interface IServerRoleState
	{
		bool Enable();
		/// <summary>
		/// There are two answers here, the bool returned and the flag set through isEnabled; the
		/// host prints the first as registered and the second as enabled.
		/// </summary>
		bool IsEnabled(ref bool isEnabled);
		bool Disable();
	}

	public interface ISANServer
	{
		bool SetDefaultXMLDirectory(string defaultXMLDirectory);
		bool GetSANConfigurationFile(ref string xmlConfiguration);
		bool SaveSANConfigurationFile(string xmlData);
		bool GetSoftwareConfiguration(ref string softwareConfiguration);
		bool ChangeHostname(string newName);
		/// <summary>
		/// SaveRoleConfiguration and SaveStratusRoleConfiguration take different sets of roles, and
		/// fsServer, ftpServer and nasServer appear in both.
		/// </summary>
		bool SaveRoleConfiguration(bool dbServer, bool fsServer, bool iScsiBridge, bool ftpServer, bool nasServer, bool snfsLanGateway);
		bool SaveStratusRoleConfiguration(bool fsServer, bool httpServer, bool advEncoder, bool coreServices, bool ftpServer, bool nasServer);
		bool RemoveRoleConfiguration();
	}

	public interface IFailoverMonitor
	{
		bool SetStartupMode(string mode);
		bool SetSwitchAddress(string switchAddress);
		bool SetRedundantName(string redundantName);
	}

	public interface IDbServer
	{
		bool IsDbServer();
		bool GetDbConfiguration(ref bool isInstalled, ref string version);
		bool BackupMediaDatabase(string backupFilePath);
		bool RestoreMediaDatabaseBackup(string backupFilePath);
		bool ValidateDatabaseConfiguration();
		bool GetDatabaseUsage(out bool inUse);
		bool ClearMediaDatabase();
	}

	public interface IBridge
	{
		bool IsISCSIBridge();
		bool GetISCSIHBAConfiguration(ref string hbaConfiguration);
		bool SetISCSIHBAConfiguration(string MACAddress, string IPAddress, string subnetMask);
		bool RemoveISCSIHBAConfiguration(string MACAddress);
		string GetFCHBAInformation();
		bool SetFSConfigurationFile(string fsConfig);
		/// <summary>
		/// Passing both lists by ref lets the call fill or replace the caller's lists.
		/// </summary>
		bool EnumerateiSCSIMediaDrives(ref ArrayList exposedDrives, ref ArrayList unexposedDrives);
		bool ConfigureiSCSIMediaDrives(out int addedDrives, out int removedDrives);
		bool ValidateBridgeConfiguration();
		bool WritePersistentTargetName(string targetName);
		bool GetToeBandwidth(out int bandwidth);
	}

	public interface ILANGateway
	{
		bool IsLANGateway();
		bool GetLANGatewayHBAConfiguration(ref string hbaConfiguration);
		bool SetFSConfigurationFile(string fsConfig);
	}
}
