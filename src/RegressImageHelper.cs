/*
 * Maps a nullable regression flag to an icon. Null gives no image, while true or false gives the
 * matching ImageResources image, fetched on first request and cached in a static field for later
 * calls.
 */
using System.Windows.Media;
namespace BelneLia.TorroRex.BasicScreens
{
	public class RegressImageHelper
	{
		private static ImageSource RegressionOn = null;
		private static ImageSource RegressionOff = null;
		public static ImageSource GetRegressImageSourceByBool(bool? IsRegress)
		{
			if(IsRegress==null)
			{
				return null;
			}
			else
			{
				if (IsRegress == true)
				{
					if (RegressionOn == null)
						RegressionOn = ImageResources.RegressionOn; 
					return RegressionOn;
				}
                else
				{
					if (RegressionOff == null)
						RegressionOff = ImageResources.RegressionOff;
					return RegressionOff;
				}
			}

		}
	}
}
