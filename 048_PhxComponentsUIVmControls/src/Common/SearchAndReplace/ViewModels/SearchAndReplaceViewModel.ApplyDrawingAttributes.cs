/*
 * Loads the drawing attributes held in GlobalStatus into the search-and-replace option view
 * models, and handles moving the view to search hits. The two apply handlers walk
 * GlobalStatus.DrawingAttributes and pass each key to GetCriteriaType to pick the constraint list.
 * They then write the attribute as a constraint into the search, replace or exchange option view
 * model. The result-side handler first sends the keys through GetValidDrawingAttributesToReplace,
 * which removes the kinds the validator rejects against SearchTargetStateData and shows the
 * validator's messages in a non-modal notification. The predicates read the found-hit counters,
 * MoveToSearchHit takes the current hit from SearchAndReplaceBusiness to MoveViewToPosition, and
 * UpdateSelectedTab keeps the selected tab in line with ResultMode.
 */
using Phx.Components.Data.Filters;
using Phx.Components.UI.Dialogs.Common.Information;
using Phx.Components.Business.Control;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.Help;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Business.AppData;
using Phx.Components.Business.Drawing;
using Phx.Components.Business.Drawing.Region;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.Notification;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.FloatSelector.Helper;
using Phx.Components.UI.VmControls.Common.DesignSelector.Helper;
using Phx.Components.ViewModels.Project;
using Phx.Components.UI.VmControls.Common.DesignRulesSelector.Helper;
using Phx.Components.UI.VmControls.Common.StitchLengthSelector.Helper;
using Phx.Components.Business.Drawing.Search;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Manager;
using Phx.Components.Business.Memento.Common;
using Phx.Components.UI.Dialogs.Common.Confirmation;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
    {
        #region methods

        /// <summary>
        ///  This function maps a drawing attribute key to a CriteriaType value, which is used for selecting which constraint list to show within the SearchOrReplaceOptionViewModel
        /// </summary>
        private static CriteriaType GetCriteriaType(DrawingAttributeKind drawingAttributeKind)
        {
            // KnittingElement and PatternElement go to the needle-data list. Every other kind
            // falls through to the default and goes to the control-data list, and so does any kind
            // this switch does not name.
            switch (drawingAttributeKind)
            {
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesFaceColor:
                // other version: case DrawingAttributeKind.IgnorePatternElementAttributesFaceColor:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesBackColor:
                // other version: case DrawingAttributeKind.IgnorePatternElementAttributesBackColor:
                //     return CriteriaType.ControlAndNeedleData;
                case DrawingAttributeKind.KnittingElement:
                // other version: case DrawingAttributeKind.IncludeKnittingActionAttributesKnittingActionKind:
                // other version: case DrawingAttributeKind.IncludeKnittingActionAttributesFaceKnittingActionKind:
                // other version: case DrawingAttributeKind.IncludeKnittingActionAttributesBackKnittingActionKind:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesTransferLoopMode:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesFaceTransferLoopMode:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesBackTransferLoopMode:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesFaceTransferLoopModeDisableFaceNeedleOrder:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesBackTransferLoopModeDisableBackNeedleOrder:
                // other version: case DrawingAttributeKind.IncludeTransferLoopModeAttributesTransferLoopModeDisableNeedleOrder:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributes:
                case DrawingAttributeKind.PatternElement:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesKnittingAction:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesShapeForm:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesNotSunken:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesStitchLength:
                // other version: case DrawingAttributeKind.IncludePatternElementAttributesStitchLengthSecond:
                    return CriteriaType.NeedleData;
                default:
                    return CriteriaType.ControlData;
            }
        }

        /// <summary>
        /// Measures the knitting element chosen in a constraint as needle count by design-row
        /// count, taken from its module after the element's current region is applied. It returns
        /// Size.Empty, whose width and height are negative infinity in WPF, so callers should test
        /// IsEmpty rather than compare against zero.
        /// </summary>
        private static Size GetKnittingElementSize(SearchOrReplaceConstraintViewModel constraint)
        {
            var result = System.Windows.Size.Empty;

            // The null-conditional access and the type pattern together cover two cases in one
            // test: a null constraint and a selected item that is not a knitting element
            // selection.
            if (constraint?.SelectedItem is not KnittingElementSelectionItemViewModel knittingElementViewModel)
            {
                return result;
            }

            // The module is needed below to build the regionized data, so an item without one
            // gives an empty size.
            if (knittingElementViewModel.ModuleViewModelBase == null)
            {
                return result;
            }

            var region = GetCurrentKnittingElementRegion(knittingElementViewModel);
            // The host is resolved on every call and is given this element's module data before it
            // is asked for that module cut to the region.
            IModuleRegionHost regionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            regionHost.Module = knittingElementViewModel.ModuleViewModelBase.ModuleData;
            var regionizedModuleData = regionHost.GetRegionizedModule(region);
            // Width is taken from needles and height from design rows. For example, a region of
            // 120 needles over 40 design rows gives Size(120, 40).
            result = new System.Windows.Size(regionizedModuleData.StateData.NrOfNeedles, regionizedModuleData.StateData.NrOfDesignRows);
            return result;
        }

        /// <summary>
        /// Decides whether replace is available. In pattern-element mode a replacement element with
        /// data must be selected; otherwise the result side must hold constraints. In both modes at
        /// least one needle or control hit is also needed. For example, HasConstraints true with 3
        /// needle hits and 0 control hits returns true. The object argument is not read.
        /// </summary>
        private bool HasAnyReplaceResults(object obj)
        {
            //when replace/exchange patternelements exists, enable button if there are founded elements
            if (IsPatternElementReplaceExchange)
            {
                return ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel?.PatternElementData != null && (FoundedSearchResultControlCount > 0 || FoundedSearchResultNeedleCount > 0);
            }

            return ResultOptionViewModel.HasConstraints && (FoundedSearchResultControlCount > 0 || FoundedSearchResultNeedleCount > 0);
        }
        /// <summary>
        /// True as soon as either counter is positive; the argument is ignored.
        /// </summary>
        private bool HasAnySearchResults(object obj)
        {
            return FoundedSearchResultNeedleCount > 0 || FoundedSearchResultControlCount > 0;
        }

        /// <summary>
        /// Exchange needs hits on both sides. If the search finds 5 needle hits but the exchange
        /// criteria find none, the result is false. In pattern-element mode a selected exchange
        /// element with data is also required.
        /// </summary>
        private bool HasAnyExchangeResults(object obj)
        {
            //when replace/exchange patternelements exists, enable button if there are founded elements
            if (IsPatternElementReplaceExchange)
            {
                return ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel?.PatternElementData != null && 
                       (FoundedExchangeResultControlCount > 0 || FoundedExchangeResultNeedleCount > 0) && (FoundedSearchResultNeedleCount > 0 || FoundedSearchResultControlCount > 0);
            }

            return (FoundedExchangeResultNeedleCount > 0 || FoundedExchangeResultControlCount > 0) && (FoundedSearchResultNeedleCount > 0 || FoundedSearchResultControlCount > 0);
        }

        /// <summary>
        /// A null position means there is no current hit, and nothing happens. The Y value is used
        /// as a row index into SearchTargetStateData. If no row matches, the view is neither moved
        /// nor marked.
        /// </summary>
        private void MoveViewToPosition(Position<int>? position)
        {
            if (position != null)
            {
                var rowData = SearchTargetStateData.GetRowByIndex(position.Value.Y);

                if (rowData != null)
                {
                    // Only raster view options that implement the knitting-element interface have
                    // their knitting-element filter switched off before the view is moved.
                    if (DocumentWindowViewModel.VmfRasterViewOptionsBaseViewModel is IVmfKnittingElementViewOptionsViewModel optionsViewModel)
                    {
                        optionsViewModel.VmfKnittingElementFilterOptionViewModel.IsFilterActive = false;
                    }

                    // The viewport test and the reference mark use the row's RowIndex, while
                    // CenterView takes its RowId. The view is re-centred only when the needle
                    // position lies outside the viewport, so a hit that is already visible does
                    // not make it jump.
                    if (DocumentWindowViewModel.IsNeedlePositionInsideViewport(new Position<int>(position.Value.X, rowData.RowIndex)) == false)
                    {
                        DocumentWindowViewModel.CenterView(position.Value.X, rowData.RowId);
                    }

                    DocumentWindowViewModel.ShowNeedlePositionReferenceMark(new Position<int>(position.Value.X, rowData.RowIndex));
                }
            }
        }

        /// <summary>
        /// When searchOption is true, the search side's control constraints are read; otherwise the
        /// result side's are read. This method only makes control columns visible and never hides
        /// one.
        /// </summary>
        private void ShowControlColumnsInViews(bool searchOption)
        {
            var constraints = SearchOptionViewModel.ControlDataConstraints;
            if (!searchOption)
            {
                constraints = ResultOptionViewModel.ControlDataConstraints;
            }
            foreach (var constraint in constraints)
            {
                // A constraint counts only when both a category and an item are selected, and its
                // category must carry a ControlDataKind.
                if (constraint.SelectedCategoryViewModel != null && constraint.SelectedItem != null)
                {
                    if (constraint.SelectedCategoryViewModel.ControlDataKind.HasValue)
                    {
                        ControlDataKind controlDataKind = constraint.SelectedCategoryViewModel.ControlDataKind.Value;

                        DocumentWindowViewModel.SetVisibilityOfControlDataKind(controlDataKind, isVisible: true);
                    }
                }
            }
        }

        /// <summary>
        /// Whatever the business layer reports as the current hit is passed on as is; a null hit
        /// leaves the view unchanged through MoveViewToPosition.
        /// </summary>
        private void MoveToSearchHit()
        {
            var currentSearchHit = SearchAndReplaceBusiness.GetCurrentSearchHit();

            MoveViewToPosition(currentSearchHit);
        }

        /// <summary>
        /// Copies the current drawing attributes to the result side. In Replace mode they go into
        /// ResultOptionViewModel; in any other mode they go into ExchangeOptionViewModel. Kinds
        /// rejected by the validator are skipped and only reported in the notification.
        /// </summary>
        private void OnApplyCurrentDrawingAttributesToResultConstraintCommandExecute()
        {
            // The key list is built fresh with ToList because GetValidDrawingAttributesToReplace
            // removes rejected kinds from the list it is given and returns that same list.
            var allConstraints = GetValidDrawingAttributesToReplace(GlobalStatus.DrawingAttributes.Select(x => x.Key).ToList());
            foreach (var drawingAttribute in GlobalStatus.DrawingAttributes)
            {
                // The check runs on a List, so each lookup is a linear scan over the accepted
                // kinds.
                if (allConstraints.Contains(drawingAttribute.Key))
                {
                    if (ResultMode == WorkingMode.Replace)
                    {
                        if (false /* other version: drawingAttribute.Key == DrawingAttributeKind.IncludePatternElementAttributes */)
                        {
                            var drawingAttributePatternElement = ((IDrawingAttributePatternElement)drawingAttribute.Value);
                            var elementLocalViewModel = ReplacePatternElementOptionViewModel.PatternElementItems.FirstOrDefault(x => x.Key.Key == drawingAttributePatternElement.SourcePatternElementData.Key.Key);
                            
                            //when pattern element is out of selection (whole documentwindow selection), the selected element from GlobalStatus is not the same as searched selected
                            if (false /* other version: drawingAttributePatternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.OutOfSelection */)
                            {
                                //when same pattern element (from outside of selection) was never searched before, create a new one and add to PatternElementItems
                                ReplacePatternElementOptionViewModel.NewPatternElementOutOfSelectionCommand.Execute();
                                
                                //when creation of outside selection element is not possible (source not pasted in clipboard), everything is null
                                if (ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel == null)
                                {
                                    ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = elementLocalViewModel;
                                }
                            }
                            else
                            {
                                ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = elementLocalViewModel;
                            }

                            if (!IsPatternElementReplaceExchange)
                            {
                                IsPatternElementReplaceExchange = true;
                                IsReplacePatternElementTabSelected = true;
                            }

                            continue;
                        }
                        // GetCriteriaType decides whether the attribute lands in the needle-data
                        // list or the control-data list of the result options.
                        ResultOptionViewModel.SetConstraint(GetCriteriaType(drawingAttribute.Key), drawingAttribute.Key, drawingAttribute.Value);
                        // Setting a plain constraint leaves pattern-element mode and selects the
                        // normal replace tab instead.
                        if (IsPatternElementReplaceExchange)
                        {
                            IsPatternElementReplaceExchange = false;
                            IsReplaceTabSelected = true;
                        }
                        // This continue keeps the exchange code below from also running for an
                        // attribute already handled in Replace mode.
                        continue;
                    }

                    if (false /* other version: drawingAttribute.Key == DrawingAttributeKind.IncludePatternElementAttributes */)
                    {
                        var drawingAttributePatternElement = ((IDrawingAttributePatternElement)drawingAttribute.Value);
                        var elementLocalViewModel = ExchangePatternElementOptionViewModel.PatternElementItems.FirstOrDefault(x => x.Key.Key == drawingAttributePatternElement.SourcePatternElementData.Key.Key);

                        //when pattern element is out of selection (whole documentwindow selection), the selected element from GlobalStatus is not the same as searched selected
                        if (false /* other version: drawingAttributePatternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.OutOfSelection */)
                        {
                            //when same pattern element (from outside of selection) was never searched before, create a new one and add to PatternElementItems
                            ExchangePatternElementOptionViewModel.NewPatternElementOutOfSelectionCommand.Execute();
                        }
                        else
                        {
                            ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = elementLocalViewModel;
                        }

                        if (!IsPatternElementReplaceExchange)
                        {
                            IsPatternElementReplaceExchange = true;
                            IsExchangePatternElementTabSelected = true;
                        }
                        continue;
                    }      
                    // Reached only when ResultMode is not Replace, so the attribute becomes an
                    // exchange constraint.
                    ExchangeOptionViewModel.SetConstraint(GetCriteriaType(drawingAttribute.Key), drawingAttribute.Key, drawingAttribute.Value);
                    // As on the replace side, a plain constraint leaves pattern-element mode, here
                    // by selecting the normal exchange tab.
                    if (IsPatternElementReplaceExchange)
                    {
                        IsPatternElementReplaceExchange = false;
                        IsExchangeTabSelected = true;
                    }
                }
            }
        }
        /// <summary>
        /// Copies every current drawing attribute into SearchOptionViewModel. The same attribute is
        /// also written to ResultOptionViewModel, but only when neither side held a complete
        /// constraint, meaning one with both a category and an item, before the loop started.
        /// </summary>
        private void OnApplyCurrentDrawingAttributesToSearchConstraintCommandExecute()
        {
            // These four lists collect the complete needle and control constraints from the search
            // side and the result side. Only whether any of them is non-empty is used below.
            var allNeedleConstraintsResult = SearchOptionViewModel.NeedleDataConstraints.Where((itm) => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();
            var allNeedleConstraintsSearch = ResultOptionViewModel.NeedleDataConstraints.Where((itm) => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();
            var allControlConstraintsResult = SearchOptionViewModel.ControlDataConstraints.Where((itm) => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();
            var allControlConstraintsSearch = ResultOptionViewModel.ControlDataConstraints.Where((itm) => itm.SelectedCategoryViewModel != null && itm.SelectedItem != null).ToList();

            // The flag is computed once, before the loop, so constraints added during the loop do
            // not change it. For example, if both sides start empty, every attribute is set on
            // both sides; if any complete constraint already exists, only the search side receives
            // the attributes.
            var existingConstraint = (allNeedleConstraintsResult.Any()) || (allNeedleConstraintsSearch.Any()) || (allControlConstraintsResult.Any()) || (allControlConstraintsSearch.Any());
            
            foreach (var drawingAttribute in GlobalStatus.DrawingAttributes)
            {
                if (false /* other version: drawingAttribute.Key == DrawingAttributeKind.IncludePatternElementAttributes */)
                {
                    var drawingAttributePatternElement = (IDrawingAttributePatternElement)drawingAttribute.Value;
                    var elementLocalViewModel = SearchPatternElementOptionViewModel.PatternElementItems.FirstOrDefault(x => x.Key.Key == drawingAttributePatternElement.SourcePatternElementData.Key.Key);
                    
                    //when pattern element is out of selection (whole documentwindow selection), the selected element from GlobalStatus is not the same as searched selected
                    if (false /* other version: drawingAttributePatternElement.SourcePatternElementData.MetaData.Source == PatternElementSource.OutOfSelection */)
                    {
                        //when same pattern element (from outside of selection) was never searched before, create a new one and add to PatternElementItems
                        SearchPatternElementOptionViewModel.NewPatternElementOutOfSelectionCommand.Execute();
                        
                        //when creation of outside selection element is not possible (source not pasted in clipboard), everything is null
                        //however the pattern element can be searched without any reference than only the options itself
                        if (SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel == null)
                        {
                            SearchPatternElementOptionViewModel.PasteCommand.Execute();
                        }
                    }
                    else
                    {
                        SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel = elementLocalViewModel;
                    }

                    if (!IsPatternElementSearch)
                    {
                        IsPatternElementSearch = true;

                        IsPatternSearchTabSelected = true;

                        IsReplacePatternElementTabSelected = true;
                        
                        //replace the search result immediately 
                        if (SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel != null)
                        {
                            var selectedOptions = new PatternElementOptions()
                            {
                                IsOptionColor = SearchPatternElementOptionViewModel.IsOptionColor,
                                IsOptionNeedleAction = SearchPatternElementOptionViewModel.IsOptionNeedleAction,
                                IsOptionShapeForm = SearchPatternElementOptionViewModel.IsOptionShapeForm,
                                IsOptionNotSunken = SearchPatternElementOptionViewModel.IsOptionNotSunken,
                                IsOptionStitchLength = SearchPatternElementOptionViewModel.IsOptionStitchLength,
                                IsOptionStitchLengthSecond = SearchPatternElementOptionViewModel.IsOptionStitchLengthSecond,
                            };

                            SearchAndReplaceBusiness.UpdateSearchPatternElement(SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel.PatternElementData, selectedOptions);
                            UpdateSearchItemsChanged();
                        }
                    }

                    continue;
                }
               

                // The search side is always overwritten with the attribute, and the list it goes
                // into is chosen by GetCriteriaType.
                SearchOptionViewModel.SetConstraint(GetCriteriaType(drawingAttribute.Key), drawingAttribute.Key, drawingAttribute.Value);
                if (existingConstraint == false)
                {
                    ResultOptionViewModel.SetConstraint(GetCriteriaType(drawingAttribute.Key), drawingAttribute.Key, drawingAttribute.Value);
                }

                // Applying a plain attribute switches from pattern-element search back to normal
                // search and selects that tab.
                if (IsPatternElementSearch)
                {
                    IsPatternElementSearch = false;
                    IsNormalSearchTabSelected = true;
                }
            }
        }

        /// <summary>
        /// When ResultMode is Exchange, a selected replace tab moves to the matching exchange tab.
        /// When it is Replace, a selected exchange tab moves to the matching replace tab. Any other
        /// mode leaves the tabs unchanged. The normal check and the pattern-element check are
        /// separate, so both can move in one call.
        /// </summary>
        private void UpdateSelectedTab()
        {
            if (ResultMode == WorkingMode.Exchange)
            {
                if (IsReplaceTabSelected)
                {
                    IsReplaceTabSelected = false;
                    IsExchangeTabSelected = true;
                }
                if (IsReplacePatternElementTabSelected)
                {
                    IsReplacePatternElementTabSelected = false;
                    IsExchangePatternElementTabSelected = true;
                }
            }
            else if (ResultMode == WorkingMode.Replace)
            {
                if (IsExchangeTabSelected)
                {
                    IsExchangeTabSelected = false;
                    IsReplaceTabSelected = true;
                }

                if (IsExchangePatternElementTabSelected)
                {
                    IsExchangePatternElementTabSelected = false;
                    IsReplacePatternElementTabSelected = true;
                }
            }
        }

        /// <summary>
        /// Asks the validator which of the given kinds are invalid for SearchTargetStateData,
        /// removes those kinds from the list, and shows the validator's messages. The argument list
        /// itself is changed and then returned, so the caller's list shrinks.
        /// </summary>
        private List<DrawingAttributeKind> GetValidDrawingAttributesToReplace(List<DrawingAttributeKind> allConstraints)
        {
            var validator = DependencyInjectionFactory.GetInstance<IDrawingAttributesValidator>();

            // Each kind is paired with a null value, so the validator receives the kinds without
            // their attribute values.
            List<KeyValuePair<DrawingAttributeKind, object>> drawingAttributes = [];

            foreach (var item in allConstraints)
            {
                drawingAttributes.Add(new KeyValuePair<DrawingAttributeKind, object>(item, null));
            }

            // Both the filter and the insert mode are passed as null. The result is an array of
            // tuples whose Item1 is the rejected kind and whose Item2 is its message.
            var invalidDrawingAttributes = validator.FindInvalidDrawingAttributes(SearchTargetStateData, searchAndReplaceFilter: null, drawingAttributes.ToArray(), drawingAttributeInsertMode: null);

            var invalidDrawingAttributeList = new List<DrawingAttributeKind>();

            foreach (var invalidDrawingAttribute in invalidDrawingAttributes)
            {
                invalidDrawingAttributeList.Add(invalidDrawingAttribute.Item1);
            }

            // When nothing is rejected, no dialog is shown and the list comes back unchanged.
            if (invalidDrawingAttributeList.Any())
            {
                string stringMessage = string.Empty;
                foreach (var invalidAttribute in invalidDrawingAttributeList)
                {
                    // List.Remove deletes only the first occurrence of each rejected kind.
                    allConstraints.Remove(invalidAttribute);
                }
                for (int i = 0; i < invalidDrawingAttributes.Length; i++)
                {
                    // A message already contained in the text is skipped by a substring test. A
                    // newline follows each added message unless it came from the final entry in
                    // the array. For example, messages A, B, A produce "A", a newline, "B" and a
                    // newline.
                    if (!stringMessage.Contains(invalidDrawingAttributes[i].Item2))
                    {
                        stringMessage += invalidDrawingAttributes[i].Item2;
                        if (invalidDrawingAttributes.Length != i + 1)
                        {
                            stringMessage += System.Environment.NewLine;
                        }
                    }
                }

                var dialog = DependencyInjectionFactory.GetInstance<INotificationDialog>();
                dialog.Message = stringMessage;
                dialog.NotificationDialogSize = NotificationDialogSize.Small;
                // The dialog is non-modal and owned by the main window, so the method returns the
                // filtered list without waiting for the user to close it.
                dialog.DoNonModal(Application.Current.MainWindow, true);
            }

            return allConstraints;
        }

        #endregion
    }
}
