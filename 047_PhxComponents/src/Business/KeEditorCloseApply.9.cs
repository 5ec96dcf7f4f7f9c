/*
 * Closes, cancels or copies the editors' working items: knitting elements (modules), module
 * arrangements and pattern elements. Copy methods take an edited item out of the project's in-edit
 * collection, strip its key and identity, append a translated suffix to its name and re-localize
 * it into the project's main collection. Apply methods replace the item in the project inside a
 * TransactionUnit. For modules and arrangements, a detected structural change sends the
 * replacement through BeforeDeviationChangeByArrangeElement, which can decline it. Cancel methods
 * and declined applies remove the item from the in-edit collection and set IsOpenInRasterView to
 * false on the matching collection view model, which is fetched from DependencyInjectionFactory
 * each time.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Linq;

    using Phx.Components.Business.Localizing;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.PatternProject;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.Repository;
    using Phx.Components.ViewModelFactory.PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
    using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
    using Phx.Translation;

    internal partial class KeEditorCloseApply : IKeEditorCloseApply
    {
        /// <inheritdoc />
        public void CopyKeInAppCache(IModuleData ke)
        {
            #region Create Copy of Ke in project

            // The view model is looked up before the key is reset below; after the reset the key
            // is empty and would no longer match.
            var knittingElementDataViewModel = DependencyInjectionFactory.GetInstance<IKnittingElementCollectionLocalViewModel>().Modules.FirstOrDefault(viewModel => viewModel.Key.Key == ke.Key.UnFlaggedKey.Key);

            // delete origin 
            ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);

            // reset one element and localized
            ke.StateData.ClearSelection();
            // The key reset and ChangeIdentity(true) leave the object without the key it was just
            // removed under, so it is localized as a separate element rather than under its old
            // key.
            ke.Key = KeKey16.Empty;
            ke.ChangeIdentity(true);
            // The translated "MainWindow_KeCopy" text is appended directly to the existing name
            // with no separator added here.
            ke.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();

            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // The out argument reassigns ke to the element the localizer returns; the view model
            // found earlier is still the one for the original key.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, patternProjectData.ModuleCollection, out ke, true);

            //set tabview to raster
            if (knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
            }

            #endregion
        }

        /// <inheritdoc />
        public void CopyMaInAppCache(IModuleArrangementData ma)
        {
            #region Create Copy of Ma in project

            // delete origin 
            ma.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);

            // reset one element and localized
            ma.StateData.ClearSelection();
            // Unlike the module copy, the view model is looked up after localization, so the reset
            // key does not affect the lookup.
            ma.Key = Key16.Empty;
            ma.ChangeIdentity(true);
            ma.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();

            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // The reassigned ma from this call supplies the key used for the view model lookup
            // that follows.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeModuleArrangement(ma, patternProjectData.ModuleArrangementCollection, out ma, true);

            //set tabview to raster
            var moduleArrangeElementDataViewModel = DependencyInjectionFactory.GetInstance<IModuleArrangementCollectionLocalViewModel>().ModuleArrangements.FirstOrDefault(viewModel => viewModel.Key.Key == ma.Key.UnFlaggedKey.Key);
            if (moduleArrangeElementDataViewModel != null)
            {
                moduleArrangeElementDataViewModel.IsOpenInRasterView = false;
            }

            #endregion
        }

        /// <summary>
        /// Applies a ModuleArrangement through <see cref="ReplaceModuleArrangementInProject" />.
        /// Closes the editor view unless editing continues.
        /// </summary>
        public bool ApplyMa(IModuleArrangementData originalMa, IModuleArrangementData ma, bool isDBItemUpdate, ApplyMode workingMode)
        {
            #region Apply Module Arrangement Data

            // This method matches on the original arrangement's key as-is, not its unflagged key;
            // ApplyAction captures both this view model and ma.
            var moduleArrangeElementDataViewModel = DependencyInjectionFactory.GetInstance<IModuleArrangementCollectionLocalViewModel>().ModuleArrangements.FirstOrDefault(viewModel => viewModel.Key.Key == originalMa.Key.Key);
            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // Runs the whole replacement in one transaction; it is either called directly or
            // handed to the deviation check, which decides whether it runs.
            void ApplyAction()
            {
                TransactionUnit transactionUnit = new TransactionUnit(TransactionId.KnittingElementCollection_Replace);
                KeEditorCloseApply.ReplaceModuleArrangementInProject(ma, isDBItemUpdate);
                // With EditAndContinue the view stays open and the arrangement stays in the
                // in-edit collection; any other mode closes and removes it, but only if a view
                // model was found.
                if (workingMode != ApplyMode.EditAndContinue && moduleArrangeElementDataViewModel != null)
                {
                    moduleArrangeElementDataViewModel.IsOpenInRasterView = false;
                    ma.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
                }

                // Closing after the removal keeps the replacement and the edit-collection change
                // in the same transaction unit.
                transactionUnit.Close();
            }

            // When CheckMaDifference reports no difference, no deviation check is made and the
            // replacement runs at once.
            if (KeEditorCloseApply.CheckMaDifference(originalMa, ma))
            {
                // ApplyAction is passed along rather than run here; a false result means the
                // change was declined.
                bool deviationChangeAccepted = BeforeDeviationChangeByArrangeElement.IfDeviationNecessaryIsController(ma, ApplyAction);
                if (!deviationChangeAccepted)
                {
                    // On a decline, the view is closed and the arrangement removed regardless of
                    // workingMode, and the caller gets false.
                    if (moduleArrangeElementDataViewModel != null)
                    {
                        moduleArrangeElementDataViewModel.IsOpenInRasterView = false;
                        ma.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
                    }

                    return false;
                }
            }
            else
            {
                ApplyAction();
            }

            // True covers both a direct apply and an accepted deviation check.
            return true;
            #endregion
        }

        /// <inheritdoc />
        public void CancelKeCreate(IModuleArrangementData ma)
        {
            #region Cancel editing

            //delete origin 
            var moduleArrangeElementDataViewModel = DependencyInjectionFactory.GetInstance<IModuleArrangementCollectionLocalViewModel>().ModuleArrangements.FirstOrDefault(viewModel => viewModel.Key.Key == ma.Key.UnFlaggedKey.Key);
            // The lookup uses the unflagged key, but removal uses ma.Key as it is; when no view
            // model matches, nothing is removed.
            if (moduleArrangeElementDataViewModel != null)
            {
                moduleArrangeElementDataViewModel.IsOpenInRasterView = false;
                ma.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
            }

            #endregion
        }

        /// <inheritdoc />
        public void CancelKeEditing(IModuleArrangementData ma)
        {
            #region Cancel editing

            //delete origin 
            var moduleArrangeElementDataViewModel = DependencyInjectionFactory.GetInstance<IModuleArrangementCollectionLocalViewModel>().ModuleArrangements.FirstOrDefault(viewModel => viewModel.Key.Key == ma.Key.UnFlaggedKey.Key);

            //set tabview to raster
            if (moduleArrangeElementDataViewModel != null)
            {
                // Same steps as CancelKeCreate for arrangements: removal happens only when a view
                // model was found.
                moduleArrangeElementDataViewModel.IsOpenInRasterView = false;
                ma.PatternProject.ModuleArrangementCollectionInEditMode.RemoveModuleArrangement(ma.Key);
            }

            #endregion
        }

        /// <inheritdoc />
        public void CopyMaInAppCache(IStartModuleData startKe, IModuleData ke)
        {
            #region Create Copy of Ke in project

            // The view model is matched on startKe's key directly, while the module that is
            // removed and copied below is ke.
            var knittingElementDataViewModel = DependencyInjectionFactory.GetInstance<IKnittingElementCollectionLocalViewModel>().Modules.FirstOrDefault(viewModel => viewModel.Key.Key == startKe.Key.Key);

            // delete origin 
            ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);

            // reset one element and localized
            ke.StateData.ClearSelection();
            ke.Key = KeKey16.Empty;
            ke.ChangeIdentity(true);
            ke.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();

            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // As in CopyKeInAppCache, ke is reassigned to the localized element, and the view
            // model found above is then taken out of raster view.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, patternProjectData.ModuleCollection, out ke, true);

            //set tabview to raster
            if (knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
            }

            #endregion
        }

        /// <inheritdoc />
        public void CancelKeCreate(IPatternElementData pe)
        {
            #region Cancel editing

            //delete origin 
            var patternElementDataViewModel = DependencyInjectionFactory.GetInstance<IPatternElementCollectionLocalViewModel>().PatternElements.FirstOrDefault(viewModel => viewModel.Key.Key == pe.Key.UnFlaggedKey.Key);
            // Removal is tied to finding a view model for the unflagged key; with no match the
            // pattern element stays in the in-edit collection.
            if (patternElementDataViewModel != null)
            {
                patternElementDataViewModel.IsOpenInRasterView = false;
                pe.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);
            }

            #endregion
        }

        /// <inheritdoc />
        public void CancelKeEditing(IPatternElementData pe)
        {
            #region Cancel editing

            //delete origin 
            var patternElementDataViewModel = DependencyInjectionFactory.GetInstance<IPatternElementCollectionLocalViewModel>().PatternElements.FirstOrDefault(viewModel => viewModel.Key.Key == pe.Key.UnFlaggedKey.Key);

            //set tabview to raster
            if (patternElementDataViewModel != null)
            {
                // Identical to CancelKeCreate for pattern elements: close the view, then remove
                // the element under its current key.
                patternElementDataViewModel.IsOpenInRasterView = false;
                pe.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);
            }

            #endregion
        }

        /// <inheritdoc />
        public void CopyKeInAppCache(IPatternElementData pe)
        {
            #region Create Copy of Pe in project

            // delete origin 
            pe.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);

            // reset one element and localized
            pe.StateData.ClearSelection();
            // The key is cleared and identity changed before localization, so the element is not
            // localized under its old key.
            pe.Key = Key16.Empty;
            pe.ChangeIdentity(true);
            pe.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();

            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // The pattern element returned through out replaces pe, and its key is used for the
            // view model lookup that follows.
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizePatternElement(pe, patternProjectData.PatternElementCollection, out pe, true);

            //set tabview to raster
            var patternElementDataViewModel = DependencyInjectionFactory.GetInstance<IPatternElementCollectionLocalViewModel>().PatternElements.FirstOrDefault(viewModel => viewModel.Key.Key == pe.Key.UnFlaggedKey.Key);
            if (patternElementDataViewModel != null)
            {
                patternElementDataViewModel.IsOpenInRasterView = false;
            }

            #endregion
        }

        /// <summary>
        /// Applies a PatternElement through <see cref="ReplacePatternElementInProject" />.
        /// Closes the editor view unless editing continues.
        /// </summary>
        public void ApplyPe(IPatternElementData originalPe, IPatternElementData pe, bool isDBItemUpdate, ApplyMode workingMode)
        {
            #region Apply Pattern Element Data

            // Pattern elements get no difference or deviation check: the replacement always runs,
            // and the view model is matched on originalPe's key as-is.
            var patternElementDataViewModel = DependencyInjectionFactory.GetInstance<IPatternElementCollectionLocalViewModel>().PatternElements.FirstOrDefault(viewModel => viewModel.Key.Key == originalPe.Key.Key);
            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            // The replacement and the optional close and removal happen between opening and
            // closing this transaction unit.
            TransactionUnit transactionUnit = new TransactionUnit(TransactionId.KnittingElementCollection_Replace);
            KeEditorCloseApply.ReplacePatternElementInProject(pe, isDBItemUpdate);

            //set tabview to raster
            if (workingMode != ApplyMode.EditAndContinue && patternElementDataViewModel != null)
            {
                // Skipped with EditAndContinue, or when no view model matches; the element then
                // stays in the in-edit collection.
                patternElementDataViewModel.IsOpenInRasterView = false;
                pe.PatternProject.PatternElementCollectionInEditMode.RemovePatternElement(pe.Key);
            }

            transactionUnit.Close();
            #endregion
        }

        /// <inheritdoc />
        public void CancelKeCreate(IModuleData ke)
        {
            // With false, the module is removed from the in-edit collection, but the view model is
            // left unchanged.
            CancelKeCreateOrEdit(ke, false);
        }

        /// <inheritdoc />
        public void CancelKeEditing(IModuleData ke)
        {
            // With true, the view model is also taken out of raster view, and RemoveModule is
            // called a second time for the same key.
            CancelKeCreateOrEdit(ke, true);
        }

        /// <inheritdoc />
        public bool ApplyKe(IModuleData ke, bool isDBItemUpdate, ApplyMode workingMode)
        {
            // Start modules go through ApplyStartKeAction; all other modules first have
            // TransferStartKeyType set to NoneStartKey and then go through ApplyAction. In both
            // paths, a deviation check is made only when a host exists for the module's key and
            // CheckKeDifference reports a change.
            var patternProjectData = DependencyInjectionFactory.GetInstance<IPatternProjectData>();

            #region Apply Knitting Element Data

            // The view model is matched on the unflagged key and captured by both local actions.
            var knittingElementDataViewModel = DependencyInjectionFactory.GetInstance<IKnittingElementCollectionLocalViewModel>().Modules.FirstOrDefault(viewModel => viewModel.Key.Key == ke.Key.UnFlaggedKey.Key);

            // Replaces the module, closes its view unless editing continues, and for template and
            // product projects marks every single pattern that uses the module as modified.
            void ApplyAction()
            {
                TransactionUnit transactionUnit = new TransactionUnit(TransactionId.KnittingElementCollection_Replace);
                KeEditorCloseApply.ReplaceKnittingElementInProject(ke, isDBItemUpdate);

                //set tabview to raster
                if (workingMode != ApplyMode.EditAndContinue && knittingElementDataViewModel != null)
                {
                    knittingElementDataViewModel.IsOpenInRasterView = false;
                    ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
                }

                // For Template or Product projects, each single pattern in every order whose
                // UsedInformation reports ke.Key gets DesignState.SetModified. A null
                // PatternCollection skips this step, and the start-module path below never runs
                // it.
                if (ke.PatternProject.ProjectKind == PatternProjectKind.Template || ke.PatternProject.ProjectKind == PatternProjectKind.Product)
                {
                    if (ke.PatternProject.PatternCollection != null)
                    {
                        foreach (IOrderData order in ke.PatternProject.PatternCollection.Orders)
                        {
                            foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                            {
                                if (singlePattern.UsedInformation.IsModuleUsed(ke.Key))
                                {
                                    singlePattern.DesignState.SetModified();
                                }
                            }
                        }
                    }
                }

                transactionUnit.Close();
            }

            // The pattern variable startKe is the same object as ke, viewed as a start module.
            if (ke is IStartModuleData startKe)
            {
                void ApplyStartKeAction()
                {
                    TransactionUnit transactionUnit = new TransactionUnit(TransactionId.KnittingElementCollection_Replace);
                    // Only minimized start modules get renamed, and only they have their original
                    // information reset.
                    if (startKe.IsMinimizedStart)
                    {
                        // When the item is missing or is not an IRepositoryModule, the name is
                        // left unchanged. Otherwise the name becomes the repository module's name,
                        // a space, then the translated "MinimizedKe_ChangedName" text; if the
                        // repository module's ModuleData is null, the name starts with an empty
                        // string.
                        var repositoryModule = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(startKe.MinimizedStartOriginalId) as IRepositoryModule;
                        if (repositoryModule != null)
                        {
                            ((IModuleData)startKe).MetaData.Name = $"{repositoryModule.ModuleData?.MetaData.Name ?? string.Empty} {TranslationManager.Translation["MinimizedKe_ChangedName"]}";
                        }

                        // The stored original id, number and key list are emptied (Guid.Empty, 0,
                        // no keys) and IsOutOfDate is cleared before the replacement.
                        startKe.SetMinimizedStartOriginalInformation(Guid.Empty, 0L, Array.Empty<Key16>());
                        ((IModuleData)startKe).MetaData.IsOutOfDate = false;
                    }

                    // Replacing after the metadata changes means the project receives the renamed
                    // module with the cleared original information.
                    KeEditorCloseApply.ReplaceKnittingElementInProject(ke, isDBItemUpdate);

                    //set tabview to raster
                    if (workingMode != ApplyMode.EditAndContinue && knittingElementDataViewModel != null)
                    {
                        knittingElementDataViewModel.IsOpenInRasterView = false;
                        ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
                    }

                    transactionUnit.Close();
                }

                // The cast requires ke to implement IRegionizedModuleData, or an
                // InvalidCastException is thrown; only the first host is compared, and with no
                // host the module is applied without a check.
                var originalHost = ke.PatternProject.HostCollection.GetModuleRegionHosts(((IRegionizedModuleData)ke).Key).FirstOrDefault();
                if (originalHost != null && KeEditorCloseApply.CheckKeDifference(originalHost, ke))
                {
                    // On a decline, the view closes and the module leaves the in-edit collection
                    // regardless of workingMode, and the method returns false.
                    bool deviationChangeAccepted = BeforeDeviationChangeByArrangeElement.IfDeviationNecessaryIsController(ke, ApplyStartKeAction);
                    if (!deviationChangeAccepted)
                    {
                        if (knittingElementDataViewModel != null)
                        {
                            knittingElementDataViewModel.IsOpenInRasterView = false;
                            ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
                        }

                        return false;
                    }
                }
                else
                {
                    ApplyStartKeAction();
                }
            
                return true;
            }
            else
            {
                ((IRegionizedModuleData)ke).TransferStartKeyType = StartKeType.NoneStartKey;

                // TransferStartKeyType has already been set to NoneStartKey at this point, so it
                // stays changed even if the deviation check below declines the apply.
                var originalHost = ke.PatternProject.HostCollection.GetModuleRegionHosts(((IRegionizedModuleData)ke).Key).FirstOrDefault();
                if (originalHost != null && KeEditorCloseApply.CheckKeDifference(originalHost, ke))
                {
                    bool deviationChangeAccepted = BeforeDeviationChangeByArrangeElement.IfDeviationNecessaryIsController(ke, ApplyAction);
                    if (!deviationChangeAccepted)
                    {
                        if (knittingElementDataViewModel != null)
                        {
                            knittingElementDataViewModel.IsOpenInRasterView = false;
                            ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
                        }

                        return false;
                    }
                }
                else
                {
                    // Runs when there is no host or no detected difference, so the apply always
                    // succeeds on this branch.
                    ApplyAction();
                }
            
                return true;
            }
  
            #endregion
        }

        #region Private Methods

        /// <summary>
        /// The module is always removed first; the view model is then looked up from the view model
        /// collection, which this removal does not touch.
        /// </summary>
        private void CancelKeCreateOrEdit(IModuleData ke, bool cancelInRasterView)
        {
            #region Cancel editing

            //delete origin
            ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
            // The lookup still uses the unflagged key, because the module's key is not reset here.
            var knittingElementDataViewModel = DependencyInjectionFactory.GetInstance<IKnittingElementCollectionLocalViewModel>().Modules.FirstOrDefault(viewModel => viewModel.Key.Key == ke.Key.UnFlaggedKey.Key);

            //set tabview to raster
            if (cancelInRasterView && knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
                // With cancelInRasterView true, the view is taken out of raster view and
                // RemoveModule runs again for the same key.
                ke.PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
            }

            #endregion
        }

        /// <summary>
        /// Reports a difference only when the grid size changes, or when some needle changes
        /// whether both its back and front actions are ClearLoop; other needle action edits count
        /// as no difference.
        /// </summary>
        private static bool CheckKeDifference(IModuleRegionHost originalHost, IModuleData ke)
        {
            var orginalState = originalHost.Module.StateData;
            var newState = ke.StateData;

            // For example, 40 rows by 100 needles edited to 41 rows returns true at once, without
            // reading any row.
            if(orginalState.NrOfRows != newState.NrOfRows || orginalState.NrOfNeedles != newState.NrOfNeedles)
            {
                return true;
            }

            // With equal sizes and zero rows, the loop is skipped and the method reports no
            // difference.
            for (int row = 0; row < orginalState.NrOfRows; row++)
            {
                IRowData orginalRow = orginalState.GetRowByIndex(row);
                IRowData newRow = newState.GetRowByIndex(row);

                // Back (NeedleB) and front (NeedleF) action buffers are read per row from both
                // states and indexed by needle position up to NrOfNeedles.
                orginalRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleB).TryGetInternalBuffer(out var orginalNeedleBBuffer);
                orginalRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleF).TryGetInternalBuffer(out var orginalNeedleFBuffer);

                newRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleB).TryGetInternalBuffer(out var newNeedleBBuffer);
                newRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleF).TryGetInternalBuffer(out var newNeedleFBuffer);

                for (int needle = 0; needle < orginalState.NrOfNeedles; needle++)
                {
                    // Example: if needle 3 had ClearLoop on both beds and the edit sets a
                    // different front action, origHasBoth is true and newHasBoth is false, so the
                    // method returns true.
                    bool origHasBoth = orginalNeedleBBuffer[needle] == NeedleActionId.ClearLoop && orginalNeedleFBuffer[needle] == NeedleActionId.ClearLoop;
                    bool newHasBoth = newNeedleBBuffer[needle] == NeedleActionId.ClearLoop && newNeedleFBuffer[needle] == NeedleActionId.ClearLoop;

                    if (origHasBoth != newHasBoth)
                    {
                        return true;
                    }
                }
            }

            // Reached only when every row has the same both-ClearLoop pattern as the original.
            return false;
        }
        #endregion
    }
}
