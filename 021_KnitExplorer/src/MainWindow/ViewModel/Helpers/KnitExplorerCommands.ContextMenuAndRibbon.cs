/*
 * Supplies the execute and can-execute handlers behind the explorer's shape, knitting element,
 * context menu, ribbon and details commands, plus two small types that back checkable ribbon
 * buttons. Most handlers read or change state on the shared providerViewModel (active directory,
 * search results, selection, navigation, stored defaults) or on mainWindowViewModel's tool
 * windows. The shape handlers open a modal dialog on the main window, build a shape collection
 * only when it closes with OK, add the result to the active directory, and call Cleanup on the
 * dialog whichever way it was closed. The toggle types pair a function that computes a new boolean
 * with a callback that stores it as the button's checked state.
 */
using Phx;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.Repository;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Shape.NewGradingShape;
using Phx.Components.UI.Dialogs.Shape.NewLineShape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Extensions;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels;
using KnitExplorer.RepositoryProviderViewModels.Items;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static Phx.Components.UI.BasicControls.ActionCommands.ActionRibbonCommand;

namespace KnitExplorer.MainWindow.ViewModel.Helpers
{
    public partial class KnitExplorerCommands : BindingBase
    {
        #region Commands for shape

        /// <summary>
        /// Builds a line shape either from an image or from the dialog's input type, unit and
        /// widening settings, then names, describes, creates and files it in the active directory.
        /// </summary>
        private void OnCreateLineShapeCommandExecute()
        {
            var shapeDialog = DependencyInjectionFactory.GetInstance<INewLineShapeDialog>();
            shapeDialog.Topmost = true;
            // Init gets null here, so the dialog starts with no existing shape data.
            shapeDialog.Init(null);
            shapeDialog.DoModal(System.Windows.Application.Current.MainWindow);

            if (shapeDialog.ExitState == DialogExitState.OK)
            {
                var service = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                IShapeCollectionViewModel newLineShapeViewData;
                // The image path sets up a complete new collection by hand: default options,
                // templates, parameter table data from the selected fully fashioned setup
                // template, and one size, before the image is converted into the shape.
                if (shapeDialog.IsCreateShapeFromImage)
                {
                    IShapeCollection bridge = DependencyInjectionFactory.GetInstance<IShapeCollection>();
                    // Placeholder name built from a running counter, for example "Noname" plus the
                    // next number; it is overwritten by shapeDialog.ProjectName once either branch
                    // is done.
                    bridge.MetaData.Name = "Noname" + InterProcessData.GetIncreasedNextShapeNumber();
                    var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                    service.LoadDefaultOptions(bridge);
                    templateManager.LoadTemplates(bridge);
                    DependencyInjectionFactory.GetInstance<IUserTemplates>().LoadParameterTableData(bridge.PatternProject, InterProcessData.GetSelectedSetupTemplateFileFullyFashion(), false);
                    var newSizeParameter = new NewShapeSizeParameter { Name = "M" };

                    // Gives the collection its single size "M" with SortIndex 1; the First() call
                    // below takes the first entry of the view model's size collection and throws
                    // if that collection is empty.
                    bridge.CreateShapeSize(newSizeParameter.Name).SortIndex = 1;

                    newLineShapeViewData = Phx.Components.ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(bridge.PatternProject).ShapeCollectionViewModel;
                    IShapeSizeDataViewModel sizedata = newLineShapeViewData.ShapeSizeCollection.First();
                    ICreateSingleShapeFromImage shapeService = DependencyInjectionFactory.GetInstance<ICreateSingleShapeFromImage>();

                    // Outside manual mode the image is loaded from ImageFilePath; in manual mode
                    // the dialog's bitmap, shape name and outside colours are passed, together
                    // with the size's own collection view model.
                    if (!shapeDialog.IsManualMode)
                        shapeService.CreateSingleShape(shapeDialog.ImageFilePath, shapeDialog.SelectedInputType, newLineShapeViewData, sizedata);
                    else
                        shapeService.CreateSingleShape(shapeDialog.Bitmap, shapeDialog.LineShapeName, shapeDialog.SelectedInputType,
                            sizedata.ShapeCollectionViewModel, sizedata, shapeDialog.ColorsForOutsideShape);

                }
                else
                {
                    // A checked IsFirstWiden maps to Horizontal and an unchecked one to Vertical
                    // stepping for the first widening after the start.
                    FirstWideningAfterStartSteppingLogic firstWidening = shapeDialog.IsFirstWiden ? FirstWideningAfterStartSteppingLogic.Horizontal : FirstWideningAfterStartSteppingLogic.Vertical;

                    newLineShapeViewData = service.CreateNewLineShape(shapeDialog.SelectedInputType, shapeDialog.SelectedUnit, firstWidening, true);
                }

                // Both branches end here, so the dialog's comment and project name win over any
                // values set while the collection was built.
                newLineShapeViewData.ShapeCollection.MetaData.Description = shapeDialog.Comment;
                newLineShapeViewData.ShapeCollection.MetaData.Name = shapeDialog.ProjectName;
                newLineShapeViewData.ShapeCollection.CreateShape();

                providerViewModel.ActiveDirectory.AddLineShape(newLineShapeViewData.ShapeCollection);
            }
            // Runs for OK and for cancel alike, so the dialog is cleaned up even when nothing was
            // created.
            shapeDialog.Cleanup();
        }

