/*
 * Gathers the label, version and installed state of the operating system, the SNFS client and the
 * SNMP service, each filled into ref strings, and turns such a triple into a SoftwareComponent XML
 * element. Installed is kept as the text true or false, the form it takes as an attribute.
 */
using System;
using System.Xml;
using Microsoft.Win32;

namespace IxmeZo.Utility.SANConfig.SANCfgCommonInterface
{
	/// <summary>
	/// Software components of the software configuration.
	/// </summary>
	public class ConfigHelper
	{
		public static bool GetOperatingSystemInformation(ref string label, ref string version, ref string installed)
		{
			label = Environment.OSVersion.Platform.ToString();
			version = Environment.OSVersion.Version.ToString();
			installed = "true";
			return true;
		}

		public static bool GetFileSystemClientSoftwareInformation(ref string label, ref string version, ref string installed)
		{
			label = "SNFS File System Client";
			version = SNFSHelper.GetSNFSInstallVersion();
			// The client counts as installed only when cvlabel.exe is in the bin folder; with no
			// install directory recorded, the path becomes \bin\cvlabel.exe at the drive root.
			installed = System.IO.File.Exists(SNFSHelper.GetSNFSInstallDirectory() + @"\bin\cvlabel.exe") ? "true" : "false";
			return true;
		}

		public static bool GetSNMPSoftwareInformation(ref string label, ref string version, ref string installed)
		{
			label = "SNMP Service";
			version = "";
			installed = "false";

			// Only the presence of the SNMP service key counts, and the version stays empty.
			using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\SNMP"))
			{
				if (regKey != null)
				{
					installed = "true";
				}
			}
			return true;
		}

		public static XmlElement CreateSoftwareComponentNode(XmlDocument xdoc, ref string label, ref string version, ref string installed)
		{
			XmlElement component = xdoc.CreateElement("SoftwareComponent");
			XmlAttribute lbl = xdoc.CreateAttribute("Label");
			lbl.Value = label;

			XmlAttribute ver = xdoc.CreateAttribute("Version");
			ver.Value = version;

			XmlAttribute inst = xdoc.CreateAttribute("Installed");
			inst.Value = installed;

			component.Attributes.SetNamedItem(lbl);
			component.Attributes.SetNamedItem(ver);
			component.Attributes.SetNamedItem(inst);

			return component;
		}
	}
}
