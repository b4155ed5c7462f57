// Stand-in for the host's helper that writes a library's privilege information. The host encodes
// it in its own form; this stand-in writes the plain text "Source=...;Seller=...".
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Builds the privilege information of libraries.
    /// </summary>
    public static class PrivilegeStringHelper
    {
        /// <summary>
        /// The privilege information of a commercial (read-only) library from its source and seller.
        /// </summary>
        public static string CreateCommoncialLibraryPrivilegeInformation(string source, string seller)
        {
            return string.Format("Source={0};Seller={1}", source, seller);
        }
    }
}
