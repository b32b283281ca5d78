// Example: the host's part of a SAN configuration server, which publishes the six server objects
// over .NET Remoting, then a configuration client's, which calls them through their interfaces.
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;
using IxmeZo.Utility.SANConfig.SANServerInterface;

class RemotingHost
{
	/// <summary>
	/// Shared by the channel the host listens on and the URLs that Get builds, so the client always
	/// reaches the same port the objects are published on.
	/// </summary>
	const int Port = 8085;

	static void Main()
	{
		IDictionary properties = new Hashtable();
		properties["bindTo"] = "127.0.0.1";
		properties["port"] = Port;
		ChannelServices.RegisterChannel(new TcpChannel(properties, null, null), false);
		// Each type is published under its own class name as its URI, e.g. typeof(DbServer).Name
		// gives DbServer, the name Get is called with below; Singleton mode has one instance serve
		// every client call.
		foreach (Type type in new[] { typeof(SANServer), typeof(FileSystemServer), typeof(FailoverMonitor), typeof(DbServer), typeof(Bridge), typeof(LANGateway) })
			RemotingConfiguration.RegisterWellKnownServiceType(type, type.Name, WellKnownObjectMode.Singleton);

		ISANServer sanServer = Get<ISANServer>("SANServer");
		IFileSystemServer fileSystemServer = Get<IFileSystemServer>("FileSystemServer");
		IDeviceState failoverMonitor = Get<IDeviceState>("FailoverMonitor");
		IServerRoleState dbServer = Get<IServerRoleState>("DbServer");
		IBridge bridge = Get<IBridge>("Bridge");
		ILANGateway lanGateway = Get<ILANGateway>("LANGateway");

		string software = null;
		sanServer.GetSoftwareConfiguration(ref software);
		Console.WriteLine("Software configuration: " + software);
		Console.WriteLine("File system server: " + fileSystemServer.IsFileSystemServer());
		Console.WriteLine("iSCSI bridge: " + bridge.IsISCSIBridge());
		Console.WriteLine("LAN gateway: " + lanGateway.IsLANGateway());
		Console.WriteLine("SNFS install folder: " + fileSystemServer.GetSNFSInstallDirectory());
		Console.WriteLine("File system config file: " + fileSystemServer.GetFSConfigurationFile());
		bool isEnabled = false;
		// The call runs before isEnabled is concatenated, since the operands are evaluated left to
		// right, so the second value printed is the one IsEnabled set.
		Console.WriteLine("SQL Server registered: " + dbServer.IsEnabled(ref isEnabled) + ", enabled: " + isEnabled);
		Console.WriteLine("Failover monitor online: " + failoverMonitor.IsOnline());
	}

	static T Get<T>(string name)
	{
		return (T)Activator.GetObject(typeof(T), "tcp://127.0.0.1:" + Port + "/" + name);
	}
}
