using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for TabPartAlgorithm.xaml
    /// </summary>
    public partial class TabPartAlgorithm : UserControl
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TabPartAlgorithm()
        {
            InitializeComponent();
            // The boxes edit the algorithm view model (the DataContext); the iteration limit is
            // checked by MaxterationsRule.
            tb_Tol.SetBinding(TextBox.TextProperty, "RegressTolerance");
            System.Windows.Data.Binding maxBinding = new System.Windows.Data.Binding("RegressMaxterations");
            maxBinding.ValidationRules.Add(new MaxterationsRule() { Max = 9999 });
            tb_Max.SetBinding(TextBox.TextProperty, maxBinding);
            tb_Sloppy.SetBinding(TextBox.TextProperty, "SloppyValue");
        }

        /// <summary>
        /// Textbox key down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The handler is shared by all three text boxes, so the box is taken from sender.
            TextBox box = sender as TextBox;
            if(box == null)
                return;

            // Enter and Tab both move focus to the next control, so Enter commits a field and
            // advances the same way Tab does.
            if (e.Key == System.Windows.Input.Key.Enter || e.Key == System.Windows.Input.Key.Tab)
            {
                box.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }

        #endregion
    }
}