        /// <summary>
        /// Opens the grading shape dialog on a fresh IShapeCollectionGrading and, on OK, adds the
        /// dialog's ShapeData under the entered project name to the active directory.
        /// </summary>
        private void OnCreateGradingShapeCommandExecute()
        {
            var shapeDialog = DependencyInjectionFactory.GetInstance<INewGradingShapeDialog>();
            shapeDialog.Topmost = true;

            var newGradingShapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            shapeDialog.Init(newGradingShapeData, false);
            shapeDialog.DoModal(System.Windows.Application.Current.MainWindow);

            if (shapeDialog.ExitState == DialogExitState.OK)
            {
                shapeDialog.ShapeData.MetaData.Name = shapeDialog.ProjectName;
                // ShapeData is cast back to IShapeCollectionGrading, so the dialog must return the
                // grading type it was initialised with.
                providerViewModel.ActiveDirectory.AddGradingShape((IShapeCollectionGrading)shapeDialog.ShapeData);
            }
            shapeDialog.Cleanup();
        }

        #endregion


        #region Commands for Knitting Element

        private void OnCreateNewKnittingElementCommandExecute()
        {
            // Does nothing when no directory is active.
            providerViewModel.ActiveDirectory?.CreateNewKnittingElement();
        }

        #endregion

        #region Commands in ContextMenu

        #region ContextMenuSelectAllCommand

        /// <summary>
        /// Enabled only while at least one item in the current list is unselected; that list is the
        /// search results while a search is active and the active directory otherwise. An empty
        /// list, or no active directory outside a search, gives false.
        /// </summary>
        private bool OnSelectAllCommandCanExecute(object obj)
        {
            return providerViewModel.SearchOptions.IsSearchActive
                ? providerViewModel.RepositorySearch.RepositoryItems.Any(d => !d.IsSelected)
                : providerViewModel.ActiveDirectory?.RepositoryItems.Any(d => !d.IsSelected) ?? false;
        }

        /// <summary>
        /// Marks every item in the same list that the can-execute check inspects: the search
        /// results during a search, otherwise the active directory's items.
        /// </summary>
        private void OnSelectAllCommandExecute()
        {
            if (providerViewModel.SearchOptions.IsSearchActive)
            {
                providerViewModel.RepositorySearch.RepositoryItems.ForEach(d => d.IsSelected = true);
            }
            else
            {
                providerViewModel.ActiveDirectory?.RepositoryItems.ForEach(d => d.IsSelected = true);
            }
        }

        #endregion

        #region ContextMenuDeselectAllCommand

        private bool OnDeselectAllCommandCanExecute(object obj)
        {
            // Looks at providerViewModel.SelectedItems and not at the shown list, so it stays
            // enabled whenever anything is selected.
            return providerViewModel.SelectedItems.Any();
        }

