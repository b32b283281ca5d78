using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	/// <summary>
	/// Each test works in a folder of its own, with SNFS's registry settings pointed at it;
	/// the registry keys that the tests write are removed after each.
	/// </summary>
	public abstract class ServerTest : IDisposable
	{
		protected const string MAN_REG_KEY = @"Software\IxmeZo Group\MAN";
		protected const string SERVICES = @"SYSTEM\CurrentControlSet\Services\";
		/// <summary>
		/// These are every key that the tests or the code under test write. HKLM is shared, so the
		/// assembly also turns off parallel tests.
		/// </summary>
		static readonly string[] testKeys = { @"Software\IxmeZo Group", @"Software\IxmeZo", @"Software\SNFS",
			SERVICES + "Metadataservice", SERVICES + "MSSQLSERVER", SERVICES + "SNMP", SERVICES + "mpio", SERVICES + "gibr",
			@"Software\Microsoft\Windows NT\CurrentVersion\iSCSI" };

		protected readonly string Dir = Path.Combine(Path.GetTempPath(), "santest-" + Guid.NewGuid().ToString("N"));
		protected readonly string SnfsDir;

		protected ServerTest()
		{
			// The keys are also deleted before each test, so keys left by an aborted run don't
			// leak into this one.
			foreach (string key in testKeys)
				Registry.LocalMachine.DeleteSubKeyTree(key, false);

			SnfsDir = Path.Combine(Dir, "snfs");
			Directory.CreateDirectory(Path.Combine(SnfsDir, "bin"));
			// The configuration checks in SANServerTests validate against this schema.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SANConfigSchema.xsd"), Path.Combine(Dir, "SANConfigSchema.xsd"));
			// The working folder is process-wide. Files written to relative paths, such as
			// PendingComputerName.txt and TargetOutput.txt, land in Dir.
			Environment.CurrentDirectory = Dir;

			Key(@"Software\SNFS").SetValue("InstallDir", SnfsDir);
			Key(@"Software\SNFS").SetValue("Version", "7.0.1");
			// This gives the names testfs.cfg, testfs_rvio.opt and cvfs_hmon_testfs used by the
			// tests.
			Key(MAN_REG_KEY + @"\vfs").SetValue("0FileSystemName", "testfs");
		}

		public void Dispose()
		{
			// The test leaves Dir before deleting it, because Windows won't delete a folder that
			// is the current directory.
			Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string key in testKeys)
				Registry.LocalMachine.DeleteSubKeyTree(key, false);
			Directory.Delete(Dir, true);
		}

		protected static RegistryKey Key(string name)
		{
			// CreateSubKey opens or creates the key, so even a read through Key leaves the key in
			// place.
			return Registry.LocalMachine.CreateSubKey(name);
		}

		/// <summary>
		/// A file of SNFS's config folder, named as the library names it.
		/// </summary>
		protected string SnfsConfigFile(string name)
		{
			return SnfsDir + @"\config\" + name;
		}
	}
}
