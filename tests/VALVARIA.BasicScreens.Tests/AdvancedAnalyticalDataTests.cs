/*
 * Exercises the import of advanced analytical data workbooks into an assay's cuts, with xUnit.
 * Each test writes a small Excel workbook with ClosedXML into its own temporary folder. It then
 * runs the workbook through VALVARIAAdvancedAnalyticalDataViewModel.ImportFiles, or calls a parser
 * directly. Finally it reads the shares stored on the cut whose index equals the number in the
 * file name. Markers in the file name such as _POS, _NEG or APPI set the expected mode, and sheet
 * names and headers pick the parser. Expected values are worked out by hand from the cells, so
 * changing a cell changes the asserted share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelneLia.TorroRex.BasicScreens;
using BelneLia.TorroRex.Infrastructure;
using ClosedXML.Excel;

namespace VALVARIA.BasicScreens.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own folder from the
    /// constructor and loses it in Dispose.
    /// </summary>
    public class AdvancedAnalyticalDataTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID in the folder name keeps tests that reuse a file name, such as
        /// Sample6_NEG.xlsx, from meeting each other's files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "i3" + Guid.NewGuid().ToString("N"));

        public AdvancedAnalyticalDataTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The delete is recursive, so subfolders a test makes, such as Proposals, are removed
            // too.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Writes a workbook of the given sheets (rows from row 1, columns from A, null for an
        /// empty cell), the first sheet active unless another is named. The parsers take the cut
        /// from the file name after its last backslash, so on Linux the name starts with one.
        /// </summary>
        private string Workbook(string fileName, string activeSheet, params (string Name, object[][] Rows)[] sheets)
        {
            // On Windows the name is combined as it is; elsewhere the leading backslash makes the
            // part after the last backslash the bare file name.
            string path = Path.DirectorySeparatorChar == '\\' ? Path.Combine(_dir, fileName) : Path.Combine(_dir, "\\" + fileName);
            using (XLWorkbook workbook = new XLWorkbook())
            {
                // Sheets are added in the order given, so the first tuple becomes the first tab.
                foreach ((string name, object[][] rows) in sheets)
                {
                    IXLWorksheet sheet = workbook.AddWorksheet(name);
                    for (int r = 0; r < rows.Length; r++)
                    {
                        for (int c = 0; c < rows[r].Length; c++)
                        {
                            // Null cells are left unset rather than written, so the parsers meet
                            // truly empty cells, as the blank-cell and empty separator row tests
                            // need.
                            if (rows[r][c] != null)
                            {
                                // FromObject stores ints as numbers and strings as text, so carbon
                                // numbers and Z values stay numeric while labels like "-4S" stay
                                // text.
                                sheet.Cell(r + 1, c + 1).Value = XLCellValue.FromObject(rows[r][c]);
                            }
                        }
                    }
                }
                foreach (IXLWorksheet sheet in workbook.Worksheets)
                {
                    // With activeSheet null the first sheet's name is used; the ESI refusal test
                    // names Notes to make the Data tab inactive.
                    sheet.TabActive = sheet.Name == (activeSheet ?? sheets[0].Name);
                    // Selected follows active, so only one tab is selected in the saved file.
                    sheet.TabSelected = sheet.TabActive;
                }
                workbook.SaveAs(path);
            }
            return path;
        }

        /// <summary>
        /// Lets row literals read as lists of cells; Row() with no cells gives an empty row, used
        /// between GC-FI-ToF blocks.
        /// </summary>
        private static object[] Row(params object[] cells)
        {
            return cells;
        }

        private static VALVARIAAdvancedAnalyticalDataViewModel ViewModelFor(IValvariaAssay assay)
        {
            VALVARIAAdvancedAnalyticalDataViewModel viewModel = new VALVARIAAdvancedAnalyticalDataViewModel();
            // The view model imports onto the assay it holds, so SetDataObject must come before
            // ImportFiles.
            viewModel.SetDataObject(assay);
            return viewModel;
        }

        /// <summary>
        /// Builds the single Data sheet of an ESI export: a header row of 17 column names, then one
        /// row per peak in the same column order, so a peak's NC and DBE sit in the ninth and tenth
        /// cells.
        /// </summary>
        private static (string Name, object[][] Rows) EsiDataSheet(params object[][] peaks)
        {
            List<object[]> rows = new List<object[]>
            {
                Row("ID", "M_Id", "T_Mass", "Intensity", "Int_Mass", "Kmd", "Class", "Type", "NC", "DBE", "Pointsize", "NH", "NN", "NO", "NS", "N13C", "N34S")
            };
            rows.AddRange(peaks);
            return ("Data", rows.ToArray());
        }

        [Fact]
        public void ImportsAnEsiDataExportOntoTheCutItsFileNameNames()
        {
            // Intensity x mass: N1 peaks 2 x 300 and 1 x 400, an S1 peak 2 x 250.
            string path = Workbook("Sample2_POS.xlsx", null, EsiDataSheet(
                Row(1, 1, 300, 2, null, null, "N1", 1, 20, 5),
                Row(2, 2, 400, 1, null, null, "N1", 1, 21, 6),
                Row(3, 3, 250, 2, null, null, "S1", 1, 18, 3)));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            // Sample2 in the file name selects the cut at index 2.
            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[2];
            Assert.Equal("Pos-FT-ICR-MS", cut.DataType);
            Assert.Equal(path, cut.FilePath);
            // Mass-weighted within the class: N1's 2 x 300 = 600 out of its 600 + 400 = 1000 gives
            // 0.6 at carbon 20, DBE 5.
            Assert.Equal(0.6, cut.ESIPos.MassClassDictionary["Basic Nitrogen [N1]"][20, 5], 12);
            // Intensity-weighted within the class: 1 out of N1's 2 + 1 gives 1/3 at carbon 21, DBE
            // 6.
            Assert.Equal(1.0 / 3.0, cut.ESIPos.MolClassDictionary["Basic Nitrogen [N1]"][21, 6], 12);
            // Across all classes by intensity times mass: S1's 500 out of 600 + 400 + 500 = 1500.
            Assert.Equal(1.0 / 3.0, cut.ESIPos.SignalClassDictionary["Mercaptans [S1]"], 12);
        }

        [Fact]
        public void ImportsASatAromFtIcrWorkbookOntoTheAPPIData()
        {
            // Column C holds DBE and column H the C# label, with carbon numbers 20 and 21 across
            // that header row; the Signal sheet lists class percentages below its header row.
            string path = Workbook("APPI Sample4.xlsx", null,
                ("HC Arom", new[]
                {
                    Row(null, null, "DBE", null, null, null, null, "C#", 20, 21),
                    Row(null, null, 4, null, null, null, null, null, 30, 10),
                    Row(null, null, 5, null, null, null, null, null, null, 60)
                }),
                ("Signal", new[] { Row("类型", "%"), Row("HC Arom", 35), Row("S1", 15), Row("Sum", 50) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[4];
            Assert.Equal("APPI-FT-ICR-MS", cut.DataType);
            // 60 out of the grid's 30 + 10 + 60 = 100, at carbon 21, DBE 5.
            Assert.Equal(0.6, cut.APPI.MolClassDictionary["Aromatics [HC]"][21, 5], 12);
            // S1's 15 over the classes' 15 + 35 = 50; the 0.3 and 0.7 show that the Sum row is not
            // counted as a class.
            Assert.Equal(0.3, cut.APPI.SignalClassDictionary["Thiophene/Sulfide [S1]"], 12);
            Assert.Equal(0.7, cut.APPI.SignalClassDictionary["Aromatics [HC]"], 12);
        }

        [Fact]
        public void ImportsAStandardFtIcrWorkbookWithItsSumHeaderInAnyCase()
        {
            // No mode in the path: the standard parser reads it as ALL, where HC feeds paraffins
            // (DBE 0), naphthenes and aromatics (DBE 4 and up), and a properties row naming HC
            // splits its weight over the three.
            string path = Workbook("Sample5.xlsx", null,
                ("HC", new[]
                {
                    Row(null, null, null, "DBE", "Sum%", 20, 21),
                    Row(null, null, null, 0, 40, 10, 30),
                    Row(null, null, null, 5, 60, 60, null)
                }),
                ("Properties", new[] { Row("Test", null, null, "Value"), Row("HC", null, null, 80), Row("S1", null, null, 20) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[5];
            Assert.Equal("All-FT-ICR-MS", cut.DataType);
            // Within paraffins, 30 out of the DBE 0 row's 10 + 30 gives 0.75.
            Assert.Equal(0.75, cut.APPI.MolClassDictionary["Paraffins [HC]"][21, 0], 12);
            // The DBE 5 row holds only 60 at carbon 20, so that cell takes all of the aromatics.
            Assert.Equal(1.0, cut.APPI.MolClassDictionary["Aromatics [HC]"][20, 5], 12);
            // No grid row falls between DBE 0 and 4, so the grid gives naphthenes no entry,
            // although the signal split below still does.
            Assert.False(cut.APPI.MolClassDictionary.ContainsKey("Naphthenes [HC]"));
            Assert.Equal(0.2, cut.APPI.SignalClassDictionary["Thiophene/Sulfide [S1]"], 12);
            // HC's weight of 80 out of 100, split evenly over its three classes.
            Assert.Equal(0.8 / 3.0, cut.APPI.SignalClassDictionary["Naphthenes [HC]"], 12);
        }

        [Fact]
        public void AStandardFtIcrPropertiesSheetIsReadBelowATitleLine()
        {
            // The title line above the Test/Value header must not be taken for the header; the
            // expected 0.2 is S1's 20 out of 100.
            string path = Workbook("Sample5.xlsx", null,
                ("HC", new[] { Row(null, null, null, "DBE", "Sum%", 20), Row(null, null, null, 0, 100, 10) }),
                ("Properties", new[] { Row("Class weights"), Row("Test", null, null, "Value"), Row("HC", null, null, 80), Row("S1", null, null, 20) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            Assert.Equal(0.2, assay.MolChar.ListMCAdvData[5].APPI.SignalClassDictionary["Thiophene/Sulfide [S1]"], 12);
        }

        [Fact]
        public void ASatAromFtIcrSignalSheetIsReadBelowATitleLine()
        {
            // As in the earlier APPI case but with a title line above the class header; S1 still
            // gets 15 out of 50.
            string path = Workbook("APPI Sample4.xlsx", null,
                ("HC Arom", new[] { Row(null, null, "DBE", null, null, null, null, "C#", 20), Row(null, null, 4, null, null, null, null, null, 30) }),
                ("Signal", new[] { Row("Class weights"), Row("类型", "%"), Row("HC Arom", 35), Row("S1", 15) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            Assert.Equal(0.3, assay.MolChar.ListMCAdvData[4].APPI.SignalClassDictionary["Thiophene/Sulfide [S1]"], 12);
        }

        [Fact]
        public void APositiveFtIcrSodiumOxygenSulfurSheetIsIgnoredNotReadAsSulfoxides()
        {
            // Both positive-mode formats meet a sheet named NaOS; the test expects neither cut 4
            // nor cut 5 to gain a sulfoxide class from it.
            string satArom = Workbook("Sample4_POS.xlsx", null,
                ("NaOS", new[] { Row(null, null, "DBE", null, null, null, null, "C#", 20), Row(null, null, 4, null, null, null, null, null, 30) }));
            string standard = Workbook("Sample5_POS.xlsx", null,
                ("NaOS", new[] { Row(null, null, null, "DBE", "Sum%", 20), Row(null, null, null, 4, 100, 30) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { satArom, standard });

            Assert.False(assay.MolChar.ListMCAdvData[4].ESIPos.MolClassDictionary.ContainsKey("Sulfoxides [S1O1]"));
            Assert.False(assay.MolChar.ListMCAdvData[5].ESIPos.MolClassDictionary.ContainsKey("Sulfoxides [S1O1]"));
        }

        [Fact]
        public void ImportsARippFtIcrWorkbookTurningZIntoDbe()
        {
            // N1 class, Z = -5 and -7: DBE = (2 - Z + 1) / 2 = 4 and 5.
            string path = Workbook("Sample6_NEG.xlsx", null,
                ("N1", new[] { Row("Z", -5, -7), Row("C#"), Row(20, 30, 10), Row(21, 60) }),
                ("Intensity", new[] { Row("类型", "%"), Row("N1", 30), Row("O2", 10) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            // Sample6 selects cut 6, and _NEG the negative ESI data.
            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[6];
            Assert.Equal("Neg-FT-ICR-MS", cut.DataType);
            // Z -5 gives DBE 4 and Z -7 gives DBE 5; 60 at carbon 21 and 10 at carbon 20 are taken
            // out of the grid's 30 + 10 + 60 = 100.
            Assert.Equal(0.6, cut.ESINeg.MolClassDictionary["Neutral Nitrogen [N1]"][21, 4], 12);
            Assert.Equal(0.1, cut.ESINeg.MolClassDictionary["Neutral Nitrogen [N1]"][20, 5], 12);
            Assert.Equal(0.6, cut.ESINeg.SignalClassDictionary["Neutral Nitrogen [N1]"], 12);
            Assert.Equal(0.2, cut.ESINeg.SignalClassDictionary["Aromatic Acids [O2]"], 12);
        }

        [Fact]
        public void ARippClassAndIntensitySheetAreReadBelowATitleLine()
        {
            // Title lines above both the Z row and the class header must be skipped; the lone 30
            // then makes up the whole N1 grid at carbon 20, DBE 4.
            string path = Workbook("Sample6_NEG.xlsx", null,
                ("N1", new[] { Row("Neutral nitrogen"), Row("Z", -5), Row("C#"), Row(20, 30) }),
                ("Intensity", new[] { Row("Signal shares"), Row("类型", "%"), Row("N1", 30), Row("O2", 10) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[6];
            Assert.Equal(1.0, cut.ESINeg.MolClassDictionary["Neutral Nitrogen [N1]"][20, 4], 12);
            Assert.Equal(0.6, cut.ESINeg.SignalClassDictionary["Neutral Nitrogen [N1]"], 12);
        }

        [Fact]
        public void ARippGridRowIsReadToItsLastFilledZColumnPastBlankCells()
        {
            // Row 21 has nothing under Z -5 and its value under Z -7 (DBE 5).
            string path = Workbook("Sample6_NEG.xlsx", null,
                ("N1", new[] { Row("Z", -5, -7), Row("C#"), Row(20, 30), Row(21, null, 10) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            // Only a positive share is checked here, not its size.
            Assert.True(assay.MolChar.ListMCAdvData[6].ESINeg.MolClassDictionary["Neutral Nitrogen [N1]"][21, 5] > 0);
        }

        [Fact]
        public void ARippWorkbookOfSignalSharesOnlyCanBeImportedAgain()
        {
            // Both workbooks have an N1 grid without carbon rows, so only their Intensity sheets
            // carry data; the second goes through the same view model onto the same cut.
            string first = Workbook("Sample6_NEG.xlsx", null,
                ("N1", new[] { Row("Z", -5), Row("C#") }),
                ("Intensity", new[] { Row("类型", "%"), Row("N1", 30), Row("N2", 10) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAAdvancedAnalyticalDataViewModel viewModel = ViewModelFor(assay);
            viewModel.ImportFiles(new[] { first });
            string second = Workbook("Sample6_NEG.xlsx", null,
                ("N1", new[] { Row("Z", -5), Row("C#") }),
                ("Intensity", new[] { Row("类型", "%"), Row("N1", 10), Row("O2", 10) }));

            viewModel.ImportFiles(new[] { second });

            Assert.Equal(1.0 / 3.0, assay.MolChar.ListMCAdvData[6].ESINeg.SignalClassDictionary["Neutral Nitrogen [N1]"], 12);
        }

        [Fact]
        public void AnEsiFileInAFolderNamedLikeAnotherModeIsReadInItsOwnFileNamesMode()
        {
            string path = Workbook("Sample3_NEG.xlsx", null, EsiDataSheet(Row(1, 1, 300, 2, null, null, "N1", 1, 20, 5)));
            // Proposals contains "Pos", so reading the mode from the whole path instead of the
            // file name would take this NEG file for positive.
            string folder = Path.Combine(_dir, "Proposals");
            Directory.CreateDirectory(folder);
            string moved = Path.Combine(folder, Path.GetFileName(path));
            File.Move(path, moved);
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { moved });

            Assert.Equal("Neg-FT-ICR-MS", assay.MolChar.ListMCAdvData[3].DataType);
            // Nothing may land on cut 3's positive ESI data.
            Assert.Empty(assay.MolChar.ListMCAdvData[3].ESIPos.MolClassDictionary);
        }

        [Fact]
        public void ImportsAGcFiToFBlockSplittingAShareOverTheZValuesItsLabelNames()
        {
            // Z 2 is DBE 0 (paraffins), Z -6 DBE 4 (aromatics), "-4S" a sulfur species at DBE 3,
            // and "0/-2" shares its value between DBE 1 and 2 (naphthenes).
            string path = Workbook("Sample7.xlsx", null,
                ("GC", new[]
                {
                    Row("Sample 7"),
                    Row("Z", 2, -6, "-4S", "0/-2"),
                    Row("C#"),
                    Row(10, 40, 60, null, 30),
                    Row(12, null, null, 20)
                }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            // Sample7 selects cut 7 even though the name has no GC marker.
            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[7];
            Assert.Equal("GC-FI-ToF", cut.DataType);
            // The expected shares are the cell values over 100: 40, 60 and, below, 20.
            Assert.Equal(0.4, cut.AdvToFData["Paraffins [HC]"][10, 0], 12);
            Assert.Equal(0.6, cut.AdvToFData["Aromatics [HC]"][10, 4], 12);
            Assert.Equal(0.2, cut.AdvToFData["Thiophene/Sulfide [S1]"][12, 3], 12);
            // The 30 under "0/-2" is halved, giving 15, or 0.15, to each of DBE 1 and 2.
            Assert.Equal(0.15, cut.AdvToFData["Naphthenes [HC]"][10, 1], 12);
            Assert.Equal(0.15, cut.AdvToFData["Naphthenes [HC]"][10, 2], 12);
        }

        [Fact]
        public void AGcFiToFBlockBeyondTheFirstHasNoCutAndIsSkippedWithALogLine()
        {
            // Rows 1 to 4 form the first block and row 5 is empty, so the second block spans rows
            // 6 to 9.
            string path = Workbook("Sample7.xlsx", null,
                ("GC", new[]
                {
                    Row("Sample 7"), Row("Z", 2), Row("C#"), Row(10, 40),
                    Row(),
                    Row("Sample 8"), Row("Z", 2), Row("C#"), Row(11, 50)
                }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            AFAMMCImportAdvancedAnalyticalDataLog log = ViewModelFor(assay).ImportFiles(new[] { path });

            Assert.Equal(0.4, assay.MolChar.ListMCAdvData[7].AdvToFData["Paraffins [HC]"][10, 0], 12);
            // Carbon 11 belongs only to the skipped block, so the paraffins grid holds nothing
            // there.
            Assert.Equal(0.0, assay.MolChar.ListMCAdvData[7].AdvToFData["Paraffins [HC]"][11, 0], 12);
            // The rows in the message are counted from 1, as the sheet shows them.
            Assert.Contains(log.Messages, m => m.Contains("rows 6 to 9") && m.Contains("skipped"));
        }

        [Fact]
        public void AGcFiToFBlockIsReadBelowATitleLine()
        {
            // A title line sits above the sample line, and the block below must still be found.
            string path = Workbook("Sample7.xlsx", null,
                ("GC", new[] { Row("GC-FI-ToF results"), Row("Sample 7"), Row("Z", 2), Row("C#"), Row(10, 40) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");

            ViewModelFor(assay).ImportFiles(new[] { path });

            Assert.Equal(0.4, assay.MolChar.ListMCAdvData[7].AdvToFData["Paraffins [HC]"][10, 0], 12);
        }

        [Fact]
        public void ImportingAFileAgainReplacesWhatTheCutHeld()
        {
            // Both files name cut 3: first as negative ESI data, then as GC-FI-ToF data.
            string first = Workbook("Sample3_NEG.xlsx", null,
                ("N1", new[] { Row("Z", -5), Row("C#"), Row(20, 30) }));
            string second = Workbook("GC Sample3.xlsx", null,
                ("GC", new[] { Row("Sample 3"), Row("Z", 2), Row("C#"), Row(10, 40) }));
            VALVARIAAssay assay = new VALVARIAAssay("A");
            VALVARIAAdvancedAnalyticalDataViewModel viewModel = ViewModelFor(assay);

            viewModel.ImportFiles(new[] { first });
            AFAMMCImportAdvancedAnalyticalDataLog log = viewModel.ImportFiles(new[] { second });

            IValvariaAssayMCAdvData cut = assay.MolChar.ListMCAdvData[3];
            Assert.Equal("GC-FI-ToF", cut.DataType);
            // The second import clears the ESI- grid the first one left.
            Assert.Empty(cut.ESINeg.MolClassDictionary);
            Assert.Contains("The cut's earlier ESI- FT-ICR data is replaced.", log.Messages);
            // ImportFiles both returns its log and keeps the same object on the view model.
            Assert.Same(log, viewModel.ImportLog);
        }

        /// <summary>
        /// Pairs each sheet name and its header rows with the parser kind they should select.
        /// </summary>
        public static IEnumerable<object[]> Kinds()
        {
            yield return new object[] { "Data", new[] { Row("ID", "M_Id") }, ParserType.CUP_FT_ICR };
            yield return new object[] { "HC Arom", new[] { Row(null, null, "DBE", null, null, null, null, "C#") }, ParserType.SA_FT_ICR_Sat_Arom };
            // SUM% in capitals still selects the standard format, as the lower-case Sum% does in
            // the import test.
            yield return new object[] { "HC", new[] { Row(null, null, null, "DBE", "SUM%") }, ParserType.SA_FT_ICR_StandardFormat };
            yield return new object[] { "N1", new[] { Row("Z"), Row("C#") }, ParserType.RIPP_FT_ICR };
            // A C# header with no Z row sets this kind apart from the RIPP FT-ICR and noise cases.
            yield return new object[] { "Saturates", new[] { Row("C#") }, ParserType.RIPP_GC_ToF_Sat_Arom };
            yield return new object[] { "Calibration", new[] { Row("Sample 1"), Row("Z"), Row("C#") }, ParserType.CUP_GC_ToF };
            // Noise and N1 share the same Z and C# rows, so only the sheet name separates them;
            // Calibration differs from both by its sample line above Z.
            yield return new object[] { "Noise", new[] { Row("Z"), Row("C#") }, ParserType.NOISEData_GC_ToF };
            yield return new object[] { "SIMDIS", new[] { Row("Boiling point") }, ParserType.RIPP_GC_ToF };
            // A sheet that matches none of the patterns yields Unidentified rather than an
            // exception.
            yield return new object[] { "Summary", new[] { Row("Crude", "Light") }, ParserType.Unidentified };
        }

        [Theory]
        [MemberData(nameof(Kinds))]
        public void TheParserChoiceTellsTheKindFromSheetNamesAndHeaders(string sheetName, object[][] rows, ParserType expected)
        {
            string path = Workbook("Sample1.xlsx", null, (sheetName, rows));

            ParserType parserType;
            // The choice comes back through the out parameter; the assay and log are fresh because
            // only the choice is checked.
            new SelectAdvancedParserType().Parse(path, out parserType, new VALVARIAAssay("A"), new AFAMMCImportAdvancedAnalyticalDataLog());

            Assert.Equal(expected, parserType);
        }

        [Fact]
        public void AnEsiWorkbookWhoseActiveSheetIsNotDataIsRefusedWithALogLine()
        {
            string path = Workbook("Sample2_POS.xlsx", "Notes",
                EsiDataSheet(Row(1, 1, 300, 2, null, null, "N1", 1, 20, 5)),
                ("Notes", new[] { Row("exported by hand") }));
            VALVARIAAssay assay = new VALVARIAAssay("A");
            AFAMMCImportAdvancedAnalyticalDataLog log = new AFAMMCImportAdvancedAnalyticalDataLog();

            bool isESIFormat;
            new ESILoadAndParse().Parse(path, out isESIFormat, assay, log);

            // The file is refused because the active tab is Notes, even though a Data sheet
            // exists.
            Assert.False(isESIFormat);
            // A refused file leaves cut 2 without a data type.
            Assert.Null(assay.MolChar.ListMCAdvData[2].DataType);
            Assert.Contains(log.Messages, m => m.Contains("does not contain a 'Data' tab"));
        }

        [Fact]
        public void TheTableHasARowPerCutWithItsRangeMarkersAndImportedFile()
        {
            VALVARIAAssay assay = new VALVARIAAssay("A");
            // Cuts created in order appear as 1 and 2 in the table, so GC Sample2, stored at
            // ListMCAdvData index 2, belongs to the second cut, Kero.
            IValvariaCutDescription naphtha = assay.Characterization.Cuts.CreateCut();
            naphtha.Name = "Naphtha";
            naphtha.UpperTemperature.SetValueInUnits(180, "C");
            naphtha.LowerTemperature.ValueSI = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.IBP;
            IValvariaCutDescription kero = assay.Characterization.Cuts.CreateCut();
            kero.Name = "Kero";
            kero.LowerTemperature.SetValueInUnits(180, "C");
            kero.UpperTemperature.ValueSI = BelneLia.TorroRex.UI.Infrastructure.VALVARIAPreDefineValue.FBP;
            VALVARIAAdvancedAnalyticalDataViewModel viewModel = ViewModelFor(assay);
            viewModel.ImportFiles(new[] { Workbook("GC Sample2.xlsx", null, ("GC", new[] { Row("Sample 2"), Row("Z", 2), Row("C#"), Row(10, 40) })) });

            viewModel.BuildRecords();

            Assert.Equal(2, viewModel.Records.Count);
            // The columns are number, name, lower and upper markers, file and data type; the 180 C
            // upper bound reads "180", and Naphtha has no import, so its last two columns are
            // null.
            Assert.Equal(new object[] { "1", "Naphtha", "IBP", "180", null, null }, viewModel.Records[0].DataColumns.ToArray());
            Assert.Equal(new object[] { "180", "FBP" }, new[] { viewModel.Records[1][2], viewModel.Records[1][3] });
            Assert.Equal("GC-FI-ToF", viewModel.Records[1][5]);
            // The file column holds the imported path without its extension.
            Assert.EndsWith("GC Sample2", (string)viewModel.Records[1][4]);
        }
    }
}
