/*
 * Picks the advanced-data parser for an Excel workbook by opening it with FlexCel and inspecting
 * every sheet. Each sheet is checked by its name and by header text in fixed columns. Each match
 * sets a flag that stays set for the rest of the workbook. After all sheets are seen, a fixed
 * priority order turns the flags into one ParserType, giving Unidentified when nothing matched.
 */
using System;
using System.Linq;
using System.Windows;
using FlexCel.XlsAdapter;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Proxies;
using BelneLia.TorroRex.Applications;
using BelneLia.TorroRex.Object;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Services;
using System.Diagnostics.CodeAnalysis;

namespace BelneLia.TorroRex.BasicScreens
{
    class SelectAdvancedParserType
    {
        /// <summary>
        /// Holds the workbook opened by the latest Parse call; each call replaces it.
        /// </summary>
        private XlsFile _xls;

        public SelectAdvancedParserType()
        {
          
        }

        

        public void Parse(string filePath, out ParserType parserType, IValvariaAssay assay, AFAMMCImportAdvancedAnalyticalDataLog _logFile)
        {


            _xls = new XlsFile(filePath);
            // This starting value is overwritten after the sheet loop by the priority chain, which
            // checks the two notation flags first, then the name and calibration flags in a fixed
            // order.
            parserType = ParserType.Unidentified;

            bool rippHCOSSheet = false;
            bool CUPHCOSSheet = false;

            bool CUPSatArSheet = false;
            bool RIPPCalibrationSheet = false;
            bool GCMSCalibrationSheet = false;
            bool NoiseSheet = false;
            bool SARIPPNotationSheet = false;
            bool SACUPNotationSheet = false;

            // FlexCel sheet indexes start at 1, so the loop runs from 1 to SheetCount and makes
            // each sheet active before reading its name and cells.
            for (int i = 1; i <= _xls.SheetCount; i++)
            {
                _xls.ActiveSheet = i;

                if (_xls.ActiveSheetByName.ToUpperInvariant().Contains("DATA"))
                {
                    CUPHCOSSheet = true;
                }

                // Names are upper-cased with the invariant culture, so these tests ignore case;
                // for example a sheet named "sat_hc" sets rippHCOSSheet here and CUPSatArSheet
                // below, and the priority chain then picks RIPP_FT_ICR.
                if (_xls.ActiveSheetByName.ToUpperInvariant().Contains("HC")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("O1")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("O2")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("S1")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("S2")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("N1")
                | _xls.ActiveSheetByName.ToUpperInvariant().Contains("N2"))
                {
                    rippHCOSSheet = true;
                }
                // RIPP_FT_ICR/CUP_FT_ICR Sat/Arom class sheet detect
                if (_xls.ActiveSheetByName.ToUpperInvariant().Contains("SATURATE")
                        | _xls.ActiveSheetByName.ToUpperInvariant().Contains("AROMATIC")
                        | _xls.ActiveSheetByName.ToUpperInvariant().Contains("AROM")
                        | _xls.ActiveSheetByName.ToUpperInvariant().Contains("SAT")
                        | _xls.ActiveSheetByName.Contains("芳烃")
                        | _xls.ActiveSheetByName.Contains("芳香烃")
                        | _xls.ActiveSheetByName.Contains("饱烃")
                        | _xls.ActiveSheetByName.Contains("饱和烃"))
                {
                    // The non-Latin names are matched as written, with no case folding; "SATURATE"
                    // already passes the shorter "SAT" test.
                    CUPSatArSheet = true;
                }
                // RIPP_FT_ICR/CUP_FT_ICR HCSNO format sheet detect
                if (_xls.ActiveSheetByName.ToUpperInvariant().Contains("HC")
                |_xls.ActiveSheetByName.ToUpperInvariant().Equals("O")
                | _xls.ActiveSheetByName.ToUpperInvariant().Equals("O2")
                | _xls.ActiveSheetByName.ToUpperInvariant().Equals("S")
                | _xls.ActiveSheetByName.ToUpperInvariant().Equals("S2")
                | _xls.ActiveSheetByName.ToUpperInvariant().Equals("N")
                | _xls.ActiveSheetByName.ToUpperInvariant().Equals("N2"))
                {
                    // Here the one- and two-letter names must equal the whole upper-cased sheet
                    // name, unlike the Contains tests above, so a sheet named "o" matches but
                    // "Oxygen" does not.
                    rippHCOSSheet = true;
                }

                if (_xls.ActiveSheetByName.ToUpperInvariant().Contains("GC-MS")
                    | _xls.ActiveSheetByName.ToUpperInvariant().Equals("SIMDIS")
                    | _xls.ActiveSheetByName.ToUpperInvariant().Equals("BULK PROPERTIES")
                    | _xls.ActiveSheetByName.ToUpperInvariant().Equals("HPLC"))
                {
                    // Only "GC-MS" is a substring test; SIMDIS, BULK PROPERTIES and HPLC must be
                    // the full sheet name.
                    RIPPCalibrationSheet = true;
                }

                // Scans column 1 for a three-row calibration header: a cell containing "Sample",
                // "Z" one row below and "C#" two rows below, compared case-sensitively; rows
                // "Sample 1", "Z", "C#" set GCMSCalibrationSheet.
                for (int row = 1; row <= _xls.RowCount + 1; row++)
                {
                    object value = _xls.GetCellValue(row, 1);

                    // check to see if the spreadsheet is the GCMS calibration spreadsheet,
                    // the tag name starts with "Sample"
                    if (value != null)
                    {
                        object value2 = _xls.GetCellValue(row + 1, 1);
                        object value3 = _xls.GetCellValue(row + 2, 1);
                        if (value.ToString().Contains("Sample")
                        && value2 != null && value3 != null
                        && value2.ToString().Contains("Z") && value3.ToString().Contains("C#"))
                        {
                            GCMSCalibrationSheet = true;
                        }
                        else if (value != null)
                        {
                            // When the calibration pattern fails, the test shifts up one row: the
                            // current cell must contain "Z" and the next "C#", which marks noise
                            // data. A calibration header also sets NoiseSheet when the scan
                            // reaches its "Z" row, but GCMSCalibrationSheet outranks it in the
                            // final choice.
                            value2 = _xls.GetCellValue(row, 1);
                            value3 = _xls.GetCellValue(row + 1, 1);
                            if (value2 != null && value3 != null && value2.ToString().Contains("Z") && value3.ToString().Contains("C#"))
                                NoiseSheet = true;
                        }

                    }
                }

                // check to see if the spreadsheet is the FT-ICR data spreadsheet
                for (int row = 1; row <= _xls.RowCount + 1; row++)
                {
                    // The second scan looks for FT-ICR column headers, ignoring case: "DBE" in
                    // column 3 with "C#" in column 8, or "DBE" in column 4 with "SUM%" in column
                    // 5.
                    object hvalue = _xls.GetCellValue(row, 3);
                    object hvalue2 = _xls.GetCellValue(row, 8);
                    // RIPP_FT_ICR/CUP_FT_ICR Sat/Arom format detect
                    if (hvalue != null && hvalue != null && hvalue.ToString().ToUpperInvariant().Contains("DBE") && hvalue2 != null && hvalue2.ToString().ToUpperInvariant().Contains("C#"))
                    {
                        SARIPPNotationSheet = true;
                        // The break leaves only this row scan; later sheets are still checked and
                        // can set other flags.
                        break;
                    }
                    // RIPP_FT_ICR/CUP_FT_ICR HCSNO format detect
                    hvalue = _xls.GetCellValue(row, 4);
                    hvalue2 = _xls.GetCellValue(row, 5);
                    if (hvalue != null && hvalue != null && hvalue.ToString().ToUpperInvariant().Contains("DBE") && hvalue2 != null && hvalue2.ToString().ToUpperInvariant().Contains("SUM%"))
                    {
                        SACUPNotationSheet = true;
                        break;
                    }
                }
            }
            // Select the parser type based on the detected sheets
            if (SARIPPNotationSheet)
                parserType = ParserType.SA_FT_ICR_Sat_Arom;
            else if (SACUPNotationSheet)
                parserType = ParserType.SA_FT_ICR_StandardFormat;
            else if (rippHCOSSheet)
                parserType = ParserType.RIPP_FT_ICR;               //  RIPP FT-ICR Advanced file;
            else if (CUPHCOSSheet)
                parserType = ParserType.CUP_FT_ICR;                //  CUP FT-ICR Advanced file;
            else if (CUPSatArSheet)
                parserType = ParserType.RIPP_GC_ToF_Sat_Arom;      //  RIPP GC-ToF Advanced Sat/Arom file; 
            else if (GCMSCalibrationSheet)
                parserType = ParserType.CUP_GC_ToF;                //  CUP GC-ToF file;
            else if (NoiseSheet)
                parserType = ParserType.NOISEData_GC_ToF;          //  Noise Data GC-ToF file;
            else if (RIPPCalibrationSheet)
                parserType = ParserType.RIPP_GC_ToF;  //  RIPP GC-ToF file;
            else
                parserType = ParserType.Unidentified;
        }
    }
};
