/*
 * Shows similarity search results as plain text, one block per result: the assay and library
 * names, the property names and values in parentheses, then the result distance, with every number
 * given to four decimals.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for SearchAssayLibraryResultWindow.xaml
    /// </summary>
    public partial class SearchAssayLibraryResultWindow : Window
    {
        public SearchAssayLibraryResultWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the box's whole text. Each list keeps a trailing comma; for example, names A
        /// and B with values 1 and 0.25 give "(A,B,) : (1.0000,0.2500,)". A blank line ends each
        /// block.
        /// </summary>
        public void UpdateResults(IList<SimilarityResult> results)
        {
            this.resultTextBox.Clear();

            StringBuilder builder = new StringBuilder();
            foreach (SimilarityResult result in results)
            {
                builder.Clear();
                builder.Append(result.AssayName + "; " + result.LibName);
                builder.AppendLine();

                string propNames = string.Empty;
                foreach (string name in result.PropNames)
                {
                    propNames += name + ",";
                }
                builder.Append("(" + propNames + ")");
                builder.Append(" : ");
                string propValues = string.Empty;
                foreach (double value in result.Result.Data)
                {
                    propValues += string.Format("{0:f4},", value);
                }
                builder.Append("(" + propValues + ")");
                builder.AppendLine();
                builder.Append(string.Format("{0:f4}", result.ResultDist));
                builder.AppendLine();
                builder.AppendLine();

                this.resultTextBox.Text += builder.ToString();
            }
        }
    }
}
