/*
 * Hosts the ribbon's drawing-options commands and keeps their enabled state in step with the
 * active drawing area and the current document. The constructor subscribes to global-status and
 * document-change events and builds four commands. Apply, apply-continue and reset look at the
 * active drawing area held by the global status. Re-initialise depends on whether the state data
 * of the current drawing document is selected. That state data is tracked through
 * CurrentActiveStateData, whose change events refresh the selection flag. The execute handlers act
 * on whatever view the view manager reports as active.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Drawing;
using System.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls.DrawingOptions
{
   public class DrawingOptionsControlViewModel : BindingBase, ICleanup
   {
      public IGlobalStatus GlobalStatus
      {
         get;
      } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

      public DrawingOptionsControlViewModel(RibbonViewModelBase parentViewModel)
      {
         ParentViewModel = parentViewModel;

         // Raising a change for CurrentActiveDrawingNdAreaViewModel lets bindings and the reset
         // command re-read the area, since that property only forwards to the global status and
         // holds no value of its own.
         GlobalStatus.CurrentDrawingNdAreaViewModelChanged += OnCurrentDrawingNdAreaViewModelChanged;
         // Each document switch re-evaluates move-range visibility and may replace the tracked
         // state data; see OnCurrentDocumentChanged.
         DependencyInjectionFactory.GetInstance<IApplicationService>().CurrentDocumentChanged += OnCurrentDocumentChanged;

         // The execute lambda dereferences the current drawing area view model without a null check,
         // so it assumes one is active; the can-execute lambda returns false when none is active.
         ResetDrawingSettingsCommand = new ActionRibbonCommand(() => CurrentActiveDrawingNdAreaViewModel.ResetOptions(), o => CurrentActiveDrawingNdAreaViewModel?.GetIsNotDefaultSettings() == true, true)
         {
            LabelTranslationKey = "ResetGlobalSettings_Tooloption",
            ScreenTipDescriptionTranslationKey = "ResetGlobalSettings_TooloptionTooltip",
            ScreenTipHeaderTranslationKey = "ResetGlobalSettings_TooloptionTooltipHeader",
            ImageSourceSmallKey = "ResetToolOption16_Colored",
            ImageSourceLargeKey = "ResetToolOption16_Colored",
         };

         ApplyCommand = new ActionRibbonCommand(OnApplyExecute, OnApplyCanExecute, true)
         {
            LabelTranslationKey = "DrawingOptions_ApplyDrawing",
            ScreenTipDescriptionTranslationKey = "DrawingOptions_ApplyDrawing_Tooltip",
            ImageSourceSmallKey = "Apply16"
         };
         ApplyContinueCommand = new ActionRibbonCommand(OnApplyContinueExecute, OnApplyContinueCanExecute, true)
         {
            LabelTranslationKey = "DrawingOptions_ApplyContinueDrawing",
            ScreenTipDescriptionTranslationKey = "DrawingOptions_ApplyContinueDrawing_Tooltip",
            ImageSourceSmallKey = "Apply16"
         };
         ReInitialiseCommand = new ActionRibbonCommand(OnReInitialiseDrawingExecute, OnReInitialiseDrawingCanExecute, true)
         {
            LabelTranslationKey = "DrawingOptions_ReInitialiseDrawing",
            ScreenTipDescriptionTranslationKey = "DrawingOptions_ReInitialiseDrawing_Tooltip",
            ImageSourceSmallKey = "Refresh16"
         };
      }

      private void OnCurrentDrawingNdAreaViewModelChanged(object sender, System.EventArgs<IDrawingNdAreaBaseViewModel> e)
      {
         OnPropertyChanged(() => CurrentActiveDrawingNdAreaViewModel);
      }

      public ActionRibbonCommand ApplyCommand
      {
         get; set;
      }
      public ActionRibbonCommand ApplyContinueCommand
      {
         get; set;
      }
      public ActionRibbonCommand ReInitialiseCommand
      {
         get; set;
      }
      /// <summary>
      /// A computed pass-through with no backing field, so it only notifies through
      /// OnCurrentDrawingNdAreaViewModelChanged.
      /// </summary>
      public IDrawingNdAreaBaseViewModel CurrentActiveDrawingNdAreaViewModel => GlobalStatus.CurrentActiveDrawingNdAreaViewModel;

      bool isKnittingElement;
      public bool IsKnittingElement
      {
         get => isKnittingElement;
         set
         {
            if (isKnittingElement != value)
            {
               isKnittingElement = value;
               OnAutoPropertyChanged();
            }
         }
      }
      #region MoveRange

      /// <summary>
      /// When any views are open, the result is true if at least one of them is a CA view,
      /// whichever is active. For example, with a drawing view active and a CA view open behind it,
      /// the result is true. Only when there are no views at all does it fall back to testing the
      /// active view.
      /// </summary>
      public bool IsMoveRangeVisible
      {
         get
         {
            var viewManagerService = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;
            var views = viewManagerService.GetAllViews().ToArray();
            if (views.Any())
            {
               return views.Any(d => d is IDocumentWindowCaViewViewModel);
            }
            return viewManagerService.GetActiveView() is IDocumentWindowCaViewViewModel;
         }
      }
      #endregion MoveRange
      public RibbonViewModelBase ParentViewModel { get; }
      public ActionRibbonCommand ResetDrawingSettingsCommand { get; set; }

      #region Members of ICleanup
      /// <summary>
      /// Detaches from the global status and from the tracked state data so this view model no
      /// longer receives their events.
      /// </summary>
      public void Cleanup()
      {
         if (GlobalStatus != null)
         {
            GlobalStatus.CurrentDrawingNdAreaViewModelChanged -= OnCurrentDrawingNdAreaViewModelChanged;
         }
         if (currentActiveStateData != null)
         {
            currentActiveStateData.Changed -= OnCurrentActiveStateDataChanged;
         }
      }
      #endregion
      IStateDataBase currentActiveStateData;
      /// <summary>
      /// The setter moves the Changed subscription from the old object to the new one, so only the
      /// current state data can update the selection flag. IsKnittingElement is recomputed only for
      /// a non-null value; assigning null leaves it as it was.
      /// </summary>
      public IStateDataBase CurrentActiveStateData
      {
         get => currentActiveStateData;
         set
         {
            if (CurrentActiveStateData != value)
            {
               if (currentActiveStateData != null)
               {
                  currentActiveStateData.Changed -= OnCurrentActiveStateDataChanged;
               }
               currentActiveStateData = value;
               if (currentActiveStateData != null)
               {
                  currentActiveStateData.Changed += OnCurrentActiveStateDataChanged;
                  IsKnittingElement = currentActiveStateData.StateKind == Data.PatternData.State.StateKind.KnittingElement;
               }
               OnAutoPropertyChanged();
            }
         }
      }
      bool isCurrentActiveStateDataSelected;
      public bool IsCurrentActiveStateDataSelected
      {
         get => isCurrentActiveStateDataSelected;
         set
         {
            if (IsCurrentActiveStateDataSelected != value)
            {
               isCurrentActiveStateDataSelected = value;
               OnAutoPropertyChanged();
            }
         }
      }

      /// <summary>
      /// Only drawing views replace the tracked state data and selection flag; any other document
      /// type leaves both as they were while still refreshing IsMoveRangeVisible.
      /// </summary>
      public void OnCurrentDocumentChanged(object sender, System.EventArgs<IDocumentWindowViewModelBase> e)
      {
         OnPropertyChanged(() => IsMoveRangeVisible);
         if (e.Argument is IDocumentWindowDrawingViewViewModelBase drawingView)
         {
            CurrentActiveStateData = drawingView.StateData;
            // The selection flag is seeded here because the Changed event only reports later
            // changes, not the current state.
            IsCurrentActiveStateDataSelected = CurrentActiveStateData?.IsSelected == true;
         }
      }

      #region Members of ITranslationService
      public void ChangeLanguage()
      {
         OnPropertyChanged(() => Translation);
      }
      #endregion
      public void OnPrimaryDocumentChanged(object sender, ActiproSoftware.Windows.Controls.Docking.DockingWindowEventArgs dockingWindowEventArgs)
      {
         return;
      }

      public void SaveLastDrawingOption()
      {
         ViewModelFactory.ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().SaveAllOptions();
      }
      #region BehaviorIcon
      /// <summary>
      /// The command is enabled only when a drawing area is active and its working mode is
      /// Finalized; with no area the result is false.
      /// </summary>
      private bool OnApplyCanExecute(object obj)
      {
         if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is null)
         {
            return false;
         }

         return GlobalStatus.CurrentActiveDrawingNdAreaViewModel.WorkingMode is Native.Drawing.WorkingModeKind.Finalized;
      }

      /// <summary>
      /// The target is the view manager's active view, not the global-status area checked by the
      /// can-execute. If the active view is not a drawing view, nothing happens.
      /// </summary>
      private void OnApplyContinueExecute()
      {
         if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase drawingView)
         {
            drawingView.ApplyContinueDrawing();
         }

      }

      private bool OnApplyContinueCanExecute(object obj)
      {
         // The null-conditional chain yields null when there is no status or area, and the type
         // pattern then gives false.
         return GlobalStatus?.CurrentActiveDrawingNdAreaViewModel?.WorkingMode is Native.Drawing.WorkingModeKind.Finalized;
      }

      private void OnApplyExecute()
      {
         if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase drawingView)
         {
            drawingView.ApplyDrawing();
         }
      }

      /// <summary>
      /// This handler is attached only while CurrentActiveStateData is non-null, and it is detached
      /// before any replacement, so the dereference sees the object that raised the event.
      /// </summary>
      private void OnCurrentActiveStateDataChanged(object sender, System.EventArgs<StateDataChangedMessage> e)
      {
         IsCurrentActiveStateDataSelected = CurrentActiveStateData.IsSelected;
      }
      private void OnReInitialiseDrawingExecute()
      {
         if (DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() is IDocumentWindowDrawingViewViewModelBase drawingView)
         {
            drawingView.ReInitialiseDrawing();
         }
      }

      /// <summary>
      /// Re-initialising is offered only while the current drawing document's state data is
      /// selected.
      /// </summary>
      private bool OnReInitialiseDrawingCanExecute(object obj)
      {
         return IsCurrentActiveStateDataSelected;
      }
      #endregion
   }
}
