/*
 * Checks FileSystemServer.IsPrimary against the file system manager's status memory, and
 * SANServer.ChangeHostname, which only records a pending name.
 */
using System;
using System.IO;
using IxmeZo.Utility.SANConfig.CommonLib;
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	/// <summary>
	/// The calls that go to kernel32, answered here by stubs/kernel32.c.
	/// </summary>
	public class Kernel32Tests : ServerTest
	{
		const string StatusMemory = "/dev/shm/cvfs_hmon_testfs";	// the file system manager's shared memory

		[Fact]
		public void IsPrimaryReadsTheFileSystemManagerStatus()
		{
			FileSystemServer server = new FileSystemServer();
			try
			{
				// With no status file, the call throws rather than returning false.
				Assert.Throws<SanConfigException>(() => server.IsPrimary());

				byte[] status = new byte[16];
				// An int 1 at byte 8 of the 16 bytes reads as primary; all zeros reads as not
				// primary.
				BitConverter.GetBytes(1).CopyTo(status, 8);
				File.WriteAllBytes(StatusMemory, status);
				Assert.True(server.IsPrimary());

				File.WriteAllBytes(StatusMemory, new byte[16]);
				Assert.False(server.IsPrimary());
			}
			finally
			{
				File.Delete(StatusMemory);
			}
		}

		[Fact]
		public void ChangeHostnameKeepsAValidNameAsThePendingName()
		{
			SANServer server = new SANServer();
			Assert.True(server.ChangeHostname("K2-SERVER_2"));
			// The name goes to PendingComputerName.txt in the test's working folder, and the
			// machine name stays unchanged.
			Assert.Equal("K2-SERVER_2", File.ReadAllText("PendingComputerName.txt").Trim());

			// A 16-character name and a name with a space are refused, leaving the pending name as
			// it was.
			Assert.False(server.ChangeHostname("K2SERVER12345678"));
			Assert.False(server.ChangeHostname("K2 SERVER"));
			Assert.Equal("K2-SERVER_2", File.ReadAllText("PendingComputerName.txt").Trim());
			Assert.NotEqual("K2-SERVER_2", Environment.MachineName);
		}
	}
}
