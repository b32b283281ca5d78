/*
 * Declares what a configuration client can ask of the SNFS file system server: whether this host
 * has that role, its priority, configuration and license files, per-host values kept in a
 * Hashtable, reference movie and MXF export types, and the LAN gateway. Most getters report
 * success as a bool and hand the value out through an out parameter, while a few return a string
 * directly.
 */
using System.Collections;

namespace IxmeZo.Utility.SANConfig.CommonLib
{
	/// <summary>
	/// What a configuration client calls on the SNFS file system server.
	/// </summary>
	public interface IFileSystemServer
	{
		bool IsFileSystemServer();
		bool IsPrimary();
		bool GetFileSystemServerPriority(out int fsserverPriority);
		bool SetFileSystemServerPriority(int fsserverPriority);
		string GetFSConfigurationFile();
		bool SetFSConfigurationFile(string fsConfig);
		string GetLicenseString(string deviceName);
		bool SetLicenseString(string deviceName, string licenseText);
		bool ValidateFileSystemServerSettings();
		bool FileSystemConfigFileExists();
		bool FileSystemFsmListFileExists();
		string GetSNFSInstallDirectory();
		bool GetRvioValue(string host, out uint rvios);
		bool SetRvioValue(string host, uint rvios);
		bool RemoveRvioValue(string host);
		bool ReadRvioFile(out Hashtable rvioValues);
		bool WriteRvioFile(Hashtable rvioValues);
		bool GetReferenceMovieType(out int refTypeCode);
		bool SetReferenceMovieType(int refTypeCode);
		bool GetMXFExportType(out int exportType);
		bool SetMXFExportType(int exportType);
		bool SetLANGateway(string lanGatewayMacAddress);
	}
}
