/*
 * Checks FileSystemServer's files in SNFS's config folder, named after the testfs file system that
 * ServerTest registers: fsmlist, testfs.cfg, license.dat and testfs_rvio.opt, and their renaming
 * on Purge. It also checks two numeric settings kept in range and the LAN gateway address.
 */
using System.IO;
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	public class FileSystemServerTests : ServerTest
	{
		readonly FileSystemServer server = new FileSystemServer();

		[Fact]
		public void PriorityIsWrittenToFsmlistAndReadBack()
		{
			int priority;
			Assert.False(server.FileSystemFsmListFileExists());
			Assert.False(server.GetFileSystemServerPriority(out priority));
			Assert.True(server.SetFileSystemServerPriority(3));
			Assert.True(server.FileSystemFsmListFileExists());
			// fsmlist gets one line: the file system name, a dot, then the priority.
			Assert.Equal("testfs . 3", File.ReadAllText(SnfsConfigFile("fsmlist")).Trim());
			Assert.True(server.GetFileSystemServerPriority(out priority));
			Assert.Equal(3, priority);

			File.WriteAllText(SnfsConfigFile("fsmlist"), "testfs");
			// A line with no priority field and a priority of 12 both read as failures, while 3
			// read back.
			Assert.False(server.GetFileSystemServerPriority(out priority));
			File.WriteAllText(SnfsConfigFile("fsmlist"), "testfs . 12");
			Assert.False(server.GetFileSystemServerPriority(out priority));
		}

		[Fact]
		public void ConfigFileIsSetReadAndFound()
		{
			Assert.False(server.FileSystemConfigFileExists());
			Assert.Null(server.GetFSConfigurationFile());

			Assert.True(server.SetFSConfigurationFile("[Global]\nFsBlockSize 16K\n"));
			Assert.True(server.FileSystemConfigFileExists());
			Assert.Equal("[Global]\nFsBlockSize 16K\n", server.GetFSConfigurationFile());
			Assert.True(File.Exists(SnfsConfigFile("testfs.cfg")));
		}

		[Fact]
		public void LicenseOfADeviceIsAddedReplacedAndRead()
		{
			// Blocks in license.dat are bounded by "# device begin" and "# device end" lines; the
			// other device's block must survive.
			const string other = "# k2server2 begin\nKEY 1111\n# k2server2 end";
			File.WriteAllText(SnfsConfigFile("license.dat"), other + "\n");

			Assert.True(server.SetLicenseString("k2server1", "# k2server1 begin\nKEY 2222\n# k2server1 end"));
			// The device name is matched regardless of case, and the block comes back with a
			// trailing newline.
			Assert.Equal("# k2server1 begin\nKEY 2222\n# k2server1 end\n", server.GetLicenseString("K2Server1"));

			Assert.True(server.SetLicenseString("k2server1", "# k2server1 begin\nKEY 3333\n# k2server1 end"));
			// Setting the same device again replaces its block rather than adding a second one.
			Assert.Equal("# k2server1 begin\nKEY 3333\n# k2server1 end\n", server.GetLicenseString("k2server1"));
			Assert.Equal(other + "\n", server.GetLicenseString("k2server2"));
			// An unknown device gives an empty string, not null.
			Assert.Equal("", server.GetLicenseString("k2server3"));
		}

		[Fact]
		public void RvioValuesAreSetReadAndRemoved()
		{
			uint rvios;
			Assert.True(server.SetRvioValue("Client1", 40));
			Assert.True(server.SetRvioValue("client2", 60));
			// Client names are matched regardless of case.
			Assert.True(server.GetRvioValue("CLIENT1", out rvios));
			Assert.Equal(40u, rvios);

			Assert.True(server.RemoveRvioValue("client1"));
			Assert.True(server.GetRvioValue("client1", out rvios));
			// A removed client still reads as success, with 0.
			Assert.Equal(0u, rvios);
			// Each client is one line, "client qosios *=value".
			Assert.Equal("client2 qosios *=60", File.ReadAllText(SnfsConfigFile("testfs_rvio.opt")).Trim());

			Assert.True(server.RemoveRvioValue("client2"));
			// Removing the last client deletes the file itself.
			Assert.False(File.Exists(SnfsConfigFile("testfs_rvio.opt")));
		}

		[Fact]
		public void ReferenceMovieAndMxfExportTypesAreSetInRange()
		{
			int type;
			Assert.True(server.SetReferenceMovieType(2));
			Assert.True(server.GetReferenceMovieType(out type));
			Assert.Equal(2, type);
			// 2 is accepted as a reference movie type and 3 is refused.
			Assert.False(server.SetReferenceMovieType(3));

			Assert.True(server.GetMXFExportType(out type));
			// Reads 0 before any value is set; 1 and 2 are accepted and -1 is refused.
			Assert.Equal(0, type);
			foreach (int exportType in new[] { 1, 2 })
			{
				Assert.True(server.SetMXFExportType(exportType));
				Assert.True(server.GetMXFExportType(out type));
				Assert.Equal(exportType, type);
			}
			Assert.False(server.SetMXFExportType(-1));
		}

		[Fact]
		public void PurgeRenamesTheConfigFiles()
		{
			foreach (string name in new[] { "testfs.cfg", "fsmlist", "fsnameservers", "testfs_rvio.opt" })
				File.WriteAllText(SnfsConfigFile(name), name);

			Assert.True(server.Purge());

			foreach (string name in new[] { "testfs.cfg", "fsmlist", "fsnameservers", "testfs_rvio.opt" })
				Assert.False(File.Exists(SnfsConfigFile(name)));
			// The config file becomes fs_old.cfg, not testfs_old.cfg; each other file gets "_old"
			// appended to its name.
			Assert.Equal("testfs.cfg", File.ReadAllText(SnfsConfigFile("fs_old.cfg")));
			Assert.Equal("fsmlist", File.ReadAllText(SnfsConfigFile("fsmlist_old")));
			Assert.Equal("fsnameservers", File.ReadAllText(SnfsConfigFile("fsnameservers_old")));
			Assert.Equal("testfs_rvio.opt", File.ReadAllText(SnfsConfigFile("testfs_rvio.opt_old")));
		}

		[Fact]
		public void LanGatewayIsRecordedAsSnfsDlcServer()
		{
			Assert.True(server.SetLANGateway("00:11:22:33:44:55"));
			// This is the value that SnfsCommon.SetDlcServer writes.
			Assert.Equal("00:11:22:33:44:55", Key(@"Software\SNFS").GetValue("DlcServer"));
		}
	}
}
