// Stand-in for the host's places where property lists are shown, as the module names them.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A place where a list of properties is shown.
    /// </summary>
    public enum VALVARIAPropertyDisplaySource
    {
        PropertyTableImportedFile,

        /// <summary>The cut properties offered in the assay report template.</summary>
        AdvTmplPropertySpec,

        /// <summary>The GC properties offered for components.</summary>
        SpSpPropertyCharacter,

        /// <summary>The bulk properties offered in the flash assay.</summary>
        FlashAssaySource,
        AssaySummaryRead,

        /// <summary>The properties offered in an assay's input (the back-blend streams).</summary>
        AssayInputs,
        CharacterOutputView
    }
}
