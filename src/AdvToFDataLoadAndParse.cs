/*
 * Reads one GC-FI-ToF spreadsheet into an assay's molecular characterisation data. Parse opens the
 * workbook and scans column 1 of the active sheet for blocks headed by Sample, Z and C# rows, and
 * for carbon and DBE shift settings. The first block is keyed by a cut number that GetCutName
 * takes from the file name. Each value cell in that block is turned into fractions spread over its
 * Z labels, and each Z is mapped to a DBE and a hydrocarbon or sulfur class.
 * addComponentDicDicEntry sums these fractions into one carbon-number by DBE matrix per class.
 * ClearAssayMCAdvData then clears the NOISE, GC-FI-ToF, APPI and ESI data already held for that
 * cut, and the new matrices, file path and data type are stored, with each step reported to the
 * import log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using System.Text.RegularExpressions;
using System.IO;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using FlexCel.XlsAdapter;
using FlexCel.Core;

namespace BelneLia.TorroRex.BasicScreens {
    /// <summary>
    /// This class handles the GC-FI-ToF data
    /// </summary>
    public class AdvToFDataLoadAndParse {

        /// <summary>
        /// Workbook opened by the latest Parse call; every cell read in that call goes through it,
        /// and each new call replaces it.
        /// </summary>
        FlexCel.XlsAdapter.XlsFile _xls = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdvToFDataLoadAndParse() {

        }


        /// <summary>
        /// Entry function for advanced tof data load and parse data
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="assay"></param>
        /// <param name="log"></param>
        public void Parse(string filePath, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog log) {

            // Cell reads below go to the workbook's active sheet, and the log lines report that
            // sheet's name.
            _xls = new XlsFile(filePath);

            // record the ESI type
            log.RecordESIType("GC-FI-ToF");

            // Set once any row starts a Sample/Z/C# header; a sheet that never sets it is rejected
            // at the end of the scan.
            bool isValid = false;

            // iStart is the header row of the block being scanned and iEnd the row that closed it,
            // with -1 meaning no block is open; cutNumber stays -1 when the file name yields no
            // cut.
            int iStart = -1;
            int iEnd = -1;
            int cutNumber = -1;
            // Maps a cut number to a block's first and last rows; because cutNumber is reset after
            // the first stored block, this holds at most one entry.
            Dictionary<int, List<int>> cutNumberWiseRows = new Dictionary<int, List<int>>();

            // GetCutName returns the first one- or two-digit run of a file name containing
            // "sample", "0" for other names, and an empty string for a sample name without digits.
            string strCut = GetCutName(filePath);
            log.RecordGCFIToFCutRange(strCut); //record the CutName regardless of its correctness or not
            int carbonShift = 0;
            int dbeShift = 0;
            // An empty cut name leaves cutNumber at -1, so any block found is logged and skipped
            // rather than stored; otherwise the name is digits or "0" and converts to a number.
            if (!string.IsNullOrEmpty(strCut)) {
                cutNumber = Convert.ToInt32(strCut);
            }

            // The extra pass at RowCount + 1 lets a block that runs to the last used row close on
            // the empty cell past it, and is where a sheet without any header is detected.
            for (int row = 1; row <= _xls.RowCount + 1; row++) {

                // A header is three stacked column-1 cells: "Sample" on this row, "Z" on the next
                // and "C#" on the one after; the next-row cell is also where the shift labels are
                // looked for below.
                object objSample = _xls.GetCellValue(row, 1);
                object objZ = _xls.GetCellValue(row + 1, 1);
                object objC = _xls.GetCellValue(row + 2, 1);

                // Matching uses Contains, so any text that includes these strings counts; a new
                // header while a block is still open just moves iStart to it.
                if (objSample != null && objSample.ToString().Contains("Sample") && objZ != null &&
                objC != null && objZ.ToString().Contains("Z") && objC.ToString().Contains("C#")) {

                    isValid = true; //set as valid format file since find the key strings "Sample", "Z", "C#"
                    iStart = row;

                }
                else if (objSample == null && iStart != -1) {//the sample cell is empty and the iStart!=-1, meaning end detected
                    // A block ends at the first empty column-1 cell after its header. For example,
                    // a header at row 5 and the first empty cell at row 40 store rows 5..39. After
                    // the reset, only the first block is keyed by the file's cut number; a later
                    // block (or any block when the file name gives no cut) has no cut and is
                    // skipped with a log line.
                    iEnd = row;
                    if (cutNumber != -1)
                        cutNumberWiseRows.Add(cutNumber, new List<int> { iStart, iEnd - 1 });
                    else
                        log.RecordTabIdentification(_xls.ActiveSheetByName, "holds a Sample block at rows " + iStart + " to " + (iEnd - 1) + " with no cut number. This block has been skipped.");
                    cutNumber = -1; iStart = -1; iEnd = -1; //reset
                }
                // Validity is checked once the last row has been scanned. A sheet with no
                // Sample/Z/C# header on any row is logged as skipped before any assay data is
                // cleared.
                if (!isValid && row > _xls.RowCount) {//if not valid file detected
                    log.RecordTabIdentification(_xls.ActiveSheetByName, "is not in the correct CUP GC ToF format. This file has been skipped.");
                    return; //just return from this file and go to the next
                }

                //Find carbon shift
                if (objZ != null && objZ.ToString().ToUpperInvariant().Contains("CARBON SHIFT")) {
                    // The label was found in column 1 of the next row (objZ), so the setting is
                    // read from column 2 of that same row. A non-integer value gives 0, an empty
                    // cell keeps the previous shift, and a later label overrides an earlier one;
                    // since shifts are applied only in the second pass, the last value on the
                    // sheet applies to every block.
                    object carbonShiftValue = _xls.GetCellValue(row + 1, 2);
                    if (carbonShiftValue != null) {
                        int parsedCarbonShift;
                        if (int.TryParse(carbonShiftValue.ToString(), out parsedCarbonShift)) {
                            carbonShift = parsedCarbonShift;
                        }
                        else carbonShift = 0;
                    }
                }
                //Find DBE shift
                else if (objZ != null && objZ.ToString().ToUpperInvariant().Contains("DBE SHIFT")) {
                    // Same rule as the carbon shift: column 2 of the labelled row, 0 when not an
                    // integer, unchanged when empty, last one wins.
                    object DBEShiftValue = _xls.GetCellValue(row + 1, 2);
                    if (DBEShiftValue != null) {
                        int parsedDBEShift;
                        if (int.TryParse(DBEShiftValue.ToString(), out parsedDBEShift)) {
                            dbeShift = parsedDBEShift;
                        }
                        else dbeShift = 0;
                    }
                }

            }
            // Reached only for a sheet with a header somewhere; a block may still have been
            // skipped above for want of a cut number.
            log.RecordTabIdentification(_xls.ActiveSheetByName, "is currently being read into GALVARA.");

            // Each entry is one block; its rows are turned into per-class matrices and then
            // written to the assay slot indexed by the cut number.
            foreach (KeyValuePair<int, List<int>> kv in cutNumberWiseRows) {

                //this is use to store the each cut(29 cut) data
                //Dictionary<Class Key, value is data in 100*50 array>
                Dictionary<string, double[,]> dicFamilyAndMatrix = new Dictionary<string, double[,]>();

                // cut_number indexes assay.MolChar.ListMCAdvData directly, so a file whose name
                // has no "sample" writes to slot 0 and one named "Sample 12" writes to slot 12.
                int cut_number = kv.Key;
                int row_start = kv.Value[0];
                int row_end = kv.Value[1];

                //0~99 is carbon D 0 is for 99 row index is dbevalue
                for (int startRow = row_start + 3; startRow <= row_end; startRow++) {

                    // Data rows start three below the header, after the Z and C# rows, and run to
                    // the block's last row; column 1 holds the carbon number, so 10 with a carbon
                    // shift of 2 becomes 12.
                    int carbonNumber = Convert.ToInt32(_xls.GetCellValue(startRow, 1).ToString());
                    carbonNumber = carbonNumber + carbonShift;//Add carbon shift to row index

                    // Scans from column 2 to the last used column of this data row, so the range
                    // can differ from row to row.
                    for (int col = 2; col <= _xls.ColFromIndex(startRow, _xls.ColCountInRow(startRow)); col++) {
                        object objValue = _xls.GetCellValue(startRow, col);
                        // Each column's Z label comes from the block's Z row; columns with no
                        // label, or whose label contains "TOTAL" in any case, add nothing.
                        object objType = _xls.GetCellValue(row_start + 1, col);
                        if (objType == null)
                            continue;
                        if (objType.ToString().ToUpperInvariant().Contains("TOTAL"))
                            continue;
                        // A label may list several Z values separated by '/', such as "-6/-8", and
                        // the cell's value is shared equally between them.
                        string[] zLabels = objType.ToString().Split('/');
                        if (objValue != null && objValue.ToString() != "") {
                            double preValue;
                            // A cell that is not a number parses as 0, which
                            // addComponentDicDicEntry ignores.
                            double.TryParse(objValue.ToString(), out preValue);
                            // Cell values are percentages: 6 under "-6/-8" becomes 0.06, then 0.03
                            // for each of the two Z values.
                            preValue = preValue / 100;
                            double dividerNumber = Convert.ToDouble(zLabels.Length);

                            preValue = preValue / dividerNumber;
                            foreach (string number in zLabels) {
                                // An "S" anywhere in the label marks a sulfur species; the letter
                                // is removed before the rest is read as the integer Z.
                                bool isSulfur = false;
                                if (number.Contains('S'))
                                    isSulfur = true;

                                int z = Convert.ToInt32(number.Replace("S", ""));

                                // DBE = (2 - Z) / 2 with integer division, then shifted: Z = 2
                                // gives 0, Z = 0 gives 1, Z = -6 gives 4, and an odd Z = -5
                                // truncates 7 / 2 to 3.
                                int DBE = (2 - z) / 2;
                                DBE += dbeShift;
                                // Sulfur species all go to one class when DBE is not negative;
                                // hydrocarbons split by DBE into paraffins (0), naphthenes (1 to
                                // 3) and aromatics (4 and up). A negative DBE is dropped in both
                                // cases.
                                if (isSulfur) {
                                    if (DBE >= 0)
                                        addComponentDicDicEntry(ref dicFamilyAndMatrix, "Thiophene/Sulfide [S1]", carbonNumber, DBE, preValue);

                                }
                                else {
                                    if (DBE == 0) {
                                        addComponentDicDicEntry(ref dicFamilyAndMatrix, "Paraffins [HC]", carbonNumber, DBE, preValue);
                                    }
                                    else if (DBE == 1 || DBE == 2 || DBE == 3) {
                                        addComponentDicDicEntry(ref dicFamilyAndMatrix, "Naphthenes [HC]", carbonNumber, DBE, preValue);
                                    }
                                    else if (DBE >= 4) {
                                        addComponentDicDicEntry(ref dicFamilyAndMatrix, "Aromatics [HC]", carbonNumber, DBE, preValue);
                                    }
                                }
                            }


                        }

                    }

                }
                //Clear the assay's MC AdvData before load new data.
                ClearAssayMCAdvData(assay.MolChar.ListMCAdvData[cut_number], log);

                // The cut's earlier data was cleared just above even when this block produced no
                // non-zero value, in which case the cut is left with only the file path, name
                // without extension and data type set here.
                assay.MolChar.ListMCAdvData[cut_number].FilePath = filePath;
                assay.MolChar.ListMCAdvData[cut_number].FileName = Path.GetFileNameWithoutExtension(filePath);
                assay.MolChar.ListMCAdvData[cut_number].DataType = "GC-FI-ToF";

                // Only classes that received a non-zero value have a matrix, so each class logged
                // here holds data; the clear above empties AdvToFData first, so these keys do not
                // meet ones from an earlier import.
                foreach (KeyValuePair<string, double[,]> kvPair in dicFamilyAndMatrix) {
                    assay.MolChar.ListMCAdvData[cut_number].AdvToFData.Add(kvPair.Key, kvPair.Value);
                    log.RecordClassFound(kvPair.Key);
                } //end specific cut

            } // end of each cut

        }

        /// <summary>
        /// Clear one assay mc advanced data 
        /// </summary>
        /// <param name="valvariaAssayMCAdvData">MCAdvData in Assay to be cleared</param>
        /// <param name="log"> File information</param>
        private void ClearAssayMCAdvData(IValvariaAssayMCAdvData valvariaAssayMCAdvData, AFAMMCImportAdvancedAnalyticalDataLog log) {
            // check if need to reset
            if (valvariaAssayMCAdvData.NOISEToFVolData != null) {
                // NOISE and GC-FI-ToF data are logged as replaced whenever their containers exist,
                // even if they are already empty.
                log.ReplaceFile("NOISE");
                valvariaAssayMCAdvData.NOISEToFVolData.Clear();
            }
            if (valvariaAssayMCAdvData.AdvToFData != null) {
                log.ReplaceFile("GC-FI-ToF");
                valvariaAssayMCAdvData.AdvToFData.Clear();
            }
            if (valvariaAssayMCAdvData.APPI != null) {
                // For APPI and both ESI sets, the fifteen per-peak lists are cleared when any of
                // them or any of the three class dictionaries holds data.
                if (valvariaAssayMCAdvData.APPI.T_Mass.Count != 0 || valvariaAssayMCAdvData.APPI.Intensity.Count != 0
                    || valvariaAssayMCAdvData.APPI.Int_Mass.Count != 0 || valvariaAssayMCAdvData.APPI.Kmd.Count != 0
                    || valvariaAssayMCAdvData.APPI.Class.Count != 0 || valvariaAssayMCAdvData.APPI.Type.Count != 0
                    || valvariaAssayMCAdvData.APPI.C_Num.Count != 0 || valvariaAssayMCAdvData.APPI.DBE.Count != 0
                    || valvariaAssayMCAdvData.APPI.PointSize.Count != 0 || valvariaAssayMCAdvData.APPI.H_Num.Count != 0
                    || valvariaAssayMCAdvData.APPI.N_Num.Count != 0 || valvariaAssayMCAdvData.APPI.O_Num.Count != 0
                    || valvariaAssayMCAdvData.APPI.S_Num.Count != 0 || valvariaAssayMCAdvData.APPI.C13_Num.Count != 0
                    || valvariaAssayMCAdvData.APPI.S34_Num.Count != 0 || valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0) {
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
                // A replacement is logged only when one of these three dictionaries holds data, so
                // content held only in the lists is cleared without a log entry;
                // SignalClassDictionary is cleared here but is not part of the check.
                if (valvariaAssayMCAdvData.APPI.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.MassClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0) {
                    log.ReplaceFile("APPI FT-ICR");
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Clear();
                }

            }
            // Same two-step clear and log as APPI, reported as "ESI+ FT-ICR".
            if (valvariaAssayMCAdvData.ESIPos != null) {
                if (valvariaAssayMCAdvData.ESIPos.T_Mass.Count != 0 || valvariaAssayMCAdvData.ESIPos.Intensity.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.Int_Mass.Count != 0 || valvariaAssayMCAdvData.ESIPos.Kmd.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.Class.Count != 0 || valvariaAssayMCAdvData.ESIPos.Type.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.C_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.DBE.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.PointSize.Count != 0 || valvariaAssayMCAdvData.ESIPos.H_Num.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.N_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.O_Num.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.S_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.C13_Num.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.S34_Num.Count != 0 || valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0) {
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
                if (valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0) {
                    log.ReplaceFile("ESI+ FT-ICR");
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Clear();
                }
            }
            // Same as ESI+, reported as "ESI- FT-ICR".
            if (valvariaAssayMCAdvData.ESINeg != null) {
                if (valvariaAssayMCAdvData.ESINeg.T_Mass.Count != 0 || valvariaAssayMCAdvData.ESINeg.Intensity.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.Int_Mass.Count != 0 || valvariaAssayMCAdvData.ESINeg.Kmd.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.Class.Count != 0 || valvariaAssayMCAdvData.ESINeg.Type.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.C_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.DBE.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.PointSize.Count != 0 || valvariaAssayMCAdvData.ESINeg.H_Num.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.N_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.O_Num.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.S_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.C13_Num.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.S34_Num.Count != 0 || valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0) {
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
                if (valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count != 0
                    || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0) {
                    log.ReplaceFile("ESI- FT-ICR");
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Clear();
                }
            }
        }

        /// <summary>
        /// Adds a value to the class matrix at the given carbon number and DBE
        /// </summary>
        /// <param name="classGrids">to store the each cut data,
        /// class key to data in 100*50 array</param>
        /// <param name="className"> class name</param>
        /// <param name="myCN"> species number</param>
        /// <param name="myDBE"> numbers of RING and double bond</param>
        /// <param name="myValue"> the value stored in matrix</param>
        private void addComponentDicDicEntry(ref Dictionary<string, double[,]> classGrids, string className, int myCN, int myDBE, double myValue) {

            // Zero values are skipped, so a class whose every value is zero never gets a matrix
            // and is never logged by Parse.
            if (myValue != 0) {
                double[,] theMatrixValue;

                // Each class matrix is created on first use: 100 rows by carbon number and 50
                // columns by DBE.
                if (!classGrids.TryGetValue(className, out theMatrixValue)) {

                    theMatrixValue = new double[100, 50];
                    for (int i = 0; i < 100; i++) {//initialization
                        for (int j = 0; j < 50; j++) {
                            theMatrixValue[i, j] = 0;
                        }
                    }
                    classGrids.Add(className, theMatrixValue);
                }

                // Out-of-range positions are clamped into edge cells rather than dropped: carbon
                // number 120 lands on row 99 and 0 on row 1, so row 0 is never written; DBE 60
                // lands on column 49.
                if (myCN > 99) myCN = 99;
                if (myCN < 1) myCN = 1;

                if (myDBE < 0) myDBE = 0;
                if (myDBE > 49) myDBE = 49;

                // Values add to what is already there, so several Z labels that map to the same
                // carbon number and DBE, or to the same clamped cell, are summed.
                theMatrixValue[myCN, myDBE] = myValue + theMatrixValue[myCN, myDBE];
            }
        }

        /// <summary>
        /// for getting the cut name from file
        /// </summary>
        /// <param name="ifName"></param>
        /// <returns></returns>
        private string GetCutName(string ifName) {
            string name = "";
            // Matches a backslash followed by a run of non-backslash characters ending in "xlsx",
            // which in a Windows path is the file-name part, such as "\Sample 12.xlsx" at the end
            // of a path.
            string pattern1 = @"(\\){1}[^\\]+xlsx";
            Regex rstart = new Regex(pattern1, RegexOptions.IgnoreCase);
            Match mstart = rstart.Match(ifName);

            // When nothing matches, as with a forward-slash path or another extension, the match
            // text is empty and "0" is returned.
            if (mstart.ToString().ToLowerInvariant().Contains("sample")) {
                // Takes the first run of one or two digits in the matched text, so "Sample 12"
                // gives "12" and "Sample123" gives "12"; with no digit the empty name is returned.
                string pattern = @"\d{1,2}";
                Regex rbegin = new Regex(pattern, RegexOptions.IgnoreCase);
                MatchCollection mbegin = rbegin.Matches(mstart.ToString());
                foreach (Match m11 in mbegin) {
                    name = m11.ToString();
                    break;
                }
                return name;
            }
            return "0";
        }

    }


}
