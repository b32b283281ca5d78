/*
 * Gives remote configuration of a shared file system server on this host: its configuration file,
 * its fsmlist priority file, device entries in license.dat, per-host I/O limits in an rvio options
 * file, and several registry settings. File locations come from SnfsCommon and SNFSHelper, so
 * every path is rooted in the install directory they report. GetRvioValue, SetRvioValue and
 * RemoveRvioValue each load the whole rvio file through ReadRvioFile into a Hashtable keyed by
 * lowercased host name, change it, and then write the whole table back through WriteRvioFile.
 * Purge copies existing configuration files aside under _old names before deleting them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;

using IxmeZo.Utility.SnfsCommonUtil;
using IxmeZo.Utility.SANConfig.CommonLib;


namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
	public class FileSystemServer : MarshalByRefObject, IFileSystemServer, SANCfgCommonInterface.IPurge
	{
		#region Private members

		private const string MAN_CONFIG				= "IxmeZo K2 Config";
		private const string MAN_REG_KEY			= @"Software\IxmeZo Group\MAN";
		private const string regkey_mxf				= @"Software\IxmeZo Group\Streaming\MXF";

		private const string regkey_mandrive		= @"Software\IxmeZo Group\MAN\vfs";

		private const string reglabel_manfsname		= "0FileSystemName";

		// Mainly used in this class
		CommonLib.Logger					m_log;
		/// <summary>
		/// Each instance creates its own helper objects; configuration paths come from
		/// m_snfsHelper, and the LAN gateway setting goes through m_snfsCommonLib.
		/// </summary>
		IxmeZo.Utility.SnfsCommonUtil.SnfsCommon m_snfsCommonLib = new IxmeZo.Utility.SnfsCommonUtil.SnfsCommon();
		IxmeZo.Utility.SANConfig.SANCfgCommonInterface.SNFSHelper m_snfsHelper = new IxmeZo.Utility.SANConfig.SANCfgCommonInterface.SNFSHelper();
		#endregion

		#region Native methods

		/// <summary>
		/// These kernel32 imports are used only by IsPrimary to read the shared memory mapping.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "OpenFileMapping", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		public static extern IntPtr OpenFileMapping(int dwDesiredAccess, bool bInheritHandle, string lpName);

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "MapViewOfFile", SetLastError = true)]
		public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, int dwDesiredAccess, int dwFileOffsetHigh, int dwFileOffsetLow, int dwNumBytesToMap);

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "UnmapViewOfFile", SetLastError = true)]
		public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

		[System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "CloseHandle", SetLastError = true)]
		public static extern bool CloseHandle(IntPtr handle);

		#endregion

		#region Constructor

        /// <summary>
        /// Constructor for FileSystemServer
        /// </summary>
        public FileSystemServer()
		{
			// Configure the logger instance
			m_log = new CommonLib.Logger();
			m_log.CreateLog( MAN_CONFIG );
		}


		/// <summary>
		/// A null lease keeps this remoted object alive for as long as the host runs.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		#endregion

		public bool IsFileSystemServer()
		{
			bool rc = false;
			// read from the registry value
			Microsoft.Win32.RegistryKey roleKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( MAN_REG_KEY + @"\ServerRoles");
			if (roleKey != null)
			{
				// Every value under ServerRoles is examined, and one whose text equals the
				// fssServer enum name is enough; a missing ServerRoles key yields false.
				foreach (string label in roleKey.GetValueNames())
				{
					if (roleKey.GetValue(label).ToString() == RoleTypeEnum.fssServer.ToString())
					{
						rc = true;
						break;
					}
				}
			}
			return rc;
		}

		/// <summary>
		/// Determines if this MetaData server is primary.
		/// Read the file system mapped file for the 'isPrimary' value
		/// Before reading the data in the memory mapped file it must 
		/// be viewed by mapping and unmapping it into user space.
		/// </summary>
		/// <returns>true if this is the Primary MetaData server</returns>
		public bool IsPrimary()
		{
			string fileSystemName;

			// read our SNFS File system name from the registry.
			using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regkey_mandrive))
			{
				if(key == null) {
					m_log.Write("Could not find SNFS file system name in registry key " + regkey_mandrive );
					throw new IxmeZo.Utility.SANConfig.CommonLib.SanConfigException(SanConfigException.ERR_SC_MVFSFILENOTFOUND);
				}
				// The file system name is needed to build the name of the mapping below.
				fileSystemName = key.GetValue(reglabel_manfsname) as string;
			}

			// Open and MapView the memory mapped files
			const int FILE_MAP_READ					= 0x0000004;
			// Each of the three failures in this sequence throws the same ERR_SC_MVFSFILENOTFOUND
			// error, so callers cannot tell which step failed.
			string csFileMapName					= "cvfs_hmon_" + fileSystemName;
			IntPtr hopenFileMapFsz					= OpenFileMapping(FILE_MAP_READ, false, csFileMapName);
			if(hopenFileMapFsz.Equals(IntPtr.Zero))	{
				throw new IxmeZo.Utility.SANConfig.CommonLib.SanConfigException(SanConfigException.ERR_SC_MVFSFILENOTFOUND);
			}

			// A byte count of zero maps the whole mapping object.
			IntPtr pCVFSMapSz = MapViewOfFile(hopenFileMapFsz, FILE_MAP_READ, 0, 0, 0);
			if (IntPtr.Zero == pCVFSMapSz)	{
				throw new IxmeZo.Utility.SANConfig.CommonLib.SanConfigException(SanConfigException.ERR_SC_MVFSFILENOTFOUND);
			}

			// read the important values
			int val = System.Runtime.InteropServices.Marshal.ReadInt32(pCVFSMapSz, 8);

			// Unmap and close the file mapping object handles
			UnmapViewOfFile(pCVFSMapSz);
			// The value is copied out before the view is unmapped, because the pointer is invalid
			// afterwards; the view is released before its mapping handle is closed.
			CloseHandle(hopenFileMapFsz);

			// Any positive value means primary; zero or a negative value means not primary.
			if (val > 0)
				return true;

			return false;
		}

		public bool GetFileSystemServerPriority(out int fsserverPriority)
		{
			// The out value starts at -1, so every failure path leaves a value that the final
			// check rejects.
			fsserverPriority = -1;
			StreamReader streamReader = null;
			string SNFSInstallDir = SnfsCommon.GetSnfsInstallDir();
			try
			{
				if (File.Exists(SNFSInstallDir + @"\config\fsmlist"))
				{
					streamReader = File.OpenText(SNFSInstallDir + @"\config\fsmlist");
					string line = streamReader.ReadToEnd();
					// For a file containing "fs1 . 2", trimming and splitting on single spaces
					// give ["fs1", ".", "2"].
					string[] serverPriority = line.Trim().Split(' ');
					// If the first token equals the whole trimmed line, the line had no space to
					// split on, so the method returns false.
					if (serverPriority[0].Trim().Equals(line.Trim()))
						return (false);
					for (int i=0; i < serverPriority.Length; i++)	
					{
						// Only single-character tokens other than "." are converted, and the last
						// one wins; in the example, "2" becomes 2, but a priority of 10 is never
						// picked up, so the method returns false.
						if (serverPriority[i].Length == 1 &&
							!serverPriority[i].StartsWith(@"."))
						{
							fsserverPriority = Convert.ToInt32(serverPriority[i]);
						}
					}
					if (fsserverPriority >= 0)
						return (true);
				}
			}
			catch(IOException exception)
			{
				m_log.Write("GetFileSystemServerPriority() " + exception.Message);
				return (false);
			}
			catch(Exception exception)
			{
				m_log.Write("GetFileSystemServerPriority() " + exception.Message);
				return (false);
			}
			finally 
			{
				// The finally block closes the reader on every path, including the early returns
				// inside the try.
				if (streamReader != null)
					streamReader.Close();
			}
			return (false);
		}

		public bool SetFileSystemServerPriority(int fsserverPriority)
		{
			string SNFSInstallDir = SnfsCommon.GetSnfsInstallDir();
			try
			{
				if( File.Exists( SNFSInstallDir + @"\config\fsmlist"))
				{
					// Both branches rewrite fsmlist from scratch as one line in the form "name .
					// priority", for example "fs1 . 0", which GetFileSystemServerPriority parses
					// back; only IOException is caught here.
					StreamWriter streamWriter = File.CreateText(SNFSInstallDir + @"\config\fsmlist");
					streamWriter.WriteLine ("{0} . {1}", SnfsCommon.GetFileSystemName(), fsserverPriority );
					streamWriter.Close();
				}
				else
				{
					StreamWriter streamWriter = File.CreateText(SNFSInstallDir + @"\config\fsmlist");
					streamWriter.WriteLine ("{0} . {1}", SnfsCommon.GetFileSystemName(), fsserverPriority );
					streamWriter.Close();
				}
			}
			catch(IOException exception)
			{
				m_log.Write(exception.Message);
				return (false);
			}

			return (true);
		}

		public string GetFSConfigurationFile()
		{
			string stringData = null;
			StreamReader reader = null;

			try	{
				// If opening the file fails, the error is logged and the method returns null, not
				// an empty string.
				reader = new StreamReader(m_snfsHelper.GetFileSystemConfigFilePath());
			}catch(Exception e) {
				m_log.Write( e.Message);
			}

			if(null != reader)	{
				stringData = reader.ReadToEnd();
				reader.Close();
			}

			return stringData;
		}

		public bool SetFSConfigurationFile(string fsConfig)
		{
			string cfgPath = m_snfsHelper.GetFileSystemConfigFilePath();

			try	{
				// open write only access configuration file
				StreamWriter writer = new StreamWriter(cfgPath, false, Encoding.Default, fsConfig.Length);
				writer.Write(fsConfig);
				writer.Close();
			}
			catch(Exception exception)	{
				m_log.Write(exception.Message);
				return false;
			}

			return true;
		}


		public string GetLicenseString(string deviceName)
		{
			string snfsInstallDir = IxmeZo.Utility.SANConfig.SANCfgCommonInterface.SNFSHelper.GetSNFSInstallDirectory();

			string licenseString = "";

			// An empty install directory, a missing license.dat or a device that never appears all
			// return an empty string.
			if(snfsInstallDir != string.Empty)
			{
				try
				{
					if(File.Exists(snfsInstallDir + @"\config\license.dat"))
					{
						StreamReader file = File.OpenText(snfsInstallDir+@"\config\license.dat");
						string readString;
						ArrayList licenses = new ArrayList();

						while ((readString = file.ReadLine()) != null)
						{
							// The match is a case-insensitive substring test; the block returned
							// runs from the first line naming the device through the next line
							// naming it. For example, lines "A dev1", "k", "B dev1", "C" return
							// the first three lines, and a device named only once returns
							// everything to the end of the file.
							if(readString.Trim().ToLower().IndexOf(deviceName.Trim().ToLower())!=-1)
							{
								licenses.Add(readString);
								while ((readString = file.ReadLine()) != null) 
								{
									licenses.Add (readString);
									if (readString.Trim().ToLower().IndexOf(deviceName.Trim().ToLower())!=-1)
									{
										break;
									}
								}
								break;
							}
						}
						if(licenses.Count > 0)
						{
							StringWriter strWriter = new StringWriter();
							foreach(string str in licenses)
								strWriter.WriteLine(str);
							licenseString = strWriter.ToString();
						}
						file.Close();
					}
				}
				catch(IOException exception)
				{
					m_log.Write(exception.Message);
					return (licenseString);
				}
			}
			return (licenseString);
		}

		public bool SetLicenseString(string deviceName, string licenseText)
		{
			string snfsInstallDir = IxmeZo.Utility.SANConfig.SANCfgCommonInterface.SNFSHelper.GetSNFSInstallDirectory();

			if( snfsInstallDir != string.Empty)
			{
				try
				{
					if(File.Exists(snfsInstallDir + @"\config\license.dat"))
					{
						StreamReader file = File.OpenText(snfsInstallDir+@"\config\license.dat");
						string readString = file.ReadToEnd();
						file.Close();

						// A device not yet in the file gets its license appended after extra line
						// breaks, leaving the existing content untouched.
						if(readString.Trim().ToLower().IndexOf(deviceName.Trim().ToLower()) == -1)
						{
							StreamWriter tempFile = File.AppendText(snfsInstallDir + @"\config\license.dat");
							tempFile.WriteLine(System.Environment.NewLine);
							tempFile.WriteLine(System.Environment.NewLine);
							tempFile.WriteLine(licenseText);
							tempFile.Close();
							return true;
						}

						file = File.OpenText(snfsInstallDir+@"\config\license.dat");
						
						ArrayList licenses = new ArrayList();

						while ((readString = file.ReadLine()) != null)
						{
							if(readString.Trim().ToLower().IndexOf(deviceName.Trim().ToLower()) != -1)
							{
								// This inner loop skips the device's existing block; after the
								// closing line that names the device again, the next line is read
								// and kept. For "X", "A dev1", "k", "B dev1", "Y", the kept lines
								// are "X" and "Y".
								while ((readString = file.ReadLine()) != null) 
								{
									if (readString.Trim().ToLower().IndexOf(deviceName.Trim().ToLower()) != -1)
									{
										readString = file.ReadLine();
										break;
									}
								}
							}
							// When the skipped block reaches the end of the file, readString is
							// null; a null entry is written as an empty line.
							licenses.Add(readString);
						}
						file.Close();
						if(licenses.Count > 0)
						{
							// The new content goes to a temp file first, then replaces license.dat
							// through delete and move; File.Delete does not throw when the temp
							// file is already gone.
							StreamWriter tempFile = File.CreateText(snfsInstallDir + @"\config\temp");
							foreach(string str in licenses)
								tempFile.WriteLine(str);
							tempFile.WriteLine(System.Environment.NewLine);
							tempFile.WriteLine(licenseText);
							tempFile.Close();
							File.Delete(snfsInstallDir+@"\config\license.dat");
							File.Move(snfsInstallDir + @"\config\temp", snfsInstallDir + @"\config\license.dat");
							File.Delete(snfsInstallDir+@"\config\temp");
						}
					}
				}
				catch(IOException exception)
				{
					m_log.Write(exception.Message);
					return (false);
				}
			}
			// The method also returns true when the install directory is empty and nothing is
			// written.
			return (true);
		}

		public bool ValidateFileSystemServerSettings()
		{
			return true;
		}

		public bool FileSystemConfigFileExists()
		{
			if( File.Exists( m_snfsHelper.GetFileSystemConfigFilePath()) )
				return(true);

			return(false);
		}

		public bool FileSystemFsmListFileExists()
		{
			if( File.Exists( SnfsCommon.GetSnfsInstallDir()+@"\config\fsmlist") )
				return(true);

			return(false);
		}

        public string GetSNFSInstallDirectory()
        {
            return IxmeZo.Utility.SnfsCommonUtil.SnfsCommon.GetSnfsInstallDir();
        }

        /// <summary>
		/// Presumes that the file system is down due to a SNFS install. simply renames any config and fsmlist files it finds
		/// so that stale values are not used by the newly installed SNFS
		/// </summary>
		public bool Purge()
		{
			try	{
				string snfsInstallDir		= SnfsCommon.GetSnfsInstallDir();
				string cfgPath				= m_snfsHelper.GetFileSystemConfigFilePath();	
				// The rvio path depends on the current file system name, so it is computed before
				// any file is moved.
				string rvioPath				= GetRvioFileName();	

				// look in default SNFS config location for a saved config file
				if( File.Exists( cfgPath ))	{
					SANCfgCommonInterface.SNFSHelper.StopFileSystem();	// just in case
					System.Threading.Thread.Sleep(1000);
					// Copying with overwrite set to true replaces an earlier fs_old.cfg, so only
					// the latest backup survives; every later file is backed up the same way
					// before it is deleted.
					File.Copy(cfgPath, snfsInstallDir + @"\config\fs_old.cfg", true );
					File.Delete(cfgPath);	
				}

				// see if we can NULL the fsmlist file
				if( File.Exists( snfsInstallDir + @"\config\fsmlist" ))	{
					File.Copy(snfsInstallDir + @"\config\fsmlist", snfsInstallDir + @"\config\fsmlist_old", true );
					File.Delete(snfsInstallDir + @"\config\fsmlist" );
				}
				// see if we can NULL the fsnameservers file
				if( File.Exists( snfsInstallDir + @"\config\fsnameservers" ))	{
					File.Copy(snfsInstallDir + @"\config\fsnameservers", snfsInstallDir + @"\config\fsnameservers_old", true );
					File.Delete(snfsInstallDir + @"\config\fsnameservers" );
				}

				// see if we can NULL the rio qos file
				if( File.Exists( rvioPath ))	{
					File.Copy(rvioPath, rvioPath + "_old", true);
					File.Delete(rvioPath);
				}
			}
			catch(Exception e)	{
				m_log.Write("Failed to clean up the file system server. " + e.Message);
				return false;
			}

			return true;
		}

		/// <summary>
		/// A host with no entry still returns true, with rvios left at 0; ReadRvioFile returns true
		/// on every path shown, and its failures escape as exceptions.
		/// </summary>
		public bool GetRvioValue(string host, out uint rvios)
		{
			rvios = 0;
			Hashtable rvioValues;
			if(false == ReadRvioFile(out rvioValues)) {
				return false;
			}

			foreach(string key in rvioValues.Keys)	{
				if(host.ToLower() == key.ToLower())	{
					// Keys are stored in lowercase, so key.ToLower() gives back the same key.
					rvios = (uint)rvioValues[key.ToLower()];
					return true;
				}
			}
			return true;
		}

		public bool SetRvioValue(string host, uint rvios)
		{
			Hashtable rvioValues;
			// A missing file gives an empty table, so the value is still written; for example,
			// ("HostA", 50) becomes the line "hosta qosios *=50".
			ReadRvioFile(out rvioValues);
			rvioValues[host.ToLower()] = rvios;
			return WriteRvioFile(rvioValues);
		}

        public bool RemoveRvioValue(string host)
        {
            Hashtable rvioValues;
            ReadRvioFile(out rvioValues);

            foreach (string key in rvioValues.Keys)
            {
                if (host.ToLower() == key.ToLower())
                {
                    // The method returns right after Remove, so the modified Hashtable's
                    // enumerator is never advanced again, which would throw. An absent host leaves
                    // the file untouched.
                    rvioValues.Remove(key.ToLower());
                    return WriteRvioFile(rvioValues);
                }
            }
            return true;
        }

		public bool ReadRvioFile(out System.Collections.Hashtable rvioValues)
		{
			rvioValues = new Hashtable();

			// define the separators for the file format.
			string fileName = GetRvioFileName();
			if(File.Exists(fileName) == false)
				return true;

			using(StreamReader sr = new StreamReader(fileName)) {

				char[] separators = new char[2];
				separators[0] = ' ';
				separators[1] = '\t';
			
				string line;
				while((line = sr.ReadLine()) != null) {
					// only read qosios lines
					if(true == line.Contains("qosios"))	{
						// get 3 tokens 
						string[] tokens = line.Split(separators);
						// Splitting on single spaces or tabs means "hosta qosios *=50" gives
						// ["hosta", "qosios", "*=50"], and the value parsed is 50.
						string clientName = tokens[0];
						
						// A third token without the "*=" prefix, or one that is not a valid
						// unsigned number, is skipped; a matching line with fewer than three
						// tokens throws IndexOutOfRangeException out of the method, and a repeated
						// client name keeps the last value.
						if(true == tokens[2].StartsWith("*="))	{
							uint iosVal;
							if(true == UInt32.TryParse(tokens[2].Substring(2), out iosVal))	{
								rvioValues[clientName.ToLower()] = iosVal;
							}
						}				
					}
				} // end while
				sr.Close();
			}
			return true;
		}

		public bool WriteRvioFile(Hashtable rvioValues)
		{
			string fileName = GetRvioFileName();
			
			// just delete the file if we're giving nothing
			if(rvioValues.Count <= 0) {
				// Removing the last host deletes the file outright; File.Delete does not throw if
				// the file is already absent.
				File.Delete(fileName);
				return true;
			}

			// open file for writing
			using(StreamWriter file = new StreamWriter(fileName, false))	{
				if(file == null)
					return false;

				foreach(string key in rvioValues.Keys)	{
					uint iosVal = (uint)rvioValues[key];
					// Each line uses the format that ReadRvioFile parses; lines come out in
					// Hashtable enumeration order, which is not sorted.
					file.WriteLine(key + " qosios *=" + iosVal);
				}
				file.Close();
			}
			return true;
		}

		// generates the file name for the RIO file
		private string GetRvioFileName()
		{
			// Combines the install directory, the config folder and the file system name into a
			// single "<name>_rvio.opt" path.
			return SnfsCommon.GetSnfsInstallDir() + @"\config\" + SnfsCommon.GetFileSystemName() + "_rvio.opt";
		}

		/// <summary>
		/// Get the way reference files are created
		/// </summary>
		/// <param name="refTypeCode">return code</param>
		/// <returns>true if we could get the value from the registry.</returns>
		public bool GetReferenceMovieType( out int refTypeCode )
		{
			refTypeCode = 0;
			Microsoft.Win32.RegistryKey key = null;
			try {
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( MAN_REG_KEY, true );
				// A missing value gives the default 0; a missing key makes key null and the call
				// throws, and a value that is not a DWORD fails the int cast; both are logged and
				// return false.
				refTypeCode = (int)key.GetValue( "ReferenceFileType", refTypeCode );	// default File creator is 0 - IxmeZo Group
			}
			catch( Exception e ) {
				m_log.Write( "Exception when trying to get reference type from the registry. " + e.ToString(), Logger.EventSeverity.Error );
				return false;
			}
			finally	{
				if( null != key )
					key.Close();
			}

			return true;
		}

		/// <summary>
		/// Set the way reference files are created
		/// </summary>
		/// <param name="refTypeCode">reference movie file type of the movie</param>
		/// <returns>true if we could set the value in the registry.</returns>
		public bool SetReferenceMovieType( int refTypeCode )
		{
			// Only codes 0 through 2 are accepted; the value is stored as a DWORD, which
			// GetReferenceMovieType reads back as an int.
			if( refTypeCode < 0 || refTypeCode > 2 )
				return false;

			Microsoft.Win32.RegistryKey key = null;
			try {
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( MAN_REG_KEY, true );
				key.SetValue( "ReferenceFileType", (uint)refTypeCode, Microsoft.Win32.RegistryValueKind.DWord );
			}
			catch( Exception e ) {
				m_log.Write( "Exception when trying to set reference type in the registry. " + e.ToString(), Logger.EventSeverity.Error );
				return false;
			}
			finally	{
				if( null != key )
					key.Close();
			}

			return true;
		}

		/// <summary>
		/// Get the file type used when MXF files are exported.
		/// </summary>
		/// <param name="exportType">0 for ST377M, 1 for OpAtom, or 2 for ARD</param>
		/// <returns>true if we could get the value from the registry.</returns>
		public bool GetMXFExportType( out int exportType )
		{
			exportType = 0;
			int use377M	 = 1;
			int useArdXml = 0;
			Microsoft.Win32.RegistryKey key = null;
			try {
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( regkey_mxf, true );
				if( null != key ) {
					// A missing MXF key keeps the defaults 377M=1 and ARD=0, so the result is 0.
					use377M	  = (int)key.GetValue( "377M", use377M );
					useArdXml = (int)key.GetValue( "ARD", useArdXml );
				}

				
				// ARD takes precedence over 377M; for example, 377M=0 with ARD=0 gives 1, and
				// ARD=1 gives 2 whatever 377M holds.
				if( useArdXml != 0 ) {
					exportType = 2; // ARD XML
				} else if( use377M == 0) {
					exportType = 1; // OpAtom
				} else {
					exportType = 0; // ST377M
				}
			}
			catch( Exception e ) {
				m_log.Write( "Exception when trying to get MXF export type from the registry. " + e.ToString(), Logger.EventSeverity.Error );
				return false;
			}
			finally	{
				if( null != key )
					key.Close();
			}
			return true;
		}

		/// <summary>
		/// Set the file type used when MXF files are exported.
		/// </summary>
		/// <param name="exportType">0 for ST377M, 1 for OpAtom, or 2 for ARD</param>
		/// <returns>true if we could set the value in the registry.</returns>
		public bool SetMXFExportType( int exportType )
		{
			if( exportType < 0 || exportType > 2 )
				return false;

			// Codes map to the (377M, ARD) pairs 0 to (1,0), 1 to (0,0) and 2 to (0,1), which
			// GetMXFExportType decodes back to the same code.
			uint use377M  = (exportType == 0) ? 1u : 0u;
			uint useArdXml = (exportType == 2) ? 1u : 0u;

			Microsoft.Win32.RegistryKey key = null;
			try {
				key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( regkey_mxf, true );
				// Unlike the getter, this creates the MXF key when it is missing.
				if( null == key )
					key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey( regkey_mxf );

				key.SetValue( "377M", use377M, Microsoft.Win32.RegistryValueKind.DWord );
				key.SetValue( "ARD", useArdXml, Microsoft.Win32.RegistryValueKind.DWord );
			}
			catch( Exception e ) {
				m_log.Write( "Exception when trying to set MXF export type in the registry. " + e.ToString(), Logger.EventSeverity.Error );
				return false;
			}
			finally	{
				if( null != key )
					key.Close();
			}

			return true;
		}

        public bool SetLANGateway(string lanGatewayMacAddress)
        {
            // The result of SetDlcServer is not checked, so this method returns true whenever the
            // call does not throw.
            m_snfsCommonLib.SetDlcServer(lanGatewayMacAddress);
            return true;
        }


	}
}
