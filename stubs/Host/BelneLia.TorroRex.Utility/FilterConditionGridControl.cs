// Stand-in for the host's filter condition grid: a composite editor showing a property filter
// view model's table; a change of a bound tells ConditionChanged.
using System;
using System.ComponentModel;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The grid where the user enters property filter conditions.
    /// </summary>
    public class FilterConditionGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Raised when a condition changed.
        /// </summary>
        public event EventHandler ConditionChanged;

        /// <summary>
        /// Listens to the new view model's changes.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            INotifyPropertyChanged oldModel = oldValue as INotifyPropertyChanged;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            INotifyPropertyChanged newModel = newValue as INotifyPropertyChanged;
            if (newModel != null)
            {
                newModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Empties every condition and tells ConditionChanged.
        /// </summary>
        public void ClearConditions()
        {
            if (ViewModel != null)
            {
                ViewModel.RunCommand("ClearConditions", null);
            }
            OnConditionChanged();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnConditionChanged();
        }

        private void OnConditionChanged()
        {
            EventHandler handler = ConditionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
