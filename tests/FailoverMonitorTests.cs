/*
 * Checks how FailoverMonitor and DbServer read and set service start types under the Services key,
 * and the values FailoverMonitor keeps under the MAN key.
 */
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	public class FailoverMonitorTests : ServerTest
	{
		readonly FailoverMonitor monitor = new FailoverMonitor();

		[Fact]
		public void StartupModeSetsTheServiceStartType()
		{
			Assert.False(monitor.SetStartupMode("Manual"));		// not registered

			Key(SERVICES + "Metadataservice").SetValue("Start", 3);
			Assert.True(monitor.SetStartupMode("Disabled"));
			// The expected numbers follow the mapping in Utils.ChangeServiceStartMode: position in
			// Automatic, Manual, Disabled plus 2, with DelayedAutostart written only for 2.
			Assert.Equal(4, Key(SERVICES + "Metadataservice").GetValue("Start"));
			Assert.True(monitor.SetStartupMode("Automatic"));
			Assert.Equal(2, Key(SERVICES + "Metadataservice").GetValue("Start"));
			Assert.Equal(0, Key(SERVICES + "Metadataservice").GetValue("DelayedAutostart"));

			Assert.False(monitor.SetStartupMode("Boot"));
			// "Boot" is none of the three modes, so the call fails and Start stays 2.
			Assert.Equal(2, Key(SERVICES + "Metadataservice").GetValue("Start"));
		}

		[Fact]
		public void DbServerIsEnabledUnlessItsServiceIsDisabled()
		{
			DbServer dbServer = new DbServer();
			// isEnabled starts true, so the next check shows that an unregistered service clears
			// it.
			bool isEnabled = true;
			Assert.False(dbServer.IsEnabled(ref isEnabled));	// not registered
			Assert.False(isEnabled);

			Key(SERVICES + "MSSQLSERVER").SetValue("Start", 2);
			Assert.True(dbServer.IsEnabled(ref isEnabled));
			Assert.True(isEnabled);

			Key(SERVICES + "MSSQLSERVER").SetValue("Start", 4);
			Assert.True(dbServer.IsEnabled(ref isEnabled));
			Assert.False(isEnabled);
		}

		[Fact]
		public void SwitchAddressAndRedundantNameAreSetThenPurged()
		{
			Assert.True(monitor.SetSwitchAddress("10.0.0.1"));
			Assert.True(monitor.SetRedundantName("k2server2"));
			Assert.Equal("10.0.0.1", Key(MAN_REG_KEY).GetValue("EthernetSwitchIPAddress"));
			Assert.Equal("k2server2", Key(MAN_REG_KEY).GetValue("RedundantFSM"));

			Assert.True(monitor.SetRedundantName(""));
			// An empty name deletes the value rather than storing an empty string.
			Assert.Null(Key(MAN_REG_KEY).GetValue("RedundantFSM"));

			monitor.SetRedundantName("k2server2");
			Assert.True(monitor.Purge());
			// GetValueNames lists values only, so the vfs subkey that ServerTest writes here
			// doesn't count.
			Assert.Empty(Key(MAN_REG_KEY).GetValueNames());
		}
	}
}
