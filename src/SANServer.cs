/*
 * Provides a remotable server object that reads and writes an XML configuration file, reports
 * which software components are present on the machine, renames the host, and stores server roles
 * as numbered registry values. Reads try the backup copy first and fall back to the default
 * directory. Saves validate the XML against a schema, then write the default copy (inside a UNC
 * helper when that directory is a share) and then the backup copy. The default directory is static
 * and shared by every instance. Role saving clears the previous roles key first, and Purge reuses
 * that removal.
 */
using System;
using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;

namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
    /// <summary>
    /// An implementation of the ISANServer interface.
    /// </summary>
    public class SANServer : MarshalByRefObject, ISANServer, IPurge
    {
        /// <summary>
        /// Subkey name on its own, used by RemoveRoleConfiguration to delete the key from its
        /// parent.
        /// </summary>
        public const string rolesRegKeyName = "ServerRoles";
        /// <summary>
        /// Path under HKEY_LOCAL_MACHINE. RemoveRoleConfiguration opens the parent part as a
        /// separate literal, so a change here must be matched there.
        /// </summary>
        public const string rolesRegKey = @"Software\IxmeZo Group\MAN\" + rolesRegKeyName;
        
        /// <summary>
        /// Per-instance log, created in the constructor; every failure path in this class reports
        /// through it.
        /// </summary>
        private Logger m_log;
        /// <summary>
        /// Static, so a change made by SetDefaultXMLDirectory applies to every instance and to
        /// later reads and saves.
        /// </summary>
        private static string defaultConfigFileDir = @"V:\System\config";
        /// <summary>
        /// Evaluated once, when the type is initialized, from the shared utility directory.
        /// </summary>
        private static string backupConfigFileDir = Utils.sanConfigFileDir;
        private static string backupConfigFilePath = backupConfigFileDir + @"\SANconfig.xml";

        /// <summary>
        /// Recomputed on each access, so it always follows the current value of
        /// defaultConfigFileDir.
        /// </summary>
        private string defaultConfigFilePath
        {
            get
            {
                return defaultConfigFileDir + @"\SANconfig.xml";
            }
        }

        #region constructor
        /// <summary>
        /// The log must exist before any method that writes to it is called.
        /// </summary>
        public SANServer()
        {
            m_log = new Logger();
            m_log.CreateLog("IxmeZo K2 Config");
        }
        #endregion
        #region Lifetime overrides
        /// <summary>
        /// Returning null gives this remoted object an unlimited remoting lease, so clients keep
        /// using the same instance instead of having it collected when a lease expires.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
        #endregion
        /// <summary>
        /// Win32 call used by ChangeHostname. It returns zero on failure, and SetLastError keeps
        /// the error code available to the caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "SetComputerNameA", SetLastError = true)]
        private static extern int SetComputerNameA(String lpComputerName);
        #region Methods for handling the SAN configuration file
        /// <summary>
        /// Changes only the static directory. Nothing is checked here, so a bad path only surfaces
        /// later, when GetSANConfigurationFile or SaveSANConfigurationFile touches it. Always
        /// returns true.
        /// </summary>
        public bool SetDefaultXMLDirectory(string defaultXMLDirectory)
        {
            defaultConfigFileDir = string.Copy(defaultXMLDirectory);
            return true;

        }
        /// <summary>
        /// Returns the outer XML of the document element, so any XML declaration or prolog is not
        /// included. Returns false with an empty string when neither copy exists or neither loads.
        /// </summary>
        public bool GetSANConfigurationFile(ref string xmlConfiguration)
        {
            xmlConfiguration = string.Empty;
            bool rv = false;

            try
            {
                // The backup copy is tried first. Any exception here is logged and control falls
                // through to the default copy, so a corrupt backup does not block the read.
                if (System.IO.File.Exists(backupConfigFilePath))
                {
                    System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();
                    configDoc.Load(backupConfigFilePath);
                    System.Xml.XmlNode dataNode = configDoc.DocumentElement;
                    xmlConfiguration = dataNode.OuterXml;
                    rv = true;
                    return rv;
                }
            }
            catch (System.Xml.XmlException ex)
            {
                m_log.Write("failure to retrieve configuration file: " + ex.Message, Logger.EventSeverity.fatal);
            }
            catch (System.Security.SecurityException)
            {
                m_log.Write( "failed to retrieve " + backupConfigFilePath + " due to insufficient privileges.");
            }
            catch (Exception ex)
            {
                m_log.Write("General exception : failed to retrieve " + backupConfigFilePath + ": " + ex.Message);
            }

            try
            {
                // Fallback: reached only when the backup file is missing or failed to load.
                if (System.IO.File.Exists(defaultConfigFilePath))
                {
                    System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();
                    configDoc.Load(defaultConfigFilePath);
                    System.Xml.XmlNode dataNode = configDoc.DocumentElement;
                    xmlConfiguration = dataNode.OuterXml;
                    rv = true;
                    return rv;
                }
            }
            catch (System.Xml.XmlException ex)
            {
                m_log.Write("failure to retrieve configuration file: " + ex.Message, Logger.EventSeverity.fatal);
            }
            catch (System.Security.SecurityException)
            {
                m_log.Write("failed to retrieve " + defaultConfigFilePath + " due to insufficient privileges.");
            }
            catch (Exception ex)
            {
                m_log.Write("General exception : failed to retrieve " + defaultConfigFilePath + ": " + ex.Message);
            }

            // Still false at this point, because each successful branch returns early.
            return rv;
        }
        /// <summary>
        /// Works in three stages: schema validation, saving to the default directory, then saving
        /// to the backup path. A validation or parse failure returns false before anything is
        /// written. After that, the result is true if either save succeeded. For example, if the
        /// share is unreachable but the local backup is written, it returns true.
        /// </summary>
        public bool SaveSANConfigurationFile(string xmlData)
        {
            System.Xml.XmlTextReader schemaFile = null;
            System.Xml.XmlReader xmlValidatingReader = null;
            System.Xml.XmlReaderSettings xmlSettings = new System.Xml.XmlReaderSettings();
            System.IO.StringReader xmlStringBuf = new System.IO.StringReader(xmlData);
            System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();

            try
            {
                // The schema is loaded relative to the process's current directory, not the
                // assembly's location, so the working directory matters.
                schemaFile = new System.Xml.XmlTextReader(Environment.CurrentDirectory + @"\SANConfigSchema.xsd");
                xmlSettings.Schemas.Add("http://www.minerexixmezo.com/SANcfg", schemaFile);
                xmlSettings.ValidationType = System.Xml.ValidationType.Schema;
                // ValidationCallBack rethrows, so the first schema error aborts the read loop
                // below and lands in the catch, returning false.
                xmlSettings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(ValidationCallBack);
                xmlValidatingReader = System.Xml.XmlReader.Create(xmlStringBuf, xmlSettings);

                // Reading to the end is what drives validation; the nodes themselves are not used.
                while (xmlValidatingReader.Read())
                {
                    // do nothing
                }

                // Parsed separately, because the validating reader was only used for checking and
                // did not build a document.
                configDoc.LoadXml(xmlData);
            }
            catch (Exception ex)
            {
                m_log.Write(ex.Message);
                return false;
            }
            finally
            {
                // Closed even when validation throws.
                if (xmlValidatingReader != null)
                {
                    xmlValidatingReader.Close();
                }
            }

            // if the configure path is an UNC Path, extract the domain name, user name and password
            bool rv = false;

            try
            {
                // A directory starting with two backslashes is treated as a network share, and
                // credentials are taken from the XML being saved.
                if (defaultConfigFileDir.StartsWith(@"\\"))
                {
                    string HiResShareUNCPath = null;
                    string domainName = null;
                    string userName = null;
                    string password = null;

                    string xPath = @"/SAN/Device/DeviceConfiguration/ThirdPartyCIFSConfiguration";

                    // If the element is absent, the path, domain, user and password all stay null
                    // and are passed to the helper as null.
                    System.Xml.XmlElement node = configDoc.SelectSingleNode(xPath) as System.Xml.XmlElement;

                    if (node != null)
                    {
                        HiResShareUNCPath = node.GetAttribute("HiResShareUNCPath");
                        string delegateUser = node.GetAttribute("DelegateUser");
                        password = node.GetAttribute("DelegatePassword");

                        // Splits the delegate user into domain and user name parts.
                        Utils.ExtractDomain(delegateUser, out domainName, out userName);
                    }

                    // The directory check, any directory creation and the save all happen inside
                    // the helper's scope, and the helper is disposed afterwards.
                    using (Utils.UNCHelper helper = new Utils.UNCHelper(HiResShareUNCPath, domainName, password, userName))
                    {
                        if (!System.IO.Directory.Exists(defaultConfigFileDir))
                        {
                            System.IO.Directory.CreateDirectory(defaultConfigFileDir);
                        }

                        configDoc.Save(defaultConfigFilePath);
                        rv = true;
                    }
                }
                else
                {
                    // Local path: creates the directory if needed, then overwrites any existing
                    // file.
                    if (!System.IO.Directory.Exists(defaultConfigFileDir))
                    {
                        System.IO.Directory.CreateDirectory(defaultConfigFileDir);
                    }

                    configDoc.Save(defaultConfigFilePath);
                    rv = true;
                }
            }
            catch (System.Xml.XmlException ex)
            {
                m_log.Write( "failed to save " + defaultConfigFilePath + ": " + ex.Message);
            }
            catch (System.Security.SecurityException)
            {
                m_log.Write("failed to save " + defaultConfigFilePath + " due to insufficient privileges.");
            }
            catch (Exception ex)
            {
                m_log.Write("General exception : failed to save " + defaultConfigFilePath + ": " + ex.Message);
            }

            // Runs whether or not the default save succeeded, so the backup copy is written even
            // when the share fails.
            try
            {
                configDoc.Save(backupConfigFilePath);
                // Setting rv here means one successful save is enough for the method to report
                // success.
                rv = true;

            }
            catch (System.Xml.XmlException ex)
            {
                m_log.Write( "failed to save " + backupConfigFilePath + ": " + ex.Message);
            }
            catch (System.Security.SecurityException)
            {
                m_log.Write("failed to save " + backupConfigFilePath + " due to insufficient privileges.");
            }
            catch (Exception ex)
            {
                m_log.Write("General exception : failed to save " + backupConfigFilePath + ": " + ex.Message);
            }

            return rv;

        }

        /// <summary>
        /// Builds a SoftwareConfiguration document with seven component nodes in a fixed order:
        /// operating system, server software, file system server, file system client, SNMP, iSCSI,
        /// then MPIO. The same three ref strings are reused for every probe, so each probe's values
        /// become one node before the next probe overwrites them. Only XmlException is caught here.
        /// </summary>
        public bool GetSoftwareConfiguration(ref string softwareConfiguration)
        {
            string label = "";
            string version = "";
            string installed = "false";

            softwareConfiguration = string.Empty;

            try
            {
                System.Xml.XmlElement component = null;
                System.Xml.XmlDocument configDoc = new System.Xml.XmlDocument();

                // create root element
                System.Xml.XmlElement root = configDoc.CreateElement("SoftwareConfiguration");
                configDoc.AppendChild(root);

                // get operating system info
                ConfigHelper.GetOperatingSystemInformation(ref label, ref version, ref installed);
                // The installed flag is carried as the string "true" or "false", not as a bool.
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);

                // Its bool result is ignored, as are the results of the other probes; only the ref
                // values reach the node.
                GetServerSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);

                // get fsmpm service info
                GetFileSystemServerSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);

                // get File System Client info
                ConfigHelper.GetFileSystemClientSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);
                

                // get SNMP service info
                ConfigHelper.GetSNMPSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);

                // get ISCSI driver info
                GetIScsiSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);
 
                // get MPIO driver info
                GetMPIOSoftwareInformation(ref label, ref version, ref installed);
                component = ConfigHelper.CreateSoftwareComponentNode(configDoc, ref label, ref version, ref installed);
                root.AppendChild(component);

                // The whole document is returned as a string, in the same way
                // GetSANConfigurationFile returns its result.
                System.Xml.XmlNode dataNode = configDoc.DocumentElement;
                softwareConfiguration = dataNode.OuterXml;
            }
            catch (System.Xml.XmlException ex)
            {
                m_log.Write(ex.Message, Logger.EventSeverity.fatal);
                softwareConfiguration = string.Empty;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports installed when either the newer CurrentVersion key or the older service key
        /// exists under HKEY_LOCAL_MACHINE. The version is always left empty, and the method always
        /// returns true.
        /// </summary>
        private bool GetIScsiSoftwareInformation(ref string label, ref string version, ref string installed)
        {

            label = "Microsoft iSCSI Initiator";
            version = string.Empty;
            installed = "false";

            string newRegIScsiKeyStr = @"Software\Microsoft\Windows NT\CurrentVersion\iSCSI";
            string oldRegIScsiKeyStr = @"SYSTEM\CurrentControlSet\services\MSiSCSI";

            // OpenSubKey returns null for a missing key rather than throwing, which is why null is
            // what selects the fallback.
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(newRegIScsiKeyStr))
            {
                if (regKey != null)
                {
                    version = "";
                    installed = "true";
                }
                else
                {
                    using (Microsoft.Win32.RegistryKey regKey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(oldRegIScsiKeyStr))
                    {
                        if (regKey2 != null)
                        {
                            version = "";
                            installed = "true";
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Installed is set to "true" only when both the mpio and gdsm service keys exist. If
        /// either is missing, the defaults set above remain.
        /// </summary>
        private bool GetMPIOSoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = SoftwareDescription.MPIOSW;
            version = string.Empty;
            installed = "false";

            string mpioRegKeyStr = @"SYSTEM\CurrentControlSet\Services\mpio";
            string gdsmRegKeyStr = @"SYSTEM\CurrentControlSet\Services\gdsm";

            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(mpioRegKeyStr))
            {
                if (regKey != null)
                {
                    using (Microsoft.Win32.RegistryKey regKey2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(gdsmRegKeyStr))
                    {
                        if (regKey2 != null)
                        {
                            version = "";
                            installed = "true";
                        }
                    }
                }
            }
            return true;
        }


        #endregion

        #region Methods for handling the server configuration
        /// <summary>
        /// Returns false for an empty name and true without any call when the name already matches
        /// Environment.MachineName. The newName argument must not be null, because Equals is called
        /// on it.
        /// </summary>
        public bool ChangeHostname(string newName)
        {

            if (newName.Equals(string.Empty))
                return false;
            if (newName.Equals(Environment.MachineName))
            {
                return true;
            }
            // A zero return from the Win32 call means failure.
            int ret = SetComputerNameA(newName);
            if (ret == 0)
            {
                m_log.Write("ChangeHostname: SetComputerNameA returned " + ret);
                return false;
            }
            return true;
        }

        /// <summary>
        /// SaveRoleConfiguration saves the config roles to the registry
        /// </summary>
        /// <param name="dbServer"></param>
        /// <param name="fsServer"></param>
        /// <param name="iScsiBridge"></param>
        /// <param name="ftpServer"></param>
        /// <param name="nasServer"></param>
        /// <returns></returns>
        public bool SaveRoleConfiguration(bool dbServer, bool fsServer, bool iScsiBridge, bool ftpServer, bool nasServer, bool snfsLanGateway)
        {

            // Remove previous role configuration if there is one.
            RemoveRoleConfiguration();

            // Create the new ServerRoles key and store the new role configuration data.
            Microsoft.Win32.RegistryKey regKeyRoleConfig = null;

            // CreateSubKey opens the key if it already exists and creates it otherwise. Writing
            // under HKEY_LOCAL_MACHINE needs elevated rights, so permission failures arrive in the
            // catch below.
            try
            {
                regKeyRoleConfig = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(rolesRegKey);

                if (regKeyRoleConfig == null)
                {
                    m_log.Write( "Unable to create " + rolesRegKey);
                    return false;

                }
            }
            catch (Exception ex)
            {
                m_log.Write("error while creating " + rolesRegKey + ": " + ex.Message);
                return false;
            }

            // Value names are consecutive from "1" in the order the flags are tested, so there are
            // no gaps. For example, with fsServer and ftpServer set, the key holds "1" = fssServer
            // and "2" = ftpServer. With no flags set, the key exists but has no values.
            int count = 1;
            if (dbServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.dbserver.ToString());
            }

            if (fsServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.fssServer.ToString());
            }
            
            if (iScsiBridge)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.iScsiBridge.ToString());
            }

            if (ftpServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.ftpServer.ToString());
            }

            if (nasServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.nasServer.ToString());
            }

            if (snfsLanGateway)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.snfsLanGateway.ToString());
            }
            
            return true;
        }


        /// <summary>
        /// Follows the same pattern as SaveRoleConfiguration with a different role set. Numbering
        /// follows the order of the checks below (httpServer first), not the parameter order, so
        /// with httpServer and fsServer set, "1" is httpServer and "2" is fssServer.
        /// </summary>
        public bool SaveStratusRoleConfiguration(bool fsServer, bool httpServer, bool advEncoder, bool coreServices, bool ftpServer, bool nasServer)
        {
            // Remove previous role configuration if there is one.
            RemoveRoleConfiguration();

            // Create the new ServerRoles key and store the new role configuration data.
            Microsoft.Win32.RegistryKey regKeyRoleConfig = null;

            try
            {
                // Both save methods write to the same key, so whichever runs last replaces the
                // roles written by the other.
                regKeyRoleConfig = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(rolesRegKey);

                if (regKeyRoleConfig == null)
                {
                    m_log.Write("Unable to create " + rolesRegKey);
                    return false;

                }
            }
            catch (Exception ex)
            {
                m_log.Write("error while creating " + rolesRegKey + ": " + ex.Message);
                return false;
            }

            // Starts at 1, matching SaveRoleConfiguration.
            int count = 1;

            if (httpServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.httpServer.ToString());
            }

            if (fsServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.fssServer.ToString());
            }

            if (advEncoder)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.advEncoder.ToString());
            }

            if (coreServices)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.coreServices.ToString());
            }

            if (ftpServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.ftpServer.ToString());
            }

            if (nasServer)
            {
                regKeyRoleConfig.SetValue((count++).ToString(), RoleTypeEnum.nasServer.ToString());
            }

            return true;
        }

        /// <summary>
        /// RemoveRoleConfiguration removes the role types from the registry
        /// </summary>
        /// <returns></returns>
        public bool RemoveRoleConfiguration()
        {

            // Remove the ServerRoles (RegistryKey.DeleteSubKey will also recursively delete the key's subkeys).
            try
            {
                // The parent is opened writable, because deleting a subkey requires write access
                // on its parent.
                Microsoft.Win32.RegistryKey regKeyRoleConfig = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\IxmeZo Group\MAN", true);

                if (regKeyRoleConfig != null)
                {
                    // Passing false means a missing ServerRoles key is not an error, so the method
                    // returns true on a first run.
                    regKeyRoleConfig.DeleteSubKey(rolesRegKeyName, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into a false result instead of being thrown.
                m_log.Write($"error while deleting {rolesRegKey}: {ex.Message}");
                return false;
            }

            return true;
        }
        #endregion

        #region Configuration methods

        private bool GetSQLServerSoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = SoftwareDescription.SQLSERVER;
            version = "";
            installed = "false";

            System.Data.SqlClient.SqlDataReader rdr = null;
            System.Data.SqlClient.SqlConnection conn = null;
            try
            {
                // open the connection to the database
                conn = new System.Data.SqlClient.SqlConnection("server=" + Environment.MachineName + ";uid=" + DbServer.LOGON_USER + ";pwd=" + DbServer.LOGON_PWD + ";database=master;pooling=false");
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("select @@version", conn);
                conn.Open();
                rdr = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                // Set as soon as the query executes, so a server that returns no row still counts
                // as installed, with an empty version.
                installed = "true";
                while (rdr.Read())
                {
                    // SingleRow limits the reader to at most one row, so this loop runs at most
                    // once.
                    version = rdr.GetString(0);
                }
            }
            catch (Exception ex)
            {
                m_log.Write(ex.Message);
                // On a connection or query failure, the label is already set and installed stays
                // "false".
                return false;
            }
            finally
            {
                // Reader and connection are closed here on both the success and the failure paths.
                if (rdr != null)
                {
                    rdr.Close();
                }

                if (conn != null)
                {
                    conn.Close();
                    conn.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// The version comes from SNFSHelper whether or not the product is found. Installed depends
        /// only on whether fsm.exe exists in the bin folder under the install directory.
        /// </summary>
        private bool GetFileSystemServerSoftwareInformation(ref string label, ref string version, ref string installed)
        {

            label = SoftwareDescription.FSSSW;
            version = "";
            installed = "false";
            
            version = SNFSHelper.GetSNFSInstallVersion();

            if (System.IO.File.Exists(SNFSHelper.GetSNFSInstallDirectory() + @"\bin\fsm.exe"))
            {
                installed = "true";
            }
            else
            {
                installed = "false";
            }
            return true;
        }

        /// <summary>
        /// Reads the "version" value of the product's root key. Installed becomes "true" only when
        /// that value is present; a key without the value keeps the defaults.
        /// </summary>
        private bool GetServerSoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = SoftwareDescription.GVK2SRVSW;
            version = "";
            installed = "false";

            string regK2ServerKeyStr = @"Software\IxmeZo Group";

            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regK2ServerKeyStr))
            {
                if (regKey != null)
                {
                    if (regKey.GetValue("version") != null)
                    {
                        version = (string)regKey.GetValue("version");
                        installed = "true";
                    }
                }
                else
                {
                    version = "";
                    installed = "false";
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the default (unnamed) value of the LatestVersion key, which GetValue(null) returns,
        /// as the version string.
        /// </summary>
        private bool GetFCSCSISoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = SoftwareDescription.FCSCSI;
            version = "";
            installed = "false";

            string regFCKeyStr = @"Software\IxmeZo Group\FSM Fibre Channel SCSI Board\LatestVersion";

            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regFCKeyStr))
            {
                if (regKey != null)
                {
                    version =  regKey.GetValue(null).ToString();
                    installed = "true";
                }
                else
                {
                    version = "";
                    installed = "false";
                }
            }
            return true;
        }

        /// <summary>
        /// Takes the version from the CurrentVersion value when the key exists.
        /// </summary>
        private bool GetUIMSoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = SoftwareDescription.UIMSW;
            version = "";
            installed = "false";

            string regKeyStr = @"Software\IxmeZo Group\UIM";

            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKeyStr))
            {
                if (regKey != null)
                {
                    version = regKey.GetValue("CurrentVersion").ToString();
                    installed = "true";
                }
                else
                {
                    installed = "false";
                }
            }
            return true;
        }

        /// <summary>
        /// Locates the player executable through the InstallDir value and reports only the file's
        /// major version. For example, a file version of 7.6.9 gives "7". If the key exists but
        /// InstallDir is missing or the file is absent, the defaults remain.
        /// </summary>
        private bool GetQuickTimeSoftwareInformation(ref string label, ref string version, ref string installed)
        {
            label = "Apple QuickTime";
            version = "";
            installed = "false";

            string regKeyStr = @"Software\Apple Computer, Inc.\QuickTime";
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKeyStr))
            {
                if (regKey != null)
                {
                    if (regKey.GetValue("InstallDir") != null)
                    {
                        string path = regKey.GetValue("InstallDir").ToString();

                        path += @"\QuickTimePlayer.exe";

                        if (System.IO.File.Exists(path))
                        {
                            System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
                            version = versionInfo.FileMajorPart.ToString();
                            installed = "true";
                        }
                    }
                }
                else
                {
                    version = "";
                    installed = "false";
                }
            }
            return true;
        }

        /// <summary>
        /// Logs each validation event as fatal and rethrows its exception, which turns schema
        /// validation into fail-fast inside SaveSANConfigurationFile.
        /// </summary>
        private void ValidationCallBack(System.Object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            m_log.Write(args.Message, Logger.EventSeverity.fatal);
            throw args.Exception;
        }
        #endregion
        /// <summary>
        /// Purging consists only of removing the role configuration. The catch covers exceptions
        /// from anything RemoveRoleConfiguration does not handle itself.
        /// </summary>
        public bool Purge()
        {
            try
            {
                if (!RemoveRoleConfiguration())
                    return false;
            }
            catch (Exception ex)
            {
                m_log.Write("Failed to purge the SANServer. " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
