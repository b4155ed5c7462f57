/*
 * Grid editor for profile search results that turns on record filtering with visible filter
 * headers, and asks each newly assigned view model to build its data.
 */
using System.Windows;

using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    public class ProfileResultsGridControl:VALVARIACompositeEditorControl
    {
        public ProfileResultsGridControl()
        {
            this.MainGrid.AllowRecordFiltering = true;
            this.MainGrid.FilterHeaderVisibility = Visibility.Visible;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                // The new view model is expected to be a ProfileSearchViewModel; the old one is
                // left untouched.
                ProfileSearchViewModel viewModel = newValue as ProfileSearchViewModel;
                viewModel.BuildData();
            }
        }
    }
}
