using System.Windows.Media;
namespace BelneLia.TorroRex.BasicScreens
{
	public class RegressImageHelper
	{
		private static ImageSource StatusComplete = null;
		private static ImageSource EnableDataRegression = null;
		/// <summary>
		/// Returns null when the state is unknown; each icon is loaded on first use and then reused
		/// from its static field.
		/// </summary>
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
					if (StatusComplete == null)
						StatusComplete = ImageResources.RegressionOn; 
					return StatusComplete;
				}
                else
				{
					if (EnableDataRegression == null)
						EnableDataRegression = ImageResources.RegressionOff;
					return EnableDataRegression;
				}
			}

		}
	}
}
