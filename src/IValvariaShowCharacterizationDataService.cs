/*
 * Declares a service that builds and edits characterization data for its view model. It adds and
 * removes cuts, updates a cut's data, and reacts to property changes. It also appends cell values
 * to text lines.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    public interface IValvariaShowCharacterizationDataService
    {
        void RemoveCut(IValvariaCutDescription cut);

        /// <summary>
        /// This has the PropertyChangedEventHandler signature, so it can be subscribed directly to
        /// a PropertyChanged event.
        /// </summary>
        void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e);

        VALVARIACharacterizationViewModel ViewModel { get; set; }

        string GetTab();

        List<DataColumn> AddNewCut(string cutName);

        void UpdateCutData(IValvariaCutDescription cut);

        void BuildData();

        void AppendCellDataToLine(StringBuilder line, string cellValue);
    }
}