        private void OnDeselectAllCommandExecute()
        {
            providerViewModel.ResetSelectedItems();

        }
        #endregion

        #region ContextmenuInvertSelectionCommand

        /// <summary>
        /// Depends only on an active directory existing, not on the search state, so during a
        /// search the inversion still acts on the directory's items and not on the results.
        /// </summary>
        private bool OnInvertSelectionCommandCanExecute(object obj)
        {
            return providerViewModel.ActiveDirectory != null;
        }

        private void OnInvertSelectionCommandExecute()
        {
            providerViewModel.ActiveDirectory?.RepositoryItems.ForEach(d => d.IsSelected = !d.IsSelected);
        }

        #endregion

        #region ClearRecycleBinCommand

        /// <summary>
        /// Only acts when the active directory is the recycle bin; it asks for confirmation and
        /// then removes every item in it.
        /// </summary>
        private void OnClearRecycleBinCommandExecute()
        {
            if (providerViewModel.ActiveDirectory?.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin)
            {
                string message = Translation["KnitExplorer_RecycleBinMessageBox_DeleteQuestionDeletePermanent"].ToString();
                string caption = Translation["KnitExplorer_ClearRecycleBinCommand"].ToString();
                MessageBoxResult box = PhxMessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Information);

                // The wait cursor is set after the message box closes and is put back to the
                // earlier override in both cases, whether the user answered Yes or No.
                Cursor oldCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;
                if (box == MessageBoxResult.Yes)
                    foreach (RepositoryItemBaseViewModel targetRepositoryItem in providerViewModel.ActiveDirectory.RepositoryItems.ToArray())
                        targetRepositoryItem.Remove();

                Mouse.OverrideCursor = oldCursor;
            }
        }

        #endregion

        #region RestoreDalranixOrderCommand

        private bool OnRestoreDalranixOrderCommandCanExecute(object obj)
        {
            // True when the active directory itself is a firmware entry with custom data, or when
            // any of its items is.
            return providerViewModel.ActiveDirectory != null && ((providerViewModel.ActiveDirectory.IsFirmware
                    && providerViewModel.ActiveDirectory.HasCustomData) || providerViewModel.ActiveDirectory.RepositoryItems.Any(d => d is { IsFirmware: true, HasCustomData: true }));
        }

        /// <summary>
        /// Resets custom data only on firmware items that have some, then re-sorts the element view
        /// by sort index; the sort runs even when no directory is active.
        /// </summary>
        private void OnRestoreDalranixOrderCommandExecute()
        {
            if (providerViewModel.ActiveDirectory != null)
                providerViewModel.ActiveDirectory.RepositoryItems.Where(d => d.IsFirmware && d.HasCustomData).ForEach(d =>
                {
                    d.ResetCustomData();
                });
            mainWindowViewModel.ToolWindowElementViewModel.SortBySortIndex();
        }

        #endregion

        #endregion

        #region Commands for Ribbon Main Path

        #region  RibbonViewTypeMenu

        /// <summary>
        /// Splits a toggle into two delegates: ExecuteToggle works out and returns the new state,
        /// and ToggleState receives that value. If ExecuteToggle is null, execution does nothing.
        /// </summary>
        public class ToggleBooleanCommandWrapper
        {
            public Func<bool> ExecuteToggle { get; set; }

            public Action<bool> ToggleState { get; set; }

            public void OnToggleValueCommandExecute()
            {
                if (ExecuteToggle != null)
                {
                    var result = ExecuteToggle();
                    ToggleState?.Invoke(result);
                }
            }
        }

        /// <summary>
        /// Ribbon command whose IsChecked follows the value returned by the toggle function each
        /// time the command runs.
        /// </summary>
        public class ToggleActionRibbonCommand : ActionRibbonCommand
        {
            private readonly ToggleBooleanCommandWrapper toggleWrapper;
            private bool isChecked;

