/*
 * Gives remote control over one Windows service, named by FAILOVER_MONITOR_SVC, and over two
 * values in a registry key under HKEY_LOCAL_MACHINE. Each service method builds a new
 * ServiceController through GetFMSvcController and reads its status. It acts only when the service
 * is cleanly Running or Stopped, and it logs and returns false on any other state or on an
 * exception. The two setters create the registry key if it is missing, while Purge only opens an
 * existing key and removes both values from it.
 */
using System;
using System.ServiceProcess;
using System.Runtime.Remoting;
using IxmeZo.Utility.SANConfig.CommonLib;
using IxmeZo.Utility.SANConfig.SANCfgCommonInterface;

namespace IxmeZo.Utility.SANConfig.SANServerInterface
{
	public class FailoverMonitor : MarshalByRefObject, IFailoverMonitor, IDeviceState, IPurge
	{
		private const string FAILOVER_MONITOR_SVC = "Metadataservice";

		private const string MAN_CONFIG = "IxmeZo K2 Config";
		private const string MAN_REG_KEY = @"Software\IxmeZo Group\MAN";

		private const string reglabel_switchAddress = "EthernetSwitchIPAddress";
		private const string reglabel_redundant		= "RedundantFSM";
		
		CommonLib.Logger m_log;
		
		public FailoverMonitor()
		{
			// The logger is opened once here, and every failure path in the class writes to it
			// instead of throwing to the remote caller.
			m_log = new CommonLib.Logger();
			m_log.CreateLog( MAN_CONFIG );
		}

		public override object InitializeLifetimeService()
		{
			// A null lifetime service means remoting never expires this object's lease, so client
			// proxies stay valid while the host process runs.
			return null;
		}

		private ServiceController GetFMSvcController()
		{
			ServiceController svc =null;
			try	{
				// Errors from this constructor give null, which callers turn into false; errors
				// raised later when Status is read fall into the callers' own try blocks.
				svc = new ServiceController(FAILOVER_MONITOR_SVC);
			}catch( Exception e )	{
				m_log.Write("DatabaseServer.GetFMSvcController: " + e.ToString());
				return null;
			}
			return svc;
		}

		public bool TakeOffline()
		{
			
			try	{

				ServiceController svc = GetFMSvcController();
				if(svc == null)
					return false;		

				// Stopping an already stopped service counts as success, so repeated calls are
				// harmless.
				if( true == svc.Status.Equals( ServiceControllerStatus.Stopped))	// already off - so we're done.
				{
					return true;
				}

				// Pending or paused states are rejected rather than waited on; only a Running
				// service is asked to stop.
				if( false == svc.Status.Equals( ServiceControllerStatus.Running))
				{
					m_log.Write("Metadataserviceis in an invalid state: " + svc.Status);
					return false;
				}
				// Stop only issues the request and does not wait, so true means the stop was
				// requested, not that it has finished.
				svc.Stop();
			}
			catch(Exception exception)
			{
				m_log.Write("Error while stopping Metadataservice: " + exception.Message);
				return false;
			}
			return true;
		}
		
		public bool IsOnline()
		{
			try	{
				ServiceController svc = GetFMSvcController();
				if(svc == null)
					return false;

				// StartPending counts as online, so a service that BringOnline has just started
				// reports online before it is fully running.
				return 
					svc.Status.Equals(ServiceControllerStatus.Running) ||
					svc.Status.Equals(ServiceControllerStatus.StartPending);
			}
			catch(Exception exception)
			{
				m_log.Write("DbServer.IsOnline()" + exception.Message);
				return false;
			}
		}

		public bool BringOnline()
		{
			try	{

				ServiceController svc = GetFMSvcController();
				if(svc == null)
					return false;

				if(true == svc.Status.Equals(ServiceControllerStatus.Running))  // already running, so we're done
				{
					return true;
				}

				if( false == svc.Status.Equals( ServiceControllerStatus.Stopped))
				{
					m_log.Write("Metadataserviceis in an invalid state: " + svc.Status);
					return false;
				}
				// Start returns without waiting for the Running state.
				svc.Start();
			}
			catch(Exception exception)
			{
				m_log.Write("Error while starting Metadataservice: " + exception.Message);
				return false;
			}
			return true;
		}

		public bool SetStartupMode(string mode)
		{
			bool rc = false;
			// The comparison is exact and case sensitive, so "automatic" is rejected and false is
			// returned without calling the utility.
			if (mode != "Automatic" && mode != "Manual" && mode != "Disabled")
			{
				m_log.Write("error while setting startup mode for Metadataservice: mode '" + mode +  "' is not valid.");
				return rc;
			}

			try
			{
				rc = SANConfig.CommonLib.Utils.ChangeServiceStartMode(FAILOVER_MONITOR_SVC, mode, false);
			}
			catch (Exception exception)
			{
				m_log.Write(exception.Message);
			}

			return rc;
		}

		public bool SetSwitchAddress(string switchAddress)
		{
			bool rc = false;
			try	{
				// CreateSubKey opens the key for writing, or creates it first if it does not
				// exist.
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(MAN_REG_KEY);
				if(key != null)	{				
					key.SetValue( reglabel_switchAddress, switchAddress ); 
					rc = true;
				}				
			}
			catch(Exception exc){
				m_log.Write("error while setting EthernetSwitchIPAddress: " + exc.Message);
			}
				
			return rc;
		}

		public bool SetRedundantName(string redundantName)
		{
			try	{
				// open the key for write access
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(MAN_REG_KEY);
				if(key == null)	{			
					m_log.Write("Could not create key " + MAN_REG_KEY);
					return false;
				}

				// An empty name removes the value, and the false flag suppresses the error when it
				// is already absent; a null name reaches SetValue, which throws, so the method
				// logs and returns false.
				if( string.Empty == redundantName)	{
					key.DeleteValue(reglabel_redundant,false);
				}else {
					key.SetValue(reglabel_redundant, redundantName); 
				}
			}catch(Exception exception) {
				m_log.Write("error while setting RedundantFSM: " + exception.Message );
				return false;
			}
			
			return true;
		}

		public bool Purge()
		{
			try	{
				// open the key for delete access
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(MAN_REG_KEY, true);
				if(key == null)	{			
					m_log.Write("FailoverMonitor.Purge: Unable to find registry key " + MAN_REG_KEY);
					return false;
				}

				// delete the available values
				string[] values = key.GetValueNames();
				// Each name is checked against the existing value list before deletion, because
				// DeleteValue without the flag throws on a missing value; if either value is
				// absent, the method still returns true.
				for(int i = 0; i < values.Length; i++) {
					if( reglabel_switchAddress == values[i])	{
						key.DeleteValue(reglabel_switchAddress);
						break;
					}
				}

				for(int i = 0; i < values.Length; i++) {
					if( reglabel_redundant == values[i])	{
						key.DeleteValue(reglabel_redundant);
						break;
					}
				}

			}catch(Exception exception) {
				m_log.Write("FailoverMonitor.Purge: Unable to delete registry values. " + exception.Message );
				return false;
			}
			
			return true;
		}

	}
}
