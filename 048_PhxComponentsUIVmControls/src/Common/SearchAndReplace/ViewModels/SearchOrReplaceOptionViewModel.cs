/*
 * Keeps one side of a search-or-replace setup as two observable lists of constraint rows, one for
 * needle data and one for control data, each row choosing from a shared pool of categories. The
 * constructor copies the given categories into a fixed full set and a mutable pool, hooks both row
 * lists so any add, remove or clear recomputes HasConstraintsCached, and seeds one empty row per
 * list. HideCategory and ShowCategory shrink and grow the pool, SetConstraint fills or reuses
 * rows, and ResetSearchConstraint returns to one empty row per list.
 * AddSearchConstraintControlData passes a filled control-data row to the parent's business object.
 * After Cleanup the category fields are null.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Mutable pool of categories offered to rows; starts as a copy of the constructor list, is
        /// passed to every new row, loses entries in HideCategory and gains them in ShowCategory
        /// and ResetSearchConstraint.
        /// </summary>
        private IList<SearchOrReplaceCategoryViewModel> availableCategories;

        private bool isUpdateInProgress;

        private IList<SearchOrReplaceCategoryViewModel> removedCategories;

        private readonly List<DrawingAttributeKind> hiddenDrawingAttributeKindsInTechnic = [/* other version: DrawingAttributeKind.BreakKeyStitches, DrawingAttributeKind.ForeignNeedleIndicator, DrawingAttributeKind.SubSystemIndicator, DrawingAttributeKind.Gauge */];

        private readonly List<DrawingAttributeKind> hiddenDrawingAttributeKindsInRasterformPatternElement = [/* other version: DrawingAttributeKind.SubSystemIndicator, DrawingAttributeKind.FillStitchAmount, DrawingAttributeKind.NeedlingLineIndication, DrawingAttributeKind.FillStitchLineIndication, DrawingAttributeKind.FillStitchLineSpecifiedIndication, DrawingAttributeKind.RepeatPositionSelectionAmount */];

        /// <summary>
        /// Backing field for HasConstraintsCached; written through the property so a change raises
        /// a notification.
        /// </summary>
        private bool hasConstraintsCached;

        /// <summary>
        /// The order matters: the category lists are built before SyncAvailableCategories runs, and
        /// both CollectionChanged handlers are attached before the two AddConstraint calls, so
        /// seeding the rows already recomputes the cached flag. Example: with categories A and B,
        /// AllCategories and the pool both hold A and B, and each row list holds one empty row.
        /// </summary>
        public SearchOrReplaceOptionViewModel(SearchAndReplaceViewModel parentViewModel, IList<SearchOrReplaceCategoryViewModel> searchAndReplaceCategories, bool isSearchOption, bool isExchange)
        {
            this.ParentViewModel = parentViewModel;
            this.IsSearchOption = isSearchOption;
            this.IsExchange = isExchange;
            this.AddNeedleConstraintCommand = new ActionCommand(this.OnAddNeedleConstraintCommandExecute);
            this.AddControlConstraintCommand = new ActionCommand(this.OnAddControlConstraintCommandExecute);
            this.DeleteConstraintCommand = new ActionCommand<SearchOrReplaceConstraintViewModel>(this.OnRemoveConstraintCommandExecute, this.OnDeleteConstraintCommandCanExecute);
            this.MoveConstraintCommand = new ActionCommand<SearchOrReplaceConstraintViewModel>(this.OnMoveConstraintCommandExecute, OnMoveConstraintCanExecuteCommand);
            // ReadOnlyCollection wraps the caller's list rather than copying it, while the pool
            // below is a separate List, so HideCategory never takes anything out of AllCategories
            // and ShowCategory can always find a hidden category here.
            this.AllCategories = new ReadOnlyCollection<SearchOrReplaceCategoryViewModel>(searchAndReplaceCategories);
            this.availableCategories = new List<SearchOrReplaceCategoryViewModel>(searchAndReplaceCategories);
            this.removedCategories = new List<SearchOrReplaceCategoryViewModel>();
            this.NeedleDataConstraints = new ObservableCollection<SearchOrReplaceConstraintViewModel>();
            this.ControlDataConstraints = new ObservableCollection<SearchOrReplaceConstraintViewModel>();
            this.ControlDataConstraints.CollectionChanged += this.ControlDataConstraintsOnCollectionChanged;
            this.NeedleDataConstraints.CollectionChanged += this.NeedleDataConstraintsOnCollectionChanged;
            this.SyncAvailableCategories();
            this.AddConstraint(true);
            this.AddConstraint(false);
        }

        /// <summary>
        /// Recomputes only when rows are added, removed or cleared; a selection made inside an
        /// existing row raises no CollectionChanged here.
        /// </summary>
        private void ControlDataConstraintsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHasConstraints();
        }

        private void NeedleDataConstraintsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHasConstraints();
        }

        private void UpdateHasConstraints()
        {
            HasConstraintsCached = this.GetHasAnyValueConstraintItems();
        }

        public ActionCommand AddControlConstraintCommand { get; }

        public ActionCommand AddNeedleConstraintCommand { get; }

        public ReadOnlyCollection<SearchOrReplaceCategoryViewModel> AllCategories { get; private set; }

        public ObservableCollection<SearchOrReplaceConstraintViewModel> ControlDataConstraints { get; }

        public ActionCommand<SearchOrReplaceConstraintViewModel> DeleteConstraintCommand { get; }

        public bool ShowDeleteConstraint { get; set; }

        public bool ShowDeleteControlDataConstraint { get; set; }

        /// <summary>
        /// Evaluated on every read and counts a row only when it has a SelectedItem, so a row with
        /// just a category chosen does not count.
        /// </summary>
        public bool HasConstraints
        {
            get
            {
                return (this.NeedleDataConstraints.Any((constraint) => constraint.SelectedItem != null) || this.ControlDataConstraints.Any((constraint) => constraint.SelectedItem != null));
            }
        }
        /// <summary>
        /// used for performance
        /// </summary>
        public bool HasConstraintsCached
        {
            get
            {
                return this.hasConstraintsCached;
            }
            set
            {
                // The equality guard means a notification is raised only when the flag really
                // flips.
                if (value == this.hasConstraintsCached) return;
                this.hasConstraintsCached = value;
                this.OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// for performance reasons, the performance of Phx.Components.UI.VmControls.StitchPatternEditor.ViewModel.StitchParameterEditorViewModel.CombinedBindingDirtyFlagItems
        /// is bad, because Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.SearchOrReplaceOptionViewModel.HasConstraints is checked very often
        /// also a problem it looks like that the properties are getting reselected and reapplied somewhere, which results that the value is automatically pushed down
        /// the value itself is already needed with the locked flag.
        /// </summary>
        public bool GetHasAnyValueConstraintItems()
        {
            // Unlike HasConstraints, a row counts here if it has either an item or a category.
            // Example: one needle row with a category and no item gives true here but false from
            // HasConstraints.
            return (NeedleDataConstraints.Any(constraint => constraint.SelectedItem != null || constraint.SelectedCategoryViewModel != null)
                  || ControlDataConstraints.Any(constraint => constraint.SelectedItem != null || constraint.SelectedCategoryViewModel != null));
        }

        public bool IsSearchOption { get; }

        public bool IsExchange { get; }

        public ActionCommand<SearchOrReplaceConstraintViewModel> MoveConstraintCommand { get; }

        public ObservableCollection<SearchOrReplaceConstraintViewModel> NeedleDataConstraints { get; }

        public SearchAndReplaceViewModel ParentViewModel { get; }

        public void Cleanup()
        {
            // Rows are cleaned and cleared while the handlers are still attached, so each Clear
            // raises CollectionChanged and resets the cached flag to false before the handlers are
            // detached. A second call finds empty row lists and null category fields and does
            // nothing more.
            this.NeedleDataConstraints.ForEach(itm => itm.Cleanup());
            this.NeedleDataConstraints.Clear();
            this.ControlDataConstraints.ForEach(itm => itm.Cleanup());
            this.ControlDataConstraints.Clear();
            this.ControlDataConstraints.CollectionChanged -= ControlDataConstraintsOnCollectionChanged;
            this.NeedleDataConstraints.CollectionChanged -= NeedleDataConstraintsOnCollectionChanged;
            this.AllCategories?.ForEach(itm => itm.Cleanup());
            this.AllCategories = null;
            this.availableCategories?.Clear();
            this.availableCategories = null;
            this.removedCategories?.Clear();
            this.removedCategories = null;
        }

        /// <summary>
        /// Requires Cleanup not to have run, since the row lists are used without a null check.
        /// </summary>
        public void HideCategory(DrawingAttributeKind drawingAttributeKind)
        {
            var controlDataConstraints = this.ControlDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttributeKind);
            var needleDataConstraints = this.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttributeKind);
            // ToList takes a snapshot first, because removing rows while the lazy Where query
            // still enumerates the ObservableCollection would throw. Union also drops any row
            // found twice.
            var allToRemove = controlDataConstraints.Union(needleDataConstraints).ToList();
            foreach(var constraint in allToRemove)
            {
                this.OnRemoveConstraintCommandExecute(constraint);
            }
            // Removing the category from each row's own AvailableCategories, not just from the
            // pool, keeps existing rows from offering it. If the pool is null or empty, the
            // matching rows are still removed above but no sync runs.
            if(this.availableCategories != null && availableCategories.Any())
            {
                var categoryToHide = this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttributeKind);
                if(categoryToHide != null)
                {
                    this.ControlDataConstraints.ForEach(itm => itm.AvailableCategories.Remove(categoryToHide));
                    this.NeedleDataConstraints.ForEach(itm => itm.AvailableCategories.Remove(categoryToHide));
                    this.availableCategories.Remove(categoryToHide);
                }
                this.SyncAvailableCategories();
            }
        }

        /// <summary>
        /// Forwards the change to every row and category, then raises a change for all properties
        /// so bindings re-read translated text.
        /// </summary>
        public void OnLanguageChanged()
        {
            this.NeedleDataConstraints?.ForEach(itm => itm.OnLanguageChanged());
            this.ControlDataConstraints?.ForEach(itm => itm.OnLanguageChanged());
            this.AllCategories?.ForEach(itm => itm.OnLanguageChanged());
            OnAllPropertiesChanged();
        }

        /// <summary>
        /// Every row in both lists is cleared and then discarded, and one fresh empty row per list
        /// is created afterwards.
        /// </summary>
        public void ResetSearchConstraint()
        {
            foreach(var constraint in this.NeedleDataConstraints.Concat(this.ControlDataConstraints))
            {
                if(constraint.SelectedCategoryViewModel != null)
                {
                    // Only categories that do not support multiple use and are not
                    // ControlAndNeedleData are put back into the pool here; the others are left as
                    // they are.
                    if(!constraint.SelectedCategoryViewModel.DoSupportMultiusage && constraint.SelectedCategoryViewModel.CriteriaType != CriteriaType.ControlAndNeedleData)
                    {
                        this.availableCategories.Add(constraint.SelectedCategoryViewModel);
                    }

                    // For knitting-element categories whose Repository is a selector controller,
                    // the selector's KeyOrId is cleared so it no longer shows the old element.
                    if(constraint.SelectedCategoryViewModel.IsKnittingElement)
                    {
                        SearchAndReplaceKnittingElementSelectorController elementSelectorController = constraint.SelectedCategoryViewModel.Repository as SearchAndReplaceKnittingElementSelectorController;
                        if(elementSelectorController != null)
                        {
                            elementSelectorController.ViewModel.KeyOrId = null;
                        }
                    }

                    if(false /* other version: (constraint.SelectedCategoryViewModel.NeedleDataKind ?? 0) == NeedleDataKind.StepMark */)
                    {
                        StepMarkViewModel stepMark = constraint.SelectedCategoryViewModel.Repository as StepMarkViewModel;
                        if(stepMark != null)
                        {
                            foreach(StepMarkItemViewModel item in stepMark.InternalItems)
                            {
                                item.KnittingActionSelectorHelper?.SetKeyOrId(null);
                            }
                        }
                    }
                }

                // The row's item and category are cleared before the lists are emptied, so
                // anything still holding the row sees no selection.
                constraint.SelectedItem = null;
                constraint.SelectedCategoryViewModel = null;
            }
            // Clear raises CollectionChanged, so the cached flag is recomputed before the two new
            // empty rows are added.
            this.NeedleDataConstraints.Clear();
            this.ControlDataConstraints.Clear();
            this.AddConstraint(true);
            this.AddConstraint(false);
        }

        /// <summary>
        /// Copies a source row's category, item and invert flag into this option. The source must
        /// have a SelectedCategoryViewModel, or the lookup below throws.
        /// </summary>
        public void SetConstraint(SearchOrReplaceConstraintViewModel constraint)
        {
            // Matches by DrawingAttribute only. A hit means the category is still in the pool; a
            // miss is handled in the else branch by updating a row that already uses it.
            SearchOrReplaceCategoryViewModel category = this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == constraint.SelectedCategoryViewModel.DrawingAttribute);
            if(category != null)
            {
                SearchOrReplaceConstraintViewModel availableConstraint;
                // Picks the first empty row: ControlData goes to the control list,
                // ControlAndNeedleData follows the source's IsNeedleData, and every other criteria
                // type goes to the needle list.
                if(constraint.SelectedCategoryViewModel.CriteriaType == CriteriaType.ControlData)
                {
                    availableConstraint = this.ControlDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel == null);
                }
                else if(constraint.SelectedCategoryViewModel.CriteriaType == CriteriaType.ControlAndNeedleData)
                {
                    availableConstraint = (constraint.IsNeedleData) ? this.NeedleDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel == null) : this.ControlDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel == null);
                }
                else
                {
                    availableConstraint = this.NeedleDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel == null);
                }
                // With no empty row in the chosen list, a new row is made, but its list follows
                // the source's IsNeedleData, not the criteria type. Example: a ControlData source
                // with IsNeedleData true and no empty control row gets a new row in
                // NeedleDataConstraints.
                if(availableConstraint == null)
                {
                    availableConstraint = new SearchOrReplaceConstraintViewModel(this, this.availableCategories){ IsNeedleData = constraint.IsNeedleData };
                    if(availableConstraint.IsNeedleData)
                    {
                        this.NeedleDataConstraints.Add(availableConstraint);
                    }
                    else
                    {
                        this.ControlDataConstraints.Add(availableConstraint);
                    }
                }
                ApplyConstraintValues(availableConstraint, category, constraint.SelectedItem, constraint.IsInvert);
                this.SyncItemToList(availableConstraint);
            }
            else
            {
                //there exist some cases where the kind of is the same in the needle / and control data area
                //this is e.g the langepalswitch
                if(false /* other version: constraint.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.ForeignNeedleIndicator */)
                {
                    //needle data should have more priority..
                    var existingConstraint = this.NeedleDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == constraint.SelectedCategoryViewModel.DrawingAttribute);

                    if(existingConstraint != null)
                    {
                        ApplyConstraintValues(existingConstraint, existingConstraint.SelectedCategoryViewModel, constraint.SelectedItem, constraint.IsInvert);
                    }
                }
                else{
                    // Searches control rows first, then needle rows, for one already using this
                    // attribute. If neither has one, the call does nothing.
                    var existingConstraint = this.ControlDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == constraint.SelectedCategoryViewModel.DrawingAttribute) 
                                             ?? this.NeedleDataConstraints.FirstOrDefault(itm => itm.SelectedCategoryViewModel != null && itm.SelectedCategoryViewModel.DrawingAttribute == constraint.SelectedCategoryViewModel.DrawingAttribute);

                    if(existingConstraint != null)
                    {
                        ApplyConstraintValues(existingConstraint, existingConstraint.SelectedCategoryViewModel, constraint.SelectedItem, constraint.IsInvert);

                        //when entering this method multiple times, an entry found in one bin may belong to the other one,
                        //therefore we check if the requested value type is given and move the entry if not
                        if(constraint.IsNeedleData != existingConstraint.IsNeedleData)
                        {
                            this.OnMoveConstraintCommandExecute(existingConstraint);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The three steps run in order: make sure a row exists for the attribute, select the value
        /// in it, then remove rows that were not set. YarnCarrierPresetType.Undefined is passed to
        /// the first and last steps.
        /// </summary>
        public void SetConstraint(CriteriaType criteria, DrawingAttributeKind drawingAttribute, object value)
        {
            this.CreateConstraintIfNotExists(criteria, drawingAttribute, YarnCarrierPresetType.Undefined);
            this.SelectItem(drawingAttribute, value);
            RemoveConstraintWhichAreNotSet(criteria, drawingAttribute, YarnCarrierPresetType.Undefined);
        }

        public void ShowCategory(DrawingAttributeKind drawingAttributeKind)
        {
            // Looks in AllCategories rather than the pool, so a category taken out by HideCategory
            // can still be found.
            var categoryToShow = this.AllCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttributeKind);
            if(categoryToShow != null)
            {
                // Each row gets the category only if it is missing, and the pool likewise, so
                // repeated calls add no duplicates. SyncAvailableCategories runs even when no
                // category matches.
                this.ControlDataConstraints.Where(itm => !itm.AvailableCategories.Contains(categoryToShow)).ForEach(itm => itm.AvailableCategories.Add(categoryToShow));
                this.NeedleDataConstraints.Where(itm => !itm.AvailableCategories.Contains(categoryToShow)).ForEach(itm => itm.AvailableCategories.Add(categoryToShow));
                if(!this.availableCategories.Contains(categoryToShow))
                {
                    this.availableCategories.Add(categoryToShow);
                }
            }
            this.SyncAvailableCategories();
        }

        /// <summary>
        /// SyncItemToList runs before the row joins its list, so the row is already synced when
        /// CollectionChanged fires. The returned row is ignored by the constructor and
        /// ResetSearchConstraint.
        /// </summary>
        private SearchOrReplaceConstraintViewModel AddConstraint(bool isNeedleData)
        {
            SearchOrReplaceConstraintViewModel newConstraint = new SearchOrReplaceConstraintViewModel(this, this.availableCategories){ IsNeedleData = isNeedleData };
            this.SyncItemToList(newConstraint);
            if(isNeedleData)
            {
                this.NeedleDataConstraints.Add(newConstraint);
            }
            else
            {
                this.ControlDataConstraints.Add(newConstraint);
            }
            return newConstraint;
        }

        /// <summary>
        /// Requires the row to have a category. Its DrawingAttribute gives the ControlDataKind,
        /// SelectedItem is turned into a control-data item, and a
        /// RemoveSearchAndReplaceItemViewModel selection marks the entry as a removal.
        /// </summary>
        private void AddSearchConstraintControlData(SearchOrReplaceConstraintViewModel constraint)
        {
            var isInvert = constraint.IsInvert;
            ControlDataKind controldatakind = SearchOrReplaceCategoryViewModel.GetControlDataKind(constraint.SelectedCategoryViewModel.DrawingAttribute);
            IControlDataBase controlDataItem = this.GetControlDataFromValue(controldatakind, constraint.SelectedItem);
            bool isRemove = constraint.SelectedItem is RemoveSearchAndReplaceItemViewModel;
            // IsSearchOption is checked before IsExchange, so when both are set the search call
            // wins. Only the search call receives the invert flag; exchange is used when only
            // IsExchange is set, and replace when neither is.
            if(this.IsSearchOption)
            {
                this.ParentViewModel.SearchAndReplaceBusiness.AddSearchConstraintControlDataItem(controldatakind, controlDataItem, isInvert, isRemove);
            }
            else if(this.IsExchange)
            {
                this.ParentViewModel.SearchAndReplaceBusiness.AddExchangeConstraintControlDataItem(controldatakind, controlDataItem, isRemove);
            }
            else
            {
                this.ParentViewModel.SearchAndReplaceBusiness.AddReplaceConstraintControlDataItem(controldatakind, controlDataItem, isRemove);
            }
            // HasConstraints has no stored value, so a change is raised by name to make bindings
            // read it again.
            this.OnPropertyChanged(() => this.HasConstraints);
        }
    }
}
