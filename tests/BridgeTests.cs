/*
 * Checks the iSCSI bridge's settings under the gibr service's Parameters key, and the file system
 * config file that Bridge and LANGateway both write to C:\default.cfg.
 */
using System.IO;
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	public class BridgeTests : ServerTest
	{
		const string GIBR = SERVICES + @"gibr\Parameters";

		[Fact]
		public void HbaConfigurationIsSetAndRemoved()
		{
			Bridge bridge = new Bridge();
			// An empty IP address is refused; a valid one goes into a subkey named by the MAC
			// address, with IpAddress and SubnetMask values.
			Assert.False(bridge.SetISCSIHBAConfiguration("00-11-22-33-44-55", "", "255.255.255.0"));

			Assert.True(bridge.SetISCSIHBAConfiguration("00-11-22-33-44-55", "10.0.0.5", "255.255.0.0"));
			Assert.Equal("10.0.0.5", Key(GIBR + @"\00-11-22-33-44-55").GetValue("IpAddress"));
			Assert.Equal("255.255.0.0", Key(GIBR + @"\00-11-22-33-44-55").GetValue("SubnetMask"));

			Assert.True(bridge.RemoveISCSIHBAConfiguration("00-11-22-33-44-55"));
			// Removing the only adapter must leave Parameters with no subkeys at all.
			Assert.Empty(Key(GIBR).GetSubKeyNames());
		}

		[Fact]
		public void FileSystemConfigIsWrittenForTheBridgeAndTheLanGateway()
		{
			Assert.True(new Bridge().SetFSConfigurationFile("[Disk CvfsDisk0]\n"));
			Assert.Equal("[Disk CvfsDisk0]\n", File.ReadAllText(@"C:\default.cfg"));

			// The gateway writes the same path, so its text replaces the bridge's.
			Assert.True(new LANGateway().SetFSConfigurationFile("[Disk CvfsDisk1]\n"));
			Assert.Equal("[Disk CvfsDisk1]\n", File.ReadAllText(@"C:\default.cfg"));
		}

		[Fact]
		public void PersistentTargetNameIsWritten()
		{
			Assert.True(new Bridge().WritePersistentTargetName("iqn.2006-04.com.ixmezo:k2"));
			Assert.Equal("iqn.2006-04.com.ixmezo:k2", Key(GIBR).GetValue("TargetName"));
		}
	}
}
