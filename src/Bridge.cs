/*
 * Remoting-exposed iSCSI bridge role object that reads and writes the bridge's HBA port settings
 * in the registry, finds Fibre Channel controllers through WMI, and runs external tools to expose
 * media drives over iSCSI. Port settings are stored as per-MAC subkeys of the driver Parameters
 * key. SetISCSIHBAConfiguration writes those subkeys, and GetISCSIHBAConfiguration merges them
 * with the port list under HBA_PORT_INFO_LOCATION into an XML string. Drive enumeration, drive
 * configuration and Purge each call RunCvLabel first to rewrite C:\labels.txt, then pass that file
 * and a file system config path to the ConfigiScsiDrives tool. GetToeBandwidth derives a bandwidth
 * figure by counting how many licenses it can check out.
 */
using System;
using System.IO;
using System.Collections;
using System.Management;
using System.Text;
using System.Diagnostics;
using System.Xml;

using Microsoft.Win32;

using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;


namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
	/// <summary>
	/// Derives from MarshalByRefObject so remote clients call it by reference. Implements IPurge so
	/// uninstall can call Purge.
	/// </summary>
	public class Bridge : MarshalByRefObject, IBridge, IPurge
	{
		/// <summary>
		/// Holds one subkey per iSCSI port, named by MAC address, with IpAddress and SubnetMask
		/// values. GetISCSIHBAConfiguration deletes this whole tree at the start of each read.
		/// </summary>
		const string	HBA_PORT_INFO_LOCATION = @"Software\IxmeZo\SANConfig\iSCSIPorts";
		/// <summary>
		/// Driver parameters key. SetISCSIHBAConfiguration and RemoveISCSIHBAConfiguration manage
		/// per-MAC subkeys here, and WritePersistentTargetName stores TargetName directly on it.
		/// </summary>
		const string	GIBR_DRIVER_LOCATION = @"System\CurrentControlSet\Services\gibr\Parameters";
		private CommonLib.Logger m_log;
		private SNFSHelper m_snfsHelper = new SNFSHelper();

		/// <summary>
		/// Config path used when this machine is not a file system server; SetFSConfigurationFile
		/// writes the client's config here.
		/// </summary>
		const string FSS_CONFIG_LOCATION = @"C:\default.cfg";
		/// <summary>
		/// Overwritten by RunCvLabel with cvlabel output, then passed to ConfigiScsiDrives as its
		/// second argument.
		/// </summary>
		const string LABELFILE_LOCATION	 = @"C:\labels.txt";

		const string LICENSE_STRING			= @"K2-ISCSI-SVR";
		/// <summary>
		/// Bandwidth per checked-out license and the fallback value; for example, three licenses
		/// give 300.
		/// </summary>
		const int DEFAULT_TOE_BANDWIDTH	= 100;

		public Bridge()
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
		/// <returns>true if this is an iSCSI Bridge</returns>
		public bool IsISCSIBridge()
		{
			bool ISCSIBridge = false;
			// Every value under ServerRoles is compared by its string form to the enum name, so
			// the role can sit under any value name. A missing key gives false.
			RegistryKey rkey = Registry.LocalMachine.OpenSubKey(@"Software\IxmeZo Group\MAN\ServerRoles");
			if (rkey != null) 
			{
				System.String [] rString = rkey.GetValueNames();
				foreach(System.String sName in rString)
				{
					if(rkey.GetValue(sName).ToString() == RoleTypeEnum.iScsiBridge.ToString())
					{
						ISCSIBridge = true;
						break;
					}
				}
			}
			return ISCSIBridge;
		}


		/// <summary>
		/// Gets the iSCSI hba configuration
		/// </summary>
		public bool GetISCSIHBAConfiguration(ref string hbaConfiguration)
		{
			// The out string stays empty on every exception path; a run that reaches the end sets
			// it to the XML.
			hbaConfiguration = String.Empty;
			System.Xml.XmlElement next = null;
			XmlDocument xdoc = new XmlDocument();
			XmlElement root = xdoc.CreateElement("iSCSIBridgeConfiguration");
			xdoc.AppendChild(root);

	
			try
			{
				// cleanup the hba registry area
				if (Registry.LocalMachine.OpenSubKey(HBA_PORT_INFO_LOCATION) != null)
				{
					// Deleting the tree before GetHBAInfo runs means the port subkeys enumerated
					// below are only those present after this point.
					Registry.LocalMachine.DeleteSubKeyTree(HBA_PORT_INFO_LOCATION);
				}
				
				// Get one of the iSCSI HBAs

				ManagementObjectSearcher searcher = new ManagementObjectSearcher (@"select * from Win32_SCSIController");
				
				string manuf = "";
				string desc = "";
				string iscsiController = "";

				// Scans every SCSI controller. The caption of the last one whose manufacturer
				// contains QLogic and whose caption contains iSCSI becomes the Label of every port
				// node; the label stays empty if none match.
				foreach (ManagementObject mInst in searcher.Get())
				{
					manuf = Convert.ToString (mInst["Manufacturer"]);
					desc = Convert.ToString (mInst["Caption"]);
					if ((manuf.Trim().IndexOf(@"QLogic") != -1) && (desc.Trim().IndexOf(@"iSCSI") != -1))
					{
						iscsiController = desc;	//default.
					}
				}

				// The tool's whole output is searched for the substring Error. A null reader or a
				// match skips the port listing but still returns true with just an empty root
				// element.
				StreamReader sr = Utils.Execute("GetHBAInfo", "");
				if(sr != null)
				{
					if(sr.ReadToEnd().IndexOf("Error") == -1)
					{

						RegistryKey rkIscsiPorts = Registry.LocalMachine.CreateSubKey(HBA_PORT_INFO_LOCATION);
						String macAddr = "";
						String ipAddr = "";
						String subnetMask = "";
						RegistryKey rkDriverData = Registry.LocalMachine.OpenSubKey(GIBR_DRIVER_LOCATION);

						String existingMacAddr = "";
						String existingIpAddr = "";
						String existingSubnetMask = "";
						Boolean bFound = false;
						
						foreach(String iscsiPortName in rkIscsiPorts.GetSubKeyNames() )
						{
							bFound = false;
							using (RegistryKey rkExistingChan = rkIscsiPorts.OpenSubKey(iscsiPortName))
							{
								// The port subkey name is taken as its MAC address.
								existingMacAddr = iscsiPortName;
								existingSubnetMask = "";
								foreach (String value in rkExistingChan.GetValueNames())
								{
									if (value == "IpAddress")
									{
										existingIpAddr = rkExistingChan.GetValue(value).ToString();
									}
									if (value == "SubnetMask")
									{
										existingSubnetMask = rkExistingChan.GetValue(value).ToString();
									}
								}
							}
							if (existingSubnetMask == "")
								existingSubnetMask = "255.255.255.0";

							foreach(String HBAMacAddress in rkDriverData.GetSubKeyNames())
							{
								using (RegistryKey rkInUse = rkDriverData.OpenSubKey(HBAMacAddress))
								{
									// Mac Address to display and return
									macAddr = HBAMacAddress;
									if (iscsiPortName == HBAMacAddress)
									{
										if (rkInUse.GetValue("IpAddress") != null)
										{
											ipAddr = rkInUse.GetValue("IpAddress").ToString();
										}
										else{
											ipAddr = "0.0.0.0";
										}

										if (rkInUse.GetValue("SubnetMask") != null)
										{
											subnetMask = rkInUse.GetValue("SubnetMask").ToString();
										}
										else{
											subnetMask = "255.255.255.0";
										}
										// CreateHBANode returns null for an empty MAC, so such
										// entries add no element.
										next = CreateHBANode(xdoc, ref iscsiController, ref macAddr, ref ipAddr, ref subnetMask);
										if( next != null)
										{
											root.AppendChild(next);
										}

										bFound = true;
										break;
									}
								}
							}
							if (!bFound)
							{
								next = CreateHBANode(xdoc, ref iscsiController, ref existingMacAddr, ref existingIpAddr, ref existingSubnetMask);
								if( next != null)
								{
									root.AppendChild(next);
								}
							}
						}


					}
					else
					{
						m_log.Write("GetiSCSIPortInfo.exe generated an error");
					}
				}
				else
				{
					m_log.Write("Error executing GetiSCSIPortInfo.exe");
				}
			}
			catch (ManagementException e)
			{
				// WMI failures are logged as errors and return false; any other exception is
				// logged at the default severity and also returns false.
				m_log.Write($"Error enumerating iSCSI HBAs : {e.Message}", Logger.EventSeverity.Error);
				return false;
			}
			catch (Exception e)
			{
				m_log.Write(e.Message);
				return false;
			}

			XmlNode xmlNode = xdoc.DocumentElement;

			// Gives, for example, <iSCSIBridgeConfiguration><iSCSIHBA Label=".." MACAddress=".."
			// IPAddress=".." SubnetMask=".." /></iSCSIBridgeConfiguration>.
			hbaConfiguration = xmlNode.OuterXml;

			return true;
		}

		/// <summary>
		/// Set iSCSI network interface config
		/// </summary>
		public bool SetISCSIHBAConfiguration(String MACAddress, String IPAddress, String subnetMask)
		{
			// All three arguments must be non-empty. CreateSubKey opens or creates the per-MAC
			// subkey, so repeated calls overwrite the previous IpAddress and SubnetMask.
			if (MACAddress != String.Empty && IPAddress != String.Empty && subnetMask != String.Empty)
			{
				RegistryKey regEntry;
				regEntry = Registry.LocalMachine.CreateSubKey(GIBR_DRIVER_LOCATION + "\\" + MACAddress);
				if (regEntry != null)
				{
					regEntry.SetValue("IpAddress", IPAddress);
					regEntry.SetValue("SubnetMask", subnetMask);
				}
			}
			else
			{
				return false;
			}

			return true;
		}

		public bool RemoveISCSIHBAConfiguration(String MACAddress)
		{
			if (MACAddress != String.Empty)  
			{
				// The false argument makes a missing subkey a no-op instead of an error, and an
				// empty MAC is skipped, so both cases still report true.
				Registry.LocalMachine.DeleteSubKey(GIBR_DRIVER_LOCATION + "\\" + MACAddress, false);
			}
			return true;
		}


		/// <summary>
		/// Gets the network controller that will be used to mount media
		/// </summary>
		public string GetFCHBAInformation()
		{
			// Get all controller info

			string manuf = "";
			string desc = "";

			try
			{
				ManagementObjectSearcher searcher = new ManagementObjectSearcher (@"select * from Win32_SCSIController");
				foreach(ManagementObject mInst in searcher.Get())
				{
					manuf = Convert.ToString (mInst["Manufacturer"]);
					desc = Convert.ToString (mInst["Caption"]);
					// Because && binds tighter than ||, a controller matches if it is QLogic with
					// Fibre in the caption, ATTO with Fibre in the caption, or any LSI controller.
					// The first match's caption is returned; an empty string means no match or an
					// error.
					if ((manuf.Trim().IndexOf(@"QLogic") != -1) && (desc.Trim().IndexOf(@"Fibre") != -1) || 
						(manuf.Trim().IndexOf(@"ATTO") != -1) && (desc.Trim().IndexOf(@"Fibre") != -1) || (manuf.Trim().IndexOf(@"LSI") != -1))
					{
						return desc;
					}
				}

				return "";
			}
			catch (ManagementException e)
			{
				m_log.Write($"Error enumerating FC HBAs : {e.Message}", Logger.EventSeverity.Error);
				return "";
			}
			catch (Exception e)
			{
				m_log.Write(e.Message);
				return "";
			}
		}


		/// <summary>
		/// Set the bridge's config file with the file system
		/// config from the client (Default.cfg)
		/// </summary>
		public bool SetFSConfigurationFile(string fsConfig)
		{
			string file = FSS_CONFIG_LOCATION;

			try
			{
				// The buffer size is the text length, so an empty fsConfig gives a zero size that
				// StreamWriter rejects; this is logged and returns false. Otherwise the whole file
				// is replaced using the system default encoding.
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


		/// <summary>
		/// Enumerates iSCSI Drives on local device
		/// </summary>
		public bool EnumerateiSCSIMediaDrives(ref ArrayList exposedDrives, ref ArrayList unexposedDrives)
		{
			// Results are appended to the caller's lists, which are not cleared first.
			bool bRetVal = true;					
			string strDir		= SNFSHelper.GetSNFSInstallDirectory();
			string strCmdLine		= "";
			string strConfigFile	= "";

			FileSystemServer fsServer = new FileSystemServer();
			// Only on a file system server is the SNFS install directory required; that branch
			// uses the SNFS config file, while other machines use the config written by
			// SetFSConfigurationFile.
			if ( fsServer.IsFileSystemServer() )
			{
				
				if (strDir == String.Empty)
				{
					m_log.Write("EnumerateiSCSIMediaDrives() : Could not locate SNFS install directory");
					return false;
				}

				strConfigFile = m_snfsHelper.GetFileSystemConfigFilePath();
				// Example command line: "<config path> C:\labels.txt -enum".
				strCmdLine = String.Format("{0} {1} {2}", strConfigFile, LABELFILE_LOCATION, "-enum");
			}
			else
			{
				strConfigFile = FSS_CONFIG_LOCATION;
				strCmdLine = String.Format("{0} {1} {2}", strConfigFile, LABELFILE_LOCATION, "-enum");
			}

			if(!File.Exists(strConfigFile))
			{
				m_log.Write("EnumerateiSCSIMediaDrives() : Could not locate default.cfg");
				return false;
			}

			// cvlabel runs first so the labels file handed to ConfigiScsiDrives holds fresh
			// output.
			if(false == RunCvLabel())
			{
				m_log.Write("EnumerateiSCSIMediaDrives() : Could not run cvlabel");
				return false;
			}

			try
			{
				string retVal = Utils.ExecuteGetResult("ConfigiScsiDrives", strCmdLine);
				// Any "ERROR:" substring in the tool's captured output counts as failure.
				if(retVal.IndexOf("ERROR:") == -1)
				{

					// TargetOutput.txt is opened by a relative path, so it is looked up in the
					// process's current directory.
					if(File.Exists("TargetOutput.txt"))
					{
						StreamReader sr = File.OpenText("TargetOutput.txt");
						string input;
						// Section headers are matched case-insensitively as substrings of each
						// trimmed line.
						string existingTargets = "[MediaDriveExistingTargets]".Trim().ToLower();
						string unexposedTargets = "[MediaDriveUnexposedTargets]".Trim().ToLower();
					
						// After the existing-targets header, non-empty lines go to exposedDrives
						// until the unexposed header. After that header, lines go to
						// unexposedDrives until the first blank line or end of file. Example:
						// header, A, blank, B, unexposed header, C, D, blank gives exposed A and B
						// and unexposed C and D.
						while ((input = sr.ReadLine()) != null)
						{
							if (input.Trim().ToLower().IndexOf(existingTargets) != -1)
							{
								input = sr.ReadLine();
								if (input != null && input != String.Empty && input.Trim().ToLower().IndexOf(unexposedTargets) == -1)
								{
									exposedDrives.Add(input);
								}
								while (input != null && input.Trim().ToLower().IndexOf(unexposedTargets) == -1 && (input = sr.ReadLine()) != null)
								{
									if (input.Trim().ToLower().IndexOf(unexposedTargets) != -1)
									{
										break;
									}
									else if (input != String.Empty)
									{
										exposedDrives.Add(input);
									}
								}
							}
							if (input.Trim().ToLower().IndexOf(unexposedTargets) != -1)
							{
								input = sr.ReadLine();
								if (input != null && input != String.Empty)
								{
									unexposedDrives.Add(input);
								}
								input = sr.ReadLine();
								while(input != null && input != String.Empty)
								{
									unexposedDrives.Add(input);
									input = sr.ReadLine();
								}
							}

						}
						sr.Close();
					}
					else
					{
						m_log.Write("TargetOutput.txt not created");
						bRetVal = false;
					}
				}
				else
				{
					m_log.Write("Error reported by ConfigiSCSIDrives.exe");
					bRetVal = false;
				}

			}
			catch (Exception e)
			{
				m_log.Write("EnumerateiSCSIMediaDrives() " + e.Message);
				bRetVal = false;
			}

			return bRetVal;
		}


		/// <summary>
		/// Commit iSCSI bridge configuration to registry
		/// </summary>
		public bool ConfigureiSCSIMediaDrives(out int addedDrives, out int removedDrives)
		{
			Boolean retVal = true;
			// Counts start at zero so they are defined on every early return.
			addedDrives = 0;
			removedDrives = 0;
			string strDir		= SNFSHelper.GetSNFSInstallDirectory();
			string ConfigIScsiDrivesCmdArgs = "";
			string sConfigFile = "";

			FileSystemServer fsServer = new FileSystemServer();
			// Same setup as EnumerateiSCSIMediaDrives, but the arguments have no -enum flag.
			if ( fsServer.IsFileSystemServer() )
			{
				if (strDir == String.Empty)
				{
					m_log.Write("ConfigureiSCSIMediaDrives() : Could not locate SNFS install directory");
					return false;
				}
				sConfigFile = m_snfsHelper.GetFileSystemConfigFilePath();
				ConfigIScsiDrivesCmdArgs = String.Format("{0} {1}", m_snfsHelper.GetFileSystemConfigFilePath(), 
																	LABELFILE_LOCATION);
			}
			else
			{
				sConfigFile = FSS_CONFIG_LOCATION;
				ConfigIScsiDrivesCmdArgs = String.Format("{0} {1}", FSS_CONFIG_LOCATION, LABELFILE_LOCATION);
			}
			// We should now have created a Default.cfg file

			if(!File.Exists(sConfigFile))
			{
				m_log.Write("Could not locate file system config file");
				return false;
			}

			if(false == RunCvLabel())
			{
				m_log.Write("Could not run cvlabel");
				return false;
			}

			try
			{
				// Example arguments: "<config path> C:\labels.txt".
				string s = Utils.ExecuteGetResult("ConfigiScsiDrives", ConfigIScsiDrivesCmdArgs);
				if(s.IndexOf("ERROR:") == -1)
				{
					using (RegistryKey rkey = Registry.LocalMachine.OpenSubKey("Software\\IxmeZo\\SANConfig"))
					{
						// The counts come from registry values read after the tool runs. A missing
						// key or an unparsable value throws, which is caught and returns false.
						addedDrives = int.Parse(rkey.GetValue("AddedEntries").ToString());
						removedDrives = int.Parse(rkey.GetValue("RemovedEntries").ToString());
					}
				}
				else
				{
					m_log.Write("TargetOutput.txt not created");
					retVal = false;
				}
			}
			catch (Exception e)
			{
				m_log.Write("ConfigureiSCSIMediaDrives() " + e.Message);
				retVal = false;
			}

			return retVal;
		}

		/// <summary>
		/// Run some checks to see if the configuration is valid.
		/// </summary>
		public bool ValidateBridgeConfiguration()
		{
			// This is just a place holder for whatever other validation needed.
			return true;
		}

		/// <summary>
		/// Create HBA ( Network adapter configuration ) node.
		/// </summary>
		private XmlElement CreateHBANode(	XmlDocument xdoc, ref string devCaption, ref string macAddr, 
											ref string ipAddr, ref string subnetMask)
		{
			// An empty MAC yields null, which callers skip; the ref arguments are only read.
			// Attributes are added in the order Label, MACAddress, IPAddress, SubnetMask.
			if (macAddr.Equals(string.Empty))
				return null;
			
			
			XmlElement chan = xdoc.CreateElement("iSCSIHBA");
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

		/// <summary>
		/// Writes the target name to the scsi miniport driver.
		/// </summary>
		public bool WritePersistentTargetName(String targetName)
		{
			// CreateSubKey opens the driver key or creates it if absent, and TargetName is
			// overwritten on each call.
			RegistryKey gvKey = Registry.LocalMachine.CreateSubKey(GIBR_DRIVER_LOCATION);
			if (gvKey != null)
			{
				gvKey.SetValue("TargetName", targetName);
				m_log.Write("Wrote " + targetName + " as a persistent target");
			}
			else
			{
				return false;
			}
	

			return true;
		}

		// This is called when uninstalling
		// Remove "SANConfig" registry key
		// Remove drives from default.cfg
		// Remove drives from labels.txt
		public bool Purge(){

			// Remove the SANConfig key
			try
			{
				// ArgumentException, raised when the key is absent, is swallowed so a repeated
				// purge continues; any other failure stops the purge.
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
				// Unlike enumeration, this always uses the SNFS config path. The tool's output is
				// not inspected, so only an exception counts as failure.
				string args = String.Format("{0} {1} -removeall", m_snfsHelper.GetFileSystemConfigFilePath(), LABELFILE_LOCATION );
				Utils.Execute("ConfigiScsiDrives", args);
			}
			catch(Exception)
			{
				m_log.Write("Bridge.Purge: Error reported by ConfigiSCSIDrives.exe");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Retrieves the current TCP/IP offload throughput limit in megabytes.
		/// </summary>
		public bool GetToeBandwidth(out int bandwidth)
		{
			// bandwidth is set before any return, so it reads 100 when no matching device is
			// present, when no license is found, or when a COM call throws.
			bandwidth = DEFAULT_TOE_BANDWIDTH;

			// When does this server have a 10G TOE (Chimney)?
			if (!Has10gTOE())
				return true;

			// Use the license code
			Interop.LicenseServer.ILicenseHandler licenseHandler = null;
			try
			{
				// The license handler is created through COM by ProgID; the true argument makes a
				// missing registration throw, which the catch turns into false.
				Type licHandlerType = Type.GetTypeFromProgID("LicenseServer.LicenseHandler", null, true);
				licenseHandler = (Interop.LicenseServer.ILicenseHandler)Activator.CreateInstance(licHandlerType);

				// Find the number of ToE licenses.  There is one per 100MB/s 
				if (0 == licenseHandler.LcFindLicense(LICENSE_STRING, 0))
					return false; // none found?   This shouldn't happen!

				// checkout/checkin each one until we're told there aren't any more
				int iCnt = 0;
				uint ret = 0;
				ArrayList checkoutIDs = new ArrayList();
				// Licenses are checked out one at a time until the handler returns 0, then every
				// checkout is checked back in so none stay held. Example: three successful
				// checkouts give 3 × 100 = 300.
				while ((ret = licenseHandler.LcCheckoutLicense(LICENSE_STRING, 1, "localhost", Environment.UserName, iCnt.ToString(), Process.GetCurrentProcess().Id)) > 0)
				{
					checkoutIDs.Add(ret);
					iCnt++;
				}

				foreach (uint checkoutID in checkoutIDs)
					licenseHandler.LcCheckinLicense(checkoutID);

				bandwidth = (iCnt > 0) ? iCnt * DEFAULT_TOE_BANDWIDTH : DEFAULT_TOE_BANDWIDTH;
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tells whether a 10G TOE NIC is possibly present.
		/// </summary>
		private bool Has10gTOE()
		{
			// Enumerates every Plug and Play device and returns true at the first whose DeviceID
			// starts with the fixed PCI vendor and device prefix.
			ManagementClass mgmtClass = new ManagementClass("Win32_PnPEntity");
			ManagementObjectCollection objs = mgmtClass.GetInstances();

			bool found = false;
			foreach (ManagementObject obj in objs)
			{
				if (obj.Properties["DeviceID"].Value.ToString().StartsWith(@"PCI\VEN_1077&DEV_8022"))
				{
					found = true;
					break;
				}
			}

			return found;
		}

		private bool RunCvLabel()
		{
			bool retVal = true;
			// The labels file is truncated before cvlabel runs, so after a failure it may be empty
			// or partly written. Opening it happens outside the try, so an open error propagates.
			StreamWriter sw = new StreamWriter(LABELFILE_LOCATION, false);
			try
			{
				string exe = SnfsCommonUtil.SnfsCommon.GetSnfsInstallDir() + @"\bin\cvlabel.exe";
				string strArgs = "-l -G";
				// cvlabel runs from the SNFS bin directory with -l -G and its output is captured;
				// empty output counts as failure.
				string result = Utils.ExecuteGetResult(exe, strArgs);
				if (String.Empty != result)
				{
					// Splitting on CR and LF separately turns each CRLF into an extra empty entry,
					// which the length check drops, so the file gets one line per non-empty output
					// line.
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
				// The writer is closed on every path so the file is flushed for the tools that
				// read it next.
				sw.Close();
			}
			return retVal;
		}
	}
}
