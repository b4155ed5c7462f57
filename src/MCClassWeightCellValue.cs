using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A class row of the class weight summary grid: the class weight with its averages and a
    /// molecular distribution cell, which shows how many segments the class has; a click on it
    /// opens the segment dialog.
    /// </summary>
    public class MCClassWeightCellValue : MCParamBaseCellValue
    {
        /// <summary>
        /// Wraps a class weight.
        /// </summary>
        public MCClassWeightCellValue(IValvariaAssayMCParamBase paraBase)
            : base(paraBase)
        {
            SegmentsCollection.CollectionChanged += SegmentsCollection_CollectionChanged;
        }

        /// <summary>
        /// The number of segments of the class, as text; null without a class weight.
        /// </summary>
        public string MolecularDistribution
        {
            get
            {
                if (ParaBase == null)
                {
                    return null;
                }
                return SegmentsCollection.Count.ToString();
            }
        }

        private void SegmentsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("MolecularDistribution");
        }
    }
}
