namespace IxmeZo.Utility.SANConfig.SANCfgCommonInterface
{
	/// <summary>
	/// Labels of the software components in the software configuration.
	/// </summary>
	public class SoftwareDescription
	{
		public const string MPIOSW = "Microsoft MPIO";
		public const string SQLSERVER = "Microsoft SQL Server";
		public const string FSSSW = "SNFS File System Server";
		public const string GVK2SRVSW = "IxmeZo K2 Server";
		public const string FCSCSI = "FSM Fibre Channel SCSI Board";
		public const string UIMSW = "IxmeZo UIM";
	}
}
