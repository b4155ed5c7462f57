/*
 * Imports an FT-ICR mass-spectrometry workbook into one cut of an assay. Parse reads the file name
 * to pick the ESI type and the cut number, clears that cut's earlier advanced data, and then walks
 * every worksheet with FlexCel. Sheets named for a compound class are read as DBE-by-carbon-number
 * grids and summed into per-class signal, mass and reciprocal-molecular-weight arrays. Sheets that
 * hold a class weight table are summed into per-class weights instead. IdentifyESIClass maps raw
 * class labels, from sheet names and from table rows, onto category names, and the entry helpers
 * accumulate or overwrite values in the working dictionaries. At the end the signal, mass and
 * weight totals are each normalized to sum to one and stored in the assay's FT-ICR object for that
 * type, and each step is reported to the import log.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Text.RegularExpressions;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Utilities;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Parse sets both fields on every call: _xls holds the opened workbook with its active sheet,
    /// and _esiType holds the type chosen from the file name. An instance can be reused, but each
    /// call overwrites both fields and works against the cut named in the new path.
    /// </summary>
    class SAESILoadAndParse
    {
	#region . Class Variables .

        /// <summary>
        /// The xls file Instance
        /// </summary>
        private XlsFile _xls;

        /// <summary>
        /// The ESI type 
        /// </summary>
        private ESIType _esiType;

	#endregion

	#region . Constructors .

        /// <summary>
        /// Constructor
        /// </summary>
        public SAESILoadAndParse()
        {
        }

        #endregion

        #region . Public Methods .

        /// <summary>
        /// Identify the esi class
        /// </summary>
        /// <param name="esiType">The esi type</param>
        /// <param name="myClass">the class information</param>
        /// <returns>the page value</returns>
        private string IdentifyESIClass(ESIType esiType, string myClass)
        {
            //removing the white space for identification
            myClass = myClass.Trim();

            // The label is tested with substring and equality checks in a fixed order, and the
            // first test that matches wins. The result is one category name, or several joined by
            // '|', or "" when the label is not mapped for this type. Both callers split on '|' and
            // skip "" results.
            switch (esiType)
            {
                #region . appi .

                // In this branch "HC Sat" is tested before the bare "HC" test, because "HC Sat"
                // also contains "HC". "NO2" is tested before "NO" and "S2" before the exact "S",
                // for the same reason. Most heteroatom classes here map to "", so their sheets and
                // rows are dropped.
                case ESIType.HCOONOH4:

                    // Example: "HC Sat" becomes the two categories "Paraffins [HC]" and
                    // "Naphthenes [HC]", each of which later gets the full value. "HC Arom" and
                    // any other label holding "HC" both become "Aromatics [HC]".
                    if (myClass.Contains("HC Sat"))
                        myClass = "Paraffins [HC]|Naphthenes [HC]";
                    else if (myClass.Contains("HC Arom"))
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("HC"))
                        myClass = "Aromatics [HC]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1"))
                        myClass = "";
                    else if (myClass.Contains("N2S"))
                        myClass = "";
                    else if (myClass.Contains("NO2") || myClass.Contains("N1O2"))
                        myClass = "";
                    else if (myClass.Contains("NO") ||  myClass.Contains("N1O1"))
                        myClass = "";
                    else if (myClass.Contains("S2"))
                        myClass = "Thiophene/Sulfide [S2]";
                    else if (myClass.Equals("S")||(myClass.Equals("S1")))
                        myClass = "Thiophene/Sulfide [S1]";
                    else if (myClass.Contains("O2"))
                        myClass = "";
                    else if (myClass.Equals("O") || (myClass.Equals("O1")))
                        myClass = "";
                    else if (myClass.Contains("N2"))
                        myClass = "";
                    else if (myClass.Equals("N") || (myClass.Equals("N1")))
                        myClass = "Basic Nitrogen [N1]|Neutral Nitrogen [N1]";
                    else
                        myClass = "";
                    break;
                #endregion
                #region . pos .
                // The last two tests in this branch use Contains, so a label not caught earlier
                // that holds "N1" maps to N1. For example, "N1S2" matches none of the pair tests
                // or "N2", and it becomes "Basic Nitrogen [N1]".
                case ESIType.POS:
                    // Mixed heteroatom classes are tested first, because a name such as "N1O1"
                    // would otherwise fall into the N1 branch below. "NO" does not match "N1O1",
                    // so both spellings are tested. "NaOS" is tested before them all, as it holds
                    // "OS".
                    if (myClass.Contains("NaOS")) //spotted issue in raw files comes out as O1N1S1 here forcing to empty 
                        myClass = "";
                    else if (myClass.Contains("NO") || myClass.Contains("N1O1"))
                        myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("ON") || myClass.Contains("O1N1"))
                        myClass = "Basic Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("SO") || myClass.Contains("S1O1"))
                        myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("OS") || myClass.Contains("O1S1"))
                        myClass = "Sulfoxides [S1O1]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SN") || myClass.Contains("S1N1"))
                        myClass = "Basic Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("N2"))
                        myClass = "Basic Nitrogen [N2]";
                    else if (myClass.Equals("N") || myClass.Contains("N1")) //forcing everything to N1 and not capturing N2 or N3 or higher. keeping them as such shows up as error in dbproduct.
                        myClass = "Basic Nitrogen [N1]";
                    else if (myClass.Equals("S") || myClass.Contains("S1")) //forcing everything to S1 and not capturing S2 or S3 or higher. keeping them as such shows up as error in dbproduct.
                        myClass = "Mercaptans [S1]";
                    else
                        myClass = ""; 
                    break;
                #endregion
                #region . neg .
                // In this branch "O2" is tested before "N2" and before the single-atom tests. The
                // single-atom tests use Equals, so "O3" or "N3" map to "". Example: "O2" becomes
                // "Paraffinic Acids [O2]|Aromatic Acids [O2]".
                case ESIType.NEG:
                    if (myClass.Contains("NO") || myClass.Contains("N1O1"))
                        myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("ON") || myClass.Contains("O1N1"))
                        myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                    else if (myClass.Contains("NS") || myClass.Contains("N1S1"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SN") || myClass.Contains("S1N1"))
                        myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                    else if (myClass.Contains("SO") || myClass.Contains("S1O1"))
                        myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("OS") || myClass.Contains("O1S1"))
                        myClass = "Sulfur-Oxygen [S1O1]";
                    else if (myClass.Contains("O2"))
                        myClass = "Paraffinic Acids [O2]|Aromatic Acids [O2]";
                    else if (myClass.Contains("N2"))
                        myClass = "Neutral Nitrogen [N2]";
                    else if (myClass.Equals("O") || myClass.Equals("O1"))
                        myClass = "Phenols [O1]";
                    else if (myClass.Equals("N") || myClass.Equals("N1"))
                        myClass = "Neutral Nitrogen [N1]";
                    else
                        myClass = "";
                    break;
                #endregion
                // Any other type value yields "", so callers treat every label as unmapped.
                default:
                    myClass = "";
                    break;
            }
            // Example: with POS, the label "  S1O1 " is trimmed to "S1O1" and returned as
            // "Sulfoxides [S1O1]".
            return myClass;
        }

        /// <summary>
        /// Parses esi data
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <param name="assay">assay information</param>
        /// <param name="_logFile">The import advanced analytical log file</param>
        public void Parse(string filePath, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {
            // All later reads go through this field and depend on which sheet is currently active
            // in it.
            _xls = new XlsFile(filePath);

            // The generic "FT-ICR" entry is logged first. The specific data type is logged later,
            // and only when a cut name is found.
            _logFile.RecordESIType("FT-ICR");

            // GetCutName returns digits taken from a file name holding "sample", "0" when the name
            // has no "sample", or "" when it has "sample" but no digits. With "" the method stops
            // after choosing the type and imports nothing.
            string cutName = GetCutName(filePath);

            // Step 1: Identification of file-type
            // New ESI file types will be added here
            // Current file-types are:
            // 12008 APPI-MS PosIon.xlsx
            // 12007 ESI pos-MS PosIon.xlsx
            // 12006 ESI neg-MS NegIon.xlsx
            int cutNumber = 0;
            // The cut range is logged before the type check, so it appears in the log even when an
            // unknown file name makes the method return.
            _logFile.RecordESICutRange(cutName);
            // Matching runs over the upper-cased file name, and the first match wins. A name
            // containing both "POS" and "NEG" is read as positive mode. "HCOONH4" and
            // "APPI" select the same type.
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

            //version 7.2 onwards preview files imply cutnumber -- do not remove this logic
            if (!string.IsNullOrEmpty(cutName))
            {
                // The cut name holds at most two digits, so the number is 0 to 99. ListMCAdvData
                // must already have an entry at that index.
                cutNumber = Convert.ToInt32(cutName);
                IValvariaAssayMCAdvData valvariaAssayMCAdvData = assay.MolChar.ListMCAdvData[cutNumber];
                // Clearing has to come before step 6, which uses Dictionary.Add. Add would throw
                // on class keys left behind by an earlier import of the same cut.
                ClearAssayMCAdvData(assay.MolChar.ListMCAdvData[cutNumber], _logFile);
                assay.MolChar.ListMCAdvData[cutNumber].FilePath = filePath;
                assay.MolChar.ListMCAdvData[cutNumber].FileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                // Step 6 writes into FTICRInternal. The switch points it at the APPI, ESIPos or
                // ESINeg object of this cut, matching _esiType.
                IValvariaAssayMCAdvDataFTICR FTICRInternal = null;
                switch (_esiType)
                {
                    case ESIType.HCOONOH4:
                        FTICRInternal = valvariaAssayMCAdvData.APPI;
                        assay.MolChar.ListMCAdvData[cutNumber].DataType = "APPI-FT-ICR-MS";
                        _logFile.RecordESIType("APPI-FT-ICR-MS");
                        break;
                    case ESIType.POS:
                        FTICRInternal = valvariaAssayMCAdvData.ESIPos;
                        assay.MolChar.ListMCAdvData[cutNumber].DataType = "Pos-FT-ICR-MS";
                        _logFile.RecordESIType("Pos-FT-ICR-MS");
                        break;
                    case ESIType.NEG:
                        FTICRInternal = valvariaAssayMCAdvData.ESINeg;
                        assay.MolChar.ListMCAdvData[cutNumber].DataType = "Neg-FT-ICR-MS";
                        _logFile.RecordESIType("Neg-FT-ICR-MS");
                        break;
                }


                // These markers are shared across all sheets. A value of -1 means no table is
                // open, and each closed table resets them so the next header starts a new range.
                int startRow = -1;
                int endRow = -1;
                // This is the key under which each found table range is stored in
                // classBoundaryRows.
                int componentinfoCmpPageNum = -1;

                //storage for mass based class
                Dictionary<string, double[,]> MassDictionary = new Dictionary<string, double[,]>();

                //Step 2: storage for Component class
                Dictionary<string, double[,]> ClassDictionary = new Dictionary<string, double[,]>();

                //storage for component class - signal
                Dictionary<string, double[,]> SignalDictionary = new Dictionary<string, double[,]>();

                //storage for mc rollup class - pmc/moltype
                Dictionary<string, double> MCDictionary = new Dictionary<string, double>(); 

                //Step 3: Identification of ANALYSIS tab
                // FlexCel sheet indexes start at 1.
                int sheetIndex = 1;
                // Each sheet is sorted by its name. Names holding the table marker, "INTENSITY" or
                // "SIGNAL" go to the class weight branch (step 5). All other names are treated as
                // one compound class laid out as a DBE-by-carbon-number grid.
                for (; sheetIndex <= _xls.SheetCount; sheetIndex++)
                {
                    // Step 4 identification of worksheets with C# titles
                    // titles are added in this step
                    Dictionary<int, List<int>> classBoundaryRows = new Dictionary<int, List<int>>();

                    // The active sheet has to be set before ActiveSheetByName, RowCount or
                    // GetCellValue are used, because all of them read the active sheet.
                    _xls.ActiveSheet = sheetIndex;
                    var workSheetName = _xls.ActiveSheetByName;
                    if (!( workSheetName.Contains("类型") ||
                     workSheetName.ToUpperInvariant().Contains("INTENSITY")||
                     workSheetName.ToUpperInvariant().Contains("SIGNAL")))
                    {
                        // The sheet name is replaced by its mapped category names. For example,
                        // with POS, a sheet named "N1S1" becomes "Basic Nitrogen-Sulfur [N1S1]". A
                        // sheet that maps to "" is skipped without a log entry.
                        workSheetName = IdentifyESIClass(_esiType, workSheetName);
                        if (workSheetName == "")
                            continue;

                        // h, o and n are atom counts read back from the bracketed formula in the
                        // mapped name, and the molecular weight below uses them. Example:
                        // "Thiophene/Sulfide [S2]" gives h=2; "Sulfoxides [S1O1]" gives h=1 and
                        // o=1; the "[HC]" names leave all three at 0.
                        int h = 0;
                        int o = 0;
                        int n = 0;

                        if (workSheetName.Contains("S2"))
                        {
                            h = 2;
                        }
                        else if (workSheetName.Equals("S") || workSheetName.Contains("S1"))
                        {
                            h = 1;
                        }

                        if (workSheetName.Contains("O2"))
                        {
                            o = 2;
                        }
                        else if (workSheetName.Equals("O") || workSheetName.Contains("O1"))
                        {
                            o = 1;
                        }

                        if (workSheetName.Contains("N2"))
                        {
                            n = 2;
                        }
                        if (workSheetName.Equals("N") || workSheetName.Contains("N1"))
                        {
                            n = 1;
                        }

                        bool is_wt_pc_found = false;
                        //reads row and column value from current 
                        if (!string.IsNullOrEmpty(cutName))
                        {
                            // The first table found on this sheet is keyed by the cut number. The
                            // end-of-table step then resets the key to -1.
                            componentinfoCmpPageNum = Convert.ToInt32(cutName);
                        }
                        // The loop runs one row past RowCount. A table that reaches the last used
                        // row still meets an empty column-3 cell there and is closed.
                        for (int rowIndex = 1; rowIndex <= _xls.RowCount + 1; rowIndex++)
                        {
                            object valAtColC = _xls.GetCellValue(rowIndex, 3);
                            object valAtColH = _xls.GetCellValue(rowIndex, 8);

                            // A header row has "DBE" in column 3 and "C#" in column 8, in any case,
                            // as the parser choice accepts. Data rows
                            // below it hold the DBE in column 3 and intensity percentages from
                            // column 9 on, each column headed by its carbon number in the header
                            // row.
                            if (valAtColC != null && valAtColH != null &&
                                valAtColC.ToString().ToUpperInvariant().Contains("DBE") &&
                                valAtColH.ToString().ToUpperInvariant().Contains("C#"))
                            {
                                is_wt_pc_found = true;

                                // The header row index is kept as the range start. Data reading
                                // later begins on the row after it.
                                startRow = rowIndex;
                            }
                            //identification of end of data row
                            else if (valAtColC == null && startRow != -1)
                            {
                                // The range stored is from the header row to the row just before
                                // this empty cell. Column 3 is therefore filled on every row
                                // inside the range.
                                endRow = rowIndex;
                                classBoundaryRows.Add(componentinfoCmpPageNum, new List<int> { startRow, endRow - 1 });
                                componentinfoCmpPageNum = -1;
                                startRow = -1;
                                endRow = -1;
                            }

                        }

                        // A class sheet with no DBE/C# header row is logged as skipped and adds
                        // nothing.
                        if (!is_wt_pc_found)
                        {
                            _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                        }

                        if (is_wt_pc_found)
                        {
                            foreach (var specifiedRange in classBoundaryRows)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + workSheetName);
                                // cutNumber is overwritten with the range key here, and nothing
                                // later in the method reads it.
                                cutNumber = specifiedRange.Key;
                                //reads row and column value from current range
                                int classStartRow = specifiedRange.Value[0];
                                int classEndRow = specifiedRange.Value[1];

                                // The loop starts one row below the header, so the header's own
                                // "DBE" cell is never parsed as a number.
                                for (int rowIndex = classStartRow + 1; rowIndex <= classEndRow; rowIndex++)
                                {
                                    // Subtotal rows are recognized by "TOTAL" in the DBE column
                                    // and skipped. The cell is never null here, because of how the
                                    // range was built.
                                    if (_xls.GetCellValue(rowIndex, 3).ToString().ToUpperInvariant().Contains("TOTAL"))
                                        continue;

                                    // we need eB  = C# x 12.0107 + (C# x 2 - MW x 2 + 2 + N) x 1.00794 + S x 32.065 + O x 15.9994 + N x 14.0067
                                    int dbe = Convert.ToInt32(_xls.GetCellValue(rowIndex, 3).ToString());
                                    // Columns start at 9. ColCountInRow gives the number of used
                                    // cells in the row, and ColFromIndex turns the last of them
                                    // into a column number, so each row is read up to its own last
                                    // used column.
                                    for (int columnIndex = 9; columnIndex <= _xls.ColFromIndex(rowIndex, _xls.ColCountInRow(rowIndex)); columnIndex++)
                                    {
                                        var colVal = _xls.GetCellValue(rowIndex, columnIndex); //Intensity%
                                        var colName = _xls.GetCellValue(classStartRow, columnIndex);
                                        // A data cell under an empty header has no carbon number,
                                        // so it is ignored. So is a cell under a "TOTAL" header.
                                        if (colName == null)
                                            continue;
                                        if (colName.ToString().ToUpperInvariant().Contains("TOTAL"))
                                            continue;
                                        //ultimately added to the class specific weight percent
                                        if (colVal != null && colVal.ToString() != "")
                                        {
                                            double numberDouble;
                                            // When the text does not parse, numberDouble is 0. The
                                            // add helpers ignore 0, so such a cell contributes no
                                            // signal or mass.
                                            Double.TryParse(colVal.ToString(), out numberDouble);
                                            // Percent becomes a fraction: 12.5 becomes 0.125.
                                            numberDouble = numberDouble / 100;

                                            // The header cell must hold an integer carbon number,
                                            // or Convert throws.
                                            int cn = Convert.ToInt32(colName.ToString());
                                            // Worked example: with cn=20, dbe=5, n=1, h=0 and o=0,
                                            // the hydrogen count is 40-10+2+1=33. MW = 240.214 +
                                            // 33.26202 + 14.0067 = 287.48272.
                                            double MW = cn * 12.0107 + ((cn * 2) - (dbe * 2) + 2 + n) * 1.00794 + h * 32.065 + o * 15.9994 + n * 14.0067;
                                            double reciprocalMW = 1.0 / MW;

                                            // Every category in the mapped sheet name receives the
                                            // same values. A sheet mapped to two categories
                                            // therefore builds two identical grids.
                                            string[] s = workSheetName.Split('|');
                                            foreach (var t in s)
                                            {
                                                // Rows with a negative DBE are left out of all three
                                                // dictionaries.
                                                if (!(dbe < 0))
                                                {
                                                    // The signal grid sums the intensity fractions in
                                                    // the cell [cn, dbe]. The mass grid sums the same
                                                    // fraction times MW.
                                                    addComponentDicDicEntry(ref SignalDictionary, t, cn, dbe, numberDouble); //updated for signal intensity
                                                    addComponentDicDicEntry(ref MassDictionary, t, cn, dbe, numberDouble * MW);//updated for massconcentration
                                                    // The reciprocal MW overwrites rather than adds.
                                                    // Within one category the same cn and dbe always
                                                    // give the same MW, so repeated writes hold one
                                                    // value.
                                                    setComponentDicDicEntry(ref ClassDictionary, t, cn, dbe, reciprocalMW);//updated for molconcentration
                                                }
                                            }

                                        }
                                    }
                                }

                            }
                        }
                    }
                    //Step 5 parsing pages that hold class wt%
                    else
                    {
                        // Class weight tables: each row pairs a class label in column 1 with a
                        // percentage in column 2.
                        bool is_wt_pc_found = false;
                        for (int rowIndex = 1; rowIndex <= _xls.RowCount + 1; rowIndex++)
                        {
                            //identification of startIndex
                            object valAtRowColA = _xls.GetCellValue(rowIndex, 1);
                            object valAtRowColB = _xls.GetCellValue(rowIndex, 2);

                            // The header row has the table marker in column 1 and a "%" in column
                            // 2.
                            if (valAtRowColA != null && valAtRowColB != null && 
                                valAtRowColA.ToString().Contains("类型") && valAtRowColB.ToString().Contains("%"))
                            {
                                is_wt_pc_found = true;
                                startRow = rowIndex;
                            }                            
                            //identification of end of data row
                            else if (valAtRowColB == null && startRow != -1)
                            {
                                // The range ends at the first empty column-2 cell after the
                                // header. Here the closing test uses column 2, not column 3.
                                endRow = rowIndex;
                                // This branch never sets componentinfoCmpPageNum, so the key is
                                // whatever value the variable holds at this point.
                                classBoundaryRows.Add(componentinfoCmpPageNum, new List<int> { startRow, endRow - 1 });
                                componentinfoCmpPageNum = -1;
                                startRow = -1;
                                endRow = -1;
                            }
                            // If no header row has been found by the last row, the sheet is
                            // logged as skipped.
                            if (!is_wt_pc_found && rowIndex > _xls.RowCount)
                            {
                                // The check runs on the extra row past RowCount. A sheet with no
                                // header is logged as skipped once and left.
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "could not be matched with a class and has been skipped.");
                                break;
                            }
                        }

                        if (is_wt_pc_found)
                        {
                            foreach (var specifiedRange in classBoundaryRows)
                            {
                                _logFile.RecordTabIdentification(_xls.ActiveSheetByName, "has been identified to contain " + workSheetName);
                                cutNumber = specifiedRange.Key;
                                //reads row and column value from current range
                                int classStartRow = specifiedRange.Value[0];
                                int classEndRow = specifiedRange.Value[1];

                                for (int rowIndex = classStartRow + 1; rowIndex <= classEndRow; rowIndex++)
                                {
                                    // Rows whose label holds "SUM" are treated as subtotals and
                                    // skipped.
                                    if (_xls.GetCellValue(rowIndex, 1).ToString().ToUpperInvariant().Contains("SUM"))
                                        continue;
                                    string colName = _xls.GetCellValue(rowIndex, 1).ToString();
                                    object colVal = _xls.GetCellValue(rowIndex, 2);
                                    //ultimately added to the class specific weight percent
                                    if (colVal != null && colVal.ToString() != "")
                                    {
                                        double numberDouble;
                                        Double.TryParse(colVal.ToString(), out numberDouble);
                                        numberDouble = numberDouble / 100;

                                        // The row label is mapped with the same type as the sheet
                                        // names. With NEG, the label "O2" yields both acid
                                        // categories, and each gets the full fraction rather than
                                        // a share.
                                        string categories = IdentifyESIClass(_esiType, colName);
                                        string[] s = categories.Split('|');
                                        foreach (var t in s)
                                        {
                                            // Labels that map to "" leave a single empty entry
                                            // after the split, and it is skipped here.
                                            if (t == "")
                                            {
                                                continue;
                                            }
                                            // Weights for the same category are summed across
                                            // rows, tables and sheets.
                                            addComponentClassWtDicEntry(ref MCDictionary, t, numberDouble); 
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                    //Step 6 storing data collected
                    foreach (var item in ClassDictionary)
                    {
                        // The reciprocal-MW grids are stored as they are, without normalization.
                        FTICRInternal.MolecularWeightDictionary.Add(item.Key, item.Value);
                    }

                    foreach (var item in MassDictionary)
                    {
                        // Each class grid is divided by its own total over all 100 by 50 cells, so
                        // the cells of one class sum to 1. Example: cells 0.2 and 0.6 become 0.25
                        // and 0.75.
                        double sumOfMassClass = 0.0;

                        for (int i = 0; i < 100; i++)
                        {
                            for (int j = 0; j < 50; j++)
                            {
                                sumOfMassClass = sumOfMassClass + item.Value[i, j];
                            }
                        }
                        for (int i = 0; i < 100; i++)
                        {
                            for (int j = 0; j < 50; j++)
                            {
                                item.Value[i, j] = item.Value[i, j] / sumOfMassClass;
                            }
                        }
                        // Mass-weighted grids go to MassClassDictionary.
                        FTICRInternal.MassClassDictionary.Add(item.Key, item.Value);
                    }

                    // The signal grids are normalized the same way and stored in
                    // MolClassDictionary.
                    foreach (var item in SignalDictionary)
                    {
                        double sumOfClassSignal = 0.0;

                        for (int i = 0; i < 100; i++)
                        {
                            for (int j = 0; j < 50; j++)
                            {
                                sumOfClassSignal = sumOfClassSignal + item.Value[i, j];
                            }
                        }
                        for (int i = 0; i < 100; i++)
                        {
                            for (int j = 0; j < 50; j++)
                            {
                                item.Value[i, j] = item.Value[i, j] / sumOfClassSignal;
                            }
                        }

                        FTICRInternal.MolClassDictionary.Add(item.Key, item.Value);
                    }

                    // Class weights are normalized over all classes. Example: A=0.3 and B=0.1 give
                    // a total of 0.4, which becomes A=0.75 and B=0.25.
                    double sumOfMCDictionary = 0.0;
                    foreach (var item in MCDictionary)
                    {
                        sumOfMCDictionary = sumOfMCDictionary + item.Value;
                    }

                    foreach (var item in MCDictionary)
                    {
                        double wtPc = MCDictionary[item.Key] / sumOfMCDictionary;

                    //this will not be computed if cut number is not found
                        FTICRInternal.SignalClassDictionary.Add(item.Key, wtPc);
                    }

                    foreach (var item in SignalDictionary)
                    {
                        // Each class that received a nonzero signal from a class sheet is logged.
                        _logFile.RecordClassFound(item.Key);
                    }
                    foreach (var item in MCDictionary)
                    {
                        // The logged value is the summed fraction before normalization, because
                        // MCDictionary itself is never divided.
                        _logFile.RecordClassWtComputed(item.Key + " has ByWt% set to " + item.Value);
                    }
                }
            }
        /// <summary>
        /// clearing existing assay 
        /// </summary>
        /// <param name="valvariaAssayMCAdvData">advanced mc data</param>
        /// <param name="_logFile">The import advanced analytical log file</param>
        private void ClearAssayMCAdvData(IValvariaAssayMCAdvData valvariaAssayMCAdvData, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {

            // NOISE and GC-FI-ToF data of the cut are cleared whatever the type of the new file,
            // and each replacement is logged.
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

            // For each FT-ICR object there are two steps. The point lists are cleared when any
            // list, or any of three of the class dictionaries, holds data. The four class
            // dictionaries are then cleared and a replacement is logged only when one of them
            // holds data, so clearing only the lists is not logged.
            if (valvariaAssayMCAdvData.APPI != null)
            {
                if (valvariaAssayMCAdvData.APPI.T_Mass.Count != 0 ||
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
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0)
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
                // This test includes SignalClassDictionary, which the list test above does not
                // check.
                if (valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0 ||
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.SignalClassDictionary.Count != 0)
                {
                    _logFile.ReplaceFile("APPI FT-ICR");
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Clear();
                }
            }

            // This block repeats the APPI steps for the ESIPos object.
            if (valvariaAssayMCAdvData.ESIPos != null)
            {
                if (valvariaAssayMCAdvData.ESIPos.T_Mass.Count != 0 ||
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
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0)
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
                if (valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count !=0 ||
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count !=0 ||
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count !=0 || valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Count !=0)
                {
                    _logFile.ReplaceFile("ESI+ FT-ICR");
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Clear();
                }
            }

            // This block repeats the APPI steps for the ESINeg object.
            if (valvariaAssayMCAdvData.ESINeg != null)
            {
                if (valvariaAssayMCAdvData.ESINeg.T_Mass.Count != 0 ||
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
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count !=0||
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0)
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
                if (valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count !=0 ||
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count !=0 ||
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count !=0 || valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Count !=0)
                {
                    _logFile.ReplaceFile("ESI- FT-ICR");
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Clear();

                }
            }
        }
        #endregion
        #region . Private Methods .

        /// <summary>
        /// adding component dictionary details.
        /// </summary>
        /// <param name="myClass">parameter name</param>
        /// <param name="myKey1">parameter name</param>
        /// <param name="myCN">parameter name</param>
        /// <param name="myDBE">parameter name</param>
        /// <param name="myValue">parameter name</param>
        private void addComponentDicDicEntry(ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            // A zero value is ignored, so a class whose values are all zero never gets a grid in
            // the dictionary.
            if (myValue != 0)
            {
                // Update class key which is a dictionary
                // Retrieve the dictionary check if key exists.
                double[,] dbeComponent;

                if (!myClass.TryGetValue(myKey1, out dbeComponent))
              
                {
                    // The grid has 100 carbon-number rows and 50 DBE columns, and the
                    // normalization loops in Parse read it with the same bounds.
                    dbeComponent = new double[100, 50];
                    for (int i = 0; i < 100; i++)
                      for (int j = 0; j < 50; j++)
                      dbeComponent[i, j] = 0.0;
                    
                    //  Add tempDic to Class as a value to key vMyKey
                    myClass.Add(myKey1, dbeComponent);
                }

                // Out-of-range indices are clamped instead of throwing. For example, cn=120 is
                // stored in row 99. Row 0 is never written, because cn is raised to at least 1.
                if (myCN > 99)
                    myCN = 99;
                if (myCN < 1)
                    myCN = 1;
                if (myDBE < 0)
                    myDBE = 0;
                if (myDBE > 49)
                    myDBE = 49;

                // Repeated entries for the same cell add up.
                dbeComponent[myCN, myDBE] = myValue + dbeComponent[myCN, myDBE];
            }
        }

        /// <summary>
        /// setting component dictionary details.
        /// </summary>
        /// <param name="myClass">parameter name</param>
        /// <param name="myKey1">parameter name</param>
        /// <param name="myCN">parameter name</param>
        /// <param name="myDBE">parameter name</param>
        /// <param name="myValue">parameter name</param>
        private void setComponentDicDicEntry(ref Dictionary<string, double[,]> myClass, string myKey1, int myCN, int myDBE, double myValue)
        {
            // This is the same lazy grid creation and clamping as in addComponentDicDicEntry, but
            // the final write replaces the cell value.
            if (myValue != 0)
            {
                // Update class key which is a dictionary
                // Retrieve the dictionary check if key exists.
                double[,] dbeComponent;

                if (!myClass.TryGetValue(myKey1, out dbeComponent))

                {
                    dbeComponent = new double[100, 50];
                    for (int i = 0; i < 100; i++)
                        for (int j = 0; j < 50; j++)
                            dbeComponent[i, j] = 0.0;

                    //  Add tempDic to Class as a value to key vMyKey
                    myClass.Add(myKey1, dbeComponent);
                }

                if (myCN > 99)
                    myCN = 99;
                if (myCN < 1)
                    myCN = 1;
                if (myDBE < 0)
                    myDBE = 0;
                if (myDBE > 49)
                    myDBE = 49;

                // The last write wins. Clamped indices can make different cn or dbe values share
                // one cell.
                dbeComponent[myCN, myDBE] = myValue;
            }
        }

        /// <summary>
        /// adding component dictionary details.
        /// </summary>
        /// <param name="myClass">parameter name</param>
        /// <param name="myKey1">parameter name</param>
        /// <param name="myValue">parameter name</param>
        private void addComponentClassWtDicEntry(ref Dictionary<string, double> myClass, string myKey1, double myValue)
        {
            // A zero weight is ignored, so a category whose weights are all zero never appears in
            // the dictionary or in the normalization total.
            if (myValue != 0)
            {
                // Update class key which is a dictionary
                // Retrieve the dictionary check if key exists.
                double componentClassWt;

                if (!myClass.TryGetValue(myKey1, out componentClassWt))

                {
                    componentClassWt = 0.0;

                    //  Add tempDic to Class as a value to key vMyKey
                    myClass.Add(myKey1, componentClassWt);
                }

                // New keys start at 0.0, so the first value is stored as it is and later ones are
                // added to it.
                myClass[myKey1] = myValue + myClass[myKey1];
            }
        }

        /// <summary>
        /// Get the cut name based on regex
        /// </summary>
        /// <param name="ifName">the name that needs to be filtered</param>
        /// <returns>the filtered name</returns>
        private String GetCutName(String ifName)
        {
            string returnStr = "";

            // The pattern matches a backslash followed by characters that are not backslashes,
            // ending in "xlsx". That is the path segment holding the file name. A path without
            // backslashes gives no match, and Match.ToString then yields "".
            string ps = @"(\\){1}[^\\]+xlsx";
            Regex psrgx = new Regex(ps, RegexOptions.IgnoreCase);
            Match m = psrgx.Match(ifName);
            // Example: for a name ending in "\Sample 3 ESI pos.xlsx" the match holds "sample", so
            // digits are looked for. A name without "sample" returns "0", which selects cut 0.
            if (m.ToString().ToLowerInvariant().Contains("sample"))
            {
                // Only the first run of one or two digits is used. "Sample 123" gives "12", and a
                // "sample" name with no digits gives "", which makes Parse import nothing.
                string ps1 = @"\d{1,2}";
                Regex psrgx1 = new Regex(ps1, RegexOptions.IgnoreCase);
                MatchCollection mc = psrgx1.Matches(m.ToString());
                foreach (Match m1 in mc)
                {
                    returnStr = m1.ToString();
                    break;
                }
                return returnStr;
            }
            else
            {
                return "0";
            }
        }
        #endregion
    }

}
