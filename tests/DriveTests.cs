/*
 * Runs the bridge's and the LAN gateway's drive jobs against the disk tools. disks.txt in SNFS's
 * bin folder lists the labelled disks, and testfs.cfg lists the exposed ones as "[Disk name]"
 * lines. Each test sets both files, calls a job, and checks the drive lists or the rewritten
 * config.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	/// <summary>
	/// The drive jobs, through the stand-ins of SNFS's disk tools that the build puts beside the tests:
	/// cvlabel.exe goes to SNFS's bin folder, ConfigiScsiDrives and ConfigLANGatewayDrives are found on PATH.
	/// </summary>
	public class DriveTests : ServerTest
	{
		public DriveTests()
		{
			string tools = AppDomain.CurrentDomain.BaseDirectory;
			File.Copy(Path.Combine(tools, "cvlabel.exe"), Path.Combine(SnfsDir, "bin", "cvlabel.exe"));
			Environment.SetEnvironmentVariable("PATH", tools + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
			// Saves roles before each test; the second test removes them again to see how a bridge
			// without them behaves.
			new SANServer().SaveRoleConfiguration(false, true, true, false, false, true);
		}

		void Disks(params string[] lines)
		{
			// The first word of each line is the disk name that the drive tools match against
			// "[Disk name]" lines.
			File.WriteAllLines(Path.Combine(SnfsDir, "bin", "disks.txt"), lines);
		}

		string Config
		{
			get { return File.ReadAllText(SnfsConfigFile("testfs.cfg")); }
			set { File.WriteAllText(SnfsConfigFile("testfs.cfg"), value); }
		}

		static void Enumerate(Bridge bridge, string[] exposed, string[] unexposed)
		{
			ArrayList exposedDrives = new ArrayList(), unexposedDrives = new ArrayList();
			Assert.True(bridge.EnumerateiSCSIMediaDrives(ref exposedDrives, ref unexposedDrives));
			Assert.Equal(exposed, exposedDrives.ToArray());
			Assert.Equal(unexposed, unexposedDrives.ToArray());
		}

		void WaitForNoDisksInConfig()	// Purge doesn't wait for the tool's end
		{
			// Polls up to 100 times at 100 ms, about ten seconds in all, then requires the config
			// to be down to its [Global] line alone.
			for (int i = 0; i < 100 && Config.Contains("[Disk "); i++)
				Thread.Sleep(100);
			Assert.Equal("[Global]\n", Config);
		}

		[Fact]
		public void IscsiMediaDrivesAreEnumeratedConfiguredAndPurged()
		{
			Bridge bridge = new Bridge();
			Config = "[Global]\n[Disk CvfsDisk0]\n[Disk CvfsDisk9]\n";
			Disks("CvfsDisk0 /dev/sdb", "CvfsDisk1 /dev/sdc");
			// CvfsDisk0 has a "[Disk CvfsDisk0]" line, so it is exposed, and CvfsDisk1 has none;
			// drives come back as whole label lines, device path included.
			Enumerate(bridge, new[] { "CvfsDisk0 /dev/sdb" }, new[] { "CvfsDisk1 /dev/sdc" });

			int added, removed;
			Assert.True(bridge.ConfigureiSCSIMediaDrives(out added, out removed));
			Assert.Equal(1, added);
			Assert.Equal(1, removed);	// CvfsDisk9 is no longer labelled
			// The kept entry stays first and the new one is appended after it.
			Assert.Equal("[Global]\n[Disk CvfsDisk0]\n[Disk CvfsDisk1]\n", Config);
			Enumerate(bridge, new[] { "CvfsDisk0 /dev/sdb", "CvfsDisk1 /dev/sdc" }, new string[0]);

			Assert.True(bridge.Purge());
			WaitForNoDisksInConfig();
			// With no "[Disk" line left, every labelled disk is unexposed again.
			Enumerate(bridge, new string[0], new[] { "CvfsDisk0 /dev/sdb", "CvfsDisk1 /dev/sdc" });
		}

		[Fact]
		public void BridgeWithoutTheFileSystemRoleEnumeratesFromItsOwnConfig()
		{
			Bridge bridge = new Bridge();
			new SANServer().RemoveRoleConfiguration();
			Config = "[Global]\n[Disk CvfsDisk1]\n";
			ArrayList exposed = new ArrayList(), unexposed = new ArrayList();
			Assert.False(bridge.EnumerateiSCSIMediaDrives(ref exposed, ref unexposed));	// no C:\default.cfg

			Assert.True(bridge.SetFSConfigurationFile("[Disk CvfsDisk0]\n"));
			Assert.False(bridge.EnumerateiSCSIMediaDrives(ref exposed, ref unexposed));	// cvlabel finds no disk

			Disks("CvfsDisk0 /dev/sdb", "CvfsDisk1 /dev/sdc");
			// CvfsDisk0 counts as exposed because C:\default.cfg lists it, even though testfs.cfg
			// lists only CvfsDisk1.
			Enumerate(bridge, new[] { "CvfsDisk0 /dev/sdb" }, new[] { "CvfsDisk1 /dev/sdc" });
		}

		[Fact]
		public void LanGatewayPurgeTakesTheDisksOutOfTheConfig()
		{
			Config = "[Global]\n[Disk CvfsDisk0]\n";
			Disks("CvfsDisk0 /dev/sdb");
			Assert.True(new LANGateway().Purge());
			WaitForNoDisksInConfig();
		}
	}
}
