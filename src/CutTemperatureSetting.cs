using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The form of a new cut's name and temperatures, shown as a dialog's content, and the
    /// reading of a typed cut temperature into SI: a number in the cuts' temperature unit, or
    /// "IBP" / "FBP".
    /// </summary>
    public class CutTemperatureSetting : UserControl, IValvariaGenericWindowContent
    {
        #region Constructor

        /// <summary>
        /// A form of the cut's name, lower and upper temperature, bound to this setting.
        /// </summary>
        public CutTemperatureSetting()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddRow(grid, 0, VALVARIABasicScreensResource.Text_ColumnHeaderCutName, "CutName");
            AddRow(grid, 1, VALVARIABasicScreensResource.TextLTHeader, "LTString");
            AddRow(grid, 2, VALVARIABasicScreensResource.TextUTHeader, "UTString");
            Content = grid;
            DataContext = this;
        }

        #endregion


        #region Properties

        /// <summary>
        /// The case, whose temperature unit is used when the cuts have none.
        /// </summary>
        public IValvariaCase Case { get; set; }

        /// <summary>
        /// The table the cut goes into.
        /// </summary>
        public IValvariaPropertiesForCutsTable CutsTable { get; set; }

        /// <summary>
        /// Whether a name already used in the table is refused.
        /// </summary>
        public bool IsCheckDuplicateName { get; set; }

        /// <summary>
        /// The cut's name as typed.
        /// </summary>
        public string CutName { get; set; }

        /// <summary>
        /// The lower temperature as typed.
        /// </summary>
        public string LTString { get; set; }

        /// <summary>
        /// The upper temperature as typed.
        /// </summary>
        public string UTString { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The temperature unit of the cuts: the first cut's, else the case's.
        /// </summary>
        public IValvariaUnitValue GetTemperatureUnit()
        {
            if (CutsTable != null && CutsTable.Cuts.Length > 0 && CutsTable.Cuts[0].TemperatureUnit != null)
                return CutsTable.Cuts[0].TemperatureUnit;
            return (Case == null || Case.CurrentUnits == null) ? null : Case.CurrentUnits.GetUnitValueForDimension("Temperature");
        }

        /// <summary>
        /// A typed temperature in SI: "IBP" and "FBP" give their markers, a number is read in the
        /// cuts' temperature unit; anything else gives the empty value.
        /// </summary>
        public double GetTemperSIValue(string text)
        {
            string trimmed = (text ?? string.Empty).Trim();
            if (string.Equals(trimmed, "IBP", System.StringComparison.OrdinalIgnoreCase)) return VALVARIAPreDefineValue.IBP;
            if (string.Equals(trimmed, "FBP", System.StringComparison.OrdinalIgnoreCase)) return VALVARIAPreDefineValue.FBP;
            double value;
            if (!VALVARIAGetValueUtility.getPropertyValueFromsValue(trimmed, out value)) return VALVARIAPreDefineValue.FEMPTY;
            VALVARIATemperature temperature = new VALVARIATemperature();
            temperature.SetValueInUnits(value, GetTemperatureUnit());
            return temperature.ValueSI;
        }

        /// <summary>
        /// The form may close when the cut has a name (one not in the table, when that is checked)
        /// and two readable temperatures, the lower below the upper.
        /// </summary>
        public bool CanClose()
        {
            double lower = GetTemperSIValue(LTString);
            double upper = GetTemperSIValue(UTString);
            if (string.IsNullOrEmpty(CutName) || lower == VALVARIAPreDefineValue.FEMPTY || upper == VALVARIAPreDefineValue.FEMPTY || lower >= upper)
            {
                VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageAddCutInvalid, CutName));
                return false;
            }
            if (IsCheckDuplicateName && CutsTable != null && System.Linq.Enumerable.Any(CutsTable.Cuts.Cuts, cut => cut.Name == CutName))
            {
                VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageAddCutInvalid, CutName));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The form itself.
        /// </summary>
        public Control GetUI()
        {
            return this;
        }

        /// <summary>
        /// Puts a label and a box bound to that property in a row of the grid.
        /// </summary>
        private static void AddRow(Grid grid, int row, string label, string propertyName)
        {
            TextBox box = new TextBox() { MinWidth = 120, Margin = new Thickness(4) };
            box.SetBinding(TextBox.TextProperty, new System.Windows.Data.Binding(propertyName) { Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            TextBlock text = new TextBlock() { Text = label, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(text, row);
            Grid.SetRow(box, row);
            Grid.SetColumn(box, 1);
            grid.Children.Add(text);
            grid.Children.Add(box);
        }

        #endregion
    }
}