            /// <summary>
            /// The base command runs the wrapper's OnToggleValueCommandExecute, and the constructor
            /// fills in both of the wrapper's delegates, so executing calls toggleFunc and writes
            /// its result to IsChecked.
            /// </summary>
            public ToggleActionRibbonCommand(Func<bool> toggleFunc, ToggleBooleanCommandWrapper toggleWrapper,
                Predicate<object> canExecuteHandler = null, bool registerToCommandManager = true)
                : base(toggleWrapper.OnToggleValueCommandExecute, canExecuteHandler, registerToCommandManager)
            {
                this.toggleWrapper = toggleWrapper;
                if (this.toggleWrapper != null)
                {
                    this.toggleWrapper.ExecuteToggle = toggleFunc;
                    this.toggleWrapper.ToggleState = d =>
                    {
                        IsChecked = d;
                    };
                }
            }

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    // Change notification is raised only when the value really changes, so
                    // repeated toggles that return the same state stay silent.
                    if (isChecked == value)
                        return;
                    isChecked = value;
                    OnAutoPropertyChanged("IsChecked");
                }
            }
        }

        #endregion

        #region RibbonAdjustColumnsCommand


        /// <summary>
        /// Stores the current view type, preview state (On when the detail tool window is open,
        /// else Off) and fabric thumbnail state as the defaults, then applies those defaults
        /// through ResetViewOptionsToDefault.
        /// </summary>
        private void OnSetViewTypeAsDefaultCommandExecute()
        {
            providerViewModel.DefaultView = mainWindowViewModel.ToolWindowElementViewModel.ItemsViewType;
            providerViewModel.DefaultPreviewState = mainWindowViewModel.ToolWindowDetailViewModel.IsOpen ? PreviewStateType.On : PreviewStateType.Off;
            providerViewModel.DefaultFabricThumbnailState = mainWindowViewModel.ToolWindowElementViewModel.FabricThumbnailState;
            providerViewModel.ResetViewOptionsToDefault();


        }


        #endregion

        #region RibbonSortingCommand


        /// <summary>
        /// Saves the element view's active sort column and direction as the defaults, then
        /// reapplies them with ResetSortingToDefault.
        /// </summary>
        private void OnSetActiveSortingAsDefaultCommandExecute()
        {
            providerViewModel.DefaultSortProperty = mainWindowViewModel.ToolWindowElementViewModel.ActiveSortColumn;
            providerViewModel.DefaultSortDirection = mainWindowViewModel.ToolWindowElementViewModel.ActiveSortDirection;
            providerViewModel.ResetSortingToDefault();
        }
       
        #endregion

        #region RibbonMenu Navigation Backward

        private bool OnNavigateBackwardCommandCanExecute(object obj)
        {
            return providerViewModel.CanNavigateBackward;
        }

        private void OnNavigateBackwardCommandExecute()
        {
            providerViewModel.NavigationBack();
        }

        #endregion

        #region RibbonMenu Navigation Forward

        private bool OnNavigateForwardCommandCanExecute(object obj)
        {
            return providerViewModel.CanNavigateForward;
        }

        private void OnNavigateForwardCommandExecute()
        {
            providerViewModel.NavigationForward();
        }

        #endregion

        #region RibbonMenu SelectLocalRepository

        /// <summary>
        /// Selects the common directory's tree item; an active search is executed again after the
        /// change of selection.
        /// </summary>
        private void OnSelectLocalRepositoryCommandExecute()
        {
            providerViewModel.CommonDirectory.IsSelectedTreeViewItem = true;
            if (providerViewModel.SearchOptions.IsSearchActive)
            {
                providerViewModel.SearchOptions.ExecuteSearch();
            }
        }

        #endregion

        #region RibbonMenu AdjustAllColumns

        /// <summary>
        /// Column auto-sizing is offered only in the Details view.
        /// </summary>
        private bool OnAdjustAllColumnsCommandCanExecute(object obj)
        {
            return mainWindowViewModel.ToolWindowElementViewModel.ItemsViewType == ActiveViewType.Details;
        }

        private void OnAdjustAllColumnsCommandExecute()
        {
            mainWindowViewModel.ToolWindowElementViewModel.ResizeVisibleColumns();
        }

        #endregion

        #region ShowFabricThumbnails

        /// <summary>
        /// Switches thumbnails between On and Off; any value other than On becomes On.
        /// </summary>
        private void OnShowFabricThumbnailsCommandExecute()
        {
            mainWindowViewModel.ToolWindowElementViewModel.FabricThumbnailState =
                mainWindowViewModel.ToolWindowElementViewModel.FabricThumbnailState == FabricThumbnailStateType.On
                    ? FabricThumbnailStateType.Off
                    : FabricThumbnailStateType.On;
            // Clears selection in the active directory after the switch; nothing happens there
            // when no directory is active.
            providerViewModel.ActiveDirectory?.RepositoryItems.ForEach(itm => { itm.IsSelected = false; });
        }

        #endregion

        #endregion

        #region Commands in RibbonDetails

        /// <summary>
        /// Returns true as soon as any selected item of a checked type reports an incompatible file
        /// version. Types not listed in the switch are skipped.
        /// </summary>
        private bool IsFileVersionInvalidForSelection()
		{
			foreach (RepositoryItemBaseViewModel item in providerViewModel.SelectedItems)
			{
				switch (item.RepositoryItemType)
				{
					case RepositoryItemType.Link:
						// For a link, the helper below checks the targets of every selected link,
						// not only this one, so the first link found settles the result for all
						// links in the selection.
						if (IsFileVersionInvalidForLinkSelection())
							return true;
						break;
					case RepositoryItemType.KnittingElement:
						if (item is RepositoryKnittingElementViewModel knittingElementViewModel && knittingElementViewModel.IsFileVersionIncompatible)
							return true;
						break;
					case RepositoryItemType.PatternElement:
						if (item is RepositoryPatternElementViewModel patternElementViewModel && patternElementViewModel.IsFileVersionIncompatible)
							return true;
						break;
					case RepositoryItemType.ColorArrangement:
						if (item is RepositoryColorArrangementViewModel colorArrangementViewModel && colorArrangementViewModel.IsFileVersionIncompatible)
							return true;
						break;
					case RepositoryItemType.ModuleArrangement:
						if (item is RepositoryKnittingArrangeElementViewModel knittingArrangeElementViewModel && knittingArrangeElementViewModel.IsFileVersionIncompatible)
							return true;
						break;

				}
			}
			return false;
		}

		/// <summary>
		/// Goes through the selection and looks only at links with a target, checking the target's
		/// type and its IsFileVersionIncompatible flag. Links without a target and all other items
		/// are ignored.
		/// </summary>
		private bool IsFileVersionInvalidForLinkSelection()
		{
			foreach (RepositoryItemBaseViewModel item in providerViewModel.SelectedItems)
			{
				RepositoryItemBaseViewModel target = null;
				if (item is RepositoryLinkViewModel linkViewModel && linkViewModel.LinkTargetViewModel != null)
					target = linkViewModel.LinkTargetViewModel;

				// A target's type must match its view model class for the flag to be read; a
				// mismatch falls through as compatible.
				if (target != null)
					switch (target.RepositoryItemType)
					{
						case RepositoryItemType.KnittingElement:
							if (target is RepositoryKnittingElementViewModel knittingElementViewModel && knittingElementViewModel.IsFileVersionIncompatible)
								return true;
							break;
						case RepositoryItemType.PatternElement:
							if (target is RepositoryPatternElementViewModel patternElementViewModel && patternElementViewModel.IsFileVersionIncompatible)
								return true;
							break;
						case RepositoryItemType.ColorArrangement:
							if (target is RepositoryColorArrangementViewModel colorArrangementViewModel && colorArrangementViewModel.IsFileVersionIncompatible)
								return true;
							break;
						case RepositoryItemType.ModuleArrangement:
							if (target is RepositoryKnittingArrangeElementViewModel knittingArrangeElementViewModel && knittingArrangeElementViewModel.IsFileVersionIncompatible)
								return true;
							break;
					}
			}
			return false;
		}
		#endregion
	}
}
