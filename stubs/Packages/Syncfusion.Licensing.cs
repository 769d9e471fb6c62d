// Stand-in for the Syncfusion.Licensing package (GAPS.md P.2): no licence check here, so registering does nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
