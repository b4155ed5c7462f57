/*
 * Lets the user pick an assay of the current case and a set of libraries, then scores each assay
 * in those libraries against the picked one. Initialize fills the assay combo box and the library
 * grid, and each change of the selected assay refills the property grid. Button_Click packs the
 * case, library manager, chosen library names, chosen properties and picked assay into one
 * parameter object and hands DoSearchAssay to the progress helper's work thread. DoSearchAssay
 * copies each library assay into the case, takes a Frechet distance per property, combines them
 * into a Minkowski distance and removes the copy again. The list it stores in the parameter's
 * Results is then shown sorted by that distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    using Infrastructure = BelneLia.TorroRex.Infrastructure;
    using UI = BelneLia.TorroRex.UI.Infrastructure;
    using Utility = BelneLia.TorroRex.Utility;

    /// <summary>
    /// Interaction logic for SearchAssayLibraryWindow.xaml
    /// </summary>
    public partial class SearchAssayLibraryWindow : Window
    {
        /// <summary>
        /// Injected container; it resolves the document, the library manager and the result window.
        /// </summary>
        protected IUnityContainer _container;
        /// <summary>
        /// Backs the property grid; its data is rebuilt on each assay selection change.
        /// </summary>
        private VALVARIAPropertySelectionViewModel _gridviewModel;
        /// <summary>
        /// Backs the library grid, whose rows are the configured library names.
        /// </summary>
        private VALVARIAPropertySelectionViewModel _assayLibraryModel;

        public SearchAssayLibraryWindow()
        {
            InitializeComponent();
            // The handler uses UnityContainer and _gridviewModel, so it can only run once property
            // injection has filled them.
            assaycomboBox.SelectionChanged += AssaycomboBox_SelectionChanged;
        }

        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        [Dependency]
        public VALVARIAPropertySelectionViewModel GridViewModel
        {
            get { return _gridviewModel; }
            set { _gridviewModel = value; }
        }


        [Dependency]
        public VALVARIAPropertySelectionViewModel AssayLibraryModel
        {
            get { return _assayLibraryModel; }
            set { _assayLibraryModel = value; }
        }

        /// <summary>
        /// Must be called after injection. With no container it returns and leaves every grid
        /// empty.
        /// </summary>
        public void Initialize()
        {
            if (UnityContainer == null)
            {
                return;
            }

            UI.IValvariaDocument document = UnityContainer.Resolve<UI.IValvariaDocument>();
            Infrastructure.IValvariaCase valvariaCase = document.GetCurrentCase();
            // Select is deferred, so Count() and the combo box each enumerate the case's assay
            // list again.
            IEnumerable<string> assaynames = valvariaCase.Assays.Select(a => a.Name);
            assaycomboBox.ItemsSource = assaynames;
            // Moving from the default index of -1 to 0 raises SelectionChanged, so the property
            // grid is built for the first assay here.
            if (assaynames.Count() > 0)
                assaycomboBox.SelectedIndex = 0;

            PropertySelectGrid.ViewModel = _gridviewModel;
            LibrarySelectGrid.ViewModel = _assayLibraryModel;

            List<string> libnames = new List<string>();
            foreach (UI.LibraryConfig config in Utility.VALVARIALibraryConfiguration.Libraries)
            {
                libnames.Add(config.Name);
            }

            // The library grid lists every configured library, in configuration order.
            _assayLibraryModel.OrderedProperties = libnames;
            _assayLibraryModel.BuildData();
        }


        #region Events

        private void AssaycomboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedValue is null when there are no assays or the selection is cleared; the
            // property grid then keeps its old rows.
            if (assaycomboBox.SelectedValue != null)
            {
                string assayname = assaycomboBox.SelectedValue.ToString();
                UI.IValvariaDocument valvariaDoc = UnityContainer.Resolve<UI.IValvariaDocument>();
                Infrastructure.IValvariaCase valvariaCase = valvariaDoc.GetCurrentCase();
                // The name match is exact and case-sensitive, and the first match wins. With no
                // match assay is null, GetPropertyNames returns an empty list and the grid is
                // emptied.
                Infrastructure.IValvariaAssay assay = valvariaCase.Assays.FirstOrDefault(a => String.Equals(a.Name, assayname));

                _gridviewModel.OrderedProperties = GetPropertyNames(assay);
                _gridviewModel.BuildData();

            }
        }

        #endregion

        #region Property Utilities

        /// <summary>
        /// Keeps a property only if every cut, whole crude included, has a value that is neither
        /// null nor vtMissing. For example, values on three cuts with the second missing drop the
        /// property. A property with no values at all is kept, since the inner loop finds nothing
        /// to reject.
        /// </summary>
        private List<string> GetPropertyNames(Infrastructure.IValvariaAssay assay)
        {
            List<string> names = new List<string>();
            if (assay != null)
            {
                foreach (Infrastructure.IValvariaPropertyInstance property in assay.MicroCuts.Properties.PropertyInstances)
                {
                    IEnumerable<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>> proValues = assay.MicroCuts.ValuesForProperty(property);

                    bool isNull = false;
                    foreach (var item in proValues)
                    {
                        if (item.Value == null || item.Value.VType == Infrastructure.ValvariaValueType.vtMissing)
                        {
                            isNull = true;
                            break;
                        }
                    }
                    if (!isNull)
                    {
                        names.Add(property.Description);
                    }
                }
            }

            return names;
        }
        #endregion

        #region Private
        /// <summary>
        /// Each early return below ends the search silently, with no message to the user.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UI.IValvariaDocument document = _container.Resolve<UI.IValvariaDocument>();
            if (document == null)
                return;

            Infrastructure.IValvariaCase currentCase = document.GetCurrentCase();
            Infrastructure.IValvariaAssayLibraryManager alm = _container.Resolve<Infrastructure.IValvariaAssayLibraryManager>();
            if (alm == null)
                return;

            //获取设定库中的属性名称
            UI.VALVARIACommandGeneralResult libInfo = new UI.VALVARIACommandGeneralResult();
            _assayLibraryModel.RunCommand("GetProperties", libInfo);
            // Any result that is not a List<string> ends the search.
            List<string> libraryNames = libInfo.Result as List<string>;
            if (libraryNames == null)
                return;

            //获取设定比较的属性名称
            UI.VALVARIACommandGeneralResult properInfo = new UI.VALVARIACommandGeneralResult();
            _gridviewModel.RunCommand("GetProperties", properInfo);
            List<string> properties = properInfo.Result as List<string>;
            if (properties == null)
                return;

            if (assaycomboBox.SelectedValue == null)
                return;

            string selectedassayname = assaycomboBox.SelectedValue.ToString();
            Infrastructure.IValvariaAssay currentassay = currentCase.Assays.FirstOrDefault(a => String.Equals(a.Name, selectedassayname));
            if (currentassay == null)
                return;

            // The order of these five parameters must match the index casts in DoSearchAssay.
            UI.VALVARIACommandComplexResult param = new UI.VALVARIACommandComplexResult();
            param.Parameters.Add(currentCase);
            param.Parameters.Add(alm);
            param.Parameters.Add(libraryNames);        //属性库中的属性(限定属性)
            param.Parameters.Add(properties);              //要比较的属性(所选属性）
            param.Parameters.Add(currentassay);

            Utility.VALVARIAProgressWindowHelp.Initialize(null);
            Utility.VALVARIAProgressWindowHelp.InitializeProgressWindow("Searching");
            Utility.VALVARIAProgressWindowHelp.StartWorkThread(DoSearchAssay, param);

            Utility.VALVARIAProgressWindowHelp.ShowStopButton(true);
            //进度条窗口不一定能在之前返回
            Utility.VALVARIAProgressWindowHelp.ShowProgressWindow();
            // Results[0] exists only once DoSearchAssay has reached its end, so this read depends
            // on ShowProgressWindow not returning before then.
            List<SimilarityResult> results = param.Results[0] as List<SimilarityResult>;

            SearchAssayLibraryResultWindow resultWindow = UnityContainer.Resolve<SearchAssayLibraryResultWindow>();
            // Ascending order puts the library assays closest to the picked assay first.
            resultWindow.UpdateResults(results.OrderBy(s => s.ResultDist).ToList());
            resultWindow.Show();
        }

        private static void DoSearchAssay(object ret)
        {
            UI.VALVARIACommandComplexResult param = ret as UI.VALVARIACommandComplexResult;

            Infrastructure.IValvariaCase currentCase = param.Parameters[0] as Infrastructure.IValvariaCase;
            Infrastructure.IValvariaAssayLibraryManager alm = param.Parameters[1] as Infrastructure.IValvariaAssayLibraryManager;
            List<string> libraryNames = param.Parameters[2] as List<string>;              //属性库中的属性(限定属性)
            List<string> properties = param.Parameters[3] as List<string>;                     //要比较的属性(所选属性）
            Infrastructure.IValvariaAssay currentassay = param.Parameters[4] as Infrastructure.IValvariaAssay;

            List<SimilarityResult> similarityResults = new List<SimilarityResult>();

            // With no stop source, nothing can cancel the search.
            CancellationTokenSource source = Utility.VALVARIAProgressWindowHelp.GetStopSource();

            // The first pass only totals the assay count for the "n / total" progress label.
            // Library names that resolve to nothing are skipped in both passes.
            int assayCount = 0;
            foreach(string libName in libraryNames)
            {
                Infrastructure.IValvariaAssayLibrary library = Utility.VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(alm, libName);
                if(library == null) { continue; }
                assayCount += library.AssayCount;
            }

            int currentAssayCount = 0;
            foreach (string libStr in libraryNames)
            {
                if (source != null)
                {
                    if (source.IsCancellationRequested)
                    {
                        break;
                    }
                }

                Infrastructure.IValvariaAssayLibrary library = Utility.VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(alm, libStr);
                if(library == null) { continue; }

                foreach (string assayname in library.AssayNames)
                {
                    if (source != null)
                    {
                        if (source.IsCancellationRequested)
                        {
                            // This leaves only the assay loop. The check at the top of the library
                            // loop then sees the same request and ends the search.
                            break;
                        }
                    }

                    currentAssayCount++;

                    // Gives the copy a name not yet used in the case, so it can sit beside
                    // existing assays.
                    string correctname = GetCorrectAssayName(assayname, currentCase);
                    // The copy lives in the case only while it is scored and is removed again
                    // below.
                    Infrastructure.IValvariaAssay assay = library.CopyAssayToCase(assayname, currentCase, correctname);

                    UI.Vector resultValues = new UI.Vector();
                    foreach (string propertyName in properties)
                    {
                        List<Point> points1 = GetPoints(assay, propertyName);
                        List<Point> points2 = GetPoints(currentassay, propertyName);
                        double dist = UI.FrechetDistance.Distance(points1.ToArray(), points2.ToArray());

                        // One distance per selected property, in the order of properties.
                        // PropNames gets that same list, so the two stay aligned.
                        resultValues.Add(dist);
                    }

                    SimilarityResult sr = new SimilarityResult()
                    {
                        AssayName = assayname,
                        LibName = libStr,
                        PropNames = properties,
                        Result = resultValues,
                        ResultDist = UI.MinkowskiDistance.Distance(resultValues)         //计算闵可夫斯基距离
                    };

                    similarityResults.Add(sr);

                    currentCase.RemoveAssay(assay);

                    // For example, the 3rd of 12 assays shows "3 / 12".
                    string number = currentAssayCount.ToString() + " / " + assayCount.ToString();
                    Utility.VALVARIAProgressWindowHelp.RefreshProgress(number);
                }
            }
            // After a cancel this still adds the results scored so far, so the caller shows a
            // partial list.
            param.Results.Add(similarityResults);
            Utility.VALVARIAProgressWindowHelp.RefreshProgress("Search finished ...", 1);

            Utility.VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Returns an empty list when the assay is null, the property is not found, or it has no
        /// values.
        /// </summary>
        private static List<Point> GetPoints(Infrastructure.IValvariaAssay assay, string propertyName)
        {
            List<Point> points = new List<Point>();
            IEnumerable<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>> values =
                GetPropertyValues(assay, GetPropertyInstance(assay, propertyName));
            if (values.Any())
            {
                points = GetPropertyDatas(values);
            }

            return points;
        }

        /// <summary>
        /// Turns values into points with x = 1-based position among the cuts (whole-crude cut
        /// excluded) and y = ValueSI. Values for whole crude, cut A and cut B give (1, yA) and (2,
        /// yB). Two assays are therefore matched cut by cut in enumeration order; x comes from
        /// position only, not from the cut description. A cut without a value gives no point but
        /// keeps its position.
        /// </summary>
        public static List<Point> GetPropertyDatas(IEnumerable<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>> values)
        {
            List<Point> points = new List<Point>();
            // A double, so it serves directly as the x coordinate.
            double index = 0;
            foreach (KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue> keyValuePair in values)
            {
                if (Utility.VALVARIAUtility.IsWholeCrudeCut(keyValuePair.Key))
                {
                    continue;
                }

                index++;
                double x = index;
                if (keyValuePair.Value == null)
                {
                    continue;
                }
                double y = keyValuePair.Value.ValueSI;
                points.Add(new Point(x, y));
            }

            return points;
        }

        private static Infrastructure.IValvariaPropertyInstance GetPropertyInstance(Infrastructure.IValvariaAssay assay, string propertyName)
        {
            // Takes the first property instance whose description equals the name exactly, or null
            // when the assay is null.
            return assay?.MicroCuts.Properties.PropertyInstances.FirstOrDefault(p => p.Description == propertyName);
        }

        /// <summary>
        /// Falls back to an empty list, so callers get something they can test with Any() rather
        /// than null.
        /// </summary>
        private static IEnumerable<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>> GetPropertyValues(Infrastructure.IValvariaAssay assay, Infrastructure.IValvariaPropertyInstance propertyInstance)
        {
            IEnumerable<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>> values =
                new List<KeyValuePair<Infrastructure.IValvariaCutDescription, Infrastructure.IValvariaPropertyValue>>();
            if (assay != null && propertyInstance != null)
            {
                values = assay.MicroCuts.ValuesForProperty(propertyInstance);
            }

            return values;
        }

        /// <summary>
        /// Appends " - n" with a growing n until FindAssay finds no clash. If "Crude" and "Crude -
        /// 1" both exist, it tries "Crude - 1", then removes " - 1" and tries "Crude - 2". An
        /// original name "X - 1" that is taken becomes "X - 2", not "X - 1 - 1".
        /// </summary>
        private static string GetCorrectAssayName(string origName, Infrastructure.IValvariaCase valvariaCase)
        {
            string name = origName;
            int index = 1;

            while (valvariaCase.FindAssay(name) != null)
            {
                if (!name.EndsWith(" - " + index))
                {
                    name = name + " - " + index;
                }
                else
                {
                    name = name.Replace(" - " + index, "");  //减到上一个index，再加上去，避免index一直增加
                    index++;
                    name = name + " - " + index;
                }
            }
            return name;

        }
        #endregion
    }

    /// <summary>
    /// One row of search output. Result holds the per-property Frechet distances aligned with
    /// PropNames, and ResultDist is their Minkowski combination, which is used for sorting.
    /// </summary>
    public class SimilarityResult
    {
        public SimilarityResult ()
        {
            this.PropNames = new List<string>();
        }

        public string AssayName { get; set; }
        public string LibName { get; set; }
        public UI.Vector Result { get; set; }
        public List<string> PropNames { get; set; }
        public double ResultDist { get; set; }
    }

}
