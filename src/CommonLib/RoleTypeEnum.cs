namespace IxmeZo.Utility.SANConfig.CommonLib
{
	/// <summary>
	/// The server roles, as SANServer stores them under ServerRoles.
	/// </summary>
	public enum RoleTypeEnum
	{
		dbserver,
		fssServer,
		iScsiBridge,
		ftpServer,
		nasServer,
		snfsLanGateway,
		httpServer,
		advEncoder,
		coreServices
	}
}
