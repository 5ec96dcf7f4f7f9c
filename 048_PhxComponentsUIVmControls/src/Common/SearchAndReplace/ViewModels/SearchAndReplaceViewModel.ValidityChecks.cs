/*
 * Validates search-and-replace constraints and applies them to the result and exchange sides of
 * this view model, and runs the commands that act on search hits. Constraint view models become
 * drawing-attribute key/value pairs through GetDrawingAttributeKeyValuePairs.
 * GetValidDrawingAttributesToReplace then normalizes those pairs: SystemModification entries are
 * merged into one value, and form border color and form mark values are unwrapped. It hands the
 * pairs to IDrawingAttributesValidator, drops invalid kinds from the caller's list and reports
 * them in a non-modal dialog. Exchange-all runs three exchange checks first and replaces only when
 * none fails. The hit commands wrap each business call in its own TransactionUnit.
 */
using Phx.Components.attributedotnet6.Code.CustomAttributes;
using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.Notification;
using Phx.Components.UI.Fsm.Common;
using Phx.Components.UI.VmControls.Commands.Ribbon.RibbonView;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.RepositoryManager;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.Ui.VmControls.PatternPages.Model;
using Phx.Components.UI.VmControls.PropertiesList.CategoryGroup;
using Phx.Components.UI.VmControls.PropertiesList.PresentationViewModels.CategoryGroup;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Patterns;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Picto;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.Visualization.ModuleIcons;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    /// <summary>
    /// ViewModel for the SearchAndReplace view
    /// </summary>
    public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
    {
        /// <summary>
        /// Returns the valid constraints to replace
        /// </summary>
        /// <param name="allConstraints"> list of constraints to replace</param>
        /// <param name="hasInvalidDrawingAttributes">out value to show if any invalid drawing attributes are detected</param>
        /// <returns>list of drawing attributes to replace</returns>
        public List<DrawingAttributeKind> GetValidDrawingAttributesToReplace(List<KeyValuePair<DrawingAttributeKind, object>> allConstraints, out bool hasInvalidDrawingAttributes)
        {
            // The validator is resolved on every call; it only sees the converted pairs built
            // below, not the caller's raw view-model values.
            var drawingAttributesValidator = DependencyInjectionFactory.GetInstance<IDrawingAttributesValidator>();
            // Holds the normalized pairs that go to the validator, while allConstraints keeps the
            // caller's original entries for the pruning and the returned keys.
            List<KeyValuePair<DrawingAttributeKind, object>> convertedAttributeValuePair = new List<KeyValuePair<DrawingAttributeKind, object>>();

            // Set before any work so the out flag reads false whenever the validator reports
            // nothing.
            hasInvalidDrawingAttributes = false;

            // Grouping by kind lets all SystemModification entries be folded into one attribute.
            // Every other kind is still converted one entry at a time.
            foreach (var attributeValue in allConstraints.GroupBy(a => a.Key))
            {
                if (false /* other version: attributeValue.Key == DrawingAttributeKind.Shape */)
                {
                    IDrawingAttributeFormNeedleData shape = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
                    FormFlags shapeFlags = new FormFlags();
                    IModuleRegionHost moduleRegionHost = null;
                    IDrawingAttributeDelete shapeDelete = null;

                    foreach (var val in attributeValue)
                    {
                        if (val.Value is RemoveSearchAndReplaceItemViewModel)
                        {
                            shapeDelete = DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>();
                        }

                        if (val.Value is IDrawingAttributeFormNeedleData formNeedleDataItem)
                        {
                            shapeFlags |= formNeedleDataItem.FormFlags;

                            if (formNeedleDataItem.ModuleRegionHost != null)
                            {
                                moduleRegionHost = formNeedleDataItem.ModuleRegionHost;
                            }
                        }

                        if (val.Value is StepMarkItemViewModel stepMarkItemData)
                        {
                            if (stepMarkItemData.IsShapeFlagItem)
                            {
                                shapeFlags |= stepMarkItemData.ShapeFlagItemViewModel.Value;
                            }

                            if (!stepMarkItemData.UnionKeyOrId.IsEmpty)
                            {
                                moduleRegionHost = stepMarkItemData.RegionizedModuleViewModel.ParentModuleViewModel.ModuleRegionHost;

                                if (moduleRegionHost?.Module != null)
                                {
                                    switch (moduleRegionHost.Module.ModuleType)
                                    {
                                        // other version: case ModuleTypes.Open:
                                        // other version: case ModuleTypes.Taper:
                                            // FormFlagsEncoder receives shapeFlags as an argument
                                            // here, and the value of shapeFlags in this method is
                                            // not reassigned by these calls.
                                        //     FormFlagsEncoder.SetNarrowingLook(shapeFlags, stepMarkItemData.ShapeNarrowingLook);
                                        //     FormFlagsEncoder.SetNarrowingOverlapWidth(shapeFlags, stepMarkItemData.ShapeOverlapWidthNarrowing);
                                        //     FormFlagsEncoder.SetNarrowingSteppingDirection(shapeFlags, stepMarkItemData.ShapeSteppingDirection);
                                        //     break;
                                        // other version: case ModuleTypes.Open2:
                                        // other version: case ModuleTypes.Taper2:
                                        //     FormFlagsEncoder.SetWideningOverlapWidth(shapeFlags, stepMarkItemData.ShapeOverlapWidthWidening);
                                        //     FormFlagsEncoder.SetWideningSteppingDirection(shapeFlags, stepMarkItemData.ShapeSteppingDirection);
                                        //     break;
                                    }
                                }
                            }
                        }
                    }

                    if (shapeDelete != null)
                    {
                        convertedAttributeValuePair.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.ShapeAttribute, shapeDelete));
                    }
                    else
                    {
                        shape.ModuleRegionHost = moduleRegionHost;
                        shape.CheckAndSetShapeFlags(shapeFlags);

                        convertedAttributeValuePair.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.ShapeAttribute, shape));
                    }
                }
                else if (attributeValue.Key == DrawingAttributeKind.SystemModification)
                {
                    // All SystemModification constraints in the group collapse into this single
                    // needle-data instance.
                    var needleSystemModification = DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();
                    // Front and Rear start at None, so the result holds only the flags ORed in
                    // from this group's entries. An entry of neither handled type adds nothing,
                    // and the instance is still sent with None on both sides.
                    needleSystemModification.Front = SystemModificationKind.None;
                    needleSystemModification.Rear = SystemModificationKind.None;

                    foreach (var val in attributeValue)
                    {
                        if (val.Value is IDrawingAttributeSystemModificationNeedleData dataItem)
                        {
                            // Flags are combined with OR, so two entries whose Front values are X
                            // and Y yield Front = X | Y rather than the last one winning.
                            needleSystemModification.Front |= dataItem.Front;
                            needleSystemModification.Rear |= dataItem.Rear;
                        }

                        if (val.Value is SystemModificationRepositoryItemViewModel systemModification)
                        {
                            // The repository item's value is a pair whose first item feeds Front
                            // and whose second feeds Rear.
                            needleSystemModification.Front |= systemModification.SystemModificationItemViewModel.Value.Item1;
                            needleSystemModification.Rear |= systemModification.SystemModificationItemViewModel.Value.Item2;
                        }
                    }

                    // Exactly one SystemModification pair is added per call, however many such
                    // constraints the caller passed.
                    convertedAttributeValuePair.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.SystemModification, needleSystemModification));
                }
                else
                {
                    foreach (var attributeVal in attributeValue)
                    {
                        // Each entry is normalized on its own: form border color and form mark
                        // view models are swapped for their data items, and every other kind
                        // passes through unchanged.
                        var val = GetCheckedDrawingAttributeKeyValuePair(attributeVal);
                        convertedAttributeValuePair.Add(val);
                    }
                }
            }

            // All converted pairs are checked against SearchTargetStateData in one call. Each
            // result is a pair of an invalid kind and its message text.
            var invalidDrawingAttributes = drawingAttributesValidator.FindInvalidDrawingAttributes(SearchTargetStateData, null, convertedAttributeValuePair.ToArray(), null);

            List<DrawingAttributeKind> invalidKeysForReplacing = new List<DrawingAttributeKind>();

            // Only the kinds are collected here; the message texts are read straight from
            // invalidDrawingAttributes when the dialog text is built.
            foreach (var invalidDrawingAttribute in invalidDrawingAttributes)
            {
                invalidKeysForReplacing.Add(invalidDrawingAttribute.Item1);
            }

            // The caller's list is pruned in place, so callers that keep a reference to
            // allConstraints see the invalid entries gone after the call.
            if (invalidKeysForReplacing.Any())
            {
                string invalidText = string.Empty;

                foreach (var item in invalidKeysForReplacing)
                {
                    // Every constraint of each invalid kind is removed, so when a kind appears
                    // twice and is invalid, no entry of that kind stays and its key is not
                    // returned. If no constraint has the key, RemoveAll finds nothing.
                    allConstraints.RemoveAll(itm => itm.Key == item);
                }

                // Messages are joined with line breaks and no trailing break. Three invalid
                // results give "m1", newline, "m2", newline, "m3".
                for (int i = 0; i < invalidDrawingAttributes.Length; i++)
                {
                    invalidText += invalidDrawingAttributes[i].Item2;
                    if (invalidDrawingAttributes.Length != i + 1)
                    {
                        invalidText += Environment.NewLine;
                    }
                }

                hasInvalidDrawingAttributes = true;

                // The dialog is shown non-modally, so the method returns its result without
                // waiting for the user to close it.
                var notificationDialog = DependencyInjectionFactory.GetInstance<INotificationDialog>();
                notificationDialog.Message = invalidText;
                // other version: notificationDialog.NotificationDialogSize = NotificationDialogSize.StandardTwoButtons;

                notificationDialog.DoNonModal(System.Windows.Application.Current.MainWindow, true);
            }

            // Returns the kinds still left, one per remaining constraint and with duplicates kept.
            // For [(FormMark, a), (FormMark, b), (SystemModification, c)] with FormMark reported
            // invalid, the result is [SystemModification].
            return allConstraints.Select(itm => itm.Key).ToList();
        }

        /// <summary>
        /// Copies the search-side constraints that pass validation onto the result side or the
        /// exchange side, depending on ResultMode. The search pattern element is copied as well
        /// when it is valid.
        /// </summary>
        private void OnApplySearchConstraintToResultConstraintCommandExecute()
        {
            // Needle and control constraints are validated together, so a combination across both
            // lists can be reported.
            var constraints = SearchOptionViewModel.NeedleDataConstraints.Concat(SearchOptionViewModel.ControlDataConstraints);
            List<SearchOrReplaceConstraintViewModel> allConstraints = constraints.ToList();

            // Only constraints with a chosen category can be turned into attribute pairs; the
            // others stay in allConstraints untouched.
            var vals = GetDrawingAttributeKeyValuePairs(allConstraints.Where(itm => itm.SelectedCategoryViewModel != null));

            // vals is a fresh list, so the pruning inside this call does not touch allConstraints;
            // the loop below applies the result to it.
            var validValuesToReplace = GetValidDrawingAttributesToReplace(vals, out bool hasInvalidDrawingAttributes);

            // Remove invalid constraints from all constraints collection
            foreach (var item in allConstraints.ToList())
            {
                // A snapshot of the list is iterated so items can be removed from allConstraints
                // during the loop. Constraints without a category are never removed here.
                if (item.SelectedCategoryViewModel != null && !validValuesToReplace.Contains(item.SelectedCategoryViewModel.DrawingAttribute))
                {
                    allConstraints.Remove(item);
                }
            }

            // Only constraints with a selected value are copied, so a constraint that has a
            // category but no value never reaches the target side.
            foreach (var item in allConstraints.Where(itm => itm.SelectedItem != null))
            {
                if (ResultMode == WorkingMode.Search)
                {
                    ResultOptionViewModel.SetConstraint(item);
                }
                else
                {
                    ExchangeOptionViewModel.SetConstraint(item);
                }
            }

            // An invalid search pattern element leaves the target pattern elements as they are.
            // For any other ResultMode the switch changes nothing.
            if (SearchPatternElementOptionViewModel.IsValidPatternElement)
            {
                switch (ResultMode)
                {
                    case WorkingMode.Search:
                        ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel;
                        break;

                    case WorkingMode.Exchange:
                        ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel;
                        break;
                }
            }
        }

        /// <summary>
        /// Every constraint passed in must have a non-null SelectedCategoryViewModel, which both
        /// callers ensure by filtering first. A null SelectedItem is passed through as a null
        /// value. Order and duplicates are kept.
        /// </summary>
        internal static List<KeyValuePair<DrawingAttributeKind, object>> GetDrawingAttributeKeyValuePairs(IEnumerable<SearchOrReplaceConstraintViewModel> selectedSearchConstraints)
        {
            List<KeyValuePair<DrawingAttributeKind, object>> attributeValue = new List<KeyValuePair<DrawingAttributeKind, object>>();

            foreach (var constraint in selectedSearchConstraints)
            {
                var key = constraint.SelectedCategoryViewModel.DrawingAttribute;
                var value = constraint.SelectedItem;

                attributeValue.Add(new KeyValuePair<DrawingAttributeKind, object>(key, value));
            }

            return attributeValue;
        }

        /// <summary>
        /// Only FormBorderColor and FormMark values are rewritten: a table view model becomes its
        /// DataItem, and a remove marker becomes a fresh IDrawingAttributeDelete. A table
        /// reference, and any other kind or value type, is returned unchanged.
        /// </summary>
        internal static KeyValuePair<DrawingAttributeKind, object> GetCheckedDrawingAttributeKeyValuePair(KeyValuePair<DrawingAttributeKind, object> valueToCheck)
        {
            var key = valueToCheck.Key;

            switch (key)
            {
                case DrawingAttributeKind.FormBorderColor:
                    // The view-model test comes first, so a value matching both this and the
                    // reference interface is unwrapped rather than passed through.
                    if (valueToCheck.Value is ITableItemFormBorderColorViewModel formBorderColorItem)
                    {
                        return new KeyValuePair<DrawingAttributeKind, object>(valueToCheck.Key, formBorderColorItem.DataItem);
                    }
                    else if (valueToCheck.Value is ITableItemRefFormBorderColor)
                    {
                        return valueToCheck;
                    }
                    else if (valueToCheck.Value is RemoveSearchAndReplaceItemViewModel)
                    {
                        return new KeyValuePair<DrawingAttributeKind, object>(valueToCheck.Key, DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }

                    // Reaching the break means the value matched none of the known types, so it
                    // falls through to the unchanged return.
                    break;

                case DrawingAttributeKind.FormMark:
                    if (valueToCheck.Value is ITableItemFormMarksViewModel formMarksItem)
                    {
                        return new KeyValuePair<DrawingAttributeKind, object>(valueToCheck.Key, formMarksItem.DataItem);
                    }
                    else if (valueToCheck.Value is ITableItemRefFormMarks)
                    {
                        return valueToCheck;
                    }
                    else if (valueToCheck.Value is RemoveSearchAndReplaceItemViewModel)
                    {
                        return new KeyValuePair<DrawingAttributeKind, object>(valueToCheck.Key, DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }

                    break;
            }

            return valueToCheck;
        }

        private void OnExchangeAllResultsCommandExecute()
        {
            // Nothing is replaced when any exchange check fails; the check has then already shown
            // its message box.
            if (CheckForValidExchangeOperations())
            {
                // The replacement and the search-count refresh share one transaction.
                using (new TransactionUnit(TransactionId.SearchAndReplace_Replace_All))
                {
                    SearchAndReplaceBusiness.ReplaceAll();
                    UpdateSearchResultCount();
                }
                // The exchange count is refreshed only after the transaction has been disposed.
                UpdateExchangeResultCount();
            }
        }

        /// <summary>
        /// Checks whether the given exchange can be executed
        /// </summary>
        private bool CheckForValidExchangeOperations()
        {
            // Pattern Element exchanges make no issues
            if (IsPatternElementReplaceExchange && IsPatternElementSearch)
            {
                // When both sides use pattern elements, the invert, multi-selection and attribute
                // checks are skipped entirely.
                return true;
            }

            string messageString = string.Empty;

            // All three checks always run, without stopping at the first failure, so one message
            // box can list every problem together.
            bool invalidExchange = CheckInvertForExchange();
            bool invalidMultiSelection = CheckMultiSelectionForExchange();
            bool invalidErrorAttribute = CheckAttributeErrorForExchange();

            if (invalidExchange)
            {
                messageString += Translation["SearchAndReplace_Message_NoInvertPossible"].ToString();

                // A line break is added only when a later message will follow, so the text never
                // ends in a break. With invert and attribute errors but no multi-selection, it
                // reads NoInvert, newline, NoDifferentAssignments.
                if (invalidMultiSelection || invalidErrorAttribute)
                {
                    messageString += Environment.NewLine;
                }
            }

            if (invalidMultiSelection)
            {
                messageString += Translation["SearchAndReplace_Message_NoMultiSelectPossible"].ToString();

                if (invalidErrorAttribute)
                {
                    messageString += Environment.NewLine;
                }
            }

            if (invalidErrorAttribute)
            {
                messageString += Translation["SearchAndReplace_Message_NoDifferentAssignmentsPossible"].ToString();
            }

            if (messageString != string.Empty)
            {
                PhxMessageBox.Show(messageString);
            }

            // True only when no check added a message; the message box has already been shown
            // before false is returned.
            return messageString == string.Empty;
        }

        /// <summary>
        /// Checks whether the results of the exchange can be seen as valid replace constraint combination
        /// <para/>
        /// To make logical sense, every attribute has an invalid combination with different other attributes. For example state attribute Start of a module can not appear with a module of the latch needle
        /// <para/>
        /// Through using the business function, which checks whether a drawing attribute is valid for given drawing attributes to check, every combination that might be wrong is checked
        /// <para/>
        /// To counter logical mistakes, the exchange operations should be inhibited on such inputs
        /// </summary>
        /// <returns>True if the combination is valid, else false</returns>
        private bool CheckForValidReplaceConstraintCombination()
        {
            // Validates the result-side constraints. When the replace pattern element tab is
            // selected, only the chosen pattern element is checked instead.
            var constraints = ResultOptionViewModel.NeedleDataConstraints.Concat(ResultOptionViewModel.ControlDataConstraints);
            var allConstraints = constraints.ToList().Where(itm => itm.SelectedCategoryViewModel != null);

            List<KeyValuePair<DrawingAttributeKind, object>> attributeValue = new List<KeyValuePair<DrawingAttributeKind, object>>();
            bool invalidCombination;

            // Make the following check for the pattern element replacing option
            if (IsReplacePatternElementTabSelected)
            {
                // the pattern element tab is the active tab

                if (ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel.Key.Key != Key16.Empty.Key)
                {
                    // Only a selected pattern element whose key differs from Key16.Empty is
                    // wrapped as a PatternElement attribute; otherwise the list stays empty for
                    // the validator.
                    var replaceConstraintPatternElement = DependencyInjectionFactory.GetInstance<IDrawingAttributePatternElement>();
                    replaceConstraintPatternElement.SourcePatternElementData = ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel.PatternElementData;

                    attributeValue.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.PatternElement, replaceConstraintPatternElement));
                }
            }
            else
            {
                // a result table cell is active
                attributeValue.AddRange(GetDrawingAttributeKeyValuePairs(allConstraints));
            }

            // Only the out flag is used here. The call still prunes the local attributeValue list
            // and shows the notification dialog when the combination is invalid.
            GetValidDrawingAttributesToReplace(attributeValue, out invalidCombination);

            return !invalidCombination;
        }

        /// <summary>
        /// Checks whether invert is used for the exchange
        /// </summary>
        /// <returns>True if this search is with invert, else false</returns>
        private bool CheckInvertForExchange()
        {
            // A check to see if invert is set for search or exchange. No exchange can be done for invert options
            if (SearchOptionViewModel.NeedleDataConstraints.FirstOrDefault(x => x.IsInvert) != null ||
                SearchOptionViewModel.ControlDataConstraints.FirstOrDefault(x => x.IsInvert) != null)
            {
                // Only the search-side constraints are checked for invert; exchange-side
                // constraints are not looked at.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check whether an search exchange use a multi selection which is not valid for an exchange
        /// </summary>
        /// <returns>True if this search exchange uses a multi selection, else false</returns>
        private bool CheckMultiSelectionForExchange()
        {
            // A check for multiple selections on exchange more than one in a collection is not permitted
            if (SearchOptionViewModel.NeedleDataConstraints.Count > 1 ||
                SearchOptionViewModel.ControlDataConstraints.Count > 1 ||
                ExchangeOptionViewModel.NeedleDataConstraints.Count > 1 ||
                ExchangeOptionViewModel.ControlDataConstraints.Count > 1)
            {
                // More than one constraint in any of the four lists counts as a multi selection.
                return true;
            }

            // Double check if a needle constraint for search and also for exchange are defined, that this combination is present not with mutliple selection PAT-21462
            if (SearchOptionViewModel.NeedleDataConstraints.Count == 1 &&
                SearchOptionViewModel.ControlDataConstraints.Count == 1 &&
                ExchangeOptionViewModel.NeedleDataConstraints.Count == 1 &&
                ExchangeOptionViewModel.ControlDataConstraints.Count == 1 &&
                SearchOptionViewModel.NeedleDataConstraints.First().SelectedItem != null &&
                SearchOptionViewModel.ControlDataConstraints.First().SelectedItem != null &&
                ExchangeOptionViewModel.NeedleDataConstraints.First().SelectedItem != null &&
                ExchangeOptionViewModel.ControlDataConstraints.First().SelectedItem != null)
            {
                // Exactly one constraint in each of the four lists, all four with a selected
                // value, also counts as a multi selection. If any one of them has no value, the
                // result is false.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks whether an exchange uses a different drawing attribute on the search side (left side) than on the exchange side (right side)
        /// </summary>
        /// <returns>True if an different drawing attribute is used, else false</returns>
        private bool CheckAttributeErrorForExchange()
        {
            // The needle comparison runs first, and the control comparison runs only if the needle
            // one passed.
            bool invalidErrorAttribute = false;

            // A check of differing types needle to needle search to exchange
            if (SearchOptionViewModel.NeedleDataConstraints.Any())
            {
                if (!ExchangeOptionViewModel.NeedleDataConstraints.Any())
                {
                    invalidErrorAttribute = true;
                }
                else
                {
                    // Only the first constraint on each side is compared. A missing category gives
                    // null, so two uncategorized constraints compare equal and count as matching.
                    var retastPattern = SearchOptionViewModel.NeedleDataConstraints.First().SelectedCategoryViewModel?.DrawingAttribute;

                    var tupTestPat = ExchangeOptionViewModel.NeedleDataConstraints.First().SelectedCategoryViewModel?.DrawingAttribute;
                    // For example, a FormMark search needle against a FormBorderColor exchange
                    // needle sets the error.
                    invalidErrorAttribute = retastPattern != tupTestPat;
                }
            }

            // A check of differing types control link data to control link data search to exchange
            if (!invalidErrorAttribute && SearchOptionViewModel.ControlDataConstraints.Any())
            {
                if (!ExchangeOptionViewModel.ControlDataConstraints.Any())
                {
                    invalidErrorAttribute = true;
                }
                else
                {
                    var retastPattern = SearchOptionViewModel.ControlDataConstraints.First().SelectedCategoryViewModel?.DrawingAttribute;

                    var tupTestPat = ExchangeOptionViewModel.ControlDataConstraints.First().SelectedCategoryViewModel?.DrawingAttribute;
                    invalidErrorAttribute = retastPattern != tupTestPat;
                }
            }

            // A check of the differing types for pattern element and needle or controls on the left and right side
            if ((!IsPatternElementSearch && IsPatternElementReplaceExchange) ||
                (IsPatternElementSearch && !IsPatternElementReplaceExchange))
            {
                // Pattern element use that differs between the two sides sets the error even when
                // both constraint comparisons passed.
                invalidErrorAttribute = true;
            }

            return invalidErrorAttribute;
        }

        private void OnSelectSearchHitsCommandExecute()
        {
            using (new TransactionUnit(TransactionId.SearchAndReplace_Select_Search_Hits))
            {
                // AddSearchSelectionAdditive is handed to the business call, all within its own
                // undoable transaction.
                SearchAndReplaceBusiness.SetSearchHitsToSelection(AddSearchSelectionAdditive);
            }
        }

        private void OnUnProtectSearchHitsCommandExecute()
        {
            using (new TransactionUnit(TransactionId.SearchAndReplace_Exclude_Search_Hits))
            {
                SearchAndReplaceBusiness.UnProtectSearchHits();
            }
        }

        private void OnProtectSearchHitsCommandExecute()
        {
            using (new TransactionUnit(TransactionId.SearchAndReplace_Include_Search_Hits))
            {
                SearchAndReplaceBusiness.ProtectSearchHits();
            }
        }

        private void OnMoveToFirstHitCommandExecute()
        {
            // False selects MoveToFirstHit in MoveToHit.
            MoveToHit(false);
        }

        private void OnMoveToNextHitCommandExecute()
        {
            MoveToHit(true);
        }

        private void MoveToHit(bool toNextHit)
        {
            // When no hit is found, the no-hit message is shown, but the view is still moved and
            // the control columns are still shown afterwards.
            if (!(toNextHit ? SearchAndReplaceBusiness.MoveToNextHit(true) : SearchAndReplaceBusiness.MoveToFirstHit()))
            {
                ShowNoHitMessage();
            }
            MoveToSearchHit();
            ShowControlColumnsInViews(true);
        }

        private void OnRemoveAllResultConstraintCommandExecute()
        {
            // Both the result side and the exchange side are reset. Each one clears its
            // constraints, drops its temporary pattern element, and then falls back to its default
            // pattern element.
            ResultOptionViewModel.ResetSearchConstraint();
            ReplacePatternElementOptionViewModel.ResetTemporaryPatternElement();
            ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = ReplacePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;

            ExchangeOptionViewModel.ResetSearchConstraint();
            ExchangePatternElementOptionViewModel.ResetTemporaryPatternElement();
            ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = ExchangePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
        }

        private bool OnRemoveAllConstraintsCommandCanExecute(object obj)
        {
            // The command parameter is ignored; whether the command can run depends only on the
            // trash icon's visibility.
            return IsTrashIconVisible;
        }

        public bool IsTrashIconVisible
        {
            get => isTrashIconVisible;
            set
            {
                // Setting the same value returns early, so no PropertyChanged notification is
                // raised.
                if (value == isTrashIconVisible) { return; }
                isTrashIconVisible = value;
                OnPropertyChanged(() => IsTrashIconVisible);
            }
        }
    }
}
