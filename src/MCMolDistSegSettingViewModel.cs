using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The segment (molecular distribution) dialog of one class: the class's segments to edit.
    /// When the list is handed over, each segment's function, constant and parameters are noted,
    /// so that RestoreSegmentList can undo the edits when the dialog is cancelled.
    /// </summary>
    public class MCMolDistSegSettingViewModel : VALVARIABasicViewModel, IMcMolDistSegSettingRestore
    {
        private ObservableCollection<MCMolDistCellValue> _segmentList = new ObservableCollection<MCMolDistCellValue>();
        private readonly List<SegmentState> _savedStates = new List<SegmentState>();

        /// <summary>
        /// Creates the view model.
        /// </summary>
        public MCMolDistSegSettingViewModel(IUnityContainer container)
        {
            UnityContainer = container;
            Type = "MCMolDistSegSettingViewModel";
        }

        /// <summary>
        /// The assay the segments belong to.
        /// </summary>
        public IValvariaAssay Assay { get; set; }

        /// <summary>
        /// The segments shown; setting it notes their current state for RestoreSegmentList.
        /// </summary>
        public ObservableCollection<MCMolDistCellValue> SegmentList
        {
            get { return _segmentList; }
            set
            {
                _segmentList = value ?? new ObservableCollection<MCMolDistCellValue>();
                _savedStates.Clear();
                foreach (MCMolDistCellValue segment in _segmentList)
                {
                    if (segment != null && segment.MolDist != null)
                    {
                        _savedStates.Add(new SegmentState(segment.MolDist));
                    }
                }
                OnPropertyChanged("SegmentList");
            }
        }

        /// <summary>
        /// Puts back the function, constant and parameters each segment had when the list was
        /// handed over.
        /// </summary>
        public void RestoreSegmentList()
        {
            foreach (SegmentState state in _savedStates)
            {
                state.Restore();
            }
            OnPropertyChanged("SegmentList");
        }

        /// <summary>
        /// The noted state of one segment.
        /// </summary>
        private class SegmentState
        {
            private readonly IValvariaAssayMCMolDist _molDist;
            private readonly int _functionType;
            private readonly double _constant;
            private readonly double? _value1;
            private readonly bool? _regressed1;
            private readonly double? _value2;
            private readonly bool? _regressed2;

            public SegmentState(IValvariaAssayMCMolDist molDist)
            {
                _molDist = molDist;
                _functionType = molDist.FunctionType;
                _constant = molDist.MCConstant;
                if (molDist.Parameter1 != null)
                {
                    _value1 = molDist.Parameter1.MCParamValue;
                    _regressed1 = molDist.Parameter1.MCToBeRegressed;
                }
                if (molDist.Parameter2 != null)
                {
                    _value2 = molDist.Parameter2.MCParamValue;
                    _regressed2 = molDist.Parameter2.MCToBeRegressed;
                }
            }

            public void Restore()
            {
                _molDist.FunctionType = _functionType;
                _molDist.MCConstant = _constant;
                if (_molDist.Parameter1 != null && _value1.HasValue)
                {
                    _molDist.Parameter1.MCParamValue = _value1.Value;
                    _molDist.Parameter1.MCToBeRegressed = _regressed1.Value;
                }
                if (_molDist.Parameter2 != null && _value2.HasValue)
                {
                    _molDist.Parameter2.MCParamValue = _value2.Value;
                    _molDist.Parameter2.MCToBeRegressed = _regressed2.Value;
                }
            }
        }
    }
}
