using BelneLia.TorroRex.GridControls;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
	public partial class VALVARIACharacterizationDataControl : UserControl, IValvariaCommonControl
	{
	}
}
