/*
 * Wraps one molecular-characterisation parameter record for grid binding, passing reads and writes
 * through to ParaBase and raising property-change notifications only on real changes. The value
 * and status seen at construction are kept so that the value setter can mark the row modified, or
 * restore its earlier status. That status drives the italic, bold or plain styling chosen in
 * CellStyleHelper. InitializeExtraProperties must be called with the assay to fill the segment
 * rows and the three average values. After that, any segment edit or collection change is reported
 * as a change of SegmentsCollection. A missing ParaBase makes each getter return null and each
 * setter ignore the write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens {
    public class MCParamBaseCellValue : MCCellValueBase {
        //To store the MCParamValue and MCParamStatus when loaded 
        private Nullable<double> originalMCParamValue;
        //put private variable for tool tip
        private Nullable<double> _AvgCarbonNumber;
        private Nullable<double> _AvgTB;
        private Nullable<double> _AvgDensity;

        /// <summary>
        /// Created and hooked in the constructor, so the first InitializeExtraProperties can add
        /// rows and have each addition reported.
        /// </summary>
        private ObservableCollection<MCMolDistCellValue> _SegmentsCollection = new ObservableCollection<MCMolDistCellValue>();

        public  MCParamBaseCellValue(IValvariaAssayMCParamBase paraBase) {
            ParaBase = paraBase;
            _SegmentsCollection.CollectionChanged += SegmentsCollection_CollectionChanged;
            // Without a record both snapshots stay null.
            if (ParaBase != null) {
                originalMCParamValue = paraBase.MCParamValue;
                originalMCParamStatus = paraBase.MCParamStatus;
            }
            else {
                originalMCParamValue = null;
                originalMCParamStatus = null;
            }
        }

        public IValvariaAssayMCParamBase ParaBase {
            get;
            set;
        }

        public  virtual Nullable<double> LowerBound {
            get {
                if (ParaBase == null) return null;
                return ParaBase.LowerBound;
            }
            // Like the other pass-through setters here, a null value or a missing record is
            // ignored, and the notification fires only when the stored value actually differs.
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value.Value != ParaBase.LowerBound) {
                    ParaBase.LowerBound = value.Value;
                    OnPropertyChanged("LowerBound");
                }
            }
        }

        public virtual string MCClassName {
            get {
                if (ParaBase == null) return null;
                return ParaBase.MCClassName;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value != ParaBase.MCClassName) {
                    ParaBase.MCClassName = value;
                    OnPropertyChanged("MCClassName");
                }
            }
        }

        public virtual string MCParamName {
            get {
                if (ParaBase == null) return null;
                return ParaBase.MCParamName;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value != ParaBase.MCParamName) {
                    ParaBase.MCParamName = value;
                    OnPropertyChanged("MCParamName");
                }
            }
        }

        public virtual Nullable<int> MCParamStatus {
            get {
                if (ParaBase == null) return null;
                return ParaBase.MCParamStatus;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value.Value != ParaBase.MCParamStatus) {
                    ParaBase.MCParamStatus = value.Value;
                    OnPropertyChanged("MCParamStatus");
                }
            }
        }

        public virtual Nullable<double> MCParamValue {
            get {
                if (ParaBase == null) return null;
                //Correct MCParamValue
                if (Math.Abs(ParaBase.MCParamValue - VALVARIAPreDefineValue.FEMPTY) <= VALVARIAPreDefineValue.TOL) {
                    return null;
                }
                return ParaBase.MCParamValue;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value.Value != ParaBase.MCParamValue) {
                    ParaBase.MCParamValue = value.Value;                
                    //To optimize the behavior in grid cell about undo&redo of datarow status
                    if (value.Value != originalMCParamValue) {
                        ParaBase.MCParamStatus = 1;
                    }
                    else if (value.Value == originalMCParamValue) {
                        ParaBase.MCParamStatus = originalMCParamStatus.Value;
                    }

                    OnPropertyChanged("MCParamValue");
                }
            }
        }

        public virtual Nullable<bool> MCToBeRegressed {
            get {
                if (ParaBase == null) return null;
                return ParaBase.MCToBeRegressed;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value.Value != ParaBase.MCToBeRegressed) {
                    ParaBase.MCToBeRegressed = value.Value;
                    OnPropertyChanged("MCToBeRegressed");
                }
            }
        }

        public virtual Nullable<double> UpperBound {
            get {
                if (ParaBase == null) return null;
                return ParaBase.UpperBound;
            }
            set {
                if (ParaBase == null) return;
                if (value == null) return;
                if (value.Value != ParaBase.UpperBound) {
                    ParaBase.UpperBound = value.Value;
                    OnPropertyChanged("UpperBound");
                }
            }
        }

        /// <summary>
        /// Status at load time, restored when the value is edited back to originalMCParamValue.
        /// </summary>
        private Nullable<int> originalMCParamStatus;

        /// <summary>
        /// Returns the record's own validity flag; the result is null only when there is no record.
        /// </summary>
        public virtual Nullable<bool> IsValueQualified() {
            if (ParaBase == null) return null;
            return ParaBase.IsValueValid;
        }

        public ObservableCollection<MCMolDistCellValue> SegmentsCollection {
            get {
                return _SegmentsCollection;
            }
            // Replacing the collection raises no notification, and the collection-changed handler
            // attached in the constructor stays on the old instance.
            set {
                if (_SegmentsCollection != value) {
                    _SegmentsCollection = value;
                }
            }
        }

        /// <summary>
        /// The regression flag's icon (on, off, or none while the flag is unknown); the summary
        /// and viscosity grids show it beside the value.
        /// </summary>
        public object RegressImage {
            get {
                return RegressImageHelper.GetRegressImageSourceByBool(MCToBeRegressed);
            }
        }

        public void InitializeExtraProperties(IValvariaAssay assay) {
            if (assay == null || assay.MolChar == null) return;
            // With no distribution data the rows are cleared while the collection handler is
            // detached, so that clear does not raise a SegmentsCollection notification.
            if(assay.MolChar.ListMolDistribution == null || assay.MolChar.ListMolDistribution.Count == 0){
                if (SegmentsCollection == null) return;
                SegmentsCollection.CollectionChanged -= SegmentsCollection_CollectionChanged;
                foreach (MCMolDistCellValue seg in SegmentsCollection) {
                    seg.PropertyChanged -= seg_PropertyChanged;
                }
                SegmentsCollection.Clear();
                SegmentsCollection.CollectionChanged += SegmentsCollection_CollectionChanged;
            }
            if (assay.MolChar.ListMolDistribution != null) {
                // A rebuild replaces the segments: the old ones are detached and cleared first.
                foreach (MCMolDistCellValue seg in SegmentsCollection) {
                    seg.PropertyChanged -= seg_PropertyChanged;
                }
                SegmentsCollection.Clear();
                // Each distribution entry gets a wrapper subscribed to its changes, but only
                // entries whose BelongToClass equals this parameter's name are added. Every Add
                // raises CollectionChanged, and therefore a SegmentsCollection notification.
                assay.MolChar.ListMolDistribution.ToList().ForEach(md => {
                    MCMolDistCellValue value = new MCMolDistCellValue(md);
                    value.PropertyChanged += seg_PropertyChanged;
                    if (md.BelongToClass == MCParamName) SegmentsCollection.Add(value);                
                });
            }
            // The averages are keyed by parameter name. Without an entry for this name, all three
            // are cleared.
            if (assay.MolChar.DicAvgProperty == null || !assay.MolChar.DicAvgProperty.ContainsKey(MCParamName)) {
                AvgCarbonNumber = null;
                AvgTB = null;
                AvgDensity = null;                               
            }
            else {
                List<IValvariaPropertyValue> listPV = assay.MolChar.DicAvgProperty[MCParamName];
                if (listPV != null) {
                    // Positions are fixed: 0 is carbon number, 1 is TB and 2 is density. A slot is
                    // used only when its value type is RealYield; otherwise it becomes null. A
                    // list of two entries leaves AvgDensity at whatever it held before, and a null
                    // or empty list changes none of them.
                    if (listPV.Count >= 1) {
                        AvgCarbonNumber = listPV[0] == null || listPV[0].VType != ValvariaValueType.RealYield ? (Nullable<double>)null : listPV[0].ValueSI;
                    }
                    if (listPV.Count >= 2) {
                        AvgTB = listPV[1] == null || listPV[1].VType != ValvariaValueType.RealYield ? (Nullable<double>)null : listPV[1].ValueSI;
                    }
                    if (listPV.Count >= 3) {
                        AvgDensity = listPV[2] == null || listPV[2].VType != ValvariaValueType.RealYield ? (Nullable<double>)null : listPV[2].ValueSI;
                    }
                }
            }
        }        

        /// <summary>
        /// A property change in any segment row is surfaced as a change of the whole
        /// SegmentsCollection, so bindings to the parent re-read it.
        /// </summary>
        void seg_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            OnPropertyChanged("SegmentsCollection");
        }

         void SegmentsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged("SegmentsCollection");
        }

        /// <summary>
        /// These three averages are held locally, not on the record. They read as null and refuse
        /// writes while ParaBase is missing, and notify only when the value changes.
        /// </summary>
        public virtual Nullable<double> AvgCarbonNumber {
            get {
                if (ParaBase == null) return null;
                return _AvgCarbonNumber;
            }
            set {
                if (ParaBase != null && _AvgCarbonNumber != value) {
                    _AvgCarbonNumber = value;
                    OnPropertyChanged("AvgCarbonNumber");
                }
            }
        }
        public virtual Nullable<double> AvgTB {
            get {
                if (ParaBase == null) return null;
                return _AvgTB;
            }
            set {
                if (ParaBase != null && _AvgTB != value) {
                    _AvgTB = value;
                    OnPropertyChanged("AvgTB");
                }
            }
        }
        public virtual Nullable<double> AvgDensity {
            get {
                if (ParaBase == null) return null;
                return _AvgDensity;
            }
            set {
                if (ParaBase != null && _AvgDensity != value) {
                    _AvgDensity = value;
                    OnPropertyChanged("AvgDensity");
                }
            }
        }


    }
}
