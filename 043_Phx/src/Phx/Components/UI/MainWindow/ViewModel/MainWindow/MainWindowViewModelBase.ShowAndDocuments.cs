/*
 * Forwards requests to show and select setup tables to the setup editor tool window, and runs the
 * main window's lifecycle steps: cleanup, language refresh, focusing, closing and tracking of open
 * documents. The show methods do nothing when the setup editor view model is null, except the
 * SintralPrint and take-down main methods, which have their own routes to a tool window. An array
 * of open document view models is cached; OnDocumentWindowCollectionChanged clears it on Add,
 * Remove and Reset. The dock site passed to OnMainWindowLoadedCalled is stored for focusing and
 * for activating a document after one closes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Phx.Components.Business;
using Phx.Components.Business.Communication.Scheduling;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Switch2Graph;
using Phx.Components.DataRepositories;
using Phx.Components.DataRepositories.Layout;
using Phx.Components.DataRepositories.OTI.Start;
using Phx.Components.DataRepositories.PageLayout;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.APIDialogs.Common;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.MainWindow.Service;
using Phx.Components.UI.MainWindow.ViewModel.Ribbon;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using static Phx.Components.UI.Printing;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.SintralPrint;
using Phx.Components.UI.VmControls.OTI.DocumentWindow.KnittingSequence;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CurveGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.DescriptionOfOperationRepRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FeederInstructionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroupRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TrickPatternRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YARef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YaStartBlockRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciFabricTypeSelectRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiUnitStartRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.PatternEngine.Checking;


namespace Phx.Components.UI.MainWindow.ViewModel.MainWindow
{
  public abstract partial class MainWindowViewModelBase : ViewModelBase, IToolWindowManagerService,
    IEventAggregatorConsumer<ActivateHelpMessage>, IHotkeyConfigurationMainWindowViewModel, IHotKeyMouseOverService,
    IEventAggregatorConsumer<EvidenceMessageOutput>
  {
    /// <summary>
    /// Opens the SintralPrint view first, then selects the given keys either in the dedicated
    /// SintralPrint tool window, if one exists, or through the setup editor.
    /// </summary>
    public void ShowSintralPrint(Key16[] keys)
    {
      ShowSintralPrint();
      if (ToolWindowSintralPrintViewModel != null)
      {
        var v = ((ToolWindowSintralPrintViewModel)ToolWindowSintralPrintViewModel).ToolWindowContentViewModel;
        // Keeps each row whose key appears in keys, so keys must not be null; an empty array
        // yields an empty selection list, and a row is matched once even if its key is listed
        // twice.
        var items = v.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
        v.ScrollAndSelectedItem(items);
      }
      else
      {
        // Reached only when no dedicated SintralPrint tool window exists; this branch relies on
        // the setup editor view model instead.
        ToolWindowSetupEditorViewModel.ShowSintralPrint(keys);
      }
    }

    /// <summary>
    /// Each of the following show methods uses ?. so it silently does nothing until the setup
    /// editor tool window view model exists.
    /// </summary>
    public void ShowStitchLengthCorrection()
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthCorrection();
    }

    public void ShowStitchLengthGroup()
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthGroup();
    }

    public void ShowStitchLengthGroup(Key16[] stitchLengthGroupKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthGroup(stitchLengthGroupKeys);
    }

    /// <summary>
    /// Calls the same ShowStitchLengthGroup(keys) as the overload above, so the two methods
    /// currently behave identically.
    /// </summary>
    public void ShowStitchLengthGroupMainItems(Key16[] stitchLengthGroupKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthGroup(stitchLengthGroupKeys);
    }

    public void ShowStitchLengthSecond()
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthSecond();
    }

    public void ShowStitchLengthSecond(Key16[] stitchLengthSecondKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthSecond(stitchLengthSecondKeys);
    }

    public void ShowStitchLengthSecondMainItems(Key16[] stitchLengthSecondKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthSecondMainItems(stitchLengthSecondKeys);
    }

    public void ShowStitchLengthSecondIfVisible(Key16[] stitchLengthSecondKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowStitchLengthSecondIfVisible(stitchLengthSecondKeys);
    }

    public void ShowTakeDownCorrection()
    {
      ToolWindowSetupEditorViewModel?.ShowTakeDownCorrection();
    }

    public void ShowYci()
    {
      ToolWindowSetupEditorViewModel?.ShowYci();
    }

    public void ShowYci(Key16[] yciKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYci(yciKeys);
    }

    public void ShowYciMainItems(Key16[] yciKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYciMainItems(yciKeys);
    }

    public void ShowYcli()
    {
      ToolWindowSetupEditorViewModel?.ShowYcli();
    }

    /// <summary>
    /// Takes a parameter named yciKeys and passes it unchanged to ShowYcli.
    /// </summary>
    public void ShowYcli(Key16[] yciKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYcli(yciKeys);
    }

    public void ShowYciIfVisible(Key16[] yciKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYciIfVisible(yciKeys);
    }

    public void ShowYcliIfVisible(Key16[] yciKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYcliIfVisible(yciKeys);
    }

    public void ShowNeedleBedDistanceIfVisible(Key16[] needleBedDistanceKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowNeedleBedDistanceIfVisible(needleBedDistanceKeys);
    }

    public void ShowYdi()
    {
      ToolWindowSetupEditorViewModel?.ShowYdi();
    }

    public void ShowYdi(Key16[] ydiKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYdi(ydiKeys);
    }

    public void ShowYdiMainItems(Key16[] ydiKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYdiMainItems(ydiKeys);
    }

    public void ShowYdiIfVisible(Key16[] ydiKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYdiIfVisible(ydiKeys);
    }

    public void ShowYpi()
    {
      ToolWindowSetupEditorViewModel?.ShowYpi();
    }

    public void ShowYpi(Key16[] ypiKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYpi(ypiKeys);
    }

    public void ShowYpiMainItems(Key16[] ypiKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowYpiMainItems(ypiKeys);
    }

    public void ShowNeedleBedDistance()
    {
      ToolWindowSetupEditorViewModel?.ShowNeedleBedDistance();
    }

    public void ShowNeedleBedDistanceItem(Key16[] needleBedDistanceKeys)
    {
      ToolWindowSetupEditorViewModel?.ShowNeedleBedDistanceItem(needleBedDistanceKeys);
    }

    /// <summary>
    /// Prefers the setup editor; only when it is null does the call go to the take-down
    /// configuration tool window.
    /// </summary>
    public void ShowTakeDownMainIfVisible(Key16[] keys)
    {
      if (ToolWindowSetupEditorViewModel != null)
      {
        ToolWindowSetupEditorViewModel.ShowTakeDownMainIfVisible(keys);
        return;
      }

      ToolWindowTakeDownConfigurationViewModel.ShowTakeDownMainIfVisible(keys);
    }

    public DocumentWindowViewModelBase[] GetOpenDocumentWindowViewModels()
    {
      // Builds the array once and returns that same instance until the collection handler sets the
      // cache to null; a Move or Replace on the collection does not clear it.
      return documentWindowViewModelCache ??= DocumentWindowItems.ToArray();
    }

    /// <summary>
    /// Cleans up dialogs, then every open document and tool window, then detaches handlers and
    /// inter-process callbacks, and calls the base cleanup last.
    /// </summary>
    public override void Cleanup()
    {
      DialogContainerService.Cleanup();

      // Documents are cleaned up here while still in the collection, so the Remove branch of
      // OnDocumentWindowCollectionChanged does not run for them.
      foreach (var openDocument in DocumentWindowItems)
      {
        openDocument.Cleanup();
      }

      foreach (var viewModel in ToolWindowItems)
      {
        viewModel.Cleanup();
      }

      // Detaching these handlers stops later collection changes, layout switches or inter-process
      // notifications from calling back into this view model.
      ToolWindowItems.CollectionChanged -= OnToolWindowItemsChanged;
      DocumentWindowItems.CollectionChanged -= OnDocumentWindowCollectionChanged;

      OptionManagementViewModel.LayoutConfigurationViewModel.SelectedLayoutChanged -= OnCurrentLayoutChanged;
      InterProcessData.UnregisterNotifyActiveInstanceByFileName(OnActiveByFileName);
      InterProcessData.UnregisterNotifyRepositoryKnittingElementChanged(RepositoryKnittingElementChanged);
      InterProcessData.UnregisterNotifyRepositoryYarnElementChanged(RepositoryYarnElementChanged);

      base.Cleanup();
    }

    /// <summary>
    /// Refreshes translated text everywhere: the ribbon, the bound texts on this view model, every
    /// tool window, every open document, then the docking resources and finally the base view
    /// model.
    /// </summary>
    public override void OnLanguageChanged()
    {
      // ribbon refresh
      RibbonViewModel.OnLanguageChanged();
      // Raising PropertyChanged makes bindings re-read these texts in the new language.
      OnPropertyChanged(() => CopyrightText);
      OnPropertyChanged(() => ProductDetailText);

      // toolwindow refresh
      foreach (var toolWindowViewModel in ToolWindowItems)
      {
        toolWindowViewModel.ChangeLanguage();
      }

      // documentwindow refresh
      var f = GetOpenDocumentWindowViewModels();
      foreach (var viewModelBase in f)
      {
        viewModelBase.ChangeLanguage();
      }

      UpdateActiProResources();

      base.OnLanguageChanged();
    }

    /// <summary>
    /// Focuses the document window with the latest LastActiveDateTime rather than the first in
    /// order; among equal times, FirstOrDefault picks the earliest in the list.
    /// </summary>
    internal void TryToFocusFirstDocument()
    {
      // Runs synchronously at Background priority, so work queued at higher priorities is
      // processed first; nothing happens if no dock site is set yet.
      DockSiteControl?.Dispatcher?.Invoke(() =>
      {
        if (DockSiteControl.DocumentWindows.Any())
        {
          var lastActiveDate = DockSiteControl.DocumentWindows.Max(itm => itm.LastActiveDateTime);
          var itm2 = DockSiteControl.DocumentWindows
            .FirstOrDefault(itm => itm.LastActiveDateTime == lastActiveDate);
          if (itm2 == null)
          {
            // Fallback for when no window matches: keyboard focus goes to the dock site itself.
            DockSiteControl.Focus();
            Keyboard.Focus(DockSiteControl);
          }
          else
          {
            itm2.IsActive = true;
            itm2.Activate(true);
            itm2.Focus();
            Keyboard.Focus(itm2);
          }
        }
      }, DispatcherPriority.Background);
    }


    /// <summary>
    /// Returns null here; OnClosingCommandExecute saves its layout only when a derived class
    /// returns a view model.
    /// </summary>
    internal virtual DocumentWindowViewModelBase GetSingleDocumentApplicationContent() => null;

    /// <summary>
    /// Must run before document removals, since the Remove branch reads
    /// DockSiteControl.PrimaryDocument without checking the dock site for null.
    /// </summary>
    internal void OnMainWindowLoadedCalled(ActiproSoftware.Windows.Controls.Docking.DockSite dockSite)
    {
      DockSiteControl = dockSite;

      var getInstance = DependencyInjectionFactory.GetInstance<IOutputMessageService>();
      // If the service is null, the comparison is null > 0, which is false, so the output window
      // is not shown.
      if (getInstance?.EvidenceMessageOutputs.Count > 0)
      {
        ToolWindowOutputMessagesViewModel?.Show();
      }
    }

    /// <summary>
    /// Saves the layout of the single-document content, of every open document and of every tool
    /// window, then decides whether closing is cancelled.
    /// </summary>
    protected virtual void OnClosingCommandExecute(CancelEventArgs e)
    {
      GetSingleDocumentApplicationContent()?.SaveLayout();
      foreach (var viewModelBase in GetOpenDocumentWindowViewModels())
      {
        viewModelBase.SaveLayout();
      }

      foreach (var viewModelBase in ToolWindowItems)
      {
        viewModelBase.SaveLayout();
      }

      // Moving focus away from the current element lets a control that pushes its binding on lost
      // focus commit its value first.
      VisualHelperClass.MoveFocusToNextUiElement();
      // CanCloseMainWindow returns true here, so this method on its own never cancels the close.
      e.Cancel = !CanCloseMainWindow();
    }

    /// <summary>
    /// Returns true when closing may go on and false when it must stop; an unmodified project
    /// returns true without asking.
    /// </summary>
    protected bool MainWindowClosingShouldSaveChanges()
    {
      if (PatternProjectDataViewModel.IsModified)
      {
        var text = Translation["MainWindow_PhxMessageBox_TextDoYouWantToSaveChanges"].ToString();
        var caption = Translation["MainWindow_PhxMessageBox_CaptionSaveChanges"].ToString();
        var messageBoxResult = PhxMessageBox.Show(text, caption, MessageBoxButton.YesNoCancel);


        // Cancel, or a dialog closed without a choice, stops the close.
        if (messageBoxResult == MessageBoxResult.None || messageBoxResult == MessageBoxResult.Cancel)
        {
          return false;
        }

        if (messageBoxResult == MessageBoxResult.Yes)
        {
          RibbonViewModel.SaveCommand.Execute();
          // Example: the user picks Yes, the save runs, yet the project is still modified, so
          // false is returned and the window stays open; picking No returns true and discards the
          // changes.
          if (PatternProjectDataViewModel.IsModified)
          {
            return false;
          }
        }
      }

      return true;
    }


    protected bool CanCloseMainWindow()
    {
      return true;
    }

    /// <summary>
    /// After every collection change, whatever the action, it updates the ribbon's active document
    /// and contextual tab and runs CheckOpenViews.
    /// </summary>
    protected virtual void OnDocumentWindowCollectionChanged(object sender,
      System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
          if (e.NewItems != null)
          {
            foreach (var newItem in e.NewItems.OfType<DocumentWindowViewModelBase>())
            {
              // Each new document reports its tool window layout changes to this view model.
              newItem.ToolWindowLayoutChanged += OnDocumentWindowLayoutChanged;
            }
          }

          // The cached array no longer matches the collection, so it is dropped and rebuilt on the
          // next GetOpenDocumentWindowViewModels call.
          documentWindowViewModelCache = null;
          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          if (e.OldItems != null)
          {
            var oldItems = e.OldItems.OfType<DocumentWindowViewModelBase>();
            var knittingActionViewViewModelBase = e.OldItems.OfType<IDocumentWindowKnittingActionItemViewViewModelBase>();

            // The current cursor is saved and a wait cursor shown while layouts are saved and
            // documents cleaned up; the saved cursor is restored at the end.
            var cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            foreach (var oldItem in oldItems)
            {
              oldItem.SaveLayout();
              oldItem.Cleanup();
              // Detaching the handler means a removed document no longer reports layout changes to
              // this view model.
              oldItem.ToolWindowLayoutChanged -= OnDocumentWindowLayoutChanged;
            }

            if (knittingActionViewViewModelBase.Any())
            {
              if (sender is ObservableCollection<DocumentWindowViewModelBase> ee)
              {
                // Only once the last knitting action view has closed are drawing attributes that
                // can be drawn only in knitting elements removed; this needs the sender to be the
                // document collection itself.
                if (!ee.OfType<IDocumentWindowKnittingActionItemViewViewModelBase>().Any())
                {
                  GlobalStatus.DrawingAttributes.RemoveAllDrawingAttributesWhichAreOnlyDrawableInKnittingElements();
                }
              }
            }

            // Activates the dock site's primary document, if it has one, so a document window is
            // active after the close.
            DockSiteControl.PrimaryDocument?.Activate(true);
            documentWindowViewModelCache = null;
            Mouse.OverrideCursor = cursor;
          }

          break;
        case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
          foreach (var viewModelBase in GetOpenDocumentWindowViewModels())
          {
            // Removing before adding leaves exactly one subscription per document, whether or not
            // it was already attached.
            viewModelBase.ToolWindowLayoutChanged -=
              OnDocumentWindowLayoutChanged;
            viewModelBase.ToolWindowLayoutChanged += OnDocumentWindowLayoutChanged;
          }

          documentWindowViewModelCache = null;
          break;
      }


      RibbonViewModel.UpdateActiveDocument();
      RibbonViewModel.UpdateContextualTab(true);
      CheckOpenViews();
    }
  }
}
