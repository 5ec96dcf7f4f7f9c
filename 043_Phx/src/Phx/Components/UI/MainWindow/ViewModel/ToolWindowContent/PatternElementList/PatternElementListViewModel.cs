/*
 * Backs the tool window that lists a project's pattern elements. It mirrors the project's pattern
 * element collection into PatternElements as wrapper items, sorts them through a
 * ListCollectionView by name, last edit time or a user-defined index, and exposes ribbon and
 * context commands that act on the checked items. The constructor subscribes OnElementsChanged to
 * the collection and then replays the whole collection as one Add, so SyncCollection both fills
 * the list at start and keeps it and the sort indices in step afterwards; Cleanup undoes this and
 * the two GlobalStatus subscriptions. Display options are read from InterProcessData at
 * construction and written back whenever their setters change them. Checking is held in each
 * wrapper's IsSelected flag, while the item highlighted in the drawing is tracked separately
 * through IsInGlobalStatus, driven by GlobalStatus events.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Input;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;
using Microsoft.WindowsAPICodePack.Shell;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.Common.MultipleRenaming;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.Dialogs.PatternElement.ImageToPatternElement;
using Phx.Components.UI.Dialogs.PatternElement.PatternElementProperties;
using Phx.Components.UI.MainWindow.ViewModel.General;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindowContent.PatternElementList;

/// <summary>
/// The PatternElementList view model.
/// </summary>
[HelpTopic(HelpTopicId.HelpKeToolwin)]
public class PatternElementListViewModel : KnittingElementListViewModelBase
{
	#region Fields

	/// <summary>
	/// Current item bound by the view; independent of each wrapper's IsSelected flag, which is what
	/// the commands act on. ResetGlobalStatus uses it to leave rename mode.
	/// </summary>
	private PatternElementItemWrapperViewModel selectedPatternElement;
	/// <summary>
	/// Backing fields for display options that are loaded from InterProcessData in the constructor
	/// and written back by their property setters.
	/// </summary>
	private bool showNameInToolTip;
	private bool showTooltipPreview;
	private bool showSmallVariant;
	/// <summary>
	/// Not persisted; OnActivated and OnDeactivated toggle it so the selection only shows while the
	/// tool window is active.
	/// </summary>
	private bool showSelection;
	private bool useUserDefinedSorting;
	#endregion

	/// <summary>
	/// Gets the pattern element items shown in the list.
	/// </summary>
	public ObservableCollection<PatternElementItemWrapperViewModel> PatternElements { get; } = new ObservableCollection<PatternElementItemWrapperViewModel>();

	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="PatternElementListViewModel"/> class.
	/// </summary>
	/// <param name="patternElementCollectionViewModel">The pattern element collection view model.</param>
	public PatternElementListViewModel(IPatternElementCollectionViewModel patternElementCollectionViewModel)
		: base(patternElementCollectionViewModel.PatternProjectDataViewModel)
	{
		// The subscription below and the initial replay of the collection both read this property,
		// so it is set first.
		PatternElementCollectionViewModel = patternElementCollectionViewModel;
		// Keeps PatternElements in step with later adds and removes; removed again in Cleanup.
		PatternElementCollectionViewModel.Collection.AddCollectionChanged(OnElementsChanged);

		// Persisted options are read straight into the fields so the setters neither write them
		// back nor raise change notifications during construction.
		showTooltipPreview = InterProcessData.GetPatternElementListToolTipShowPreview();
		showNameInToolTip = InterProcessData.GetPatternElementListToolTipShowName();
		showSmallVariant = InterProcessData.GetPatternElementToolWindowIsSmallVariant();
		useUserDefinedSorting = InterProcessData.GetPatternElementListToolWindowUserDefinedSorting();

		// The view wraps PatternElements, so sorting applies to the wrappers and every sort
		// property path starts at the wrapper.
		KnittingElementListCollectionView = new ListCollectionView(PatternElements);

		// Applies the stored sort mode; each order method also assigns UseUserDefinedSorting,
		// which does nothing here because the setter returns on an unchanged value.
		if (!UseUserDefinedSorting)
		{
			OnOrderByNameCommandExecute();
		}
		else
		{
			OnOrderByUserDefinedCommandExecute();
		}

		// The CanExecute callbacks of the three sort commands report the checked state of their
		// ribbon items from the current SortDescriptions.
		OrderByNameCommand = new ActionRibbonCommand(OnOrderByNameCommandExecute, CanExecuteOnOrderByNameCommand)
		{
			LabelTranslationKey = TranslationKeys.ComponentControls_RibbonButton_PatternElementsOrderByNameToolwinMenuItem,
		};
		OrderByEditTimeCommand = new ActionRibbonCommand(OnOrderByEditTimeCommandExecute, CanExecuteOnOrderByEditTimeCommand)
		{
			LabelTranslationKey = TranslationKeys.ComponentControls_RibbonButton_PatternElementsOrderByLastEditToolwinMenuItem,
		};
		OrderByUserDefinedCommand = new ActionRibbonCommand(OnOrderByUserDefinedCommandExecute, CanExecuteOnOrderByUserDefinedCommand)
		{
			LabelTranslationKey = TranslationKeys.KnitExplorer_CommandText_SortBySortIndex,
		};

		// Replays the entire existing collection as one Add, so SyncCollection creates a wrapper
		// for every element already present and gives sort indices to those still at 0.
		OnElementsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, PatternElementCollectionViewModel.Collection));

		// Hot keys come from the pattern element list hotkey configuration; HandleHotKey maps the
		// same actions back to these commands.
		SelectAllCommand = new ActionRibbonCommand(OnSelectAllCommandExecute)
		{
			LabelTranslationKey = TranslationKeys.SelectAllKeToolwinMenuItem,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.SelectAll, typeof(IHotkeyConfigurationPatternElementList)),
		};
		CopyCommand = new ActionRibbonCommand(OnCopyCommandExecute)
		{
			LabelTranslationKey = TranslationKeys.CopyKeToolwinMenuItem,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Copy, typeof(IHotkeyConfigurationPatternElementList)),
		};

		PasteCommand = new ActionRibbonCommand(OnPasteCommandExecute, CanExecutePasteCommand)
		{
			LabelTranslationKey = TranslationKeys.ComponentControls_RibbonButton_KeNavigationBarContextMenuPaste,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationPatternElementList)),
		};
		DuplicateCommand = new ActionRibbonCommand(OnDuplicateCommandExecute)
		{
			LabelTranslationKey = TranslationKeys.DuplicateKnittingElementOrPatternElement,
		};
		RemoveSelectedCommand = new ActionRibbonCommand(OnRemoveSelectedCommandExecute, CanExecuteRemoveSelectedCommand)
		{
			LabelTranslationKey = TranslationKeys.ComponentControls_RibbonButton_RemoveSelectedPatternElementsToolwinMenuItem,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Delete, typeof(IHotkeyConfigurationPatternElementList)),
		};
		// Plain ActionCommands carry no label or hot key and are bound directly from the view.
		RemoveUnusedCommand = new ActionCommand(OnRemoveUnusedCommandExecute, OnRemoveUnusedCommandCanExecute);
		SaveAsCommand = new ActionCommand<PatternElementItemWrapperViewModel>(OnSaveAsCommandExecute, CanExecuteSaveAsCommand);

		LoadFromFileCommand = new ActionCommand(OnLoadFromFileCommandExecute);
		SwitchViewCommand = new ActionCommand(OnSwitchViewCommandExecute);
		OpenPatternElementEditorCommand = new ActionCommand(OnOpenPatternElementEditorCommandExecute);
		StartRenameCommand = new ActionRibbonCommand<PatternElementItemWrapperViewModel>(OnStartRenameCommandExecute, OnStartRenameCommandCanExecute)
		{
			LabelTranslationKey = TranslationKeys.RenameKeToolwinMenuItem,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Rename, typeof(IHotkeyConfigurationPatternElementList)),
		};
		OpenPropertyCommand = new ActionCommand<PatternElementItemWrapperViewModel>(OnOpenPropertyCommandExecute, CanExecuteOnOpenPropertyCommand);
		ShowPreviewCommand = new ActionCommand(OnShowTooltipPreviewCommandExecute, CanExecuteOnShowTooltipPreviewCommand);
		OpenArgyleDialogCommand = new ActionCommand<PatternElementItemWrapperViewModel>(OnOpenArgyleDialogCommandExecute, CanExecuteOnArygleDialogPropertyCommand);
		// Bound to the TogglePreview hot key but flips ShowNameInToolTip; the preview flag has its
		// own ShowPreviewCommand.
		ShowToolTipCommand = new ActionRibbonCommand(OnShowToolTipCommandExecute)
		{
			LabelTranslationKey = TranslationKeys.ShowTooltipViewsContextMenu,
			ScreenTipDescriptionTranslationKey = TranslationKeys.ShowTooltipViewsContextMenuTooltip,
			ScreenTipHeaderTranslationKey = TranslationKeys.ShowTooltipViewsContextMenuTooltipHeader,
			HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.TogglePreview, typeof(IHotkeyConfigurationPatternElementList)),
		};

		// Toggles an option held by GeneralOptionViewModel rather than a field of this list.
		ShowPatternElementFabricThumbnailCommand = new ActionRibbonCommand(OnShowPatternElementFabricThumbnailCommandExecute)
		{
			LabelTranslationKey = TranslationKeys.OptionsDlgProjectPage_Label_ModuleDisplayOption_ShowFabricImage,
		};

		ImportPatternElementCommand = new ActionRibbonCommand(OnImportPatternElementCommandExecute)
			{ LabelTranslationKey = TranslationKeys.ShapeMarkPointProperties_ImageImport, ImageSourceSmallKey = "ImageImport16" };

		// Takes the item as its parameter and is enabled only for referenced elements.
		ShowUsagesCommand = new ActionRibbonCommand<PatternElementItemWrapperViewModel>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute)
		{
			LabelTranslationKey = TranslationKeys.Open_ShowUsages_Dialog
		};

		// Enabled only for exactly one checked element that comes from the database or has a
		// knitting action item in the repository collection.
		ShowInKnitExplorerCommand = new ActionRibbonCommand(OnShowInKnitExplorerCommandExecute, OnShowInKnitExplorerCommandCanExecute)
		{
			LabelTranslationKey = TranslationKeys.VmControls_ContextMenu_ToolWindowKeShowKeInKnitExplorer, ImageSourceSmallKey = "KnittingElementExplorerIcon"
		};

		MultipleRenamingCommand = new ActionRibbonCommand(OnMultipleRenamingCommandExecute)
			{ LabelTranslationKey = TranslationKeys.Open_MultipleRenaming_Dialog };

		// Enabled only while some checked element's metadata reports it as out of date.
		UpdateCommand = new ActionRibbonCommand(OnUpdateCommandExecute, OnUpdateCommandCanExecute)
		{
			LabelTranslationKey = TranslationKeys.UpdateKeToolwinMenuItem,
		};

		// Drawing attribute changes move the IsInGlobalStatus marker to the matching item and a
		// reset clears all markers; both handlers are unsubscribed in Cleanup.
		GlobalStatus.DrawingAttributes.Changed += OnGlobalStatusDrawingAttributesChanged;
		GlobalStatus.ResetOccured += OnGlobalStatusOnResetOccured;
	}

	/// <summary>
	/// Uses the same filter as OnUpdateCommandExecute, so the command is enabled exactly when that
	/// loop has work.
	/// </summary>
	private bool OnUpdateCommandCanExecute(object o) => SelectedItems.Any(itm => itm.IsSelected && itm.PatternElementLocalViewModel.MetaDataViewModel.IsOutOfDate);

	private void OnUpdateCommandExecute()
	{
		// Holds the name of the first element whose update fails; an empty value after the loop
		// means every update succeeded.
		var errorNames = string.Empty;
		// All updates run inside one transaction unit for the update operation.
		using (var eventSynchronizer = new TransactionUnit(TransactionId.PatternElementList_UpdatePatternElement, true))
		{
			// The candidates are copied into a list before the loop; the loop stops at the first
			// update returning false, so elements later in the list are not attempted.
			foreach (var selItem in SelectedItems.Where(itm => itm.IsSelected && itm.PatternElementLocalViewModel.MetaDataViewModel.IsOutOfDate).ToList())
			{
				if (!ApplicationService.PatternElementService.UpdatePatternElement(selItem.PatternElementLocalViewModel.PatternElementData , PatternProjectDataViewModel))
				{
					errorNames = selItem.PatternElementLocalViewModel.Name;
					break;
				}
			}
		}

		// Only the single failing element is reported, its name formatted into the translated
		// error text.
		if (!string.IsNullOrEmpty(errorNames))
		{
			var caption = Translation[TranslationKeys.MsgBox_KeUpdate_Title].ToString();
			PhxMessageBox.Show(string.Format(Translation[TranslationKeys.MsgBox_KeUpdate_ErrorText].ToString(), errorNames), caption, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}
	#endregion


	#region IPatternElementListViewModel Members

	/// <summary>
	/// Gets the collection view.
	/// </summary>
	public override ListCollectionView KnittingElementListCollectionView { get; }

	/// <inheritdoc />
	public override void OnActivated() => ShowSelection = true;

	/// <inheritdoc />
	public override void OnDeactivated() => ShowSelection = false;

	/// <summary>
	/// Gets or sets a value indicating whether the view should show the selection.
	/// </summary>
	public bool ShowSelection
	{
		get => showSelection;
		set
		{
			// Equality guard avoids a change notification when the activation state repeats.
			if (ShowSelection == value)
			{
				return;
			}

			showSelection = value;
			OnAutoPropertyChanged();
		}
	}

	public ActionRibbonCommand UpdateCommand { get; }

	public ActionRibbonCommand<PatternElementItemWrapperViewModel> ShowUsagesCommand { get; }

	public ActionRibbonCommand ShowInKnitExplorerCommand { get; }

	public ActionRibbonCommand ImportPatternElementCommand { get; }

	/// <summary>
	/// Gets the copy command.
	/// </summary>
	public ActionRibbonCommand CopyCommand { get; }

	/// <summary>
	/// Gets the duplicate command.
	/// </summary>
	public ActionRibbonCommand DuplicateCommand { get; }

	/// <summary>
	/// Gets a value indicating whether a tooltip should be visible or not.
	/// </summary>
	public bool IsToolTipVisible => ShowNameInToolTip || ShowTooltipPreview;

	/// <summary>
	/// Gets internal drawing element file (*.spef) load dialog service command.
	/// </summary>
	public ActionCommand LoadFromFileCommand { get; }

	/// <summary>
	/// Gets the open pattern element editor command.
	/// </summary>
	public ActionCommand OpenPatternElementEditorCommand { get; }

	/// <summary>
	/// Gets show property dialog service command.
	/// </summary>
	public ActionCommand<PatternElementItemWrapperViewModel> OpenPropertyCommand { get; }

	/// <summary>
	/// Gets show Argyle dialog service command.
	/// </summary>
	public ActionCommand<PatternElementItemWrapperViewModel> OpenArgyleDialogCommand { get; }

	/// <summary>
	/// Gets the sort by edit time command.
	/// </summary>
	/// <value>The sort by edit time command.</value>
	public ActionRibbonCommand OrderByEditTimeCommand { get; }

	/// <summary>
	/// Gets the sort by name command.
	/// </summary>
	/// <value>The sort by name command.</value>
	public ActionRibbonCommand OrderByNameCommand { get; }

	/// <summary>
	/// Gets the order by user-defined command.
	/// </summary>
	public ActionRibbonCommand OrderByUserDefinedCommand { get; }

	/// <summary>
	/// Gets the paste command.
	/// </summary>
	public ActionRibbonCommand PasteCommand { get; }

	/// <summary>
	/// Gets the element collection view model.
	/// </summary>
	public IPatternElementCollectionViewModel PatternElementCollectionViewModel { get; }

	/// <summary>
	/// Gets the remove selected command.
	/// </summary>
	public ActionRibbonCommand RemoveSelectedCommand { get; }

	/// <summary>
	/// Gets the remove unused command.
	/// </summary>
	public ActionCommand RemoveUnusedCommand { get; }

	/// <summary>
	/// Gets the saveAs command.
	/// </summary>
	/// <value>The saveAs command.</value>
	public ActionCommand<PatternElementItemWrapperViewModel> SaveAsCommand { get; }

	/// <summary>
	/// Gets the selectAll command.
	/// </summary>
	/// <value>The selectAll command.</value>
	public ActionRibbonCommand SelectAllCommand { get; }

	/// <summary>
	/// Gets or sets the selected element.
	/// </summary>
	public PatternElementItemWrapperViewModel SelectedPatternElement
	{
		get => selectedPatternElement;
		set
		{
			// Assigning the same item again raises no notification.
			if (selectedPatternElement == value)
			{
				return;
			}

			selectedPatternElement = value;
			SetSelectionInGlobalStatus();
			OnAutoPropertyChanged();
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether the name should be shown in the tooltip or not.
	/// </summary>
	public bool ShowNameInToolTip
	{
		get => showNameInToolTip;
		set
		{
			if (ShowNameInToolTip == value)
			{
				return;
			}

			showNameInToolTip = value;
			// Written to InterProcessData, from which the constructor reads the initial value.
			InterProcessData.SetPatternElementListToolTipShowName(value);
			OnAutoPropertyChanged();
			// IsToolTipVisible is derived from both tooltip flags, so its notification is raised
			// by hand after either changes.
			OnPropertyChanged(() => IsToolTipVisible);
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether a preview in the tooltip should be shown or not.
	/// </summary>
	public bool ShowTooltipPreview
	{
		get => showTooltipPreview;
		set
		{
			if (ShowTooltipPreview == value)
			{
				return;
			}

			showTooltipPreview = value;
			// Same pattern as ShowNameInToolTip: stored in InterProcessData, then both this
			// property and IsToolTipVisible are notified.
			InterProcessData.SetPatternElementListToolTipShowPreview(value);
			OnAutoPropertyChanged();
			OnPropertyChanged(() => IsToolTipVisible);
		}
	}

	/// <summary>
	/// Gets the show preview command.
	/// </summary>
	/// <value>The show preview command.</value>
	public ActionCommand ShowPreviewCommand { get; }

	/// <summary>
	/// Gets or sets a value indicating whether the small variant should be shown or not.
	/// </summary>
	public bool ShowSmallVariant
	{
		get => showSmallVariant;
		set
		{
			if (showSmallVariant == value)
			{
				return;
			}

			showSmallVariant = value;
			// Stored in InterProcessData so the constructor starts with the last chosen variant.
			InterProcessData.SetPatternElementToolWindowIsSmallVariant(value);
			OnAutoPropertyChanged();
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether user defined order should be used or not.
	/// </summary>
	public bool UseUserDefinedSorting
	{
		get => useUserDefinedSorting;
		set
		{
			if (useUserDefinedSorting == value)
			{
				return;
			}

			useUserDefinedSorting = value;
			// Stored in InterProcessData; the constructor uses it to choose between name sorting
			// and user-defined sorting.
			InterProcessData.SetPatternElementListToolWindowUserDefinedSorting(value);
			OnAutoPropertyChanged();
		}
	}
	/// <summary>
	/// Gets the show tooltip command.
	/// </summary>
	public ActionRibbonCommand ShowToolTipCommand { get; }

	/// <summary>
	/// Gets the show fabric thumbnail command.
	/// </summary>
	public ActionRibbonCommand ShowPatternElementFabricThumbnailCommand { get; }

	/// <summary>
	/// Gets the start rename command.
	/// </summary>
	public ActionRibbonCommand<PatternElementItemWrapperViewModel> StartRenameCommand { get; }

	public ActionRibbonCommand MultipleRenamingCommand { get; }

	/// <summary>
	/// Builds a new list on every access, so the result is a snapshot that does not follow later
	/// checks, and a caller reading it twice filters PatternElements twice.
	/// </summary>
	public IList<PatternElementItemWrapperViewModel> SelectedItems => PatternElements.Where(x => x.IsSelected).ToList();

	/// <summary>
	/// Gets the switch view command.
	/// </summary>
	/// <value>The switch view command.</value>
	public ActionCommand SwitchViewCommand { get; }
	#endregion

	#region IViewModel Members

	/// <summary>
	/// Cleans up.
	/// </summary>
	public override void Cleanup()
	{
		// Undoes the three subscriptions made in the constructor before the base cleanup; without
		// this GlobalStatus and the collection would keep referencing this view model.
		GlobalStatus.DrawingAttributes.Changed -= OnGlobalStatusDrawingAttributesChanged;
		GlobalStatus.ResetOccured -= OnGlobalStatusOnResetOccured;
		PatternElementCollectionViewModel.Collection.RemoveCollectionChanged(OnElementsChanged);
		base.Cleanup();
	}
	#endregion

	#region Methods

	/// <summary>
	/// Handles the given hot key.
	/// </summary>
	public override bool HandleHotKey(KeyEventArgs e)
	{
		// Maps the key press to an action; an action whose command cannot execute fails its when
		// clause and falls through to the default branch and the base handler.
		var hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);

		switch (hotkeyAction)
		{
			case HotkeyActions.Copy when CopyCommand.CanExecute():
				CopyCommand.Execute();
				return true;
			case HotkeyActions.Rename:
				{
					// Prefers the only checked item; with zero or several checked it falls back to
					// the item highlighted in the drawing, and only if exactly one is highlighted.
					// Example: two checked items and one highlighted item renames the highlighted
					// one.
					PatternElementItemWrapperViewModel itemToRename = null;

					if (SelectedItems.Count == 1)
					{
						itemToRename = SelectedItems[0];
					}
					else
					{
						var selectedItemsInStatus = PatternElements.Where(x => x.IsInGlobalStatus).ToList();
						itemToRename = selectedItemsInStatus.Count == 1 ? selectedItemsInStatus[0] : null;
					}

					if (itemToRename != null && StartRenameCommand.CanExecute(itemToRename))
					{
						StartRenameCommand.Execute(itemToRename);
						return true;
					}

					// No single candidate, or rename not allowed: break leads to the base handler
					// after the switch.
					break;
				}

			case HotkeyActions.Paste when PasteCommand.CanExecute():
				PasteCommand.Execute();
				return true;
			case HotkeyActions.SelectAll when SelectAllCommand.CanExecute():
				SelectAllCommand.Execute();
				return true;
			case HotkeyActions.TogglePreview:
				// Runs the show-tooltip command, which flips ShowNameInToolTip; its CanExecute is
				// not consulted.
				ShowToolTipCommand.Execute();
				return true;
			case HotkeyActions.Delete when RemoveSelectedCommand.CanExecute():
				RemoveSelectedCommand.Execute();
				return true;
			case HotkeyActions.Cancel:
				// Unchecks every item but leaves IsInGlobalStatus and SelectedPatternElement
				// untouched, unlike ClearSelection.
				PatternElements.ForEach(itm => itm.IsSelected = false);
				return true;
			default:
				return base.HandleHotKey(e);
		}

		return base.HandleHotKey(e);
	}

	/// <summary>
	/// Opens the selected pattern element editor if there is only one selected.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
	[UsedImplicitly]
	public void OnDoubleClickHandler(object sender, MouseButtonEventArgs e)
	{
		// Only a left double click opens editors, and the editor command acts on all checked
		// items, not just the clicked one.
		if (e.ChangedButton != MouseButton.Left)
		{
			return;
		}

		OnOpenPatternElementEditorCommandExecute();
	}

	/// <summary>
	/// Clears the selection if no item is hit.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
	[UsedImplicitly]
	public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton != MouseButton.Left)
		{
			return;
		}

		// Only clicks on the list box are considered; a source bound to a wrapper hit an item and
		// keeps the selection, any other FrameworkElement, such as empty space, clears it. Sources
		// that are not FrameworkElements are ignored.
		if (sender is ListBox)
		{
			var source = e.OriginalSource as FrameworkElement;

			if (source is not null && source.DataContext is not PatternElementItemWrapperViewModel)
			{
				ClearSelection();
			}
		}
	}

	/// <summary>
	/// Clears the selected patternElement and all selections.
	/// </summary>
	private void ClearSelection()
	{
		// Clears the current item first, then the checked and highlighted flags of checked items;
		// an item highlighted but not checked keeps IsInGlobalStatus.
		SelectedPatternElement = null;
		foreach (var itm in PatternElements.Where(itm => itm.IsSelected))
		{
			itm.IsSelected = false;
			itm.IsInGlobalStatus = false;
		}
	}

	/// <summary>
	/// Resets the global status used to draw selected pattern parts.
	/// </summary>
	public void ResetGlobalStatus()
	{
		// While the pattern element drawing attribute holds a transformed element, nothing is
		// reset and rename mode is left as it is.
		if (GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttributePatternElement>(DrawingAttributeKind.PatternElement, out var attribute) && attribute.HasTransformatedElement)
		{
			return;
		}

		if (SelectedPatternElement != null)
		{
			// Leaves rename mode for the current item before the reset.
			SelectedPatternElement.IsRenamingMode = false;
		}

		GlobalStatus.Reset();
	}

	internal void SortByUserDefined()
	{
		// Sets the flag before sorting; the order method assigns it again, which is then a no-op.
		UseUserDefinedSorting = true;
		OnOrderByUserDefinedCommandExecute();
	}

	/// <summary>
	/// Append the dropped item to the pattern element collection.
	/// </summary>
	/// <param name="dragEventArgs">The <see cref="DragEventArgs"/> instance containing the event data.</param>
	internal void DropPatternElements(DragEventArgs dragEventArgs)
	{
		// Every format offered by the drag source is checked, so a drop carrying both a file list
		// and a group descriptor is handled for both.
		foreach (var format in dragEventArgs.Data.GetFormats())
		{
			if (format == DataFormats.FileDrop && dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
			{
				// The whole file list is passed to the knitting element service together with the
				// project data.
				var path = (string[])dragEventArgs.Data.GetData(DataFormats.FileDrop);

				if (path is not null)
				{
					ApplicationService.KnittingElementService.HandleFileDrop(path, PatternProjectDataViewModel.PatternProjectData);
				}
			}
			else if (format == "PatternProjectGroupDescriptor")
			{
				// The descriptor data is read first with false for inspection and, only if it
				// passes the checks, read again with true for the actual drop.
				var groupData = dragEventArgs.Data.GetPatterProjectGroupData(false);

				if (groupData is not null)
				{
					// Drops from this same instance (same StaticIdentifier.Id) are ignored unless
					// their source is PreSeries; drops with no descriptors are ignored too.
					if (groupData.InstanceId != StaticIdentifier.Id || groupData.Source == ProjectSource.PreSeries)
					{
						if (groupData.Descriptors.Any())
						{
							groupData = dragEventArgs.Data.GetPatterProjectGroupData(true);
							ApplicationService.KnittingElementService.HandlePatternProjectGroupDrop(groupData, PatternProjectDataViewModel.PatternProjectData);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Open the selected pattern element with the pattern element editor.
	/// </summary>
	internal void OnOpenPatternElementEditorCommandExecute()
	{
		// Each checked item opens its own floating editor view.
		PatternElements.Where(itm => itm.IsSelected).ForEach(patternElementWrapper =>
		{
			var originalData = patternElementWrapper.PatternElementLocalViewModel.PatternElementData;
			// The editor works on a copy created in the project's edit-mode collection, not on the
			// listed data; a null copy skips only this item, since the return leaves just the
			// lambda.
			var patternElement = PatternElementCollectionViewModel.PatternProjectDataViewModel.PatternProjectData.PatternElementCollectionInEditMode.CreateCopyOfPatternElement(originalData);

			if (patternElement is null)
			{
				return;
			}

			// The copy starts with no recorded changes so the new editor does not show it as
			// modified.
			patternElement.StateData.ResetChanges();

			OpenViewParameterBase parameter = null;

			// Raster form elements need their own parameter type; all other sources use the
			// general one, both with the same state data, wrapper view model and floating flag.
			if (originalData.MetaData.Source == PatternElementSource.RasterForm)
			{
				parameter = new OpenRasterViewPatternElementRasterformParameter
				{
					StateData = patternElement.StateData,
					PatternElementLocalViewModel = patternElementWrapper.PatternElementLocalViewModel,
					OpenFloating = true
				};
			}
			else
			{
				parameter = new OpenRasterViewPatternElementParameter
				{
					StateData = patternElement.StateData,
					PatternElementLocalViewModel = patternElementWrapper.PatternElementLocalViewModel,
					OpenFloating = true
				};
			}

			ApplicationService.ViewManagerService.OpenView(parameter);
		});

		// After all views are opened the global status is reset, subject to the
		// transformed-element guard in ResetGlobalStatus.
		ResetGlobalStatus();
	}
	#endregion

	#region Methods

	/// <summary>
	/// Clears the properties of the global status.
	/// </summary>
	private void ClearGlobalStatus() => PatternElements.ForEach(itm => itm.IsInGlobalStatus = false);

	/// <summary>
	/// Handles the changed event of the global status drawing attributes.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The event data holding the changed drawing attribute kind.</param>
	protected virtual void OnGlobalStatusDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
	{
		// Only changes of the pattern element attribute matter; all markers are cleared first so
		// at most one item stays highlighted, and a missing or source-less attribute leaves none.
		if (e.Argument != DrawingAttributeKind.PatternElement)
		{
			return;
		}

		ClearGlobalStatus();

		if (!GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out var drawingAttribute))
		{
			return;
		}

		if (drawingAttribute is not IDrawingAttributePatternElement { SourcePatternElementData: { } } drawingAttributeAsPatternElement)
		{
			return;
		}

		// Wrappers are matched by reference to the attribute's source data; if no listed element
		// matches, nothing is highlighted.
		PatternElements.FirstOrDefault(itm => itm.PatternElementLocalViewModel.PatternElementData == drawingAttributeAsPatternElement.SourcePatternElementData)
			?.SetGlobalStatus(true);
	}
	#endregion
	
	#region Ribbon commands

	/// <summary>
	/// Determines whether the event 'Show usages' can be executed with the specific event argument.
	/// </summary>
	private bool OnShowUsagesCommandCanExecute(PatternElementItemWrapperViewModel parameter)
	{
		if (parameter == null)
		{
			return false;
		}

		// Usages exist only for referenced elements, so the dialog is not offered for unused ones.
		return parameter.PatternElementLocalViewModel.MetaDataViewModel.IsReferenced;
	}

	/// <summary>
	/// Executes the event 'Show usages' with the specific event argument.
	/// </summary>
	private void OnShowUsagesCommandExecute(PatternElementItemWrapperViewModel parameter)
	{
		if (parameter.PatternElementLocalViewModel != null)
		{
			// The dialog header shows the element's name, data color and icon.
			var helper = new UsedInformationDialogHelper
			{
				Description = parameter.PatternElementLocalViewModel.Name,
				IndicatorColor = parameter.PatternElementLocalViewModel.DataColor.Color,
				IconResource = "PatternElement16"
			};

			// The used references come from the project's status view model.
			var itemWithUsedInformation = PatternElementCollectionViewModel.PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences(parameter.PatternElementLocalViewModel);

			// A one-entry map from that header to its references is shown modally over the main
			// window.
			var dictView = new Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> { { helper, itemWithUsedInformation } };
			var dlg = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();
			dlg.Init(dictView);
			dlg.DoModal(Application.Current.MainWindow);
		}
	}

	/// <summary>
	/// Determines whether the event 'Show in knit explorer' can be executed with the specific event argument.
	/// </summary>
	private bool OnShowInKnitExplorerCommandCanExecute(object obj)
	{
		// Requires exactly one checked item; database elements are enabled directly, others only
		// if the repository collection knows a knitting action item with the element's id.
		var selectedItems = PatternElements.Where(itm => itm.IsSelected).ToList();
		if (selectedItems.Count != 1)
		{
			return false;
		}

		var selectedItem = selectedItems.First();
		if (selectedItem.PatternElementLocalViewModel.PatternElementData.MetaData.IsFromDb)
		{
			return true;
		}

		var knittingActionItemViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedItem.PatternElementLocalViewModel.PatternElementData.Id);
		return knittingActionItemViewModel != null;
	}

	/// <summary>
	/// Executes the event 'Show in knit explorer' with the specific event argument.
	/// </summary>
	private void OnShowInKnitExplorerCommandExecute()
	{
		// Uses the first checked item; CanExecute has ensured there is exactly one.
		var selectedItem = PatternElements.FirstOrDefault(itm => itm.IsSelected);
		if (selectedItem is null)
		{
			return;
		}

		// A repository item found by the element id wins: the explorer opens for the project kind
		// and selects that item's own ItemId.
		var item = DependencyInjectionFactory.GetInstance<IRepositoryProvider>().GetItem(selectedItem.PatternElementLocalViewModel.Id);
		if (item is not null)
		{
			ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
			InterProcessData?.SetSelectionInKnitExplorer(item.ItemId);
			return;
		}

		// Without a repository item the knitting action item decides: if there is none the
		// explorer only opens, otherwise it opens and selects the pattern element data id.
		var knittingActionItemViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(selectedItem.PatternElementLocalViewModel.PatternElementData.Id);
		if (knittingActionItemViewModel is null)
		{
			ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
			return;
		}

		ProcessStarter.OpenKeExplorer(PatternProjectDataViewModel.PatternProjectData.ProjectKind.ToString());
		InterProcessData?.SetSelectionInKnitExplorer(selectedItem.PatternElementLocalViewModel.PatternElementData.Id);
	}

	/// <summary>
	/// Checks whether the open property dialog service command can be executed.
	/// </summary>
	private bool CanExecuteOnOpenPropertyCommand(PatternElementItemWrapperViewModel itemWrapper) => itemWrapper != null && PatternElements.Count(itm => itm.IsSelected) == 1;

	/// <summary>
	/// Needs the parameter item to carry DiamondData and exactly one checked item; the parameter
	/// need not be the checked one.
	/// </summary>
	private bool CanExecuteOnArygleDialogPropertyCommand(PatternElementItemWrapperViewModel itemWrapper) => itemWrapper != null &&
		itemWrapper.PatternElementLocalViewModel.PatternElementData.DiamondData is not null &&
		PatternElements.Count(itm => itm.IsSelected) == 1;

	/// <summary>
	/// Checks whether the sort by edit time command can be executed.
	/// </summary>
	private bool CanExecuteOnOrderByEditTimeCommand(object commandParameter)
	{
		if (commandParameter is ICheckableCommandParameter parameter)
		{
			// Checked when the current sort uses last-modified time; the name comes from the same
			// expression as in OnOrderByEditTimeCommandExecute, so the two compare equal. The
			// command itself is never disabled.
			parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedPatternElement.LastModifyDateTime));

			parameter.Handled = true;
		}

		return true;
	}

	/// <summary>
	/// Checks whether the sort by name command can be executed.
	/// </summary>
	private bool CanExecuteOnOrderByNameCommand(object commandParameter)
	{
		if (commandParameter is ICheckableCommandParameter parameter)
		{
			// Checked when the sort uses the name path built the same way as in
			// OnOrderByNameCommandExecute.
			parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.Name));

			parameter.Handled = true;
		}

		return true;
	}

	private bool CanExecuteOnOrderByUserDefinedCommand(object commandParameter)
	{
		if (commandParameter is ICheckableCommandParameter parameter)
		{
			// Checked when the sort uses the user-defined sort index path built as in
			// OnOrderByUserDefinedCommandExecute.
			parameter.IsChecked = KnittingElementListCollectionView.SortDescriptions.Any(itm => itm.PropertyName == Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject));

			parameter.Handled = true;
		}

		return true;
	}

	/// <summary>
	/// Checks whether the execute on show tooltip preview command can be executed.
	/// </summary>
	private bool CanExecuteOnShowTooltipPreviewCommand(object commandParameter)
	{
		if (commandParameter is ICheckableCommandParameter parameter)
		{
			// Mirrors ShowTooltipPreview as the checked state; the command is never disabled.
			parameter.IsChecked = ShowTooltipPreview;
			parameter.Handled = true;
		}

		return true;
	}

	/// <summary>
	/// Checks whether the paste command can be executed.
	/// </summary>
	private bool CanExecutePasteCommand(object obj)
	{
		// The two formats written by OnCopyCommandExecute are accepted first.
		if (Clipboard.ContainsData("PatternElementCollection"))
		{
			return true;
		}

		if (Clipboard.ContainsData("PatternElement"))
		{
			return true;
		}

		var dataObject = Clipboard.GetDataObject();

		// Otherwise only a file list on the clipboard can qualify.
		if (dataObject?.GetDataPresent(DataFormats.FileDrop) != true)
		{
			return false;
		}

		var filenames = dataObject.GetData(DataFormats.FileDrop);

		if (filenames == null)
		{
			return false;
		}

		var files = (string[])filenames;

		// Exactly one file is required; two copied files disable the command even if both are
		// images.
		if (files.Length != 1)
		{
			return false;
		}

		var file = files[0];
		var fileInfo = new FileInfo(file);

		// The upper-cased extension is searched in each GDI+ decoder's extension list, e.g. ".png"
		// becomes ".PNG", found in "*.PNG". A file without extension gives an empty string, which
		// every list contains.
		return ImageCodecInfo.GetImageDecoders().Any(itm => itm.FilenameExtension.Contains(fileInfo.Extension.ToUpper()));
	}

	/// <summary>
	/// Checks whether the remove selected command can be executed.
	/// </summary>
	private bool CanExecuteRemoveSelectedCommand(object obj) => PatternElements.Any(
		itm => itm.IsSelected && !itm.IsRenamingMode && !itm.PatternElementLocalViewModel.MetaDataViewModel.IsReferenced && !ApplicationService.ViewManagerService.IsAnyViewAlive(itm.PatternElementLocalViewModel.PatternElementData.StateData));

	/// <summary>
	/// Determines whether the savedAs command can be executed with the specific command parameter.
	/// </summary>
	/// <param name="uiItem">The ui item.</param>
	private bool CanExecuteSaveAsCommand(object uiItem) => PatternElements.Count(itm => itm.IsSelected) == 1;

	/// <summary>
	/// Ignores selection: enabled if any listed element is neither referenced nor open in a live
	/// view of its state data, the same test OnRemoveUnusedCommandExecute applies.
	/// </summary>
	private bool OnRemoveUnusedCommandCanExecute(object obj) =>
		PatternElements.Any(itm => !itm.PatternElementLocalViewModel.MetaDataViewModel.IsReferenced && !ApplicationService.ViewManagerService.IsAnyViewAlive(itm.PatternElementLocalViewModel.PatternElementData.StateData));

	/// <summary>
	/// Executes the copy command.
	/// </summary>
	private void OnCopyCommandExecute()
	{
		var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
		// The latest storage schema is loaded before saving, so clipboard content is written in
		// that schema.
		storageSchema.LoadLatestSchema();

		var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();

		var selectedList = PatternElements.Where(itm => itm.IsSelected).ToList();

		// Nothing selected
		if (selectedList.Count == 0)
		{
			// Nothing checked leaves the clipboard untouched.
			return;
		}

		// One item goes to the "PatternElement" format as one string; several go to
		// "PatternElementCollection" as a list of strings, the two formats OnPasteCommandExecute
		// reads.
		if (selectedList.Count <= 1)
		{
			var patternElement = selectedList.First().PatternElementLocalViewModel.PatternElementData;
			// Each element is exported into a delocalized copy, its form data carried over, the
			// copy serialized and then cleaned up.
			delocalizer.ExportPatternElement(patternElement, out var copyOfPatternElement);
			delocalizer.ExportFormDataToPatternElement(patternElement, copyOfPatternElement, patternElement);
			var stringToSave = copyOfPatternElement.PatternProject.Save(storageSchema, new YElement("PatternElement"));
			Clipboard.SetData("PatternElement", stringToSave.ToString());
			((ICleanup)copyOfPatternElement).Cleanup();
			return;
		}

		var elementsCollection = new List<string>();
		foreach (var itm in selectedList)
		{
			var patternElement = itm.PatternElementLocalViewModel.PatternElementData;
			delocalizer.ExportPatternElement(patternElement, out var copyOfPatternElement);
			delocalizer.ExportFormDataToPatternElement(patternElement, copyOfPatternElement, patternElement);
			var stringToSave = copyOfPatternElement.PatternProject.Save(storageSchema, new YElement("PatternElementCollection"));
			// Entries whose save yields null are left out, so the list can be shorter than the
			// selection.
			if (stringToSave is not null)
			{
				elementsCollection.Add(stringToSave.ToString());
			}
			((ICleanup)copyOfPatternElement).Cleanup();
		}
		
		Clipboard.SetData("PatternElementCollection", elementsCollection);
	}

	/// <summary>
	/// Executes duplicate command.
	/// </summary>
	private void OnDuplicateCommandExecute()
	{
		// The checked items are listed before adding, so copies added during the loop are not
		// duplicated again.
		var items = PatternElements.Where(itm => itm.IsSelected).ToList();

		// One transaction unit spans all duplicates.
		using var eventSynchronizer = new TransactionUnit(TransactionId.PatternElementList_DuplicatePatternElement, true);
		
		foreach (var itm in items)
		{
			var elementColl = PatternElementCollectionViewModel.PatternElementCollection;
			var newElement = GetNewElementWithContentOf(itm.PatternElementLocalViewModel.PatternElementData, elementColl);
			// The copy gets the next free key of the collection and a name made unique against the
			// listed names.
			newElement.Key = elementColl.GetNextFreeKey();
			newElement.MetaData.Name = ValidateNameFor(itm.PatternElementLocalViewModel.PatternElementData.MetaData.Name);

			// Under user-defined sorting the copy goes after the highest existing index, e.g.
			// indices 1 to 4 give 5; otherwise the index is not set here.
			if (PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection.Any())
			{
				if (UseUserDefinedSorting)
				{
					newElement.MetaData.SortIndexForToolWindowsInProject = (ushort) (PatternProjectDataViewModel.PatternElementCollectionViewModel.Collection
						.Max(x => x.MetaDataViewModel.SortIndexForToolWindowsInProject) + 1);
				}
			}

			elementColl.AddPatternElement(newElement);
		}
	}

	private IPatternElementData GetNewElementWithContentOf(IPatternElementData sourcePatternElement, IPatternElementCollection collection)
	{
		if (sourcePatternElement is null || collection is null)
		{
			// A null source or collection gives null.
			return null;
		}

		var pe = collection.CreatePatternElement();
		pe.CreatePatternElement(1, 1);
		sourcePatternElement.CopyTo(pe);
		// ChangeIdentity gives the copy an identity of its own instead of the source's.
		pe.ChangeIdentity();

		return pe;
	}

	/// <summary>
	/// Handles the event 'PatternElementCollectionChanged'.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
	private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Every collection change from the project goes through SyncCollection.
		SyncCollection(PatternElements, e);
	}

	/// <summary>
	/// Handles the event 'Reset'.
	/// </summary>
	/// <param name="sender">The sender.</param>
	/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
	private void OnGlobalStatusOnResetOccured(object sender, EventArgs e)
	{
		// A GlobalStatus reset clears every item's highlight.
		ClearGlobalStatus();
	}

	/// <summary>
	/// Shows the open file dialog and imports the selected file.
	/// </summary>
	private void OnLoadFromFileCommandExecute()
	{
		var dlg = new CommonOpenFileDialog();

		// Offers both pattern element file types under one filter.
		dlg.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation[TranslationKeys.ComponentControls_CommonSaveFileDialog_PatternElement].ToString(), "*.spef, *.sprf"));

		if (Directory.Exists(ApplicationSettings.Directories.MyPatternsDirectory))
		{
			var place = ShellFileSystemFolder.FromFolderPath(ApplicationSettings.Directories.MyPatternElementsDirectory);
			dlg.AddPlace(place, FileDialogAddPlaceLocation.Top);
		}

		dlg.DefaultExtension = ".spef";
		// Starts in the directory stored by the last load or save.
		dlg.InitialDirectory = InterProcessData.GetLastDirectoryForPatternElements();

		var result = dlg.ShowDialog();
		if (result is CommonFileDialogResult.Cancel)
		{
			return;
		}

		string filename = dlg.FileName.Replace("*.", string.Empty);

		// The service imports the file into this collection; a null result means nothing was
		// imported and the remembered directory stays unchanged.
		var peData = ApplicationService.PatternElementService.ImportPatternElementFile(filename, PatternElementCollectionViewModel.PatternElementCollection);
		if (peData is null)
		{
			return;
		}

		if (filename is not null && filename == Path.GetFileNameWithoutExtension(filename))
		{
			if (peData.MetaData.Source is not PatternElementSource.RasterForm)
			{
				filename += ".spef";
			}
			else
			{
				filename += ".sprf"; 
			}
		}

		// The chosen file's directory is remembered for the next dialog; with no directory an
		// empty string is stored.
		InterProcessData.SetLastDirectoryForPatternElements(Path.GetDirectoryName(filename) ?? string.Empty);
	}

	/// <summary>
	/// Opens the pattern element properties dialog for selected pattern element item.
	/// </summary>
	private void OnOpenPropertyCommandExecute(PatternElementItemWrapperViewModel itemWrapper)
	{
		if (itemWrapper == null)
		{
			return;
		}

		// The properties dialog service receives the wrapper's local view model.
		ApplicationService.DialogContainerService.PatternElementPropertiesDialogService.OpenDialog(itemWrapper.PatternElementLocalViewModel);
	}

	/// <summary>
	/// Opens the argyle dialog for selected pattern element item.
	/// </summary>
	private void OnOpenArgyleDialogCommandExecute(PatternElementItemWrapperViewModel itemWrapper)
	{
		if (itemWrapper == null)
		{
			return;
		}

		// An open Argyle dialog is reinitialized with this element's diamond data instead of
		// opening a second one; the flag passed to Init differs between the two paths.
		if (ApplicationService.DialogContainerService.ArgyleDialogService.IsDialogOpen(out var dlg))
		{
			dlg.Init(itemWrapper.PatternElementLocalViewModel.PatternElementData.DiamondData, true);
			return;
		}

		dlg = ApplicationService.DialogContainerService.ArgyleDialogService.OpenDialog();
		dlg.Init(itemWrapper.PatternElementLocalViewModel.PatternElementData.DiamondData, false);
	}

	/// <summary>
	/// Executes the ascending sort by edit time command.
	/// </summary>
	private void OnOrderByEditTimeCommandExecute()
	{
		// Replaces any previous sort with ascending last-modified time.
		KnittingElementListCollectionView.SortDescriptions.Clear();
		KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedPatternElement.LastModifyDateTime), ListSortDirection.Ascending));

		// When the view supports it, the same property drives live sorting, so items move when
		// their edit time changes without a refresh.
		if (KnittingElementListCollectionView.CanChangeLiveSorting)
		{
			KnittingElementListCollectionView.LiveSortingProperties.Clear();
			KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedPatternElement.LastModifyDateTime));

			KnittingElementListCollectionView.IsLiveSorting = true;
		}
		
		// Stores that user-defined order is off; the setter writes it to InterProcessData.
		UseUserDefinedSorting = false;
	}

	/// <summary>
	/// Executes the ascending sort by name command.
	/// </summary>
	private void OnOrderByNameCommandExecute()
	{
		// Replaces any previous sort with ascending name, with live sorting on the same path so
		// renamed items move.
		KnittingElementListCollectionView.SortDescriptions.Clear();
		KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.Name), ListSortDirection.Ascending));

		if (KnittingElementListCollectionView.CanChangeLiveSorting)
		{
			KnittingElementListCollectionView.LiveSortingProperties.Clear();
			KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.Name));

			KnittingElementListCollectionView.IsLiveSorting = true;
		}
		
		UseUserDefinedSorting = false;
	}

	private void OnOrderByUserDefinedCommandExecute()
	{
		// Replaces any previous sort with the ascending user-defined sort index, kept live so
		// changed indices reorder the list.
		KnittingElementListCollectionView.SortDescriptions.Clear();
		KnittingElementListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject), ListSortDirection.Ascending));

		if (KnittingElementListCollectionView.CanChangeLiveSorting)
		{
			KnittingElementListCollectionView.LiveSortingProperties.Clear();
			KnittingElementListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => selectedPatternElement.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject));

			KnittingElementListCollectionView.IsLiveSorting = true;
		}

		// Stores that user-defined order is on.
		UseUserDefinedSorting = true;
	}

	/// <summary>
	/// Pastes pattern elements or an image file from the clipboard.
	/// </summary>
	private void OnPasteCommandExecute()
	{
		var failed = false;
		var failedString = string.Empty;
		// Formats are tried in order: single element, element collection, file list; only the
		// first one present is pasted.
		var dataObject = Clipboard.GetDataObject();
		if (Clipboard.ContainsData("PatternElement"))
		{
			var data = Clipboard.GetData("PatternElement") as string;
			if (data is not null)
			{
				var patternElement = YElement.Parse(data);
				// Errors come back through ref parameters rather than exceptions.
				PastePatternElement(patternElement, ref failed, ref failedString);
			}
			else
			{
				// Data under the format that is not a string counts as a failure with an empty
				// message.
				failed = true;
			}
		}
		else if (Clipboard.ContainsData("PatternElementCollection"))
		{
			var elementsCollection = Clipboard.GetData("PatternElementCollection") as List<string>;
			if (elementsCollection is not null)
			{
				// Each string is parsed and pasted on its own; each failure overwrites
				// failedString, so the message shows the last error while failed stays true.
				foreach (var itm in elementsCollection)
				{
					var patternElement = YElement.Parse(itm);
					PastePatternElement(patternElement, ref failed, ref failedString);
				}
			}
			else
			{
				failed = true;
			}
		}
		else if (dataObject?.GetDataPresent(DataFormats.FileDrop) == true)
		{
			var data = dataObject.GetData(DataFormats.FileDrop);
			if (data != null)
			{
				// Only the first file is imported as an image; CanExecutePasteCommand allows a
				// file list only with exactly one image file. This path reports no error.
				var file = ((string[])data)[0];
				ImportImage(file);
			}
		}

		// One message box for the whole paste.
		if (failed)
		{
			var caption = Translation[TranslationKeys.Error].ToString();
			PhxMessageBox.Show(failedString, caption, MessageBoxButton.OK, MessageBoxImage.Error);
		}
	}

	/// <summary>
	/// Removes the selected pattern elements.
	/// </summary>
	private void OnRemoveSelectedCommandExecute()
	{
		// Does nothing, not even a reset, when no item is checked.
		if (PatternElements.Any(itm => itm.IsSelected))
		{
			using (var eventSynchronizer = new TransactionUnit(TransactionId.PatternElementList_RemoveSelectedPatternElement, true))
			{
				// Of the checked items only those not being renamed, not referenced and not open
				// in a live view are removed; the others stay checked. ToArray snapshots the list,
				// so PatternElements can change during the removals without breaking the
				// enumeration.
				PatternElements.ToArray().Where(itm => itm.IsSelected && !itm.IsRenamingMode && !itm.PatternElementLocalViewModel.MetaDataViewModel.IsReferenced && !ApplicationService.ViewManagerService.IsAnyViewAlive(itm.PatternElementLocalViewModel.PatternElementData.StateData)).Select(itm => itm.PatternElementLocalViewModel.PatternElementData).ForEach(itm => PatternElementCollectionViewModel.RemovePatternElement(itm));
			}

			ResetGlobalStatus();
		}
	}

	/// <summary>
	/// Executes the saveAs command.
	/// </summary>
	/// <param name="itemToSave">The command parameter.</param>
	private void OnSaveAsCommandExecute(PatternElementItemWrapperViewModel itemToSave)
	{
		// A delocalized copy is saved, never the listed element; the copy is modified below before
		// writing.
		var delocalizer = DependencyInjectionFactory.GetInstance<IDelocalizer>();
		var patternElement = itemToSave.PatternElementLocalViewModel.PatternElementData;
		delocalizer.ExportPatternElement(patternElement, out var copyOfPatternElement);
		delocalizer.ExportFormDataToPatternElement(patternElement, copyOfPatternElement, patternElement);
		var dlg = new CommonSaveFileDialog();
		// Raster form elements save as .sprf with their own filter text, all others as .spef; the
		// default file name is the element name made file-system compatible plus the extension.
		if (patternElement.MetaData.Source is not PatternElementSource.RasterForm)
		{
			dlg.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation[TranslationKeys.ComponentControls_CommonSaveFileDialog_PatternElement].ToString(), "*.spef"));
			dlg.DefaultExtension = ".spef";
			dlg.DefaultDirectory = InterProcessData.GetLastDirectoryForPatternElements();
			dlg.DefaultFileName = copyOfPatternElement.MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".spef";
		}
		else
		{
			dlg.Filters.Add(new CommonFileDialogFilter(TranslationManager.Translation[TranslationKeys.ComponentControls_CommonSaveFileDialog_PatternElementRasterForm].ToString(), "*.sprf"));
			dlg.DefaultExtension = ".sprf";
			dlg.DefaultDirectory = InterProcessData.GetLastDirectoryForPatternElements();
			dlg.DefaultFileName = copyOfPatternElement.MetaData.Name.MakeWindowsFileSystemCompatibleFilename() + ".sprf";
		}

		// Schemas sorted by numeric version, newest first, so index 0, preselected below, is the
		// latest; e.g. versions 3, 1, 2 are listed as 3, 2, 1.
		var installedVersions = DependencyInjectionFactory.GetInstance<IStorageSchema>().GetPossibleSchemas().OrderBy(itm => itm.SchemaVersionNumeric).Reverse().ToList();
		var grp = new CommonFileDialogGroupBox("grp", Translation[TranslationKeys.CommonDialogs_FileVersion].ToString());
		var schemaVersionComboBox = new CommonFileDialogComboBox("cb1");
		foreach (var itm in installedVersions)
		{
			// Each entry shows the version and, when present, its title in parentheses.
			schemaVersionComboBox.Items.Add(string.IsNullOrEmpty(itm.SchemaTitle) ? new CommonFileDialogComboBoxItem(itm.SchemaVersion) : new CommonFileDialogComboBoxItem(itm.SchemaVersion + " (" + itm.SchemaTitle + ")"));
		}

		schemaVersionComboBox.SelectedIndex = 0;

		grp.Items.Add(schemaVersionComboBox);
		dlg.Controls.Add(grp);

		var result = dlg.ShowDialog();
		if (result is CommonFileDialogResult.Cancel)
		{
			return;
		}

		string filename = dlg.FileName.Replace("*.", string.Empty);
		// A chosen name without extension gets the extension that matches the element source.
		if (filename is not null && filename == Path.GetFileNameWithoutExtension(filename))
		{
			if (patternElement.MetaData.Source is not PatternElementSource.RasterForm)
			{
				filename += ".spef";
			}
			else
			{
				filename += ".sprf"; 
			}
		}

		var directory = Path.GetDirectoryName(filename);
		if (directory != null)
		{
			InterProcessData.SetLastDirectoryForPatternElements(directory);
		}

		{
			// Every border color entry and table form mark in the copy is set to Key16.Empty; the
			// flags only record whether any held a value, and then one message tells the user the
			// references were removed.
			var isTableBorderColorReset = false;
			foreach (var itm in copyOfPatternElement.TableFormBorderColor)
			{
				isTableBorderColorReset = isTableBorderColorReset || itm.FadeoutPatternElementKeyOrId != Key16.Empty;
				itm.FadeoutPatternElementKeyOrId = Key16.Empty;
			}

			var isTableFormMarksReset = false;
			foreach (var itm in copyOfPatternElement.TableFormMarks)
			{
				isTableFormMarksReset = isTableFormMarksReset || itm.PatternElement != Key16.Empty;
				itm.PatternElement = Key16.Empty;
			}

			if (isTableBorderColorReset || isTableFormMarksReset)
			{
				PhxMessageBox.Show(Translation[TranslationKeys.MessageBox_Description_PatternPartsReferencesToBorderColorTableHasBeenRemoved].ToString());
			}
		}
		// The saved element is named after the file, e.g. saving to Rib.spef names the copy Rib.
		copyOfPatternElement.MetaData.Name = Path.GetFileNameWithoutExtension(filename);

		// Indexes the same sorted list that filled the combo box.
		var schema = installedVersions[schemaVersionComboBox.SelectedIndex];
		copyOfPatternElement.SaveFile(filename, schema, true);
		((ICleanup)copyOfPatternElement).Cleanup();
	}

	/// <summary>
	/// Executes the selectAll command.
	/// </summary>
	private void OnSelectAllCommandExecute() => PatternElements.ForEach(itm => itm.IsSelected = true);

	/// <summary>
	/// Handles the show preview command.
	/// </summary>
	private void OnShowTooltipPreviewCommandExecute() => ShowTooltipPreview = !ShowTooltipPreview;

	/// <summary>
	/// Handles the show tooltip command.
	/// </summary>
	private void OnShowToolTipCommandExecute() => ShowNameInToolTip = !ShowNameInToolTip;

	/// <summary>
	/// Handles the show fabric thumbnail command.
	/// </summary>
	private void OnShowPatternElementFabricThumbnailCommandExecute() => GeneralOptionViewModel.ShowKnittingElementFabricThumbnail =
		!GeneralOptionViewModel.ShowKnittingElementFabricThumbnail;

	/// <summary>
	/// Requires a parameter and exactly one checked item.
	/// </summary>
	private bool OnStartRenameCommandCanExecute(PatternElementItemWrapperViewModel itemWrapper) => itemWrapper != null && PatternElements.Count(itm => itm.IsSelected) == 1;

	/// <summary>
	/// Only switches the wrapper into rename mode.
	/// </summary>
	private void OnStartRenameCommandExecute(PatternElementItemWrapperViewModel itemWrapper) => itemWrapper.IsRenamingMode = true;

	/// <summary>
	/// Flips the persisted small-variant flag.
	/// </summary>
	private void OnSwitchViewCommandExecute() => ShowSmallVariant = !ShowSmallVariant;

	/// <summary>
	/// Removes all pattern elements that are not used.
	/// </summary>
	private void OnRemoveUnusedCommandExecute()
	{
		// Removes every listed element that is neither referenced nor open in a live view, checked
		// or not, in one transaction unit; the snapshot guards the enumeration as in
		// OnRemoveSelectedCommandExecute.
		using (var eventSynchronizer = new TransactionUnit(TransactionId.PatternElementList_RemoveSelectedPatternElement, true))
		{
			PatternElements.ToArray().Where(itm => !itm.PatternElementLocalViewModel.MetaDataViewModel.IsReferenced && !ApplicationService.ViewManagerService.IsAnyViewAlive(itm.PatternElementLocalViewModel.PatternElementData.StateData)).Select(itm =>
				itm.PatternElementLocalViewModel.PatternElementData).ForEach(itm => PatternElementCollectionViewModel.RemovePatternElement(itm));
		}

		// Resets only if a pattern element drawing attribute is present; unlike ResetGlobalStatus
		// this ignores transformed elements.
		if (GlobalStatus.DrawingAttributes.TryGetValue<object>(DrawingAttributeKind.PatternElement, out _))
		{
			GlobalStatus.Reset();
		}
	}

	private void SetSelectionInGlobalStatus()
	{
	}

	private void OnImportPatternElementCommandExecute()
	{
		var dlg = new CommonOpenFileDialog();

		// Offers BMP, JPEG, PNG and TIFF files; a confirmed choice goes to ImportImage.
		dlg.Filters.Add(new CommonFileDialogFilter(Translation[TranslationKeys.Properties_Pictures].ToString(), "*.bmp; *.jpg; *.png; *.tif"));

		if (dlg.ShowDialog() == CommonFileDialogResult.Ok)
		{
			ImportImage(dlg.FileName);
		}
	}

	private void ImportImage(string fileName)
	{
		// The image dialog runs inside a transaction unit that lasts until the method returns.
		using var eventSynchronizer = new TransactionUnit(TransactionId.PatternElementList_DuplicatePatternElement, true);
		var dlg = DependencyInjectionFactory.GetInstance<IImageToPatternElementDialog>();

		// The dialog is shown only if Init accepts the file and project; it is cleaned up in both
		// cases.
		if (dlg.Init(new Uri(fileName), PatternElementCollectionViewModel.PatternProjectDataViewModel))
		{
			dlg.DoModal(Application.Current.MainWindow, false);
		}
		((ICleanup)dlg).Cleanup();
	}



	/// <summary>
	/// Syncs the wrapper collection with the changes of the pattern element collection.
	/// </summary>
	/// <param name="observableCollection">The collection to sync.</param>
	/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
	private void SyncCollection(ICollection<PatternElementItemWrapperViewModel> observableCollection, NotifyCollectionChangedEventArgs e)
	{
		// Only Add and Remove are handled; Reset, Replace and Move leave the wrapper list as it
		// is.
		switch (e.Action)
		{
			case NotifyCollectionChangedAction.Add:
				if (e.NewItems is not null)
				{
					foreach (var newItem in e.NewItems.OfType<IPatternElementLocalViewModel>())
					{
						// Elements that already have a wrapper are skipped, so replaying the
						// collection creates no duplicates.
						if (!observableCollection.All(itm => itm.PatternElementLocalViewModel != newItem))
						{
							continue;
						}

						var wrapper = new PatternElementItemWrapperViewModel(this, newItem);
						// A new element with index 0 goes after the highest listed index, e.g. 1,
						// 2, 5 gives 6; the first element in an empty list always gets 1; a
						// non-zero index on a non-empty list is kept. The index is written to the
						// element's metadata.
						if (newItem.MetaDataViewModel.SortIndexForToolWindowsInProject == 0 && PatternElements.Any())
						{
							var max = PatternElements.Max(x => x.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);

							newItem.MetaDataViewModel.SortIndexForToolWindowsInProject = ++max;
						}
						else if (!PatternElements.Any())
						{
							newItem.MetaDataViewModel.SortIndexForToolWindowsInProject = 1;
						}

						observableCollection.Add(wrapper);
					}
				}

				break;
			case NotifyCollectionChangedAction.Remove:
			{
				if (e.OldItems is not null)
				{
					foreach (var oldItm in e.OldItems.OfType<IPatternElementLocalViewModel>())
					{
						var item = oldItm;
						// Matched by reference to the local view model; elements without a wrapper
						// are ignored.
						var observableCol = observableCollection.FirstOrDefault(itm => itm != null && itm.PatternElementLocalViewModel == item);

						if (observableCol != null)
						{
							observableCollection.Remove(observableCol);
						}
					}
				}

				// After each Remove event all remaining items are renumbered from 1 in their
				// current index order, closing gaps: 1, 3, 4 becomes 1, 2, 3.
				var sortedObservableCollection = observableCollection.OrderBy(itm => itm.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject);
				ushort start = 1;
				foreach (var itm in sortedObservableCollection)
				{
					itm.PatternElementLocalViewModel.MetaDataViewModel.SortIndexForToolWindowsInProject = start++;
				}

				break;
			}
		}
	}

	private string ValidateNameFor(string originalName)
	{
		// An empty name falls back to the translated default name, and to "PatternElement" if that
		// is empty as well.
		if (string.IsNullOrEmpty(originalName))
		{
			originalName = Translation[TranslationKeys.PatternElementDefaultName].ToString();
			if (string.IsNullOrEmpty(originalName))
			{
				originalName = "PatternElement";
			}
		}

		var count = 0;
		var allPatternElementNames = PatternElements.Select(itm => itm.PatternElementLocalViewModel.MetaDataViewModel.Name).ToList();
		var currentName = originalName;
		// Appends " (n)" with the smallest n not in use, compared case-sensitively; e.g. with
		// "Rib" and "Rib (1)" listed, "Rib" yields "Rib (2)", while "Rib (1)" yields "Rib (1)
		// (1)".
		while (allPatternElementNames.Contains(currentName))
		{
			count++;
			currentName = originalName + " (" + count + ")";
		}

		return currentName;
	}

	/// <summary>
	/// Handles the command <see cref="MultipleRenamingCommand"/>.
	/// </summary>
	private void OnMultipleRenamingCommandExecute()
	{
		var dlg = DependencyInjectionFactory.GetInstance<IMultipleRenamingDialog>();
		// The dialog receives the checked items as they are when the command runs.
		dlg.Init(SelectedItems);
		dlg.DoModal(Application.Current.MainWindow);
	}

	private void PastePatternElement(YElement yPatternElement, ref bool fail, ref string outputErrorMessage)
	{
		// The entry is loaded into a fresh instance from the dependency injection factory; if
		// loading fails the error text is set, fail becomes true and the method returns.
		var clonedPatternElement = DependencyInjectionFactory.GetInstance<IPatternElementData>();

		if (clonedPatternElement.PatternProject.Load(yPatternElement) == false)
		{
			outputErrorMessage = TranslationManager.Translation[TranslationKeys.ComponentControls_MsgBox_ErrorPastePatternElement].ToString();
			fail = true;
			return;
		}

		if (true /* other version: clonedPatternElement.MetaData.SourceStateKind != StateKind.Default && clonedPatternElement.MetaData.SourceStateKind != StateKind.PatternElementInSeries (no such state kinds here) */)
		{
			outputErrorMessage = TranslationManager.Translation[TranslationKeys.PatternElementList_Paste_Error_SourceStateKind].ToString();
			fail = true;
			return;
		}

		if (false /* other version: GlobalStatus.PatternProjectDataViewModel.ProjectKind is PatternProjectKind.DesignProject (no such project kind here) */)
		{
			if(clonedPatternElement.PatternProject.ModuleCollection.ModuleRegionHosts.Any(itm=>itm.Module.ModuleType is ModuleTypes.JacquardSymbol))
			{
				outputErrorMessage = TranslationManager.Translation[TranslationKeys.ComponentControls_MsgBox_ErrorPastePatternElement_NoJacquardSymbolModulesInDesignProject].ToString();
				fail = true;
				return;
			}
		}

		if (PatternElementCollectionViewModel.Collection.Select(itm => itm.Id).ToHashSet().Contains(clonedPatternElement.Id))
		{
			((IKnittingElementBaseData)clonedPatternElement).ChangeIdentity();
			clonedPatternElement.MetaData.Color = clonedPatternElement.Id.ToColor();
		}

		clonedPatternElement.MetaData.Name = ValidateNameFor(clonedPatternElement.MetaData.Name); 
		
		using var eventSynchronizer = new WeakTransactionUnit(TransactionId.PatternElementList_DuplicatePatternElement);
		ApplicationService.PatternElementService.LocalizePatternElement(clonedPatternElement, PatternElementCollectionViewModel.PatternElementCollection);
	}
	#endregion
}
