/*
 * Compares two successful assays of the current case by the Fréchet distance between their
 * property curves across cuts. Construction lists the names of successful assays and selects the
 * first two sorted names by default. It then fills the property list with names that both assays
 * populate fully. Changing either assay name refills the property list and its selection.
 * CompareCommand computes one distance for the selected property. RunCommand "Calculate" computes
 * one distance per listed property and combines them with MinkowskiDistance into
 * FrechetDistanceResult.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static BelneLia.TorroRex.Utility.VALVARIAUtility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class TestFrechetWindowViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Empty until BuildData finds two or more successful assays, then replaced by a sorted
        /// list of their names.
        /// </summary>
        public List<string> SuccessfulAssayNames { get; private set; } = new List<string>();
        private string _nameOfAssay1;
        private string _nameOfAssay2;
        private ObservableCollection<string> _propertyNames = new ObservableCollection<string>();
        private string _selectedPropertyName;
        /// <summary>
        /// Null until a comparison runs.
        /// </summary>
        private double? _frechetDistanceResult;

        public TestFrechetWindowViewModel(IValvariaDocument document)
        {
            // Document must be set before BuildData, because every assay lookup goes through Case,
            // which reads it.
            Document = document;
            BuildData();
            InitCommands();
        }

        // base objects
        protected IValvariaDocument Document
        {
            get;
            private set;
        }
        /// <summary>
        /// Evaluated on each access, so assay lists follow the document's current case rather than
        /// a cached one.
        /// </summary>
        protected IValvariaCase Case => Document?.GetCurrentCase();
        protected IEnumerable<IValvariaAssay> SuccessfulAssays
        {
            get
            {
                IEnumerable<IValvariaAssay> results = new List<IValvariaAssay>();
                if (Case?.Assays != null)
                {
                    // The Where result is deferred, so every enumeration filters Case.Assays
                    // again.
                    results = Case.Assays.Where(x => x.Description.Status == ValvariaAssayStatus.Success);
                }
                return results;
            }
        }
        // properties
        public string NameOfAssay1
        {
            get => _nameOfAssay1;
            set
            {
                if (_nameOfAssay1 != value)
                {
                    _nameOfAssay1 = value;
                    OnPropertyChanged(nameof(NameOfAssay1));
                    // Each name change rebuilds PropertyNames; when InitDefaultSelections sets
                    // NameOfAssay1 while NameOfAssay2 is still null, the second assay resolves to
                    // null and this first rebuild yields an empty list.
                    InitPropertyNames();
                }
            }
        }
        public string NameOfAssay2
        {
            get => _nameOfAssay2;
            set
            {
                if (_nameOfAssay2 != value)
                {
                    _nameOfAssay2 = value;
                    OnPropertyChanged(nameof(NameOfAssay2));
                    InitPropertyNames();
                }
            }
        }
        public ObservableCollection<string> PropertyNames
        {
            get => _propertyNames;
            set
            {
                if (_propertyNames != value)
                {
                    // The old collection is emptied before the reference is replaced, so anything
                    // still holding it sees no names.
                    _propertyNames.Clear();
                    _propertyNames = value;
                    OnPropertyChanged(nameof(PropertyNames));
                }
            }
        }
        public string SelectedPropertyName
        {
            get => _selectedPropertyName;
            set
            {
                if (_selectedPropertyName != value)
                {
                    _selectedPropertyName = value;
                    OnPropertyChanged(nameof(SelectedPropertyName));
                }
            }
        }
        public double? FrechetDistanceResult
        {
            get => _frechetDistanceResult;
            set
            {
                if (_frechetDistanceResult != value)
                {
                    _frechetDistanceResult = value;
                    OnPropertyChanged(nameof(FrechetDistanceResult));
                }
            }
        }
        // private methods
        private void InitSuccessfulAssayNames()
        {
            // Same threshold as BuildData; with fewer than two assays the list keeps its previous
            // contents.
            if (SuccessfulAssays.Count() > 1)
            {
                SuccessfulAssayNames = SuccessfulAssays.Select(x => x.Name).ToList();
                // Sorting fixes the default pair: assays named B, A and C give A and B.
                SuccessfulAssayNames.Sort();
            }
        }
        private void InitDefaultSelections()
        {
            if (SuccessfulAssayNames.Count > 1)
            {
                NameOfAssay1 = SuccessfulAssayNames[0];
                NameOfAssay2 = SuccessfulAssayNames[1];
            }
        }
        private void InitPropertyNames()
        {
            // An unknown or null name resolves to a null assay, which has no property names, so
            // the common list comes out empty.
            var names = GetCommonPropertyNames(GetSelectedAssay(NameOfAssay1), GetSelectedAssay(NameOfAssay2));
            PropertyNames = new ObservableCollection<string>(names);
            if (PropertyNames.Any())
            {
                // Prefers the first name containing StdLiquidDensity and otherwise falls back to
                // the first name alphabetically; with an empty list the previous selection is
                // kept.
                SelectedPropertyName = PropertyNames.FirstOrDefault(n => n.Contains("StdLiquidDensity"));
                if (string.IsNullOrEmpty(SelectedPropertyName))
                    SelectedPropertyName = PropertyNames[0];
            }
        }
        // Build the view model after the Document has been setup
        public override void BuildData()
        {
            // With fewer than two successful assays nothing is initialised, so the name list stays
            // empty and both selections stay null.
            if (SuccessfulAssays.Count() < 2)
                return;

            InitSuccessfulAssayNames();
            InitDefaultSelections();
            InitPropertyNames();
        }
        private void InitCommands()
        {
            CompareCommand = new DelegateCommand<object>(ExecuteCompareCommand, CanExecuteCompareCommand);
        }

        private IValvariaAssay GetSelectedAssay(string assayName)
        {
            // Names are matched exactly; if two successful assays share a name, the first one
            // wins.
            return SuccessfulAssays.FirstOrDefault(x => x.Name == assayName);
        }

        private IValvariaPropertyInstance GetPropertyInstance(IValvariaAssay assay, string propertyName)
        {
            // Properties are matched on Description, which is the text GetPropertyNames lists.
            return assay?.MicroCuts.Properties.PropertyInstances.FirstOrDefault(p => p.Description == propertyName);
        }

        private IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> GetPropertyValues(IValvariaAssay assay, IValvariaPropertyInstance propertyInstance)
        {
            // An empty sequence is returned when the assay or the property is missing, so
            // GetPoints can test Any() without a null check.
            IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> result = new List<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>>();
            if (assay != null && propertyInstance != null)
            {
                result = assay.MicroCuts.ValuesForProperty(propertyInstance);
            }
            return result;
        }

        private List<Point> GetPoints(IValvariaAssay assay, string propertyName)
        {
            List<Point> result = new List<Point>();
            var propertyValues = GetPropertyValues(assay, GetPropertyInstance(assay, propertyName));
            if (propertyValues.Any())
            {
                result = GetPropertyDatas(propertyValues);
            }
            return result;
        }

        /// <summary>
        /// X is the 1-based position among non-whole-crude cuts, and Y is the SI value. Example:
        /// [whole crude, 0.80, 0.85] gives (1, 0.80), (2, 0.85). Curves are aligned by cut order,
        /// not by cut boundaries. A cut without a value gives no point but keeps its position.
        /// </summary>
        public static List<System.Windows.Point> GetPropertyDatas(IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> values)
        {
            var result = new List<System.Windows.Point>();
            double startX = 0;
            foreach (var item in values)
            {
                if (VALVARIAUtility.IsWholeCrudeCut(item.Key))
                {
                    continue;
                }
                startX += 1;
                if (item.Value == null)
                    continue;
                var y = item.Value.ValueSI;
                result.Add(new System.Windows.Point(startX, y));
            }

            return result;

        }

        private List<string> GetPropertyNames(IValvariaAssay assay)
        {
            var propertyNames = new List<string>();
            if (assay != null)
            {
                foreach (var pInstance in assay.MicroCuts.Properties.PropertyInstances)
                {
                    var propertyValue = assay.MicroCuts.ValuesForProperty(pInstance);
                    bool skip = false;
                    // One null or Empty value in any returned cut excludes the whole property,
                    // with no whole-crude exception, so only fully populated properties are
                    // offered.
                    foreach (var pValue in propertyValue)
                    {
                        if (pValue.Value == null || pValue.Value.VType == ValvariaValueType.Empty)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                        continue;
                    propertyNames.Add(pInstance.Description);
                }
            }

            return propertyNames;
        }

        private List<string> GetCommonPropertyNames(IValvariaAssay assay1, IValvariaAssay assay2)
        {
            List<string> namesInAssay1 = GetPropertyNames(assay1);
            List<string> namesInAssay2 = GetPropertyNames(assay2);

            // Contains is a linear scan, so cost grows with the product of both list sizes; the
            // intersection is sorted for display.
            var res = namesInAssay1.Where(x => namesInAssay2.Contains(x)).ToList();
            res.Sort();
            return res;
        }

        public ICommand CompareCommand { get; private set; }

        private void ExecuteCompareCommand(object args)
        {
            // Unresolved names or a null property give empty point arrays, and these are passed to
            // FrechetDistance as they are.
            var points1 = GetPoints(GetSelectedAssay(NameOfAssay1), SelectedPropertyName);
            var points2 = GetPoints(GetSelectedAssay(NameOfAssay2), SelectedPropertyName);
            FrechetDistanceResult = FrechetDistance.Distance(points1.ToArray(), points2.ToArray());
        }

        private bool CanExecuteCompareCommand(object args)
        {
            // Returns true unconditionally, so a comparison can run even with nothing selected.
            return true;
        }


        public override void RunCommand(string commandname, object args)
        {
            // handle view model specific commands
            switch (commandname)
            {
                case "Calculate":
                    // args must be a List<string> of property names; any other type leaves
                    // FrechetDistanceResult unchanged.
                    if (args is List<string> selectedProperties)
                    {
                        var vector = new UI.Infrastructure.Vector();
                        foreach (var propName in selectedProperties)
                        {
                            var points1 = GetPoints(GetSelectedAssay(NameOfAssay1), propName);
                            var points2 = GetPoints(GetSelectedAssay(NameOfAssay2), propName);
                            double frechetDist = FrechetDistance.Distance(points1.ToArray(), points2.ToArray());
                            vector.Add(frechetDist);
                        }

                        // Combines the per-property Fréchet distances, one entry per name in list
                        // order, into a single value and replaces any earlier result.
                        FrechetDistanceResult = MinkowskiDistance.Distance(vector);
                    }
                    break;
                // Other command names are ignored.
                default:
                    break;
            }
        }

        /// <summary>
        /// Raised by the property setters above, and only when a value actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
