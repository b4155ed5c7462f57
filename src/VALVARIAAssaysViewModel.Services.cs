/*
 * Characterizes or regresses the selected assays, either in parallel batches or one by one on the
 * calling thread, and reports progress through the progress window. The parallel path groups
 * assays into int-keyed batches and exports each batch from the current case to a temp file in
 * TempPath. It then runs the batch work under the progress window's stop token, and for each batch
 * that was not recorded as stopped it imports the results back into the current case. There it
 * rebinds the matching view model, restores AdjustBulk and deletes the temp file. After their
 * work, the run methods send a final progress message and close the progress window. The parallel
 * and sequential paths share no state except the container and the progress window.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Unity;

    using LocalizationCp = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource;

    public partial class VALVARIAAssaysViewModel
    {
        #region Private Method

        /// <summary>
        /// Characterizes a list of assays in parallel batches, with every assay's AdjustBulk forced
        /// to true while its batch file is written. The argument arrives as object. Anything other
        /// than a List&lt;IValvariaAssay&gt; returns at once, without touching the progress window.
        /// Results come back through ImportAssayValues, and each imported assay gets the AdjustBulk
        /// value the live assay held before export.
        /// </summary>
        private void CharacterizeAllAdjustBulkPropertyInParallel(object characterizeassays)
        {
            var valvariaOptions = _container.Resolve<IValvariaOptions>();
            if (!(characterizeassays is List<IValvariaAssay> assays))
            {
                return;
            }

            var myChar = _container.Resolve<IValvariaCharaterization>();

            ParallelOptions options = new ParallelOptions();
            // This allows as many batches to run at once as there are logical processors. How many
            // batches exist is decided by AssignAssayToProcess.
            options.MaxDegreeOfParallelism = Environment.ProcessorCount;

            var dicAssayIndexList = new Dictionary<int, List<IValvariaAssay>>();
            int totalCount = assays.Count;

            // This fills dicAssayIndexList with batches keyed by int. The same keys later tie each
            // batch to its temp file and to stopIndexList.
            VALVARIAUtility.AssignAssayToProcess(assays, totalCount, dicAssayIndexList);

            //// write to temp assay file
            var folder = valvariaOptions.TempPath;
            // The folder must exist before ExportAssayByProcess writes the batch files into it.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            Dictionary<int, string> assayTempFiles = new Dictionary<int, string>();

            Dictionary<int, bool> assayAdBulkProperty = new Dictionary<int, bool>();
            // This records each assay's AdjustBulk by list position and sets it to true, so the
            // batch files are exported with the flag on.
            for (int index = 0; index < assays.Count; index++)
            {
                bool adjustBulk = assays[index].AdjustBulk;
                assays[index].AdjustBulk = true;
                assayAdBulkProperty.Add(index, adjustBulk);
            }

            this.ExportAssayByProcess(dicAssayIndexList, folder, assayTempFiles);

            // Every position was recorded above, so each live assay gets its own value back before
            // characterization starts.
            for (int index = 0; index < assays.Count; index++)
            {
                if (assayAdBulkProperty.ContainsKey(index))
                {
                    assays[index].AdjustBulk = assayAdBulkProperty[index];
                }
            }

            // All batch threads share progress and change it only through Interlocked.Increment,
            // so each assay gets a distinct count. For example, three finished assays report 1, 2
            // and 3 in whatever order the threads finish.
            int progress = 0;
            List<int> stopIndexList = new List<int>();
            // When the progress window supplies a stop source, its token goes to Parallel.ForEach.
            // Without one, the loop runs with CancellationToken.None.
            CancellationTokenSource source = VALVARIAProgressWindowHelp.GetStopSource();
            if (source != null)
            {
                options.CancellationToken = source.Token;
            }

            // Parallel.ForEach throws OperationCanceledException once its token is cancelled. The
            // exception is caught and dropped, so the import phase below still runs for the
            // batches not listed as stopped.
            try
            {
                // Each iteration handles one whole batch. If cancellation was requested by the
                // time the batch call returns, the loop stops launching batches and the key is
                // added under a lock, since List is not thread-safe. Otherwise every assay in the
                // batch counts one step of progress.
                Parallel.ForEach(dicAssayIndexList, options, (indexkvp, state) =>
                {
                    // The batch call gets the token's wait handle, which becomes signalled when
                    // the stop source is cancelled.
                    var waitHandle = options.CancellationToken.WaitHandle;

                    myChar.CharacterizeAssayInParallel(indexkvp.Value, waitHandle, false, true, false);
                    if (options.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }
                    }
                    else
                    {
                        foreach (var valvariaAssay in indexkvp.Value)
                        {
                            int localValue = Interlocked.Increment(ref progress);
                            var message = LocalizationCp.MessageCharacterizedAssay + " " + valvariaAssay.Name + " ... ";
                            VALVARIAProgressWindowHelp.RefreshProgress(message, localValue);
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            var documentInstance = _container.Resolve<IValvariaDocument>();
            var currentCase = documentInstance.GetCurrentCase();
            var caseManager = _container.Resolve<IValvariaCaseManager>();

            // The import phase runs on the calling thread after the parallel loop ends. A batch is
            // skipped if its key is in stopIndexList, it is empty, it has no entry in
            // assayTempFiles, or its file no longer exists. The file is deleted only for a batch
            // that gets past these checks.
            foreach (var pairedAssays in dicAssayIndexList)
            {
                if (stopIndexList.Contains(pairedAssays.Key))
                {
                    continue;
                }

                if (pairedAssays.Value.Count <= 0 || !assayTempFiles.ContainsKey(pairedAssays.Key))
                {
                    continue;
                }

                var filepath = assayTempFiles[pairedAssays.Key];
                if (!File.Exists(filepath))
                {
                    continue;
                }

                foreach (var assay in pairedAssays.Value)
                {
                    var sourceAssayName = assay.Name;
                    // The imported values are placed at the assay's position in the current case.
                    // GetAssayIndex explains what that position is when no uuid matches.
                    int index = GetAssayIndex(currentCase, assay);
                    // AdjustBulk was restored before characterization, so this reads the value the
                    // assay had before export, not the forced true.
                    bool originalAdBulk = assay.AdjustBulk;
                    var importedAssay = caseManager.ImportAssayValues(currentCase, sourceAssayName, filepath, index);
                    if (importedAssay == null)
                    {
                        continue;
                    }

                    // The view model found by the old assay's uuid is pointed at the imported
                    // object, which then takes the saved AdjustBulk.
                    var view = documentInstance.GetAssayViewModelByUUID(assay.uuid);
                    view.SetDataObject(importedAssay);

                    importedAssay.AdjustBulk = originalAdBulk;
                }

                File.Delete(filepath);
            }

            // The final count comes from the shared counter, which only counts assays in batches
            // that finished with no cancellation requested.
            VALVARIAProgressWindowHelp.RefreshProgress(LocalizationCp.MessageCharacterizeFinish, progress);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Writes one case file per non-empty batch into entryFolder and records its path in files
        /// under the batch key, where the import loops look it up. files.Add throws if a key is
        /// already there, so the dictionary passed in must not hold these keys.
        /// </summary>
        private void ExportAssayByProcess(Dictionary<int, List<IValvariaAssay>> indexarr, string entryFolder, Dictionary<int, string> files)
        {
            foreach (var item in indexarr)
            {
                List<IValvariaAssay> assays = item.Value;
                if (assays.Count() <= 0)
                {
                    continue;
                }

                var refAssay = assays.First();

                // A batch whose first entry is null is skipped whole, so it gets no file and no
                // entry in files.
                if (refAssay == null)
                {
                    continue;
                }

                // Plain concatenation with no separator, so TempPath must end with a directory
                // separator for the file to go inside it. The file is named after the batch's
                // first assay, for example "<uuid>.valvaria".
                string filePath = entryFolder + refAssay.uuid.ToString() + ".valvaria";

                var documentInstance = _container.Resolve<IValvariaDocument>();
                var currentCase = documentInstance.GetCurrentCase();
                var option = _container.Resolve<IValvariaOptions>();
                var caseManager = _container.Resolve<IValvariaCaseManager>();
                List<string> selectedAssayNames = new List<string>();
                // Blend assays are never exported. In RegressAssay run mode, an assay whose
                // RefsysFluidPkg is not valid is left out too. Only assays that pass get
                // OverWriteType set to -1 and their names passed to ExportCase.
                foreach (IValvariaAssay assay in assays)
                {
                    if (assay.AssayType == ValvariaAssayType.Blend)
                    {
                        continue;
                    }

                    if (option.RunMode == VALVARIARunMode.RegressAssay && !assay.RefsysFluidPkg.IsValid)
                    {
                        continue;
                    }

                    assay.OverWriteType = -1;
                    selectedAssayNames.Add(assay.Name);
                }

                // ExportCase is called even when every assay in the batch was filtered out, with
                // an empty name list, and the path is still recorded.
                caseManager.ExportCase(currentCase, filePath, selectedAssayNames, true, "");

                files.Add(item.Key, filePath);
            }
        }

        /// <summary>
        /// Runs the same batch pipeline on the selected assays, but each batch runs
        /// RunRegressionInParallel. Results come back by removing the live assay and importing it
        /// again with ImportCaseGuid. An empty selection closes the progress window and returns
        /// before any folder or file work.
        /// </summary>
        private void RegressAssaysInParallel()
        {
            var valvariaOptions = _container.Resolve<IValvariaOptions>();
            var myChar = _container.Resolve<IValvariaCharaterization>();

            ParallelOptions options = new ParallelOptions();
            options.MaxDegreeOfParallelism = Environment.ProcessorCount;

            var dicAssayIndexList = new Dictionary<int, List<IValvariaAssay>>();
            int totalCount = this.SelectedAssays.Count;

            if (totalCount == 0)
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }

            VALVARIAUtility.AssignAssayToProcess(this.SelectedAssays, totalCount, dicAssayIndexList);

            //// write to temp assay file
            var folder = valvariaOptions.TempPath;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            Dictionary<int, string> assayTempFiles = new Dictionary<int, string>();

            this.ExportAssayByProcess(dicAssayIndexList, folder, assayTempFiles);

            //// Parallel.ForEach
            int progress = 0;
            List<int> stopIndexList = new List<int>();

            // Stop-source handling and cancellation follow the same rules as in the
            // characterization loops.
            CancellationTokenSource source = VALVARIAProgressWindowHelp.GetStopSource();
            if (source != null)
            {
                options.CancellationToken = source.Token;
            }

            try
            {
                // A batch seen as cancelled after its regression call is listed in stopIndexList.
                // Its assays are then left untouched by the import loop below.
                Parallel.ForEach(dicAssayIndexList, options, (indexkvp, state) =>
                {
                    myChar.RunRegressionInParallel(indexkvp.Value, options.CancellationToken.WaitHandle, false);
                    if (options.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }
                    }
                    else
                    {
                        foreach (var valvariaAssay in indexkvp.Value)
                        {
                            int localValue = Interlocked.Increment(ref progress);
                            var message = LocalizationCp.MessageCharacterizedAssay + " " + valvariaAssay.Name + " ... ";
                            VALVARIAProgressWindowHelp.RefreshProgress(message, localValue);
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            var documentInstance = _container.Resolve<IValvariaDocument>();
            var currentCase = documentInstance.GetCurrentCase();
            var caseManager = _container.Resolve<IValvariaCaseManager>();
            // Stopped, empty or unexported batches are skipped. Unlike the characterization loops,
            // this one does not check File.Exists before importing.
            foreach (var pairedAssays in dicAssayIndexList)
            {
                if (stopIndexList.Contains(pairedAssays.Key))
                {
                    continue;
                }

                if (pairedAssays.Value.Count <= 0 || !assayTempFiles.ContainsKey(pairedAssays.Key))
                {
                    continue;
                }

                var tempfile = assayTempFiles[pairedAssays.Key];
                foreach (var assay in pairedAssays.Value)
                {
                    var sourceAssayName = assay.Name;
                    // The index is taken before RemoveAssay, so the import and any reinsertion use
                    // the assay's old position.
                    int index = GetAssayIndex(currentCase, assay);
                    bool originalAdBulk = assay.AdjustBulk;

                    currentCase.RemoveAssay(assay);
                    var importedAssay = caseManager.ImportCaseGuid(currentCase, sourceAssayName, tempfile, index, false);
                    // An assay the temp file does not hold (one not exported) goes back to its place.
                    if (importedAssay == null)
                    {
                        currentCase.Assays.Insert(index, assay);
                        continue;
                    }

                    // The view model is found by the removed assay's uuid and rebound to the
                    // imported object, which then takes the AdjustBulk value saved before removal.
                    var view = documentInstance.GetAssayViewModelByUUID(assay.uuid);
                    view.SetDataObject(importedAssay);

                    importedAssay.AdjustBulk = originalAdBulk;
                }

                File.Delete(tempfile);
            }

            VALVARIAProgressWindowHelp.RefreshProgress(LocalizationCp.MessageCharacterizeFinish, progress);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Characterizes the current selection in parallel. SelectedAssays is copied with ToList,
        /// so batches are built from a snapshot of the selection. Assays are exported with their
        /// AdjustBulk flags as they are. Results come back through ImportAssayValues, and view
        /// models are rebound as in CharacterizeAllAdjustBulkPropertyInParallel.
        /// </summary>
        private void CharacterizeAssaysInParallel()
        {
            var valvariaOptions = _container.Resolve<IValvariaOptions>();

            var assays = this.SelectedAssays.ToList();
            var myChar = _container.Resolve<IValvariaCharaterization>();

            ParallelOptions options = new ParallelOptions();
            options.MaxDegreeOfParallelism = Environment.ProcessorCount;

            var dicAssayIndexList = new Dictionary<int, List<IValvariaAssay>>();
            int totalCount = assays.Count;

            VALVARIAUtility.AssignAssayToProcess(assays, totalCount, dicAssayIndexList);

            //// write to temp assay file
            var folder = valvariaOptions.TempPath;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }

            Dictionary<int, string> assayTempFiles = new Dictionary<int, string>();

            this.ExportAssayByProcess(dicAssayIndexList, folder, assayTempFiles);

            //// Parallel.ForEach
            int progress = 0;
            List<int> stopIndexList = new List<int>();
            CancellationTokenSource source = VALVARIAProgressWindowHelp.GetStopSource();
            if (source != null)
            {
                options.CancellationToken = source.Token;
            }

            try
            {
                // A batch is either recorded as stopped under a lock or adds one shared progress
                // step per assay, as in the other parallel loops.
                Parallel.ForEach(dicAssayIndexList, options, (indexkvp, state) =>
                {
                    myChar.CharacterizeAssayInParallel(indexkvp.Value, options.CancellationToken.WaitHandle, false, true, false);
                    if (options.CancellationToken.IsCancellationRequested)
                    {
                        state.Stop();
                        lock (stopIndexList)
                        {
                            stopIndexList.Add(indexkvp.Key);
                        }
                    }
                    else
                    {
                        foreach (var valvariaAssay in indexkvp.Value)
                        {
                            int localValue = Interlocked.Increment(ref progress);
                            var message = LocalizationCp.MessageCharacterizedAssay + " " + valvariaAssay.Name + " ... ";
                            VALVARIAProgressWindowHelp.RefreshProgress(message, localValue);
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            var documentInstance = _container.Resolve<IValvariaDocument>();
            var currentCase = documentInstance.GetCurrentCase();
            var caseManager = _container.Resolve<IValvariaCaseManager>();
            // The same skip rules apply as in the other characterization import. Only files of
            // processed batches are deleted.
            foreach (var pairedAssays in dicAssayIndexList)
            {
                if (stopIndexList.Contains(pairedAssays.Key))
                {
                    continue;
                }

                if (pairedAssays.Value.Count <= 0 || !assayTempFiles.ContainsKey(pairedAssays.Key))
                {
                    continue;
                }

                var filepath = assayTempFiles[pairedAssays.Key];

                if (!File.Exists(filepath))
                {
                    continue;
                }

                foreach (var assay in pairedAssays.Value)
                {
                    var sourceAssayName = assay.Name;
                    int index = GetAssayIndex(currentCase, assay);
                    bool originalAdBulk = assay.AdjustBulk;

                    var importedAssay = caseManager.ImportAssayValues(currentCase, sourceAssayName, filepath, index);
                    if (importedAssay == null)
                    {
                        continue;
                    }

                    var view = documentInstance.GetAssayViewModelByUUID(assay.uuid);
                    view.SetDataObject(importedAssay);

                    importedAssay.AdjustBulk = originalAdBulk;
                }

                File.Delete(filepath);
            }

            VALVARIAProgressWindowHelp.RefreshProgress(LocalizationCp.MessageCharacterizeFinish, progress);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Returns the position of the first assay in curcase.Assays whose uuid equals the given
        /// assay's. The counter goes up before each comparison, so a match at the front gives 0.
        /// With no match, the loop runs out and the result is the last position, for example 3 for
        /// a four-assay case. An empty case gives -1.
        /// </summary>
        private static int GetAssayIndex(IValvariaCase curcase, IValvariaAssay assay)
        {
            var index = -1;
            foreach (IValvariaAssay assayInCase in curcase.Assays)
            {
                index++;

                if (!Equals(assayInCase.uuid, assay.uuid))
                {
                    continue;
                }

                break;
            }

            return index;
        }

        /// <summary>
        /// Characterizes the selection one assay at a time on the calling thread. For each assay it
        /// looks for the child view model whose data object has the same uuid. CharacterizeAssay
        /// runs only if that view model exists, the assay is not a blend, the view model allows
        /// CharacterMatchCut, and, when molecular characterization is on, its input is complete.
        /// </summary>
        private void CharacterizeAssays()
        {
            var assays = this.SelectedAssays.ToList();
            var myChar = _container.Resolve<IValvariaCharaterization>();
            // The counter i goes up for every assay, skipped or not, so the final report equals
            // the selection size. Each message shows the count before that assay, for example 0
            // for the first.
            int i = 0;
            foreach (IValvariaAssay assay in assays)
            {
                IValvariaViewModel assayViewModel = null;
                foreach (var childItem in Children)
                {
                    if (childItem.GetDataObject() is IValvariaAssay childAssay && childAssay.uuid.Equals(assay.uuid))
                    {
                        assayViewModel = childItem;
                        break;
                    }
                }

                if (assayViewModel == null)
                {
                    i++;
                    continue;
                }

                if (assay == null || assay.AssayType == ValvariaAssayType.Blend || !assayViewModel.CanRunCommand("CharacterMatchCut", assayViewModel) || (assay.MolecularCharacterization && !assay.MolChar.InputComplete))
                {
                    i++;
                    continue;
                }

                var message = LocalizationCp.MessageCharacterizingAssay + " " + assayViewModel.Name + " ... ";
                VALVARIAProgressWindowHelp.RefreshProgress(message, i);

                myChar.CharacterizeAssay(assayViewModel, false);
                i++;
            }

            // Unlike the other final messages, this text is a fixed string, not a localized
            // resource.
            VALVARIAProgressWindowHelp.RefreshProgress("Characterization finished ...", i);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// The regress all assays.
        /// </summary>
        private void RegressAssays()
        {
            // Regresses the selection one assay at a time on the calling thread. Progress is
            // labelled with the description name, or with the assay name when that is null or
            // empty. After each regression the property table is recalculated, and the thread
            // sleeps one second before the next assay.
            foreach (IValvariaAssay assay in this.SelectedAssays)
            {
                string assayName = assay.Description.Name;
                if (string.IsNullOrEmpty(assayName))
                {
                    assayName = assay.Name;
                }

                string message = LocalizationCp.MessageRegressingAssay + " " + assayName + " ...";
                VALVARIAProgressWindowHelp.RefreshProgress(message);
                var calcAssay = _container.Resolve<IValvariaCalculateAssay>();
                calcAssay.RunRegression(assay);
                HYSYSUtility.CalculatePropertyTable(UnityContainer, assay);
                Thread.Sleep(1000);
            }

            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        public bool IsRunningRegression { get; set; } = false;

        /// <summary>
        /// The can execute run regress command.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool CanExecuteRunRegressCommand(object args)
        {
            // Returns true if at least one summary-table assay has regression enabled, complete
            // molecular input, molecular characterization on, and passes IsWithValidFp. args is
            // ignored, and an empty table gives false. The && chain stops early, so IsWithValidFp
            // is only called for assays that pass the first three tests.
            foreach (IValvariaAssay assay in this.SummaryTable.Assays)
            {
                if (assay.MolChar.EnableRegression == true
                    && assay.MolChar.InputComplete == true
                    && assay.MolecularCharacterization == true
                    && VALVARIAUtility.IsWithValidFp(UnityContainer, assay))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
