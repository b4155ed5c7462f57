// Stand-in for the host's AED29OOBJ: the host's object model constants as the module names them.
// Only the assay status the .inp export asks for: an assay taken from an assay library.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Constants of the host's object model.
    /// </summary>
    public static class AED29OOBJ
    {
        /// <summary>
        /// Assay description states.
        /// </summary>
        public static class AED29DESC_AED29DESC_Status
        {
            /// <summary>
            /// The status of an assay taken from an assay library.
            /// </summary>
            public const ValvariaAssayStatus AED29LIBR = ValvariaAssayStatus.Library;
        }
    }
}
