/*
 * Internal contract with a single method that restores a segment list.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    internal interface IMcMolDistSegSettingRestore
    {
        void RestoreSegmentList();
    }
}
