// Stand-in for LicenseLib.LicenseCode, the licence library's type that MainContent declares a
// field of. No registry serves the library and nothing in the code calls a member of it, so the
// type is all that stands in.
namespace LicenseLib
{
    public class LicenseCode
    {
    }
}
