// Stand-in for Interop.LicenseServer, the COM interop assembly of the licence server.
// Only the interface that Bridge.GetToeBandwidth calls. No licence server is written:
// its COM class can't be activated here, so the licence check refuses.
namespace Interop.LicenseServer
{
	public interface ILicenseHandler
	{
		int LcFindLicense(string feature, int version);
		uint LcCheckoutLicense(string feature, int count, string host, string user, string tag, int processId);
		void LcCheckinLicense(uint checkoutId);
	}
}
