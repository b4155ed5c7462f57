/*
 * Imports an FT-ICR result workbook into one level of an assay's molecular-characterisation data.
 * Parse takes the ionisation mode and the level from the file name and clears the level's old
 * data. It then walks the sheets: class tabs hold carbon-number by Z grids that become per-class
 * [carbon number, DBE] arrays, and signal tabs hold per-class intensity percentages.
 * IdentifyESIClass maps tab and row names to target class names for the mode in _esiType, and the
 * add/set helpers fill 100 by 50 arrays. At the end the arrays and signal shares are normalised,
 * copied into the mode's FT-ICR record and logged.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FlexCel.XlsAdapter;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Keeps the open workbook and the detected mode between Parse and the IdentifyESIClass calls
    /// it makes. Parse overwrites both fields on each call.
    /// </summary>
    class RIPPESILoadAndParse
    {

        /// <summary>
        /// Set by Parse to the workbook being read. Every cell read and ActiveSheet switch in Parse
        /// goes through it.
        /// </summary>
        private XlsFile _xls;
        /// <summary>
        /// Set by Parse from the file name before any tab is mapped. An early return leaves the
        /// previous value in place.
        /// </summary>
        private ESIType _esiType;

        public RIPPESILoadAndParse()
        {

        }

        /// <summary>
        /// Maps a tab or row name to target class names for one mode. Isotope tokens and spaces are
        /// stripped first. The name is then tested with Contains in a fixed order, and the first
        /// hit wins. A result may hold several names separated by |, and an empty result means the
        /// name is dropped. Example, POS: 'N1 O1' becomes 'N1O1', passes the Na1O1S1 test and
        /// matches N1O1, giving Basic Nitrogen-Oxygen [N1O1].
        /// </summary>
        string IdentifyESIClass(ESIType esiType, string myClass)
        {
            // Removing the C13 and S34 tokens puts a variant in the same class as its base name,
            // e.g. 'S1 C13*1' ends up tested as 'S1'.
            myClass = myClass.Replace("C13*1", "");
            myClass = myClass.Replace("C13*2", "");
            myClass = myClass.Replace("S34*1", "");
            myClass = myClass.Replace("S34*2", "");
            // Spaces are removed after the tokens, so 'N1 S1' is tested as 'N1S1'.
            myClass = myClass.Replace(" ", "");
            switch (esiType)
            {
                // Mixed-element names are tested before single elements, so they return empty
                // instead of reaching the S1, S2 or N1 cases. For example, 'N1S1' stops at its own
                // test and is dropped rather than counted as S1. Only HC, S1, S2 and N1 yield a
                // class here, and N1 yields two names joined by |.
                case ESIType.HCOONOH4:
                    if (myClass.Contains("HC"))                       //HC or HC+13C
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("O1S1"))
                        myClass = "";
                    else if (myClass.Contains("O2S1"))    //O2S1
                        myClass = "";
                    else if (myClass.Contains("N1S1"))    //N1S1
                        myClass = "";
                    else if (myClass.Contains("N2S1"))    //N2S1
                        myClass = "";
                    else if (myClass.Contains("N1O1"))    //N1O1
                        myClass = "";
                    else if (myClass.Contains("N1O2"))    //N1O2 or N1O2+13C
                        myClass = "";
                    else if (myClass.Contains("S1"))     //S1 or S1+13C
                        myClass = "Thiophene/Sulfide [S1]";
                    else if (myClass.Contains("S2"))     //S2 or S2+13C
                        myClass = "Thiophene/Sulfide [S2]";
                    else if (myClass.Contains("O1"))     //O1
                        myClass = "";
                    else if (myClass.Contains("O2"))     //O2
                        myClass = "";
                    else if (myClass.Contains("N1"))     //N1 or N1+13C
                        myClass = "Basic Nitrogen [N1]|Neutral Nitrogen [N1]";
                    else if (myClass.Contains("N2"))     //N2
                        myClass = "";
                    else
                        myClass = "";
                    break;
                // Reversed spellings such as O1N1 and S1O1 map to the same pair classes. Pair
                // tests come before N1, N2 and S1, so 'N1S1' gives the nitrogen-sulfur class
                // rather than Basic Nitrogen [N1]. A name matching none of these, such as O1
                // alone, is dropped.
                case ESIType.POS:
                    if (myClass.Contains("Na1O1S1"))
                        myClass = "";
                    else if (myClass.Contains("N1O1"))
                        myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("O1N1"))
                        myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("S1O1"))
                        myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("O1S1"))
                        myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("N1S1"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("S1N1"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("Na1O1S1"))
                        myClass = "";
                    else if (myClass.Contains("N1"))
                        myClass = "Basic Nitrogen [N1]";
                    else if (myClass.Contains("N2"))
                        myClass = "Basic Nitrogen [N2]";
                    else if (myClass.Contains("S1"))
                        myClass = "Mercaptans [S1]";
                    else
                        myClass = "";
                    break;
                // As in POS, pair names are tested before single elements. 'O2' does not contain
                // 'O1', so the O1 test does not catch it. O2 maps to two acid classes joined by |.
                case ESIType.NEG:
                    if (myClass.Contains("N1O1"))
                        myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("O1N1"))
                        myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("N1S1"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("S1N1"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("S1O1"))
                        myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("O1S1"))
                        myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("N1"))
                        myClass = "Neutral Nitrogen [N1]";
                    else if (myClass.Contains("O1"))
                        myClass = "Phenols [O1]";
                    else if (myClass.Contains("O2"))
                        myClass = "Paraffinic Acids [O2]|Aromatic Acids [O2]";
                    else if (myClass.Contains("N2"))
                        myClass = "Neutral Nitrogen [N2]";
                    else
                        myClass = "";
                    break;
                // A mode outside the three cases maps every name to empty, so no tab is read as a
                // class.
                default:
                    myClass = "";
                    break;
            }

            return myClass;
        }

        /// <summary>
        /// Imports one workbook into assay.MolChar.ListMCAdvData at the level taken from the file
        /// name, replacing what that level held. It returns after two log records when the name
        /// carries no mode. It reads nothing when the name contains 'sample' without a number.
        /// Sheets are read into local dictionaries first, and the target record is written only
        /// after all sheets are done.
        /// </summary>
        public void Parse(string filePath, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {
            // The workbook stays in _xls for the whole call, and each sheet is reached by setting
            // ActiveSheet.
            _xls = new XlsFile(filePath);

            // The generic FT-ICR type is logged first. The mode-specific name is logged again once
            // the level is known.
            _logFile.RecordESIType("FT-ICR");
            // Gives the first one- or two-digit number in a file name containing 'sample'. It
            // gives an empty string when such a name has no digits, and '0' for other names.
            string cutStr = GetCutName(filePath);
            int lvl = 0;
            // The mode is found anywhere in the upper-cased file name, and is tested in this
            // order. A name containing both POS and NEG is read as POS, and APPI files use the
            // HCOONOH4 mapping. An unrecognised name returns after only the two log records.
            _logFile.RecordESICutRange(cutStr);
            //Identify file type
            if (Path.GetFileName(filePath).ToUpperInvariant().Contains("HCOONH4"))
                _esiType = ESIType.HCOONOH4;
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("APPI"))
                _esiType = ESIType.HCOONOH4;
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("POS"))
                _esiType = ESIType.POS;
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("NEG"))
                _esiType = ESIType.NEG;
            else
                return;
            
            //Read file
            if (!string.IsNullOrEmpty(cutStr))
            {
                // cutStr holds only digits here, so the conversion succeeds. The number must be a
                // valid index into ListMCAdvData. Example: ...\Sample3_POS.xlsx gives level 3.
                lvl = Convert.ToInt32(cutStr);
                IValvariaAssayMCAdvData valvariaAssayMC = assay.MolChar.ListMCAdvData[lvl];
                // Clearing runs before anything is written. It covers whichever of the APPI, ESI+
                // and ESI- records exist at this level, not only the one this file fills, plus the
                // NOISE and ToF data.
                ClearAssayMCAdvData(assay.MolChar.ListMCAdvData[lvl], _logFile);

                assay.MolChar.ListMCAdvData[lvl].FilePath = filePath;
                assay.MolChar.ListMCAdvData[lvl].FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);

                // The record that receives the results. It is chosen once per file, so all tabs in
                // the workbook feed the same mode.
                IValvariaAssayMCAdvDataFTICR myData = null;
                switch (_esiType)
                {
                    case ESIType.HCOONOH4:
                        myData = valvariaAssayMC.APPI;
                        assay.MolChar.ListMCAdvData[lvl].DataType = "APPI-FT-ICR-MS";
                        _logFile.RecordESIType("APPI-FT-ICR-MS");
                        break;
                    case ESIType.POS:
                        myData = valvariaAssayMC.ESIPos;
                        assay.MolChar.ListMCAdvData[lvl].DataType = "Pos-FT-ICR-MS";
                        _logFile.RecordESIType("Pos-FT-ICR-MS");
                        break;
                    case ESIType.NEG:
                        myData = valvariaAssayMC.ESINeg;
                        assay.MolChar.ListMCAdvData[lvl].DataType = "Neg-FT-ICR-MS";
                        _logFile.RecordESIType("Neg-FT-ICR-MS");
                        break;
                }
                int classStartRowIndex = -1;
                // Row range of the block being scanned, with -1 meaning no block is open. cutcount
                // is the key a found block is stored under; it is set from cutStr at each class
                // tab and reset to -1 once a block has been recorded.
                int classEndRowIndex = -1;
                // create dictionary where the value is a cut point and a set of rows
                int cutcount = -1;
                // Per-class [carbon number, DBE] arrays of percentage times mass, summed over
                // class tabs and normalised at the end into MassClassDictionary.
                Dictionary<string, double[,]> classDic = new Dictionary<string, double[,]>();
                // Same layout holding the plain percentages, normalised at the end into
                // MolClassDictionary.
                Dictionary<string, double[,]> molClassDic = new Dictionary<string, double[,]>();
                // Same layout holding 1/mass per cell, copied unnormalised into
                // MolecularWeightDictionary.
                Dictionary<string, double[,]> sxMWDic = new Dictionary<string, double[,]>();
                // Per-class sum of signal-tab fractions, turned into shares of their total at the
                // end.
                Dictionary<string, double> classSignalDic = new Dictionary<string, double>();

                int myCurrentSheetIdx = 1;
                // Sheets are numbered from 1 in _xls, so the loop runs from 1 to SheetCount
                // inclusive.
                for (; myCurrentSheetIdx <= _xls.SheetCount; myCurrentSheetIdx++)
                {
                    // Blocks found on this sheet, keyed by cutcount. A fresh dictionary per sheet
                    // keeps one sheet's blocks from being processed again on the next.
                    Dictionary<int, List<int>> classBoundaryRows = new Dictionary<int, List<int>>();
                    _xls.ActiveSheet = myCurrentSheetIdx;

                    //found a class-tab:
                    string tabName = _xls.ActiveSheetByName;
                    // Carbon and DBE shifts for this tab, 0 unless a shift row is found. They are
                    // added to the carbon numbers and DBEs read from the tab.
                    int iOldCN = 0;
                    int iOldDBE = 0;
                    // A tab whose name has none of 类型, INTENSITY or SIGNAL is treated as a class
                    // tab. Any other tab is read as a signal tab by the else branch.
                    if (!tabName.Contains("类型") && !tabName.ToUpperInvariant().Contains("INTENSITY") && !tabName.ToUpperInvariant().Contains("SIGNAL"))
                    {
                        // The tab name is replaced by its mapped class name or names. A tab that
                        // maps to empty for this mode is skipped without a log entry.
                        tabName = IdentifyESIClass(_esiType, tabName);
                        if (tabName == "")
                            continue;

                        // Heteroatom counts are read from the mapped name, e.g. 'Basic
                        // Nitrogen-Oxygen [N1O1]' gives N = 1, O = 1, S = 0. They feed the DBE and
                        // mass formulas below and apply to each name in a |-joined result.
                        int N = 0;
                        int O = 0;
                        int S = 0;
                        if (tabName.Contains("S1"))
                            S = 1;

                        else if (tabName.Contains("S2"))
                            S = 2;

                        if (tabName.Contains("O1"))
                            O = 1;

                        else if (tabName.Contains("O2"))
                            O = 2;

                        if (tabName.Contains("N1"))
                            N = 1;

                        else if (tabName.Contains("N2"))
                            N = 2;

                        bool bStart = false;
                        if (!string.IsNullOrEmpty(cutStr))
                        {
                            // Resetting from cutStr at each class tab makes the first block on the
                            // tab use the file's level as its key.
                            cutcount = Convert.ToInt32(cutStr);
                        }

                        // check if this is a class-tab-type
                        for (int iRow = 1; iRow <= _xls.RowCount+1; iRow++)
                        {
                            // Scans column A once, recording blocks and shift values; the rows are
                            // converted only after the scan. Going one row past RowCount lets the
                            // skip check below fire on a tab that has no header.
                            object o = _xls.GetCellValue(iRow, 1);
                            object o_next = _xls.GetCellValue(iRow + 1, 1);
                            // A block header is a row whose column A contains Z, followed by a row
                            // whose column A contains C#. The Z row's cells hold the Z value of
                            // each column.
                            if (o != null && o_next!=null && o.ToString().Contains("Z") && o_next.ToString().Contains("C#"))
                            {
                                bStart = true;
                                classStartRowIndex = iRow;

                            }
                            else if (o == null && classStartRowIndex != -1)
                            {
                                // The first null column-A cell after a header ends the block. The
                                // stored range runs from the header row to the row before that
                                // cell, e.g. a header at 5 and a null at 30 store [5, 29].
                                classEndRowIndex = iRow;
                                classBoundaryRows.Add(cutcount, new List<int> { classStartRowIndex, classEndRowIndex - 1 });
                                cutcount = -1;
                                classStartRowIndex = -1;
                                classEndRowIndex = -1;
                            }
                            // If no Z/C# header has been found by the last row, the whole tab is
                            // logged as skipped.
                            if (!bStart && iRow > _xls.RowCount)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                                break;// not a class-tab
                            }

                            //Track DBE, carbon shifts
                            if (o!=null && o.ToString().ToUpperInvariant().Contains("CARBON SHIFT"))
                            {
                                // A shift row carries an integer in column B, and a non-integer
                                // value sets the shift to 0. The scan finishes before any block is
                                // processed, so the last shift row on the tab applies to all of
                                // its blocks.
                                object myvalue = _xls.GetCellValue(iRow, 2);
                                if (myvalue != null)
                                {
                                    if (int.TryParse(myvalue.ToString(), out iOldCN))
                                        ;
                                    else
                                        iOldCN = 0;
                                }
                            }
                            else if (o!=null && o.ToString().ToUpperInvariant().Contains("DBE SHIFT"))
                            {
                                object myvalue = _xls.GetCellValue(iRow, 2);
                                if (myvalue != null)
                                {
                                    if (int.TryParse(myvalue.ToString(), out iOldDBE))
                                        ;
                                    else
                                        iOldDBE = 0;
                                }
                            }
                        }
                                // Runs once per tab after the scan, over the blocks recorded for
                                // it.
                                if (bStart)
                                {
                                    foreach (KeyValuePair<int, List<int>> iCut in classBoundaryRows)
                                    {
                                        // The identification is logged once per block, so a tab
                                        // with two blocks is logged twice.
                                        _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + tabName);
                                        lvl = iCut.Key;
                                        int classStartRow = iCut.Value[0];
                                        int classEndRow = iCut.Value[1];
                                        // Data starts two rows below the Z header, past the C#
                                        // row. Column A of each data row holds the carbon number.
                                        for (int iClassRow = classStartRow + 2; iClassRow <= classEndRow; iClassRow++)
                                        {
                                            // Total and shift rows are not data. The block-end
                                            // rule keeps column A non-null from the header to the
                                            // block's last row, so these reads have a value.
                                            if (_xls.GetCellValue(iClassRow, 1).ToString().ToUpperInvariant().Contains("TOTAL"))
                                                continue;
                                            if (_xls.GetCellValue(iClassRow, 1).ToString().ToUpperInvariant().Contains("SHIFT"))
                                                continue;

                                            int iRowCN;
                                            // A cell that is not an integer leaves iRowCN at 0,
                                            // and the next test skips the row. Only positive
                                            // carbon numbers are used.
                                            int.TryParse(_xls.GetCellValue(iClassRow, 1).ToString(), out iRowCN);

                                            if (iRowCN <= 0)
                                                continue;


                                            // Example: carbon number 20 on a tab with a carbon
                                            // shift of 2 is used as 22.
                                            iRowCN = iRowCN + iOldCN;
                                            // The column bound is taken from this data row's own
                                            // cells, not from the header row.
                                            for (int iClassCol = 2; iClassCol <= _xls.ColFromIndex(iClassRow, _xls.ColCountInRow(iClassRow)); iClassCol++)
                                            {
                                                object oRow = _xls.GetCellValue(iClassRow, iClassCol);
                                                // Each value's Z number comes from the header row in
                                                // the same column. Columns with no header or a Total
                                                // header are skipped.
                                                object oCol = _xls.GetCellValue(classStartRow, iClassCol);
                                                if (oCol == null)
                                                    continue;
                                                if (oCol.ToString().ToUpperInvariant().Contains("TOTAL"))
                                                    continue;

                                                // Empty cells are skipped. A cell that does not
                                                // parse gives a percentage of 0, which
                                                // addComponentDicDicEntry ignores, though the 1/mass
                                                // cell is still set.
                                                if (oRow != null && oRow.ToString() != "")
                                                {
                                                    double myPercentage;
                                                    double.TryParse(oRow.ToString(), out myPercentage);
                                                    // Sheet values are percentages, and dividing by 100
                                                    // gives fractions, e.g. 12.5 becomes 0.125.
                                                    myPercentage = myPercentage / 100;

                                                    int iColZ;
                                                    int.TryParse(oCol.ToString(), out iColZ);

                                                    // DBE comes from Z by integer division, which
                                                    // truncates toward zero. Z = -6 with N = 0 gives (2
                                                    // + 6 + 0) / 2 = 4, and Z = -5 with N = 1 gives (2 +
                                                    // 5 + 1) / 2 = 4. The tab's DBE shift is then added,
                                                    // and a negative result is skipped.
                                                    int iDBE = (2 - iColZ + N) / 2;
                                                    iDBE = iDBE + iOldDBE;

                                                    if (iRowCN <= 0)
                                                        continue;
                                                    if (iDBE < 0)
                                                        continue;

                                                    //C(iRowCN)H(iRowCN*2-iDBE*2+2+N)S(S)O(O)N(N)
                                                    double myMass = iRowCN * 12.0107 + (iRowCN * 2 - iDBE * 2 + 2 + N) * 1.00794 + S * 32.065 + O * 15.9994 + N * 14.0067;
                                                    // The reciprocal is what sxMWDic stores, e.g. 1 /
                                                    // 306.54896 ≈ 0.003262.
                                                    double myMassPer = 1.0 / myMass;
                                                    // A |-joined class such as the two N1 names in
                                                    // HCOONOH4 mode gets the same value under each name.
                                                    string[] sTypes = tabName.Split('|');
                                                    foreach (string myType in sTypes)
                                                    {
                                                        if (iDBE >= 0)
                                                        {
                                                           // The mole share is summed as given, and the mass
                                                           // share is the same fraction times the formula mass.
                                                           // The 1/mass cell is overwritten rather than summed.
                                                           // Its value depends only on carbon number, DBE and
                                                           // the heteroatoms taken from the class name.
                                                           addComponentDicDicEntry(ref molClassDic, myType, iRowCN, iDBE, myPercentage);
                                                           addComponentDicDicEntry(ref classDic, myType, iRowCN, iDBE, myPercentage * myMass);
                                                           setComponentDicDicEntry(ref sxMWDic, myType, iRowCN, iDBE, myMassPer);
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                             

                    }
                    else
                    {
                        // Signal tab: the same scan-then-process pattern, except that no shift
                        // rows are read and cutcount is not reset from cutStr here.
                        bool bStart = false;
                        // check if this is a class-tab-type
                        for (int iRow = 1; iRow <= _xls.RowCount + 1; iRow++)
                        {
                            object o = _xls.GetCellValue(iRow, 1);
                            object o2 = _xls.GetCellValue(iRow, 2);
                            // A signal tab needs a row with column A holding 类型 and column B
                            // holding %. Its block ends at the first empty column-B cell.
                            if (o != null && o2 != null && o.ToString().Contains("类型") && o2.ToString().Contains("%"))
                            {
                                bStart = true;
                                classStartRowIndex = iRow;
                            }
                            else if (o2 == null && classStartRowIndex != -1)
                            {
                                classEndRowIndex = iRow;
                                classBoundaryRows.Add(cutcount, new List<int> { classStartRowIndex, classEndRowIndex - 1 });
                                cutcount = -1;
                                classStartRowIndex = -1;
                                classEndRowIndex = -1;
                            }
                            if (!bStart && iRow > _xls.RowCount)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                                break;// not a class-tab
                            }
                        }
                                // Column A of each row in a block gives a class name, and column B
                                // gives its percentage.
                                if (bStart)
                                {
                                    foreach (KeyValuePair<int, List<int>> iCut in classBoundaryRows)
                                    {
                                        _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + tabName);
                                        lvl = iCut.Key;
                                        int classStartRow = iCut.Value[0];
                                        int classEndRow = iCut.Value[1];
                                        // Data starts on the row right after the 类型 header.
                                        for (int iClassRow = classStartRow + 1; iClassRow <= classEndRow; iClassRow++)
                                        {
                                            // Sum rows are skipped rather than counted as a class.
                                            if (_xls.GetCellValue(iClassRow, 1).ToString().ToUpperInvariant().Contains("SUM"))
                                                continue;

                                            string myClassNameType = _xls.GetCellValue(iClassRow, 1).ToString();
                                            object oRow = _xls.GetCellValue(iClassRow, 2);
                                            if (oRow != null && oRow.ToString() != "")
                                            {
                                                double myPercentage;
                                                double.TryParse(oRow.ToString(), out myPercentage);
                                                myPercentage = myPercentage / 100;

                                                // Row names go through the same mode mapping as
                                                // class-tab names. A |-joined result adds the
                                                // fraction to each name, and empty parts are
                                                // dropped; e.g. in NEG mode a row 'O2' adds its
                                                // value to both acid classes.
                                                string s = IdentifyESIClass(_esiType, myClassNameType);
                                                string[] sSub = s.Split('|');
                                                foreach (string myClass in sSub)
                                                {
                                                    if (myClass == "")
                                                        continue;

                                                    // Rows that map to one class are summed. In NEG
                                                    // mode, rows O1N1 at 3 and N1O1 at 2 both give
                                                    // Neutral Nitrogen-Oxygen [N1O1], totalling 0.05.
                                                    addComponentClassWtDicEntry(ref classSignalDic, myClass, myPercentage);
                                                }
                                            }
                                        }
                                    }
                                }
                            
                    }
                }
                // Reached after all sheets. The local dictionaries go into the record chosen for
                // the file's mode, and the 1/mass arrays are copied as they are.
                foreach (KeyValuePair<string, double[,]> myElement in sxMWDic)
                {
                    myData.MolecularWeightDictionary.Add(myElement.Key, myElement.Value);
                }
                // Each mass array is divided by its own cell total, so its cells sum to 1. The
                // same array object is then stored, so the stored values are the normalised ones.
                foreach (KeyValuePair<string, double[,]> myElement in classDic)
                {
                    //Normalize
                    double iSum = 0;
                    // The loop bounds match the 100 x 50 arrays created by the helpers.
                    for (int i = 0; i < 100; i++)
                        for (int j = 0; j < 50; j++)
                        {
                            iSum += myElement.Value[i, j];
                        }
                    for (int i = 0; i < 100; i++)
                        for (int j = 0; j < 50; j++)
                        {
                            myElement.Value[i, j] = myElement.Value[i, j] / iSum;
                        }
                    myData.MassClassDictionary.Add(myElement.Key, myElement.Value);
                }
                // Mole arrays are normalised the same way, e.g. cells 0.02 and 0.06 become 0.25
                // and 0.75.
                foreach (KeyValuePair<string, double[,]> myElement in molClassDic)
                {
                    //Normalize
                    double iSum = 0;
                    for (int i = 0; i < 100; i++)
                        for (int j = 0; j < 50; j++)
                        {
                            iSum += myElement.Value[i, j];
                        }
                    for (int i = 0; i < 100; i++)
                        for (int j = 0; j < 50; j++)
                        {
                            myElement.Value[i, j] = myElement.Value[i, j] / iSum;

                        }
                    myData.MolClassDictionary.Add(myElement.Key, myElement.Value);
                }

                //Normalize the signal intensity
                double iTotalIntensity = 0;
                // The total is taken over all classes before any share is computed.
                foreach (KeyValuePair<string, double> myElement in classSignalDic)
                {
                    iTotalIntensity = iTotalIntensity + myElement.Value;
                }
                foreach (KeyValuePair<string, double> myElement in classSignalDic)
                {
                    //Normalize
                    double share = classSignalDic[myElement.Key] / iTotalIntensity;
                    // Example: classes at 0.05 and 0.15 give a total of 0.2 and shares of 0.25 and
                    // 0.75.
                    myData.SignalClassDictionary.Add(myElement.Key, share);
                }


                // Logging reads the local dictionaries. A class with only signal data appears only
                // in the second list, and the ByWt% written is the summed fraction before
                // normalisation.
                foreach (KeyValuePair<string, double[,]> item in molClassDic)
                {
                    _logFile.RecordClassFound(item.Key);
                }
                foreach (KeyValuePair<string, double> item in classSignalDic)
                {
                    _logFile.RecordClassWtComputed(item.Key + " has ByWt% set to " + item.Value);
                }
            }
        }

        /// <summary>
        /// Empties one level's advanced data before a new file is loaded into it. NOISE and
        /// GC-FI-ToF data are cleared and logged when present. The APPI, ESI+ and ESI- records are
        /// each cleared in two groups, the per-peak lists and the class dictionaries, and a
        /// replacement is logged only for the dictionary group.
        /// </summary>
        private void ClearAssayMCAdvData(IValvariaAssayMCAdvData valvariaAssayMCAdvData, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {

            //NOISE
            if (valvariaAssayMCAdvData.NOISEToFVolData != null)
            {
                // Logged even when the collection is already empty, since only null is tested.
                _logFile.ReplaceFile("NOISE");
                valvariaAssayMCAdvData.NOISEToFVolData.Clear();
            }

            //GC-FI-TOF
            if (valvariaAssayMCAdvData.AdvToFData != null )
            {
                _logFile.ReplaceFile("GC-FI-ToF");
                valvariaAssayMCAdvData.AdvToFData.Clear();
            }

            //APPI
            if (valvariaAssayMCAdvData.APPI != null )
            {
                // The per-peak lists are emptied when any of them, or the mole, mass or weight
                // dictionaries, has entries. SignalClassDictionary is not part of this test.
                if ((
                    valvariaAssayMCAdvData.APPI.T_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.Intensity.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.Int_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.Kmd.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.Class.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.Type.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.C_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.DBE.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.PointSize.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.H_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.N_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.O_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.S_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.C13_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.S34_Num.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0 ) ||
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0
                    )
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
                // The replacement is logged only when a class, weight or signal dictionary held data.
                // SignalClassDictionary is cleared along with them, and its own count is also
                // tested.
                if ((valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0) ||
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Count != 0
                    )
                {
                    _logFile.ReplaceFile("APPI FT-ICR");
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Clear();
                }
            }
            //ESI+
            if (valvariaAssayMCAdvData.ESIPos != null )
            {
                // The ESI+ record, and the ESI- record below, go through the same two steps as
                // APPI.
                if ((
                    valvariaAssayMCAdvData.ESIPos.T_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.Intensity.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.Int_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.Kmd.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.Class.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.Type.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.C_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.DBE.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.PointSize.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.H_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.N_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.O_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.S_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.C13_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.S34_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0 ) ||
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0
                    )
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
                if ((valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0 ) ||
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Count != 0
                    )
                {
                    _logFile.ReplaceFile("ESI+ FT-ICR");
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Clear();
                }
            }
            //ESI-
            if (valvariaAssayMCAdvData.ESINeg != null)
            {
                if (
                    (valvariaAssayMCAdvData.ESINeg.T_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.Intensity.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.Int_Mass.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.Kmd.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.Class.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.Type.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.C_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.DBE.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.PointSize.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.H_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.N_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.O_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.S_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.C13_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.S34_Num.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0) ||
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0
                    )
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
                if ((valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0) ||
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Count != 0
                    )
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
        /// Adds myValue into the [carbon number, DBE] cell of myKey1's array, creating a
        /// zero-filled 100 x 50 array the first time a key is seen.
        /// </summary>
        void addComponentDicDicEntry(ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            // A zero value returns before any array is created, so a class with only zero values
            // never gets an entry.
            if (myValue == 0)
                return;

            double[,] myDic;
            if (myClass.TryGetValue(myKey1, out myDic) == false)
            {
                myDic = new double[100, 50];
                for (int i = 0; i < 100; i++)
                    for (int j = 0; j < 50; j++)
                    {
                        myDic[i, j] = 0;
                    }
                myClass.Add(myKey1, myDic);
            }

            // Out-of-range indices are clamped rather than rejected. Carbon numbers fold into
            // 1..99 and DBE into 0..49, so C120 lands in row 99 together with C99, and row 0 is
            // never written.
            if (myCN > 99)
                myCN = 99;
            if (myCN < 1)
                myCN = 1;
            if (myDBE < 0)
                myDBE = 0;
            if (myDBE > 49)
                myDBE = 49;
            // Repeated hits on one cell are summed, e.g. two tabs that map to the same class.
            myDic[myCN, myDBE] = myValue + myDic[myCN, myDBE];
        }

        /// <summary>
        /// Creates arrays and clamps indices the same way as addComponentDicDicEntry, but
        /// overwrites the cell, so the last value written wins.
        /// </summary>
        void setComponentDicDicEntry (ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            if (myValue == 0)
                return;

            double[,] myDic;
            if (myClass.TryGetValue(myKey1, out myDic) == false)
            {
                myDic = new double[100, 50];
                for (int i = 0; i < 100; i++)
                    for (int j = 0; j < 50; j++)
                    {
                        myDic[i, j] = 0;
                    }
                myClass.Add(myKey1, myDic);
            }

            if (myCN > 99)
                myCN = 99;
            if (myCN < 1)
                myCN = 1;
            if (myDBE < 0)
                myDBE = 0;
            if (myDBE > 49)
                myDBE = 49;
            myDic[myCN, myDBE] = myValue;
        }

        /// <summary>
        /// Sums myValue under myKey1, adding the key with 0 the first time. Zero values are ignored
        /// and never create a key.
        /// </summary>
        void addComponentClassWtDicEntry(ref Dictionary<string, double> myClass, string myKey1, double myValue)
        {
            if (myValue == 0)
                return;

            double myResult;
            if (myClass.TryGetValue(myKey1, out myResult) == false)
            {
                myResult = 0;
                myClass.Add(myKey1, myResult);
            }
            myClass[myKey1] = myValue + myClass[myKey1];
        }

        /// <summary>
        /// Finds the xlsx path segment by regex. If that segment contains 'sample' in any case, its
        /// first run of one or two digits is returned.
        /// </summary>
        private string GetCutName(string ifName)
        {
            string cutNumber = "";
            // A backslash, then characters up to xlsx with no backslash between, so the match
            // stays inside one path segment, e.g. '\Sample12_POS.xlsx' from
            // 'C:\data\Sample12_POS.xlsx'.
            string pattern = @"(\\){1}[^\\]+xlsx";
            Regex rgx = new Regex(pattern, RegexOptions.IgnoreCase);
            Match mth = rgx.Match(ifName);

            // A path with no match gives empty text here, which takes the else branch and returns
            // "0".
            if (mth.ToString().ToLowerInvariant().Contains("sample"))
            {
                // At most two digits are taken, so 'Sample123' gives 12. Digits anywhere in the
                // segment count, e.g. '\POS5_sample.xlsx' gives 5.
                string patNum = @"\d{1,2}";
                Regex rgxNum = new Regex(patNum, RegexOptions.IgnoreCase);
                MatchCollection myMatchNum = rgxNum.Matches(mth.ToString());

                // Only the first match is used. With none, the empty string is returned, and Parse
                // reads no sheets.
                foreach (Match match in myMatchNum)
                {
                    cutNumber = match.ToString();
                    break;
                }
                return cutNumber;
            }
            else
            {
                // Files without 'sample' in the xlsx segment go to level 0.
                return "0";
            }
        }
    }
}
