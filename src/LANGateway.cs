/*
 * Remoting-exposed LAN gateway role object that reports this machine's IP-enabled network adapters
 * as XML, writes the client's file system config, and purges its setup on uninstall.
 * GetLANGatewayHBAConfiguration gathers adapters through WMI and places the one holding the host's
 * first DNS address first. It then hands the list to GetNetworkAdapter, which labels each adapter
 * and appends an element built by CreateNetworkAdapterNode. Purge refreshes the labels file
 * through RunCvLabel before asking the ConfigLANGatewayDrives tool to remove all drives.
 */
using System;
using System.IO;
using System.Collections;
using System.Management;
using System.Text;
using System.Xml;
using System.Net;

using Microsoft.Win32;

using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;

namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
	public class LANGateway : MarshalByRefObject, ILANGateway, IPurge
	{
		private CommonLib.Logger m_log;
		private SNFSHelper m_snfsHelper = new SNFSHelper();

		private const string FSS_CONFIG_LOCATION = @"C:\default.cfg";
		private const string LABELFILE_LOCATION = @"C:\labels.txt";

		private const string LICENSE_STRING = @"K2-LANGateway-SVR";
		private const int DEFAULT_TOE_BANDWIDTH = 100;

		/// <summary>
		/// Per-adapter snapshot holding the WMI Index, the MAC address, and the first IP address
		/// and subnet reported for it.
		/// </summary>
		private struct NWAdapter
		{
			public uint adapterIdx;
			public string mac;
			public string ip;
			public string subnetmask;
		}

		public LANGateway()
		{
			m_log = new CommonLib.Logger();
			m_log.CreateLog("IxmeZo K2 Config");

		}
		public override object InitializeLifetimeService()
		{
			// This is a workaround, client applications cannot block
			// on remoting invocations.  So return null which means
			// the server obj will not time out.
			return null;
		}

		/// <summary>
		/// Checks the registry for my existence.
		/// </summary>
		/// <returns>true if this is a LANGateway</returns>
		public bool IsLANGateway()
		{
			bool isLanGw = false;
			// True if any value under ServerRoles has the string form of snfsLanGateway; a missing
			// key gives false.
			RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"Software\IxmeZo Group\MAN\ServerRoles");
			if (rkey != null) 
			{
				System.String [] rString = rkey.GetValueNames();
				foreach(System.String sName in rString)
				{
					if(rkey.GetValue(sName).ToString() == RoleTypeEnum.snfsLanGateway.ToString())
					{
						isLanGw = true;
						break;
					}
				}
			}
			return isLanGw;
		}

		/// <summary>
		/// Gets the lan gateway network configuration
		/// </summary>
		public bool GetLANGatewayHBAConfiguration(ref string hbaConfiguration)
		{
			hbaConfiguration = System.String.Empty;
			XmlDocument xdoc = new XmlDocument();
			XmlElement root = xdoc.CreateElement("LANGatewayConfiguration");
			xdoc.AppendChild(root);

			String primaryIp = String.Empty;

			try 
			{
				// The first address DNS returns for the host name marks the primary adapter. Any
				// lookup failure is ignored and leaves primaryIp empty.
				IPHostEntry ipHostEntry =  Dns.GetHostEntry(Dns.GetHostName());
				
				if ( ipHostEntry.AddressList.Length > 0 )
				{
					primaryIp = ipHostEntry.AddressList[0].ToString();
				}
			}
			catch (Exception)
			{
			}
            
			ArrayList nwAdArr = new ArrayList();
			// Only IP-enabled adapter configurations are listed. The query runs outside any try,
			// so WMI errors reach the caller.
			ManagementObjectSearcher searcher = new ManagementObjectSearcher ("select * from Win32_NetworkAdapterConfiguration WHERE IPEnabled = 'TRUE'");
			ManagementObjectCollection mos = searcher.Get();
            bool primaryFound = false;
			bool exists;
			NWAdapter primaryAdapter;
			primaryAdapter.adapterIdx = 0;
			primaryAdapter.ip = String.Empty;
			primaryAdapter.mac = String.Empty;
			primaryAdapter.subnetmask = String.Empty;

			foreach(ManagementObject mInst in mos)				   
			{
				// The loopback adapter is skipped by a case-insensitive match on its trimmed
				// description.
				if(String.Compare(Convert.ToString(mInst["Description"]).Trim(), "Microsoft Loopback Adapter", true) == 0) continue; 
				string mac = Convert.ToString(mInst["MACAddress"]);
				// Only the first IP address and the first subnet of each adapter are kept.
				string ip = ((String[]) mInst["IPAddress"])[0];
                string submask = ((String[])mInst["IPSubnet"])[0];
				uint adapterIdx = (uint)mInst["Index"];
				exists = false;


				// Adapters are deduplicated by MAC against the list built so far; the primary
				// adapter is held apart until the end.
				foreach(NWAdapter nwAdp in nwAdArr)
				{
					if(mac == nwAdp.mac) 
					{
						exists = true;
						break;
					}
				}

				if(!exists)
				{
					if( ip == primaryIp)
					{
						primaryAdapter.adapterIdx = adapterIdx;
						primaryAdapter.ip = ip;
						primaryAdapter.mac = mac;
						primaryAdapter.subnetmask = submask;
						primaryFound = true;
					}
					else
					{
						NWAdapter nwAdapter;
						nwAdapter.adapterIdx = adapterIdx;
						nwAdapter.ip = ip;
						nwAdapter.mac = mac;
						nwAdapter.subnetmask = submask;
						nwAdArr.Add(nwAdapter);
					}
				}
			}

			if (primaryFound)
			{
				nwAdArr.Insert(0, primaryAdapter);
			}

			GetNetworkAdapter(ref nwAdArr, xdoc, ref root);

			XmlNode xmlNode = xdoc.DocumentElement;
			// Returns true on this path even with no adapters, giving an empty root element.
			hbaConfiguration = xmlNode.OuterXml;

			return true;
		}
		/// <summary>
		/// For each listed adapter, searcher.Get() is re-run and scanned for a Win32_NetworkAdapter
		/// with the same MAC. Only the first match yields an element, and adapters with no match
		/// are left out.
		/// </summary>
		private static bool GetNetworkAdapter(ref ArrayList adpArr, XmlDocument xdoc, ref XmlElement root)
		{
			ManagementObjectSearcher searcher = new ManagementObjectSearcher ("select * from Win32_NetworkAdapter");

            Int32 count = 0;
            foreach(NWAdapter nwAdapter in adpArr)
			{
					foreach(ManagementObject mInst in searcher.Get())
					{
                        // On OS version strings containing 5.0, matched adapters are labelled Port
                        // #0, Port #1 and so on in list order. Otherwise the label is the
                        // adapter's NetConnectionId, and adapters without one are skipped.
                        if (System.Environment.OSVersion.ToString().IndexOf("5.0") != -1)
						{
							if(nwAdapter.mac == Convert.ToString(mInst["MACAddress"]))
							{
                                string adapterName = string.Format("Port #{0}", count);
                                // The name of the adapter is not valid in the GetNetworkAdapters call for 5.0 OSes.
								System.Xml.XmlElement el = CreateNetworkAdapterNode(xdoc, adapterName, nwAdapter.mac, nwAdapter.ip, nwAdapter.subnetmask);
								root.AppendChild(el);
                                ++count;
								break;
							}
						}
						else 
						{
							if(nwAdapter.mac == Convert.ToString(mInst["MACAddress"]) && Convert.ToString(mInst["NetConnectionId"]) != String.Empty)
							{
								System.Xml.XmlElement el = CreateNetworkAdapterNode(xdoc, Convert.ToString(mInst["NetConnectionId"]), nwAdapter.mac, nwAdapter.ip, nwAdapter.subnetmask);
								root.AppendChild(el);
								break;
							}
						}
					}
			}
			return true;
		}

		/// <summary>
		/// Builds a LANGatewayHBA element with Label, MACAddress, IPAddress and SubnetMask
		/// attributes in that order, storing the values as given.
		/// </summary>
		private static XmlElement CreateNetworkAdapterNode(XmlDocument xdoc, String strAdapter, String MACAddress, String IPAddress, String subnetMask) 
		{
			XmlElement el = xdoc.CreateElement("LANGatewayHBA");
			XmlAttribute lbl  = xdoc.CreateAttribute("Label");
			lbl.Value = strAdapter;

			XmlAttribute macAddr = xdoc.CreateAttribute("MACAddress");
			macAddr.Value = MACAddress;
			
			XmlAttribute ip = xdoc.CreateAttribute("IPAddress");
			ip.Value = IPAddress;

			XmlAttribute sm = xdoc.CreateAttribute("SubnetMask");
			sm.Value = subnetMask;

			el.Attributes.SetNamedItem(lbl);
			el.Attributes.SetNamedItem(macAddr);
			el.Attributes.SetNamedItem(ip);
			el.Attributes.SetNamedItem(sm);
			return el;
		}

		/// <summary>
		/// Set the lan gateway config file with the file system
		/// config from the client (Default.cfg)
		/// </summary>
		public bool SetFSConfigurationFile(string fsConfig)
		{
			string file = FSS_CONFIG_LOCATION;

			try
			{
				// An empty fsConfig gives a zero buffer size, which StreamWriter rejects, so the
				// method logs and returns false. Otherwise the file is replaced in the system
				// default encoding.
				using (StreamWriter configFile = new StreamWriter(file, false, System.Text.Encoding.Default, fsConfig.Length))
				{
					configFile.Write(fsConfig);
					configFile.Close();
				}
			}
			catch (Exception e)
			{
				m_log.Write(e.Message);
				return false;
			}
			return true;
		}

		private XmlElement CreateHBANode(XmlDocument xdoc, ref string devCaption, ref string macAddr, 
										ref string ipAddr, ref string subnetMask)
		{
			// An empty MAC returns null; otherwise this builds the same four attributes as
			// CreateNetworkAdapterNode, and the ref arguments are only read.
			if (macAddr.Equals(string.Empty))
				return null;
			
			
			XmlElement chan = xdoc.CreateElement("LANGatewayHBA");
			XmlAttribute cap  = xdoc.CreateAttribute("Label");
			cap.Value = devCaption;

			XmlAttribute mac = xdoc.CreateAttribute("MACAddress");
			mac.Value = macAddr;

			XmlAttribute ip = xdoc.CreateAttribute("IPAddress");
			ip.Value = ipAddr;

			XmlAttribute sm = xdoc.CreateAttribute("SubnetMask");
			sm.Value = subnetMask;

			chan.Attributes.SetNamedItem(cap);
			chan.Attributes.SetNamedItem(mac);
			chan.Attributes.SetNamedItem(ip);
			chan.Attributes.SetNamedItem(sm);
			
			return chan;
		}

		// This is called when uninstalling
		// Remove "SANConfig" registry key
		// Remove drives from default.cfg
		// Remove drives from labels.txt
		public bool Purge(){

			// Remove the SANConfig key
			try
			{
				// A missing key raises ArgumentException, which is ignored; any other deletion
				// failure stops the purge with false.
				Registry.LocalMachine.DeleteSubKeyTree("Software\\IxmeZo\\SANConfig");
			}
			catch (System.ArgumentException)
			{
				// Means the key doesn't exist.
			}
			catch (Exception ex)
			{
				m_log.Write("Failed to delete the \"SANConfig\" registry key. " + ex.Message);
				return false;
			}
			
			// The labels file is refreshed before the -removeall call that receives it.
			if( false == RunCvLabel() ) {
				m_log.Write("Could not run cvlabel");
				return false;
			}

			// Remove drives from Default.cfg
			try
			{
				// Always uses the SNFS config path with -removeall. The tool's output is not
				// checked, so only an exception counts as failure.
				string args = String.Format("{0} {1} -removeall", m_snfsHelper.GetFileSystemConfigFilePath(), LABELFILE_LOCATION );
				Utils.Execute("ConfigLANGatewayDrives", args);
			}
			catch(Exception)
			{
				m_log.Write("LANGateway.Purge: Error reported by ConfigLANGatewayDrives.exe");
				return false;
			}

			return true;
		}

		private bool RunCvLabel()
		{
			bool retVal = true;
			// Truncates the labels file before running cvlabel, and opening it is outside the try,
			// so an open failure propagates. Empty output or an exception returns false and may
			// leave the file empty or partly written.
			StreamWriter sw = new StreamWriter(LABELFILE_LOCATION, false);
			try
			{
				string exe = SnfsCommonUtil.SnfsCommon.GetSnfsInstallDir() + @"\bin\cvlabel.exe";
				string strArgs = "-l -G";
				string result = Utils.ExecuteGetResult(exe, strArgs);
				if (String.Empty != result)
				{
					// Splitting on CR and LF separately creates an empty entry from each CRLF,
					// which the length check drops.
					string[] lines = result.Split("\r\n".ToCharArray());
					foreach(string line in lines)
					{
						if (line != null && line.Length > 0)
						{	
							sw.WriteLine(line);
						}
					}
				}
				else
				{
					m_log.Write("Run cvlabel failed ");
					retVal = false;
				}
			}
			catch (Exception e)
			{
				m_log.Write("Run cvlabel error : " + e.Message);
				retVal = false;
			}
			finally
			{
				sw.Close();
			}
			return retVal;
		}
	}
}
