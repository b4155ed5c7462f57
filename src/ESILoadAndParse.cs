/*
 * Imports one FT-ICR mass-spectrometry peak table from an Excel workbook into one cut of an assay.
 * Parse opens the file and checks the header row against the expected column names. It picks APPI,
 * positive or negative mode from the file name and the cut index from GetCutName, then wipes that
 * cut's old data through ClearAssayMCAdvData. Each data row is mapped to one or more class names
 * by IdentifyESIClass and stored per peak id, while three add/set helpers build per-class
 * carbon-number × DBE grids and per-class signal totals in the instance dictionaries. After the
 * row loop those grids and totals are normalized, copied into the assay and logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlexCel.XlsAdapter;
using System.Text.RegularExpressions;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.IO;

namespace BelneLia.TorroRex.BasicScreens
{
    public class ESILoadAndParse
    {
        /// <summary>
        /// Workbook opened by Parse; every read after the "Data" check goes to its active sheet.
        /// </summary>
        XlsFile _xls;
        /// <summary>
        /// Mode taken from the file name; it drives IdentifyESIClass and picks the APPI, ESIPos or
        /// ESINeg container.
        /// </summary>
        ESIType _esiType;
        /// <summary>
        /// Cut number as text from GetCutName; Parse converts it to the index into ListMCAdvData.
        /// </summary>
        private string _cutName;

        /// <summary>
        /// 1-based column numbers for GetCellValue, in the same order as the header names checked
        /// in Parse (column 1 is ID, 17 is N34S). Parse reads only M_Id, T_Mass, Intensity, Class,
        /// Type, NC and DBE.
        /// </summary>
        private const int M_IdCol = 2;
        private const int T_MassCol = 3;
        private const int IntensityCol = 4;
        private const int Int_MassCol = 5;
        private const int KmdCol = 6;
        private const int ClassCol = 7;
        private const int TypeCol = 8;
        private const int NCCol = 9;
        private const int DBECol = 10;
        private const int PointsizeCol = 11;
        private const int NHCol = 12;
        private const int NNCol = 13;
        private const int NOCol = 14;
        private const int NSCol = 15;
        private const int N13CCol = 16;
        private const int N34SCol = 17;

        /// <summary>
        /// Per class name, a 100×50 grid indexed [carbon number, DBE] holding summed intensity;
        /// Parse scales each grid to sum 1 before storing it. These four dictionaries are instance
        /// state filled row by row and are not reset at the start of Parse.
        /// </summary>
        Dictionary<string, double[,]> MolClassDictionary = new Dictionary<string, double[,]>();
        /// <summary>
        /// Same grid layout, summing intensity × theoretical mass per cell.
        /// </summary>
        Dictionary<string, double[,]> MassClassDictionary = new Dictionary<string, double[,]>();
        /// <summary>
        /// Same grid layout, holding 1 / theoretical mass of the last row written to each cell (see
        /// setComponentDicDicEntry).
        /// </summary>
        Dictionary<string, double[,]> MolecularWeightDictionary = new Dictionary<string, double[,]>();

        /// <summary>
        /// Per class name, the running total of intensity × theoretical mass over all its rows;
        /// Parse turns these into fractions of the grand total.
        /// </summary>
        Dictionary<string, double> SignalClassDictionary = new Dictionary<string, double>();

        public ESILoadAndParse()
        {
        }


        /// <summary>
        /// Convert ESI classes (eg N1) and their data to VALVARIA-compliant classnames (eg Basic Nitrogen)
        /// </summary>
        /// <param name="esiType">enum type of raw data tab (HCOONH4, POS, NEG)</param>
        /// <param name="myClass">raw data ESI class (eg N1)</param>
        /// <returns>Molchar Class name</returns>
        private string IdentifyESIClass(ESIType esiType, string myClass)
        {
            // ignore isotopes. dont double add. Only expecting to see one isotope type in a spreadsheet though.
            myClass = myClass.Replace("C13*1", "");
            myClass = myClass.Replace("C13*2", "");
            myClass = myClass.Replace("S34*1", "");
            myClass = myClass.Replace("S34*2", "");
            // Spaces are removed after the isotope tags, so "N1 O1 C13*1" becomes "N1O1"; a tag
            // written with an inner space, like "C13 *1", survives as "C13*1" and the class then
            // maps to "".
            myClass = myClass.Replace(" ", "");

            // Returns a display name for mapped classes and "" for anything else; Parse drops rows
            // whose result is empty. Example: POS with raw "N1 O1" gives "N1O1", then "Basic
            // Nitrogen-Oxygen [N1O1]".
            switch (esiType)
            {
                // Only HC, S1 and S2 are kept in this mode; the listed oxygen and nitrogen classes
                // fall through to default and are dropped like any unknown class.
                case ESIType.HCOONOH4:

                    switch (myClass)
                    {
                        case "HC":
                            myClass = "Aromatics [HC]";
                            break;
                        case "S1":
                            myClass = "Thiophene/Sulfide [S1]";
                            break;
                        case "S2":
                            myClass = "Thiophene/Sulfide [S2]";
                            break;
                        case "O1":
                        case "O2":
                        case "N1O1":
                        case "N1O2":
                        case "N1":
                        case "N2":
                        case "O1S1":
                        case "O2S1":
                        case "N1S1":
                        case "N2S1":
                        default:
                            //ignore
                            myClass = "";
                            break;
                    }
                    break;


                case ESIType.POS:
                    switch (myClass)
                    {

                        case "N1":
                            myClass = "Basic Nitrogen [N1]";
                            break;
                        // Both element orders map to one name, so files that write either order
                        // land in the same class grid.
                        case "N1O1":
                        case "O1N1":
                            myClass = "Basic Nitrogen-Oxygen [N1O1]";
                            break;
                        case "N2":
                            myClass = "Basic Nitrogen [N2]";
                            break;
                        case "S1O1":
                        case "O1S1":
                            myClass = "Sulfoxides [S1O1]";
                            break;
                        case "S1":
                            myClass = "Mercaptans [S1]";
                            break;
                        case "N1S1":
                        case "S1N1":
                            myClass = "Basic Nitrogen-Sulfur [N1S1]";
                            break;
                        // Na1O1S1 is listed beside default, so it is dropped like any other
                        // unmapped class.
                        case "Na1O1S1":
                        default:
                            myClass = "";
                            break;
                    }
                    break;

                case ESIType.NEG:
                    switch (myClass)
                    {
                        case "N1":
                            myClass = "Neutral Nitrogen [N1]";
                            break;

                        case "O1":
                            myClass = "Phenols [O1]";
                            break;

                        case "O2":
                            //data contains both naphthenic and aromatic acids. citation wants to double count them.
                            myClass = "Paraffinic Acids [O2]|Aromatic Acids [O2]";
                            break;

                        case "N2":
                            myClass = "Neutral Nitrogen [N2]";
                            break;

                        case "N1O1":
                        case "O1N1":
                            myClass = "Neutral Nitrogen-Oxygen [N1O1]";
                            break;
                        case "N1S1":
                        case "S1N1":
                            myClass = "Neutral Nitrogen-Sulfur [N1S1]";
                            break;
                        case "S1O1":
                        case "O1S1":
                            myClass = "Sulfur-Oxygen [S1O1]";
                            break;

                        default:
                            myClass = "";
                            break;

                    }
                    break;

                // Any other ESIType yields "", so no row of such a file is imported.
                default:
                    myClass="";
                    break;

            }
            return myClass;
        }

        /// <summary>
        /// Adds myValue into cell [myCN, myDBE] of className's grid, creating a zeroed 100×50 grid
        /// on first use. A zero value returns before any grid is created, so a class whose rows all
        /// carry zero gets no grid. Out-of-range indices are clamped rather than rejected: carbon
        /// number to 1–99 and DBE to 0–49, e.g. CN 120, DBE -2 lands in [99, 0], so grid row 0 is
        /// never written.
        /// </summary>
        private void addComponentDicDicEntry(ref Dictionary<string, double[,]> classGrids, string className, int myCN, int myDBE, double myValue)
        {
            if (myValue == 0)
                return;

            double[,] grid;
            if (!classGrids.TryGetValue(className, out grid))
            {
                grid = new double[100, 50];

                for (int cn = 0; cn < 100; cn++)
                {
                    for (int dbe = 0; dbe < 50; dbe++)
                    {
                        grid[cn, dbe] = 0;
                    }
                }

                classGrids.Add(className, grid);
            }

            // -- bound it - don't want to lose data. CN and DBE should never get hit.
            if (myCN > 99)
                myCN = 99;
            if (myCN < 1)
                myCN = 1;
            if (myDBE < 0)
                myDBE = 0;
            if (myDBE > 49)
                myDBE = 49;

            // Accumulates, so repeated rows for the same class, CN and DBE sum: values 5 then 3
            // leave 8.
            grid[myCN, myDBE] = myValue + grid[myCN, myDBE];
        }

        /// <summary>
        /// Same zero skip, grid creation and clamping as addComponentDicDicEntry, but the cell is
        /// overwritten, so when several rows share a class, CN and DBE, the last row read decides
        /// the stored value.
        /// </summary>
        private void setComponentDicDicEntry(ref Dictionary<string, double[,]> classGrids, string className, int myCN, int myDBE, double myValue)
        {
            if (myValue == 0)
                return;

            double[,] grid;
            if (!classGrids.TryGetValue(className, out grid))
            {
                grid = new double[100, 50];

                for (int cn = 0; cn < 100; cn++)
                {
                    for (int dbe = 0; dbe < 50; dbe++)
                    {
                        grid[cn, dbe] = 0;
                    }
                }

                classGrids.Add(className, grid);
            }

            // -- bound it - don't want to lose data. CN and DBE should never get hit.
            if (myCN > 99)
                myCN = 99;
            if (myCN < 1)
                myCN = 1;
            if (myDBE < 0)
                myDBE = 0;
            if (myDBE > 49)
                myDBE = 49;

            // Overwrite: writing 1/300 and then 1/250 to one cell leaves 1/250.
            grid[myCN, myDBE] = myValue;
        }

        /// <summary>
        /// Adds myValue to className's running total, inserting 0 first for a new class; zero
        /// values are skipped, so a class whose products are all zero gets no entry and no share of
        /// the grand total.
        /// </summary>
        private void addComponentClassWtDicEntry(ref Dictionary<string, double> classTotals, string className, double myValue)
        {
            if (myValue == 0)
                return;

            double myLocalValue;
            if (!classTotals.TryGetValue(className, out myLocalValue))
            {
                myLocalValue = 0;
                classTotals.Add(className, myLocalValue);
            }

            classTotals[className] = myValue + classTotals[className];
        }


        /// <summary>
        /// IValvariaBasicData enties for ESI FTICR. See addl. notes in the proc for specifics.
        /// </summary>
        /// <param name="filePath">name of incoming datafile</param>
        /// <param name="isESIFormat">is it an ESI-formatted file</param>
        /// <param name="assay"></param>
        /// <param name="log"></param>
        public void Parse(string filePath, out bool isESIFormat, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog log )
        {

            // Opens the workbook with FlexCel; all later reads use its active sheet.
            _xls = new XlsFile(filePath);
            bool rv;
            // The test is a substring match on the active sheet's name, not a search of all
            // sheets; on failure isESIFormat is false and the assay is left untouched.
            if (!_xls.ActiveSheetByName.Contains("Data"))
            {
                log.RecordTabIdentification(_xls.ActiveFileName, @" does not contain a 'Data' tab and will be skipped.");
                isESIFormat = false;
                return;
            }
            else
                log.RecordTabIdentification(_xls.ActiveSheetByName, @"is currently being read into AAM.");


            // columns categories where data will actually be extracted.
            List<string> MyCategories = new List<string>
            {
                "ID",
                "M_Id",
                "T_Mass",
                "Intensity",
                "Int_Mass",
                "Kmd",
                "Class",
                "Type",
                "NCF",
                "DBE",
                "Pointsize",
                "NH",
                "NN",
                "NO",
                "NS",
                "N13C",
                "N34S"
            };


            // validate this format is a rawdata grid, exported from ESI software
            isESIFormat = true;
            // Header row 1, columns 1–17, must match MyCategories in order. A cell passes when the
            // expected name contains its text, so "NC" passes for "NCF"; a null cell fails, and
            // the first mismatch stops the loop with isESIFormat false.
            for (int col = 0; col < MyCategories.Count; col++) 
            {
                object headerCell = _xls.GetCellValue(1, col + 1);
                rv = headerCell != null && MyCategories[col].Contains(headerCell.ToString());
                if (!rv)
                {
                    isESIFormat = false;
                    break;
                }
            }

            // Mode comes from the upper-cased file name, tested in the order HCOONH4, APPI, POS,
            // NEG, and the first hit wins, so a name with both "APPI" and "NEG" is read as
            // HCOONOH4. A name with none of them returns without importing, yet isESIFormat stays
            // true.
            if (!isESIFormat) return;

            // ThermoScientific
            if (Path.GetFileName(filePath).ToUpperInvariant().Contains("HCOONH4"))
                _esiType = ESIType.HCOONOH4;

            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("APPI"))
                _esiType = ESIType.HCOONOH4;


            // Bruker datafile, these are the defaults
            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("POS"))
                _esiType = ESIType.POS;

            else if (Path.GetFileName(filePath).ToUpperInvariant().Contains("NEG"))
                _esiType = ESIType.NEG;

            else
                return;

            //get cut name from the data file's directory name
            _cutName = this.GetCutName(filePath);

            // -- cut name
            log.RecordESICutRange(_cutName);

            // all this below because this data has be rearranged by category instead of data columns.
            // count the number of lines in the file that can possibly be incorporated into the assay
            if (!string.IsNullOrEmpty(_cutName))
            {

                // The cut name is used as an index into ListMCAdvData, e.g. "12" selects entry 12;
                // GetCutName gives "0" when the file name lacks "sample", so such files go to
                // entry 0.
                int cutId = Convert.ToInt32(_cutName);
                IValvariaAssayMCAdvData cutAdvData = assay.MolChar.ListMCAdvData[cutId];

                // wipe out any old data
                ClearAssayMCAdvData(assay.MolChar.ListMCAdvData[cutId], log);

                // ClearAssayMCAdvData has just emptied every data set of this cut, not only the
                // mode being loaded, so importing a NEG file also removes the cut's APPI, ESI+,
                // NOISE and ToF data, and this happens before any row is read.
                assay.MolChar.ListMCAdvData[cutId].FilePath = filePath;
                assay.MolChar.ListMCAdvData[cutId].FileName = Path.GetFileNameWithoutExtension(filePath);

                // map generic basic data to the correct esi type
                IValvariaAssayMCAdvDataFTICR currentAssayMCAdvDataFTICR = null;
                // Selects which of the cut's three FT-ICR containers receives the rows; every
                // ESIType assigned above has a case here.
                switch (_esiType)
                {
                    case ESIType.HCOONOH4:
                        currentAssayMCAdvDataFTICR = cutAdvData.APPI;
                        assay.MolChar.ListMCAdvData[cutId].DataType = "APPI-FT-ICR-MS";
                        log.RecordESIType("APPI-FT-ICR-MS");
                        break;
                    case ESIType.POS:
                        currentAssayMCAdvDataFTICR = cutAdvData.ESIPos;
                        assay.MolChar.ListMCAdvData[cutId].DataType = "Pos-FT-ICR-MS";
                        log.RecordESIType("Pos-FT-ICR-MS");
                        break;
                    case ESIType.NEG:
                        currentAssayMCAdvDataFTICR = cutAdvData.ESINeg;
                        assay.MolChar.ListMCAdvData[cutId].DataType = "Neg-FT-ICR-MS";
                        log.RecordESIType("Neg-FT-ICR-MS");
                        break;
                }

                // row 1 is header
                for (int theRow = 2; theRow <= _xls.RowCount; theRow++)
                {

                    // Cells are read by fixed column number; only the header check above ties
                    // these numbers to the right data.
                    object vIDx = _xls.GetCellValue(theRow, M_IdCol);
                    object vMass = _xls.GetCellValue(theRow, T_MassCol);
                    object vIntensity = _xls.GetCellValue(theRow, IntensityCol);
                    object vClass = _xls.GetCellValue(theRow, ClassCol);
                    object vType = _xls.GetCellValue(theRow, TypeCol);
                    object vCN = _xls.GetCellValue(theRow, NCCol);
                    object vDBE = _xls.GetCellValue(theRow, DBECol);

                    // skip blank lines
                    if (vClass == null || vClass.ToString() == "")
                        continue;

                    // Key is IDx
                    int idx = Convert.ToInt32(vIDx.ToString());

                    // idx, from the M_Id cell as integer text, keys every per-peak map;
                    // Convert.ToInt32 throws on non-numeric text, and a row that has a class but
                    // no M_Id throws when ToString is called on the null cell. Rows whose class
                    // maps to "" are skipped before anything is stored.
                    string myClassList = IdentifyESIClass(_esiType, vClass.ToString());
                    if (myClassList == "")
                        continue;

                    // Per-peak maps keep only the first row with a given idx; later rows with that
                    // idx are ignored here but still feed the grids below. For O2 in NEG mode the
                    // stored class keeps the '|'-joined form.
                    if (!currentAssayMCAdvDataFTICR.Class.ContainsKey(idx))
                        currentAssayMCAdvDataFTICR.Class.Add(idx, myClassList);

                    if (vMass != null && vMass.ToString() != "" && !currentAssayMCAdvDataFTICR.T_Mass.ContainsKey(idx))
                    {
                        Double myData;
                        // TryParse uses the current culture and leaves 0 when the text is not a
                        // number, so an unparsable mass is stored as 0.
                        Double.TryParse(vMass.ToString(), out myData);
                        currentAssayMCAdvDataFTICR.T_Mass.Add(idx, myData);
                    }

                    if (vIntensity != null && vIntensity.ToString() != "" && !currentAssayMCAdvDataFTICR.Intensity.ContainsKey(idx))
                    {
                        Double myInt;
                        Double.TryParse(vIntensity.ToString(), out myInt);
                        currentAssayMCAdvDataFTICR.Intensity.Add(idx, myInt);
                    }

                    if (vType != null && vType.ToString() != "" && !currentAssayMCAdvDataFTICR.Type.ContainsKey(idx))
                    {
                        // Type, CN and DBE go through Convert.ToInt32, which throws on non-integer
                        // text such as "12.5".
                        currentAssayMCAdvDataFTICR.Type.Add(idx, Convert.ToInt32(vType.ToString()));
                    }

                    if (vCN != null && vCN.ToString() != "" && !currentAssayMCAdvDataFTICR.C_Num.ContainsKey(idx))
                    {
                        currentAssayMCAdvDataFTICR.C_Num.Add(idx, Convert.ToInt32(vCN.ToString()));
                    }

                    if (vDBE != null && vDBE.ToString() != "" && !currentAssayMCAdvDataFTICR.DBE.ContainsKey(idx))
                    {
                        currentAssayMCAdvDataFTICR.DBE.Add(idx, Convert.ToInt32(vDBE.ToString()));
                    }



                    // Grids and totals are fed only when CN, DBE, intensity and mass are all
                    // present; a row missing any of them still keeps whatever per-peak entries it
                    // added above.
                    if (vCN != null && vCN.ToString() != "" && vDBE != null && vDBE.ToString() != "" && vIntensity != null && vIntensity.ToString() != "" && vMass != null && vMass.ToString() != "")
                    {
                        int CN = Convert.ToInt32(vCN.ToString());
                        int DBE = Convert.ToInt32(vDBE.ToString());
                        Double intensity;
                        Double.TryParse(vIntensity.ToString(), out intensity);
                        Double T_Mass;
                        Double.TryParse(vMass.ToString(), out T_Mass);

                        //-------------
                        string[] myClassarray = myClassList.Split('|');
                        // Example: NEG row O2, CN 20, DBE 3, intensity 5, mass 300 adds 5 to cell
                        // [20,3] of the intensity grid, adds 1500 to the mass grid and the class
                        // total, and sets 1/300 in the weight grid, once for each of the two acid
                        // classes.
                        foreach (string myClass in myClassarray)
                        {
                            addComponentDicDicEntry(ref MolClassDictionary, myClass, CN, DBE, intensity);
                            setComponentDicDicEntry(ref MolecularWeightDictionary, myClass, CN, DBE, 1 / T_Mass);    // avg 1/molwt of any given DBE-CN pair
                            addComponentDicDicEntry(ref MassClassDictionary, myClass, CN, DBE, intensity * T_Mass);  // % intensity in the ClassCN/DBE bin
                            addComponentClassWtDicEntry(ref SignalClassDictionary, myClass, intensity * T_Mass);        // total intensity in the class
                        }
                    }

                }

                // Weight grids are handed over without any normalization.
                foreach (KeyValuePair<string, double[,]> item in MolecularWeightDictionary)
                {
                    currentAssayMCAdvDataFTICR.MolecularWeightDictionary.Add(item.Key, item.Value);
                }

                // Each class's mass grid is divided by its own sum so its cells total 1, e.g.
                // cells 1500 and 500 become 0.75 and 0.25. The division changes the array in place
                // before it is added to the container.
                foreach (KeyValuePair<string, double[,]> item in MassClassDictionary)
                {
                    //sum whole dictionary
                    double tot = 0.0;
                    for (int cn = 0; cn < 100; cn++)
                    {
                        for (int dbe = 0; dbe < 50; dbe++)
                        {
                            tot = tot + item.Value[cn, dbe];
                        }
                    }

                    // -- normalize wrt/tot
                    for (int cn = 0; cn < 100; cn++)
                    {
                        for (int dbe = 0; dbe < 50; dbe++)
                        {
                            item.Value[cn, dbe] /= tot;
                        }
                    }
                    currentAssayMCAdvDataFTICR.MassClassDictionary.Add(item.Key, item.Value);
                }

                // Intensity grid scaled the same way, giving each CN/DBE cell's share of that
                // class's total intensity.
                foreach (KeyValuePair<string, double[,]> item in MolClassDictionary)
                {
                    //sum whole dictionary
                    double tot = 0.0;
                    for (int cn = 0; cn < 100; cn++)
                    {
                        for (int dbe = 0; dbe < 50; dbe++)
                        {
                            tot = tot + item.Value[cn, dbe];
                        }
                    }

                    // -- normalize
                    for (int cn = 0; cn < 100; cn++)
                    {
                        for (int dbe = 0; dbe < 50; dbe++)
                        {
                            item.Value[cn, dbe] /= tot;
                        }
                    }

                    currentAssayMCAdvDataFTICR.MolClassDictionary.Add(item.Key, item.Value);
                }

                // Grand total over all classes; NEG O2 rows are included twice because they were
                // added to both acid classes.
                double grandtot = 0.0;
                foreach (KeyValuePair<string, double> entry in SignalClassDictionary)
                {
                    grandtot += entry.Value;
                }

                // normalize and add to output target
                foreach (KeyValuePair<string, double> entry in SignalClassDictionary)
                {
                    // Fraction of the grand total: class totals 1500 and 500 give 0.75 and 0.25,
                    // so the stored fractions sum to 1.
                    double myFrac = SignalClassDictionary[entry.Key] / grandtot;
                    currentAssayMCAdvDataFTICR.SignalClassDictionary.Add(entry.Key, myFrac);
                }

                // validate by reporting data
                foreach (KeyValuePair<string, double[,]> entry in MolClassDictionary)
                {
                    log.RecordClassFound(entry.Key);
                }

                foreach (KeyValuePair<string, double> entry in SignalClassDictionary)
                {
                    // The logged number is the class's raw intensity × mass total from the
                    // instance dictionary, not the fraction stored just above.
                    log.RecordClassWtComputed(entry.Key + " has ByWt% set to " + entry.Value);
                }

            }

        }

        /// <summary>
        /// Empties old results in every data set of one cut before a new file is loaded: the NOISE
        /// and GC-FI-ToF data whenever present, then the APPI, ESI+ and ESI- containers by the same
        /// two tests. The per-peak maps are cleared when any of them, MolClass or MassClass has
        /// entries, or the weight map does; the four distribution maps are cleared and the
        /// replacement logged under their own test. Per-peak data cleared while every distribution
        /// map is empty is not logged.
        /// </summary>
        private void ClearAssayMCAdvData(IValvariaAssayMCAdvData valvariaAssayMCAdvData, AFAMMCImportAdvancedAnalyticalDataLog log)
        {
            // A null container is skipped; a non-null one is logged as replaced and cleared even
            // when it is already empty.
            if (valvariaAssayMCAdvData.NOISEToFVolData != null)
            {
                log.ReplaceFile("NOISE");
                valvariaAssayMCAdvData.NOISEToFVolData.Clear();
            }

            if (valvariaAssayMCAdvData.AdvToFData != null)
            {
                log.ReplaceFile("GC-FI-ToF");
                valvariaAssayMCAdvData.AdvToFData.Clear();
            }

            if (valvariaAssayMCAdvData.APPI != null)
            {
                if (!(valvariaAssayMCAdvData.APPI.T_Mass.Count == 0 && valvariaAssayMCAdvData.APPI.Intensity.Count == 0
                         && valvariaAssayMCAdvData.APPI.Int_Mass.Count == 0 && valvariaAssayMCAdvData.APPI.Kmd.Count == 0
                         && valvariaAssayMCAdvData.APPI.Class.Count == 0 && valvariaAssayMCAdvData.APPI.Type.Count == 0
                         && valvariaAssayMCAdvData.APPI.C_Num.Count == 0 && valvariaAssayMCAdvData.APPI.DBE.Count == 0
                         && valvariaAssayMCAdvData.APPI.PointSize.Count == 0 && valvariaAssayMCAdvData.APPI.H_Num.Count == 0
                         && valvariaAssayMCAdvData.APPI.N_Num.Count == 0 && valvariaAssayMCAdvData.APPI.O_Num.Count == 0
                         && valvariaAssayMCAdvData.APPI.S_Num.Count == 0 && valvariaAssayMCAdvData.APPI.C13_Num.Count == 0
                         && valvariaAssayMCAdvData.APPI.S34_Num.Count == 0
                         && valvariaAssayMCAdvData.APPI.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.APPI.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0)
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
                // The four distribution maps are cleared, and the replacement logged, only when
                // MolClass, MassClass, the molecular-weight map or the signal map holds data.
                if (!(valvariaAssayMCAdvData.APPI.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.APPI.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.APPI.SignalClassDictionary.Count != 0)
                {
                    log.ReplaceFile("APPI FT-ICR");
                    valvariaAssayMCAdvData.APPI.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.APPI.SignalClassDictionary.Clear();
                }
            }

            if (valvariaAssayMCAdvData.ESIPos != null)
            {
                // Same two tests as for APPI above, applied to the ESI+ container.
                if (!(valvariaAssayMCAdvData.ESIPos.T_Mass.Count == 0 && valvariaAssayMCAdvData.ESIPos.Intensity.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.Int_Mass.Count == 0 && valvariaAssayMCAdvData.ESIPos.Kmd.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.Class.Count == 0 && valvariaAssayMCAdvData.ESIPos.Type.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.C_Num.Count == 0 && valvariaAssayMCAdvData.ESIPos.DBE.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.PointSize.Count == 0 && valvariaAssayMCAdvData.ESIPos.H_Num.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.N_Num.Count == 0 && valvariaAssayMCAdvData.ESIPos.O_Num.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.S_Num.Count == 0 && valvariaAssayMCAdvData.ESIPos.C13_Num.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.S34_Num.Count == 0
                         && valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0)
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
                if (!(valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Count != 0)
                {
                    log.ReplaceFile("ESI+ FT-ICR");
                    valvariaAssayMCAdvData.ESIPos.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESIPos.SignalClassDictionary.Clear();
                }
            }

            if (valvariaAssayMCAdvData.ESINeg != null)
            {
                // Same two tests again, applied to the ESI- container.
                if (!(valvariaAssayMCAdvData.ESINeg.T_Mass.Count == 0 && valvariaAssayMCAdvData.ESINeg.Intensity.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.Int_Mass.Count == 0 && valvariaAssayMCAdvData.ESINeg.Kmd.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.Class.Count == 0 && valvariaAssayMCAdvData.ESINeg.Type.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.C_Num.Count == 0 && valvariaAssayMCAdvData.ESINeg.DBE.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.PointSize.Count == 0 && valvariaAssayMCAdvData.ESINeg.H_Num.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.N_Num.Count == 0 && valvariaAssayMCAdvData.ESINeg.O_Num.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.S_Num.Count == 0 && valvariaAssayMCAdvData.ESINeg.C13_Num.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.S34_Num.Count == 0
                         && valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0)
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
                if (!(valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Count == 0 && valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Count == 0)
                    || valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Count != 0 || valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Count != 0)
                {
                    log.ReplaceFile("ESI- FT-ICR");
                    valvariaAssayMCAdvData.ESINeg.MolClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MassClassDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.MolecularWeightDictionary.Clear();
                    valvariaAssayMCAdvData.ESINeg.SignalClassDictionary.Clear();
                }

            }
        }


        /// <summary>
        /// Get cut name from the data file's directory name
        /// </summary>
        /// <param name="ifName"></param>
        /// <returns></returns>
        private string GetCutName(string ifName)
        {
            // The cut number comes from the file name, not a directory: the pattern matches a
            // backslash followed by a final segment ending in "xlsx". If that text contains
            // "sample", the first run of one or two digits in it is returned, e.g.
            // "\Sample12_NEG.xlsx" gives "12" and "Sample123" gives "12". With "sample" but no
            // digits the result is "" and Parse imports nothing; without "sample", for a .xls name
            // or with no backslash before the name, the result is "0".
            string cName = "";

            string reLastDir = @"(\\){1}[^\\]+xlsx";
            Regex reLastre = new Regex(reLastDir, RegexOptions.IgnoreCase);

            Match mlast = reLastre.Match(ifName);
            if (mlast.ToString().ToLowerInvariant().Contains("sample"))
            {
                // most data has spep1-13, DO NOT change the case of the target directory
                string reBeg = @"\d{1,2}";
                Regex reBegre = new Regex(reBeg, RegexOptions.IgnoreCase);
                MatchCollection ms = reBegre.Matches(mlast.ToString());
                foreach (Match m in ms)
                {
                    cName = m.ToString();
                    break;
                }

                return cName;
            }

            return "0";
        }

    }
}
