/*
 * Imports an FT-ICR mass-spectrometry workbook into one cut of an assay. Parse takes the cut index
 * from the file name and picks a target section from markers in the name: APPI, ESI positive or
 * ESI negative, with the ALL file also going to the APPI section. It then clears the cut's
 * existing advanced data and walks every worksheet. PROPERTIES sheets give a per-class percentage
 * on each row, and other sheets whose name maps through IdentifyESIClass hold a carbon-number by
 * DBE grid, summed into 100×50 arrays per class by the dictionary helpers. After the last sheet,
 * the grids and class weights are scaled to sum to one and added to the chosen section, which
 * ClearAssayMCAdvData has emptied first.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Both fields are set anew at the start of each Parse call and read only inside that call and
    /// the methods it uses; the constructor does no work.
    /// </summary>
    internal class SAESILoadAndParseStandard
    {
        /// <summary>
        /// Workbook opened by Parse; every cell read in Parse goes through it, and the sheet it
        /// reads from changes as Parse selects each sheet in turn.
        /// </summary>
        private XlsFile _xls;
        /// <summary>
        /// Chosen from the file name in Parse; it decides both which FT-ICR section is filled and
        /// which mapping table IdentifyESIClass applies to every sheet and row label.
        /// </summary>
        private ESIType _esiType;
        public SAESILoadAndParseStandard()
        {

        }
        /// <summary>
        /// Maps a sheet or row label to one or more target class names joined by '|'.
        /// </summary>
        private string IdentifyESIClass(ESIType esiType,string myClass)
        {
            #region define esi class based on type
            // Trimming and upper-casing make matching ignore case and surrounding spaces. Each
            // table is an ordered chain, so the first test that hits wins, and looser tests
            // further down only see labels the earlier ones passed over. An empty result means the
            // label maps to no class, and callers skip it.
            myClass = myClass.Trim().ToUpperInvariant();
            switch (esiType)
            {
                case ESIType.HCOONOH4:
                    // "NO2" is tested before "NO" because Contains("NO") would also match it, and
                    // "S2" before the exact S/S1 test. Several heteroatom labels map to empty here
                    // and are dropped for this type. A bare label holding "HC" but neither SAT nor
                    // AROM falls through to Aromatics.
                    if (myClass.Contains("HC SAT"))
                     myClass = "Paraffins [HC]|Naphthenes [HC]";
                    else if (myClass.Contains("HC AROM"))
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("HC"))
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1"))
                        myClass = "";
                    else if (myClass.Contains("N2S"))
                        myClass = "";
                    else if (myClass.Contains("NO2") || myClass.Contains("N1O2"))
                        myClass = "";
                    else if (myClass.Contains("NO") || myClass.Contains("N1O1"))
                        myClass = "";
                    else if (myClass.Contains("S2"))
                        myClass = "Thiophene/Sulfide [S2]";
                    else if (myClass.Equals("S") || myClass.Equals("S1"))
                        myClass = "Thiophene/Sulfide [S1]";
                    else if (myClass.Contains("O2"))
                        myClass = "";
                    else if (myClass.Equals("O") || myClass.Equals("O1"))
                        myClass = "";
                    else if (myClass.Contains("N2"))
                        myClass = "";
                    else if (myClass.Equals("N") || myClass.Equals("N1"))
                        myClass = "Basic Nitrogen [N1]|Neutral Nitrogen [N1]";
                    else
                        myClass = "";
                    break;
                // Unlike the other tables, the single-atom tests here use Contains on N1 and S1
                // rather than an exact match. Any leftover label holding N1 or S1, such as "N1
                // CLASS", still maps.
                case ESIType.POS:
                    // Composite tags are tested before the single-atom ones because Contains would
                    // otherwise match "N1" inside "N1S1". "NAOS" is tested before them all, as it
                    // holds "OS".
                    if (myClass.Contains("NAOS")) myClass = "";
                    else if (myClass.Contains("NO") || myClass.Contains("N1O1")) myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("ON") || myClass.Contains("O1N1")) myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("SO") || myClass.Contains("S1O1")) myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("OS") || myClass.Contains("O1S1")) myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1")) myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SN") || myClass.Contains("S1N1")) myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("N2")) myClass = "Basic Nitrogen [N2]";
                    else if (myClass.Equals("N") || myClass.Contains("N1")) myClass = "Basic Nitrogen [N1]";
                    else if (myClass.Equals("S") || myClass.Contains("S1")) myClass = "Mercaptans [S1]";
                    else
                        myClass = "";
                    break;
                // Two-element pairs are tested first, in either order (NO/ON, NS/SN, SO/OS), then
                // O2 and N2 by Contains. The single O and N classes need an exact label, so "O1"
                // gives Phenols [O1] and "N1" gives Neutral Nitrogen [N1].
                case ESIType.NEG:
                    if (myClass.Contains("NO") || myClass.Contains("N1O1")) myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("ON") || myClass.Contains("O1N1")) myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1")) myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SN") || myClass.Contains("S1N1")) myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SO") || myClass.Contains("S1O1")) myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("OS") || myClass.Contains("O1S1")) myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("O2")) myClass = "Paraffinic Acids [O2]|Aromatic Acids [O2]";
                    else if (myClass.Contains("N2")) myClass = "Neutral Nitrogen [N2]";
                    else if (myClass.Equals("O") || myClass.Equals("O1")) myClass = "Phenols [O1]";
                    else if (myClass.Equals("N") || myClass.Equals("N1")) myClass = "Neutral Nitrogen [N1]";
                    else
                        myClass = "";
                    break;
                // Each "(BASIC)" label, with or without the space, is tested just ahead of its
                // plain form because the plain Contains would also match it. A qualified label
                // yields only the basic class; a plain one yields both neutral and basic, e.g.
                // "NS" gives two names and "NS (BASIC)" one. "NO2" precedes the NO checks for the
                // same reason and maps to nothing.
                case ESIType.ALL:
                    if (myClass.Contains("HC SAT"))
                        myClass = "Paraffins [HC]|Naphthenes [HC]";
                    else if (myClass.Contains("HC AROM"))
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("HC")) // if has just HC then its total class, however the individual class are in our term also,cannot return Aromatics [HC]
                        myClass = "Paraffins [HC]|Naphthenes [HC]|Aromatics [HC]";
                    else if (myClass.Contains("NS (BASIC)") || myClass.Contains("N1S1 (BASIC)") || myClass.Contains("NS(BASIC)") || myClass.Contains("N1S1(BASIC)"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]"; // do not include Neutral
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]|Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("N2S (BASIC)") || myClass.Contains("N2S(BASIC)"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]"; // do not include Neutral
                    else if (myClass.Contains("N2S"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]|Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("NO2") || myClass.Contains("N1O2"))
                        myClass = "";
                    else if (myClass.Contains("NO (BASIC)") || myClass.Contains("N1O1 (BASIC)") || myClass.Contains("NO(BASIC)") || myClass.Contains("N1O1(BASIC)"))
                        myClass = "Basic Nitrogen-Oxygen [N1O1]"; // do not inclde neutral
                    else if (myClass.Contains("NO") || myClass.Contains("N1O1"))
                        myClass = "Neutral Nitrogen-Oxygen [N1O1]|Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("S2"))
                        myClass = "Thiophene/Sulfide [S2]";
                    else if (myClass.Equals("S") || myClass.Equals("S1"))
                        myClass = "Thiophene/Sulfide [S1]";
                    else if (myClass.Contains("O2"))
                        myClass = "Paraffinic Acids [O2]|Aromatic Acids [O2]";
                    else if (myClass.Equals("O") || myClass.Equals("O1"))
                        myClass = "Phenols [O1]";
                    else if (myClass.Contains("N2 (BASIC)") || myClass.Contains("N2(BASIC)"))
                     myClass = "Basic Nitrogen [N2]"; // do not include Neutral
                    else if (myClass.Contains("N2"))
                        myClass = "Basic Nitrogen [N2]|Neutral Nitrogen [N2]";
                    else if (myClass.Contains("N1 (BASIC)") || myClass.Contains("N1(BASIC)"))
                        myClass = "Basic Nitrogen [N1]"; // do not include Neutral
                    else if (myClass.Equals("N") || myClass.Equals("N1"))
                        myClass = "Basic Nitrogen [N1]|Neutral Nitrogen [N1]";
                    else
                        myClass = "";
                    break;
                // Any value other than the four handled types maps every label to empty, so
                // nothing from such a sheet is imported.
                default:
                    myClass = "";
                    break;
            }
            #endregion

            // The result may list several names joined by '|'; callers split it and decide per
            // name how the value is shared.
            return myClass;
        }
        /// <summary>
        /// Reads the workbook at filePath into one cut of assay and records each step in _logFile.
        /// When the cut name is empty only log entries are written. Otherwise the cut's existing
        /// data is cleared and replaced by the parsed grids and class weights.
        /// </summary>
        public void Parse(string filePath, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {
            // The workbook stays in _xls for the whole call, and every later cell read uses its
            // active sheet.
            _xls = new XlsFile(filePath);
            _logFile.RecordESIType("FT-ICR");
            #region identify the tank number for which the file has been uploaded
            // The cut name is the first one- or two-digit run in a file name holding "sample"; any
            // other name gives "0", and a sample name with no digits gives empty.
            string _tankNumber = GetCutName(filePath);
            int idx = 0;
            _logFile.RecordESICutRange(_tankNumber);
            #endregion

            #region identify the type of ESI
            // Substring tests on the file name in this order. A name containing more than one
            // marker takes the first, and an "APPI" name is treated the same as HCOONH4.
            if (Path.GetFileName(filePath).ToUpperInvariant().Contains("HCOONH4"))
            {
                _esiType = ESIType.HCOONOH4;
            }
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("APPI"))
            {
                _esiType = ESIType.HCOONOH4;
            }
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("POS"))
            {
                _esiType = ESIType.POS;
            }
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("NEG"))
            {
                _esiType = ESIType.NEG;
            }
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("ALL"))
            {
                _esiType = ESIType.ALL;
            }
            else
            {
                _esiType = ESIType.ALL; // Since we do not have dedicated ESI-FT-ICR pos or ESI-FT-ICR Neg in application UI, we will read and accommodate the data under “ESI FT-ICR”. As discussed, we will import the “ALL” file for ESI assuming that the user will not import a new ESIALL, ESIPos, ESINeg file on the same tank
            }
            #endregion

            // An empty cut name leaves the assay untouched apart from the log entries already
            // written.
            if (!String.IsNullOrEmpty(_tankNumber))
            {
                // A non-empty cut name is all digits, so it converts straight to the list index:
                // "12" selects element 12, and the fallback "0" the first element.
                idx = Convert.ToInt32(_tankNumber);

                /*Verify if we are re-uploading data for the same cut*/
                IValvariaAssayMCAdvData cutAdvData = assay.MolChar.ListMCAdvData[idx];
                // Clearing runs before anything is filled so the section's dictionaries are empty
                // when the Add calls at the end run. It empties every FT-ICR section of the cut,
                // not only the one this file targets.
                ClearAssayMCAdvData(assay.MolChar.ListMCAdvData[idx], _logFile);

                //Store the file address and name.
                assay.MolChar.ListMCAdvData[idx].FilePath = filePath;
                assay.MolChar.ListMCAdvData[idx].FileName = Path.GetFileNameWithoutExtension(filePath);

                // Section the results go to: HCOONH4, APPI and ALL files all write into the APPI
                // section, while POS and NEG have their own.
                IValvariaAssayMCAdvDataFTICR _APPI_or_ESI = null;

                switch (_esiType)
                {
                    case ESIType.HCOONOH4:
                        _APPI_or_ESI = cutAdvData.APPI;
                        assay.MolChar.ListMCAdvData[idx].DataType = "APPI-FT-ICR-MS";
                        _logFile.RecordESIType("APPI-FT-ICR-MS");
                        break;
                    case ESIType.POS:
                        _APPI_or_ESI = cutAdvData.ESIPos;
                        assay.MolChar.ListMCAdvData[idx].DataType = "Pos-FT-ICR-MS";
                        _logFile.RecordESIType("Pos-FT-ICR-MS");
                        break;
                    case ESIType.NEG:
                        _APPI_or_ESI = cutAdvData.ESINeg;
                        assay.MolChar.ListMCAdvData[idx].DataType = "Neg-FT-ICR-MS";
                        _logFile.RecordESIType("Neg-FT-ICR-MS");
                        break;
                    case ESIType.ALL:
                        _APPI_or_ESI = cutAdvData.APPI;
                        assay.MolChar.ListMCAdvData[idx].DataType = "All-FT-ICR-MS";
                        _logFile.RecordESIType("All-FT-ICR-MS");
                        break;
                }


                // Segment bounds and key live outside the sheet loop, so they carry over from one
                // sheet to the next; each is reset to -1 once a segment is closed.
                int _RowStart = -1;
                int _RowEnd = -1;
                // Key of the next closed segment. Grid sheets set it to the cut index, and after a
                // segment closes it goes back to -1.
                int _tankIndex = -1;
                // Per class, a [carbon number, DBE] grid of fractions times molecular weight,
                // summed over cells.
                Dictionary<string, double[,]> dicCompMassClass = new Dictionary<string, double[,]>();
                // Per class, the same grid of raw fractions, summed over cells.
                Dictionary<string, double[,]> dicCompMolClass = new Dictionary<string, double[,]>();
                // Per class, 1/MW for each grid cell; written, not summed.
                Dictionary<string, double[,]> dicMW = new Dictionary<string, double[,]>();
                // Per class, the fraction read from properties sheets, summed over rows and
                // sheets.
                Dictionary<string, double> dicCompClassWt = new Dictionary<string, double>();
                // FlexCel sheet indices start at 1.
                int c = 1;
                while (c <= _xls.SheetCount)
                {
                    // Row ranges of the header blocks found on the current sheet; rebuilt for each
                    // sheet.
                    Dictionary<int, List<int>> _cutRange = new Dictionary<int, List<int>>();

                    // Selecting the sheet makes all following GetCellValue calls read from it.
                    _xls.ActiveSheet = c;
                    string sheetName = _xls.ActiveSheetByName;
                    #region parse the data
                    // Properties sheets list one class per row with a percentage in column 4.
                    // Other sheets are read as grids unless their name holds one of the excluded
                    // markers.
                    if (sheetName.ToUpperInvariant().Contains("PROPERTIES"))
                    {
                        bool foundc = false;
                        // The loop runs one row past RowCount. That row is empty, so a block
                        // reaching the sheet's end is still closed by the blank-row test.
                        for (int r = 1; r <= _xls.RowCount + 1; r++)
                        {
                            object rowValue = _xls.GetCellValue(r, 1);
                            object colFourValue = _xls.GetCellValue(r, 4);
                            #region identify concantenated segments for each tank
                            // A header row has "TEST" in column 1 and "VALUE" in column 4. The
                            // block is stored as [header row, last row] and ends before the next
                            // row with both columns empty, e.g. a header at 5 and a blank row at
                            // 12 give [5, 11].
                            if (rowValue != null && colFourValue != null && rowValue.ToString().ToUpperInvariant().Contains("TEST") && colFourValue.ToString().ToUpperInvariant().Contains("VALUE"))
                            {
                                foundc = true;
                                _RowStart = r;
                            }
                            else if (colFourValue == null && rowValue == null)
                            {
                                // Blank rows outside a block are ignored.
                                if (_RowStart != -1)
                                {
                                    _RowEnd = r;
                                    _cutRange.Add(_tankIndex, new List<int> { _RowStart, _RowEnd - 1 });
                                    _tankIndex = -1;
                                    _RowStart = -1;
                                    _RowEnd = -1;
                                }
                            }
                            #endregion
                            // If no header row has been found by the last row, the sheet is
                            // logged as skipped.
                            if (!foundc && r > _xls.RowCount)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                                break;
                            }
                        }
                        #region if found read CN DBE
                        if (foundc)
                        {
                          
                            foreach (KeyValuePair<int, List<int>> element in _cutRange)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + sheetName);
                                idx = element.Key;
                                int _rowStart = element.Value[0];
                                int _rowEnd = element.Value[1];
                                // Reading starts one row below the header.
                                int r = _rowStart + 1;
                                while (r <= _rowEnd)
                                {

                                    // Rows whose label contains "SUM" are skipped so subtotals are
                                    // not counted as a class.
                                    if (_xls.GetCellValue(r, 1).ToString().ToUpperInvariant().Contains("SUM"))
                                    {
                                        r += 1;
                                        continue;
                                    }
                                    string currentMCElement = _xls.GetCellValue(r, 1).ToString();
                                    object colFourValue = _xls.GetCellValue(r, 4);
                                    if (colFourValue != null && colFourValue.ToString() != "")
                                    {
                                        // A value that does not parse stays 0, which the helper
                                        // ignores. Dividing by 100 turns a percentage into a
                                        // fraction, e.g. 40 becomes 0.40.
                                        double temp; double.TryParse(colFourValue.ToString(), out temp);
                                        temp = temp / 100;

                                        string MyClass = IdentifyESIClass(_esiType, currentMCElement);
                                        string[] components = MyClass.Split('|');
                                        foreach (string comp in components)
                                        {
                                            if (comp == "") continue;
                                            // A label that maps to several classes shares its
                                            // fraction equally among them. Under ALL, "HC SAT" at
                                            // 40% gives 0.20 to Paraffins [HC] and 0.20 to
                                            // Naphthenes [HC].
                                            double splitPer = temp;
                                            if (components.Length > 0)
                                                splitPer = temp / components.Length;

                                            // Amounts add up, so two rows mapping to the same
                                            // class are summed.
                                            addComponentClassWtDicEntry(ref dicCompClassWt,
                                                comp,
                                                splitPer);
                                        }
                                    }
                                    r += 1;
                                }
                            }    
                        }
                        #endregion
                    }
                    else if (!sheetName.Contains("类型") && !sheetName.ToUpperInvariant().Contains("INTENSITY") && !sheetName.ToUpperInvariant().Contains("SIGNAL"))// read data
                    {
                        // On grid sheets the class comes from the sheet name. Names that map to
                        // nothing are skipped without a log entry, and c is advanced here because
                        // continue bypasses the increment at the loop's end.
                        string MyClass = IdentifyESIClass(_esiType, sheetName);
                        if (MyClass == "")
                        {
                            c += 1;
                            continue;
                        }
                        // Heteroatom counts for the molecular-weight formula are read from the
                        // bracketed formula in the class name: "Thiophene/Sulfide [S2]" gives S=2,
                        // "Sulfoxides [S1O1]" gives S=1 and O=1. All names joined by '|' in a
                        // mapped result share the same bracket, so one set of counts serves each
                        // of them.
                        int _sub_atoms_S = 0;
                        int _sub_atoms_O = 0;
                        int _sub_atoms_N = 0;

                        if (MyClass.Contains("S2"))
                        {
                            _sub_atoms_S = 2;
                        }
                        else if (MyClass.Equals("S") || MyClass.Contains("S1"))
                        {
                            _sub_atoms_S = 1;
                        }

                        if (MyClass.Contains("O2"))
                        {
                            _sub_atoms_O = 2;
                        }
                        else if (MyClass.Equals("O") || MyClass.Contains("O1"))
                        {
                            _sub_atoms_O = 1;
                        }

                        if (MyClass.Contains("N2"))
                        {
                            _sub_atoms_N = 2;
                        }
                        if (MyClass.Equals("N") || MyClass.Contains("N1"))
                        {
                            _sub_atoms_N = 1;
                        }

                        #region process a new tab in the .xlsx file

                        bool foundc = false;
                        if (!String.IsNullOrEmpty(_tankNumber))
                        {
                            // A grid sheet keys its first block with the cut index.
                            _tankIndex= Convert.ToInt32(_tankNumber);
                        }
                        // As on properties sheets, the extra row past RowCount is empty and closes
                        // a block that runs to the sheet's end.
                        for (int r = 1; r <= _xls.RowCount + 1; r++)
                        {
                            object colFourValue = _xls.GetCellValue(r, 4);
                            object colFiveValue = _xls.GetCellValue(r, 5);
                            #region identify concantenated segments for each tank
                            // Grid header row: column 4 contains "DBE" and column 5 contains
                            // "sum%", both in any case, as the parser choice accepts. As on
                            // properties sheets, it may be on any row.
                            if (colFourValue != null && colFiveValue != null && colFourValue.ToString().ToUpperInvariant().Contains("DBE") && colFiveValue.ToString().ToUpperInvariant().Contains("SUM%"))
                            {
                                foundc = true;
                                _RowStart = r;
                            }
                            else if (colFourValue == null)
                            {
                                // A block ends at the first row below its header whose column 4 is
                                // empty. Every row inside a block therefore has a non-null column
                                // 4, which the reads below rely on.
                                if (_RowStart != -1)
                                {
                                    _RowEnd = r;
                                    _cutRange.Add(_tankIndex, new List<int> { _RowStart, _RowEnd - 1 });
                                    _tankIndex = -1;
                                    _RowStart = -1;
                                    _RowEnd = -1;
                                }

                            }
                            #endregion
                        }

                        // A sheet whose name mapped to a class but which has no header row is
                        // logged as skipped.
                        if (!foundc)
                        {
                            _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                        }
                        #region if found read CN DBE
                        if (foundc)
                        {
                            foreach (KeyValuePair<int, List<int>> element in _cutRange)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + MyClass);
                                idx = element.Key;

                                int _rowStart = element.Value[0];
                                int _rowEnd = element.Value[1];
                                // Reading starts one row below the header.
                                int r = _rowStart + 1;
                                while (r <= _rowEnd)
                                {

                                    // Rows whose DBE cell says TOTAL hold sums and are skipped.
                                    if (_xls.GetCellValue(r, 4).ToString().ToUpperInvariant().Contains("TOTAL"))
                                    {
                                        r += 1;
                                        continue;
                                    }

                                    // A trailing "+" is removed first, so "20+" reads as 20; text
                                    // that is still not an integer makes Convert.ToInt32 throw out
                                    // of Parse.
                                    int myDBE = Convert.ToInt32(_xls.GetCellValue(r, 4).ToString().Replace("+", ""));
                                    // Carbon-number columns begin at 6, after DBE in column 4 and
                                    // sum% in column 5.
                                    for (int col = 6; col <= _xls.ColCount; col++)
                                    {

                                        object colValue = _xls.GetCellValue(r, col);
                                        // Each column's carbon number comes from the block's
                                        // header row. Columns with an empty or TOTAL header are
                                        // passed over.
                                        object c_cValue = _xls.GetCellValue(_rowStart, col);
                                        if (c_cValue == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            if (c_cValue.ToString().ToUpperInvariant().Contains("TOTAL"))
                                            {
                                                continue;
                                            }
                                        }
                                        // Get values
                                        if (colValue != null && colValue.ToString() != "")
                                        {
                                            // An unparseable cell counts as 0 and is later ignored
                                            // by the helpers; after the division the value is a
                                            // fraction.
                                            double colWt; double.TryParse(colValue.ToString(), out colWt);
                                            colWt = colWt / 100;
                                            int _CN = Convert.ToInt32(c_cValue.ToString());

                                            // Molecular weight from carbon number, DBE and
                                            // heteroatoms, using the atomic masses of C, H, S, O
                                            // and N. The hydrogen count 2·CN + 2 + N − 2·DBE
                                            // follows from DBE = C − H/2 + N/2 + 1. For CN 20, DBE
                                            // 0 and no heteroatoms: 20×12.0107 + 42×1.00794 ≈
                                            // 282.55.
                                            double _MW = _CN * 12.0107 + (_CN * 2 - myDBE * 2 + 2 + _sub_atoms_N) * 1.00794 + _sub_atoms_S * 32.065 + _sub_atoms_O * 15.9994 + _sub_atoms_N * 14.0067;//( 14.0067:N)

                                            // About 0.00354 for that example.
                                            double _molPerGram = 1 / _MW;
                                            string[] components = MyClass.Split('|');
                                            foreach (string comp in components)
                                            {
                                                // Negative DBE is dropped for every class. For the
                                                // acid and hydrocarbon classes the DBE decides which
                                                // name takes the cell: Paraffins DBE 0, Naphthenes 1
                                                // to 3, Aromatics 4 and up, Paraffinic Acids exactly
                                                // 1, Aromatic Acids above 1. Every other name gets
                                                // the full value, not a share, so both N1 nitrogen
                                                // classes receive the same cell.
                                                if (myDBE < 0)
                                                {
                                                    continue;
                                                }
                                                else if (comp == "Paraffinic Acids [O2]" && !(myDBE == 1))
                                                {
                                                    continue;
                                                }
                                                else if (comp == "Aromatic Acids [O2]" && !(myDBE > 1))
                                                {
                                                    continue;
                                                }
                                                else if (comp == "Paraffins [HC]" && myDBE != 0)
                                                {
                                                    continue;
                                                }
                                                else if (comp == "Naphthenes [HC]" && (myDBE <= 0 || myDBE >= 4))// not clear whether DBE need to be >0 or >1
                                                {
                                                    continue;
                                                }
                                                else if (comp == "Aromatics [HC]" && myDBE < 4)
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    // The raw fraction is summed into dicCompMolClass
                                                    // and the fraction times MW into dicCompMassClass,
                                                    // while 1/MW is written into dicMW.
                                                    addComponentDicDicEntry(ref dicCompMolClass,
                                                                            comp,
                                                                            _CN,
                                                                            myDBE,
                                                                            colWt);
                                                    addComponentDicDicEntry(ref dicCompMassClass,
                                                                            comp,
                                                                            _CN,
                                                                            myDBE,
                                                                            colWt * _MW);
                                                    setComponentDicDicEntry(ref dicMW,
                                                                            comp,
                                                                            _CN,
                                                                            myDBE,
                                                                            _molPerGram);
                                                }
                                            }

                                        }
                                    }
                                    r += 1;
                                }
                            }
                        }
                        #endregion
                        #endregion
                    }
                    #endregion

                    c += 1;
                }
                #region add all dictionaries to IValvariaAssay data objects

                // The 1/MW grids are stored as they are, without scaling.
                foreach (KeyValuePair<string, double[,]> element in dicMW)
                {
                    _APPI_or_ESI.MolecularWeightDictionary.Add(element.Key, element.Value);
                }
                foreach (KeyValuePair<string, double[,]> element in dicCompMassClass)
                {
                    // Each class grid is divided by its own total so its cells sum to 1, e.g.
                    // cells 0.3 and 0.1 become 0.75 and 0.25. The 100×50 bounds match the arrays
                    // the helpers create.
                    double _totalClassMassWT = 0;
                    for (int CNIndex = 0; CNIndex < 100; CNIndex++)
                    {
                        for (int DBEIndex = 0; DBEIndex < 50; DBEIndex++)
                        {
                            _totalClassMassWT += element.Value[CNIndex, DBEIndex];
                        }
                    }
                    for (int CNIndex = 0; CNIndex < 100; CNIndex++)
                    {
                        for (int DBEIndex = 0; DBEIndex < 50; DBEIndex++)
                        {
                            element.Value[CNIndex, DBEIndex] /= _totalClassMassWT;
                        }
                    }

                    _APPI_or_ESI.MassClassDictionary.Add(element.Key, element.Value);
                }
                foreach (KeyValuePair<string, double[,]> element in dicCompMolClass)
                {
                    // Same per-class scaling as the mass grid, applied to the summed raw
                    // fractions.
                    double _totalClassMol = 0;
                    for (int CNIndex = 0; CNIndex < 100; CNIndex++)
                    {
                        for (int DBEIndex = 0; DBEIndex < 50; DBEIndex++)
                        {
                            _totalClassMol += element.Value[CNIndex, DBEIndex];
                        }
                    }
                    for (int CNIndex = 0; CNIndex < 100; CNIndex++)
                    {
                        for (int DBEIndex = 0; DBEIndex < 50; DBEIndex++)
                        {
                            element.Value[CNIndex, DBEIndex] /= _totalClassMol;
                        }
                    }

                    _APPI_or_ESI.MolClassDictionary.Add(element.Key, element.Value);
                }
                // calculate the total number of all wt% classes parsed from the file
                double _totalClassWt = 0;
                foreach (KeyValuePair<string, double> element in dicCompClassWt)
                {
                    _totalClassWt += element.Value;
                }
                // divide the total by individual element to adapt to aggregated 100%
                foreach (KeyValuePair<string, double> element in dicCompClassWt)
                {
                    // Weights are scaled to sum to 1 across all classes: totals 0.30 and 0.50
                    // become 0.375 and 0.625.
                    double _eachClassWt = dicCompClassWt[element.Key] / _totalClassWt;
                    _APPI_or_ESI.SignalClassDictionary.Add(element.Key, _eachClassWt);
                }
                #endregion
                //Log identification data
                foreach (KeyValuePair<string, double[,]> element in dicCompMolClass)
                {
                    // Only classes that received grid cells are logged as found; classes from
                    // properties sheets alone appear only in the next log.
                    _logFile.RecordClassFound(element.Key);
                }
                foreach (KeyValuePair<string, double> element in dicCompClassWt)
                {
                    // The logged value is the summed fraction before the scaling above.
                    _logFile.RecordClassWtComputed(element.Key + " has ByWt% set to " + element.Value);
                }
            }
        }

        /// <summary>
        /// Empties the cut's NOISE and GC-FI-ToF data when present, and the point lists and class
        /// dictionaries of each APPI, ESI positive and ESI negative section that exists. NOISE and
        /// GC-FI-ToF log a replacement whenever they are non-null. An FT-ICR section logs one only
        /// when one of its four dictionaries held entries.
        /// </summary>
        private void ClearAssayMCAdvData(IValvariaAssayMCAdvData valvariaAssayMCAdvData, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {

            if (valvariaAssayMCAdvData.NOISEToFVolData != null)
            {
                _logFile.ReplaceFile("NOISE");
                valvariaAssayMCAdvData.NOISEToFVolData.Clear();
            }

            if (valvariaAssayMCAdvData.AdvToFData != null)
            {
                _logFile.ReplaceFile("GC-FI-ToF");
                valvariaAssayMCAdvData.AdvToFData.Clear();
            }

            if (valvariaAssayMCAdvData.APPI != null)
            {
                // The point lists are cleared when any list or any of the three grid dictionaries
                // has entries; SignalClassDictionary alone does not trigger this block.
                if (valvariaAssayMCAdvData.APPI.T_Mass.Count != 0 || valvariaAssayMCAdvData.APPI.Intensity.Count != 0 || valvariaAssayMCAdvData.APPI.Int_Mass.Count != 0
                || valvariaAssayMCAdvData.APPI.Kmd.Count != 0 || valvariaAssayMCAdvData.APPI.Class.Count != 0 || valvariaAssayMCAdvData.APPI.Type.Count != 0
                || valvariaAssayMCAdvData.APPI.C_Num.Count != 0 || valvariaAssayMCAdvData.APPI.DBE.Count != 0 || valvariaAssayMCAdvData.APPI.PointSize.Count != 0
                || valvariaAssayMCAdvData.APPI.H_Num.Count != 0 || valvariaAssayMCAdvData.APPI.N_Num.Count != 0 || valvariaAssayMCAdvData.APPI.O_Num.Count != 0
                || valvariaAssayMCAdvData.APPI.S_Num.Count != 0 || valvariaAssayMCAdvData.APPI.C13_Num.Count != 0 || valvariaAssayMCAdvData.APPI.S34_Num.Count != 0
                || valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0)
                {
                    valvariaAssayMCAdvData.APPI.T_Mass.Clear();
                    valvariaAssayMCAdvData.APPI.Intensity.Clear();
                    valvariaAssayMCAdvData.APPI.Int_Mass.Clear();
                    valvariaAssayMCAdvData.APPI.Kmd.Clear();
                    valvariaAssayMCAdvData.APPI.Class.Clear();
                    valvariaAssayMCAdvData.APPI.Type.Clear();
                    valvariaAssayMCAdvData.APPI.C_Num.Clear();
                    valvariaAssayMCAdvData.APPI.DBE.Clear();
                    valvariaAssayMCAdvData.APPI.PointSize.Clear();
                    valvariaAssayMCAdvData.APPI.H_Num.Clear();
                    valvariaAssayMCAdvData.APPI.N_Num.Clear();
                    valvariaAssayMCAdvData.APPI.O_Num.Clear();
                    valvariaAssayMCAdvData.APPI.S_Num.Clear();
                    valvariaAssayMCAdvData.APPI.C13_Num.Clear();
                    valvariaAssayMCAdvData.APPI.S34_Num.Clear();
                }
                // The signal class weights are cleared together with the three grids, or alone.
                if (valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.SignalClassDictionary.Count != 0)
                {
                    ///this data is totally replaced
                    _logFile.ReplaceFile("APPI FT-ICR");

                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Clear();
                }
            }

            if (valvariaAssayMCAdvData.ESIPos != null)
            {
                // Same two-step clearing as for APPI, logged under the ESI positive name.
                if (valvariaAssayMCAdvData.ESIPos.T_Mass.Count != 0 || valvariaAssayMCAdvData.ESIPos.Intensity.Count != 0 || valvariaAssayMCAdvData.ESIPos.Int_Mass.Count != 0
                || valvariaAssayMCAdvData.ESIPos.Kmd.Count != 0 || valvariaAssayMCAdvData.ESIPos.Class.Count != 0 || valvariaAssayMCAdvData.ESIPos.Type.Count != 0
                || valvariaAssayMCAdvData.ESIPos.C_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.DBE.Count != 0 || valvariaAssayMCAdvData.ESIPos.PointSize.Count != 0
                || valvariaAssayMCAdvData.ESIPos.H_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.N_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.O_Num.Count != 0
                || valvariaAssayMCAdvData.ESIPos.S_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.C13_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.S34_Num.Count != 0
                || valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0)
                {
                    valvariaAssayMCAdvData.ESIPos.T_Mass.Clear();
                    valvariaAssayMCAdvData.ESIPos.Intensity.Clear();
                    valvariaAssayMCAdvData.ESIPos.Int_Mass.Clear();
                    valvariaAssayMCAdvData.ESIPos.Kmd.Clear();
                    valvariaAssayMCAdvData.ESIPos.Class.Clear();
                    valvariaAssayMCAdvData.ESIPos.Type.Clear();
                    valvariaAssayMCAdvData.ESIPos.C_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.DBE.Clear();
                    valvariaAssayMCAdvData.ESIPos.PointSize.Clear();
                    valvariaAssayMCAdvData.ESIPos.H_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.N_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.O_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.S_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.C13_Num.Clear();
                    valvariaAssayMCAdvData.ESIPos.S34_Num.Clear();
                }
                if (valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Count != 0)
                {
                    _logFile.ReplaceFile("ESI+ FT-ICR");
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Clear();
                }
            }
            if (valvariaAssayMCAdvData.ESINeg != null)
            {
                // Same two-step clearing as for APPI, logged under the ESI negative name.
                if (valvariaAssayMCAdvData.ESINeg.T_Mass.Count != 0 || valvariaAssayMCAdvData.ESINeg.Intensity.Count != 0 || valvariaAssayMCAdvData.ESINeg.Int_Mass.Count != 0
                || valvariaAssayMCAdvData.ESINeg.Kmd.Count != 0 || valvariaAssayMCAdvData.ESINeg.Class.Count != 0 || valvariaAssayMCAdvData.ESINeg.Type.Count != 0
                || valvariaAssayMCAdvData.ESINeg.C_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.DBE.Count != 0 || valvariaAssayMCAdvData.ESINeg.PointSize.Count != 0
                || valvariaAssayMCAdvData.ESINeg.H_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.N_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.O_Num.Count != 0
                || valvariaAssayMCAdvData.ESINeg.S_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.C13_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.S34_Num.Count != 0
                || valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0)
                {
                    valvariaAssayMCAdvData.ESINeg.T_Mass.Clear();
                    valvariaAssayMCAdvData.ESINeg.Intensity.Clear();
                    valvariaAssayMCAdvData.ESINeg.Int_Mass.Clear();
                    valvariaAssayMCAdvData.ESINeg.Kmd.Clear();
                    valvariaAssayMCAdvData.ESINeg.Class.Clear();
                    valvariaAssayMCAdvData.ESINeg.Type.Clear();
                    valvariaAssayMCAdvData.ESINeg.C_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.DBE.Clear();
                    valvariaAssayMCAdvData.ESINeg.PointSize.Clear();
                    valvariaAssayMCAdvData.ESINeg.H_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.N_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.O_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.S_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.C13_Num.Clear();
                    valvariaAssayMCAdvData.ESINeg.S34_Num.Clear();
                }
                if (valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Count != 0)
                {
                    _logFile.ReplaceFile("ESI- FT-ICR");
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Clear();
                }
            }
        }
        /// <summary>
        /// Adds myValue into cell [myCN, myDBE] of the grid for myKey1, creating a 100×50 grid on
        /// first use. A zero value returns before any grid is created, so a class whose cells are
        /// all zero never gets one. CN is clamped to 1..99 and DBE to 0..49, so CN 120 sums into
        /// row 99 and DBE 60 into column 49.
        /// </summary>
        private void addComponentDicDicEntry(ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            if (myValue == 0) return;

            double[,] element;
            if (!myClass.TryGetValue(myKey1, out element))
            {
                element = new double[100, 50];
                for (int i = 0; i < 100; ++i)
                {
                    for (int j = 0; j < 50; ++j)
                    {
                        element[i, j] = 0;
                    }
                }
                myClass.Add(myKey1, element);
            }
            if (myCN > 99) myCN = 99;
            if (myCN < 1) myCN = 1;
            if (myDBE < 0) myDBE = 0;
            if (myDBE > 49) myDBE = 49;
            //Get the old value
            //Set the new value
            element[myCN, myDBE] = myValue + element[myCN, myDBE];
        }
        /// <summary>
        /// Same creation and clamping as addComponentDicDicEntry, but the cell is overwritten. The
        /// last value written stands, including where clamping sends several carbon numbers or DBEs
        /// to one cell.
        /// </summary>
        private void setComponentDicDicEntry(ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            if (myValue == 0) return;

            double[,] element;
            if (!myClass.TryGetValue(myKey1, out element))
            {
                element = new double[100, 50];
                for (int i = 0; i < 100; ++i)
                {
                    for (int j = 0; j < 50; ++j)
                    {
                        element[i, j] = 0;
                    }
                }
                myClass.Add(myKey1, element);
            }
            if (myCN > 99) myCN = 99;
            if (myCN < 1) myCN = 1;
            if (myDBE < 0) myDBE = 0;
            if (myDBE > 49) myDBE = 49;
            //Set the new value
            element[myCN, myDBE] = myValue;
        }

        /// <summary>
        /// Sums myValue into the class total, starting from 0 on first use; zero values are ignored
        /// and create no entry.
        /// </summary>
        private void addComponentClassWtDicEntry(ref Dictionary<string, double> myClass, string myKey1, double myValue)
        {
            if (myValue == 0) return;

            double element;
            if (!myClass.TryGetValue(myKey1, out element))
            {
                element = 0;
                myClass.Add(myKey1, element);
            }
            myClass[myKey1] = myValue + myClass[myKey1];
        }
        /// <summary>
        /// Takes the first path segment after a backslash that runs up to "xlsx", case ignored,
        /// e.g. "\Sample 12 ESI POS.xlsx". If that text holds "sample" in any case, the first run
        /// of digits is returned ("12"), or empty when it has none. Otherwise, including a path
        /// with no backslash, "0" is returned.
        /// </summary>
        private string GetCutName(String ifName)
        {
            String _CutName = "";
            string pattern1 = @"(\\){1}[^\\]+xlsx";
            Regex regex1 = new Regex(pattern1, RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match ifNameRefine = regex1.Match(ifName);
            String _ifNameString = ifNameRefine.ToString();
            if (_ifNameString.ToLowerInvariant().Contains("sample"))
            {
                // The pattern stops at two digits, so "Sample 123" yields "12".
                string pattern = @"\d{1,2}";
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
                System.Text.RegularExpressions.MatchCollection Matches = regex.Matches(ifNameRefine.ToString());
                foreach (System.Text.RegularExpressions.Match match in Matches)
                {
                    _CutName = match.ToString(); break;
                }
                return _CutName;
            }
            return "0";

        }
    }
}
