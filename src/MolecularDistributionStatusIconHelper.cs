/*
 * Maps a status flag from 0 to 3 to one of four icons from ImageResources. Each icon is loaded on
 * first request into a static field shared by all callers, so later calls reuse the same
 * ImageSource. Any other flag yields null.
 */
using System.Windows.Media;

using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    public class MolecularDistributionStatusIconHelper
    {
        public static ImageSource GetRegressImageSourceByBool(int statusFlag)
        {

            if (statusFlag == 0)
            {
                // A null field means the icon is not loaded yet. The resource is read once and
                // then kept in the static field.
                if (StatusComplete16 == null)
                    StatusComplete16 = ImageResources.StatusComplete16;
                return StatusComplete16;
            }
            else if (statusFlag == 1)
            {
                if (StatusInComplete16 == null)
                    StatusInComplete16 = ImageResources.StatusInComplete16;
                return StatusInComplete16;
            }
            else if(statusFlag == 2)
            {
                if (StatusReadOnly16 == null)
                    StatusReadOnly16 = ImageResources.StatusReadOnly16;
                return StatusReadOnly16;
            }
            else if (statusFlag == 3)
            {
                if (StatusWarning16 == null)
                    StatusWarning16 = ImageResources.StatusWarning16;
                return StatusWarning16;
            }                
            else
                return null;
        }

        /// <summary>
        /// Lazily filled caches, one for each flag value from 0 to 3.
        /// </summary>
        private static ImageSource StatusComplete16 = null;
        private static ImageSource StatusInComplete16 = null;
        private static ImageSource StatusReadOnly16 = null;
        private static ImageSource StatusWarning16 = null;
    }
}
