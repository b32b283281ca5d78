/*
 * Checks SANServer's saving and reading of the SAN configuration, its report of installed
 * software, its roles as the other servers see them, and its refusal of an empty hostname.
 */
using System.IO;
using System.Xml;
using Xunit;

namespace IxmeZo.Utility.SANConfig.SANServerInterface.Tests
{
	public class SANServerTests : ServerTest
	{
		const string Config = "<SAN xmlns=\"http://www.minerexixmezo.com/SANcfg\"><Device Name=\"k2server1\" /></SAN>";

		[Fact]
		public void SavedConfigurationIsReadBackFromTheBackupThenTheDefaultCopy()
		{
			SANServer server = new SANServer();
			Assert.True(server.SaveSANConfigurationFile(Config));

			string xml = null;
			Assert.True(server.GetSANConfigurationFile(ref xml));
			Assert.Equal(Config, xml);

			// Utils.sanConfigFileDir is C:, so this deletes the backup copy; the read must still
			// succeed from another copy.
			File.Delete(@"C:\SANconfig.xml");
			xml = null;
			Assert.True(server.GetSANConfigurationFile(ref xml));
			Assert.Equal(Config, xml);
		}

		[Fact]
		public void MalformedOrInvalidConfigurationIsRefusedAndNotSaved()
		{
			SANServer server = new SANServer();
			// The first string isn't well-formed XML; the second is, but it has text inside SAN,
			// so it is refused for its content.
			Assert.False(server.SaveSANConfigurationFile("<SAN><Device></SAN>"));
			Assert.False(server.SaveSANConfigurationFile("<SAN xmlns=\"http://www.minerexixmezo.com/SANcfg\">text</SAN>"));

			string xml = null;
			Assert.False(server.GetSANConfigurationFile(ref xml));
			// Nothing was saved, so the read fails and sets xml to an empty string.
			Assert.Equal(string.Empty, xml);
		}

		[Fact]
		public void SoftwareConfigurationReportsWhatIsInstalled()
		{
			// Key creates a subkey even without values, so for SNMP, iSCSI and mpio a bare key is
			// all the report sees.
			Key(@"Software\IxmeZo Group").SetValue("version", "9.2");
			File.WriteAllText(SnfsDir + @"\bin\fsm.exe", "");
			Key(SERVICES + "SNMP");
			Key(@"Software\Microsoft\Windows NT\CurrentVersion\iSCSI");
			Key(SERVICES + "mpio");

			string report = null;
			Assert.True(new SANServer().GetSoftwareConfiguration(ref report));

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(report);
			// The K2 version comes from the value just set, and the SNFS versions from the Version
			// that ServerTest wrote.
			Assert.Equal(7, doc.DocumentElement.ChildNodes.Count);
			Assert.Equal("true", Installed(doc, "IxmeZo K2 Server", "9.2"));
			// With fsm.exe in SNFS's bin folder, the server reads as installed and the client
			// doesn't.
			Assert.Equal("true", Installed(doc, "SNFS File System Server", "7.0.1"));
			Assert.Equal("false", Installed(doc, "SNFS File System Client", "7.0.1"));
			Assert.Equal("true", Installed(doc, "SNMP Service", ""));
			Assert.Equal("true", Installed(doc, "Microsoft iSCSI Initiator", ""));
			Assert.Equal("false", Installed(doc, "Microsoft MPIO", ""));	// no gdsm
		}

		static string Installed(XmlDocument doc, string label, string version)
		{
			// A label with no component makes component null, failing the test.
			XmlElement component = (XmlElement)doc.SelectSingleNode("/SoftwareConfiguration/SoftwareComponent[@Label='" + label + "']");
			Assert.Equal(version, component.GetAttribute("Version"));
			return component.GetAttribute("Installed");
		}

		[Fact]
		public void RolesAreSeenByTheServersUntilRemoved()
		{
			SANServer server = new SANServer();
			FileSystemServer fsServer = new FileSystemServer();
			Bridge bridge = new Bridge();
			LANGateway gateway = new LANGateway();

			Assert.True(server.SaveRoleConfiguration(true, true, true, false, false, true));
			// The servers were built before the save and still see the new roles, so each check
			// reads the roles at call time.
			Assert.True(fsServer.IsFileSystemServer() && bridge.IsISCSIBridge() && gateway.IsLANGateway());

			Assert.True(server.SaveStratusRoleConfiguration(true, true, false, false, false, false));
			Assert.True(fsServer.IsFileSystemServer());
			// These flags keep the file system role but drop the bridge and gateway.
			Assert.False(bridge.IsISCSIBridge() || gateway.IsLANGateway());

			Assert.True(server.RemoveRoleConfiguration());
			Assert.False(fsServer.IsFileSystemServer());

			server.SaveRoleConfiguration(false, false, true, false, false, true);
			Assert.True(server.Purge());
			Assert.False(fsServer.IsFileSystemServer() || bridge.IsISCSIBridge() || gateway.IsLANGateway());
		}

		[Fact]
		public void ChangeHostnameRefusesAnEmptyName()
		{
			Assert.False(new SANServer().ChangeHostname(""));
		}
	}
}
