using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.RasterImage2Controllers;
using Phx.Components.Native.RasterImage2Controllers.Common;
using Phx.Components.UI.RasterViews.Common;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Translation;
using HotkeyActions = Phx.Components.UI.HotkeyActions;

namespace Phx.Components.UI.RasterViews.ViewModels
{
   public class ExpandedViewViewModel : PatternViewViewModel
   {
      #region Constructor

      public ExpandedViewViewModel(IExpandedStateViewModel expandedStateViewModel, IVmfExpandedViewOptionsViewModel rasterViewBaseOptionViewModel,
         SplitViewSides splitViewSide = SplitViewSides.LeftMaster) :
            base(expandedStateViewModel, rasterViewBaseOptionViewModel, splitViewSide)
      {
         // Row separators are always shown in this view.
         IsRasterImageRowSeparatorVisible = true;
      }

      #endregion

      #region Properties
      /// <summary>
      /// Gets a value indicating whether the CutSelectionToClipboard command can execute.
      /// </summary>
      public override bool CanCutSelectionInStateData => false;

      /// <summary>
      /// This is a direct cast. It throws if StateData is not expanded state data, unlike the "as"
      /// casts below, which yield null.
      /// </summary>
      public IExpandedStateData ExpandedStateData => (IExpandedStateData)StateData;

      public IExpandedStateViewModel ExpandedStateViewModel => StateDataBaseViewModel as IExpandedStateViewModel;

      /// <summary>
      /// Gets the ViewOption view model of this view.
      /// </summary>
      public ExpandedViewOptionsViewModel ExpandedViewOptionsViewModel
      {
         // The getter returns null until InitViewOptionsViewModel has assigned an expanded options
         // view model.
         get { return RasterViewOptionsViewModelBase as ExpandedViewOptionsViewModel; }
         set { RasterViewOptionsViewModelBase = value; }
      }

      public ExpandedViewViewModel ExpandedViewViewModel_Right
      {
         get { return PatternViewViewModel_Right as ExpandedViewViewModel; }
         set { PatternViewViewModel_Right = value; }
      }

      public IVmfExpandedViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => base.VmfRasterViewOptionsBaseViewModel as IVmfExpandedViewOptionsViewModel;

      #endregion

      #region Methods

      /// <summary>
      /// Cuts the selection to clipboard.
      /// </summary>
      public override void CutSelectionToClipboard()
      {
         // The view is read-only, so cutting only shows a message and never changes the state.
         ErrorMessage = TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"].ToString();
      }

      public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
      {
         if (StateData != null && IsMouseOverNdArea)
         {
            var currentMousePosition = CurrentMousePositionInStateRowColumnIndex_Validated;
            // The row is taken from the raster image's state when one exists, and from StateData
            // otherwise.
            var currentRow = (RasterImage?.State ?? StateData)?.GetRowByIndex(currentMousePosition.Y);
            if (currentRow != null)
            {
               columnIndex = currentMousePosition.X;
               rowId = currentRow.RowId;
               return true;
            }
         }

         // Both values are zero when the mouse is not over a row; callers must check the return
         // value.
         columnIndex = 0;
         rowId = 0;
         return false;
      }

      /// <summary>
      /// Handles the hot key.
      /// </summary>
      /// <param name="e">Instance containing the event data.</param>
      /// <returns>
      /// True: the HotKey was handled. False: HotKey was NOT handled.
      /// </returns>
      public override bool HandleHotKey(KeyEventArgs e)
      {
         var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
         switch (hotKeyAction)
         {
            // The cut hotkey is handled here so the base cut behaviour never runs in this view.
            case HotkeyActions.CutCommand:
            {
               ErrorMessage = TranslationManager.Translation["DrawingAttributeValidator_Expanded_Readonly"].ToString();
               return true;
            }            
            case HotkeyActions.RasterViewShowSymbolsToggle:
            {
               ExpandedViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols = !ExpandedViewOptionsViewModel.VmfRasterViewBaseOptionsViewModel.ShowRasterformSymbols;
               return true;
            }
         }

         return base.HandleHotKey(e);
      }

      /// <summary>
      /// Initializes the ViewOptionViewModel with the specified RasterViewBaseOptionViewModel
      /// </summary>
      /// <param name="vmfRasterViewBaseOptionsViewModel">The RasterViewBaseOptionViewModel to initalize the view option view model.</param>
      public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
      {
         // The expanded options are only created for matching option types; the base
         // initialisation runs in every case.
         if (vmfRasterViewBaseOptionsViewModel is IVmfExpandedViewOptionsViewModel rasterViewBaseOptionViewModel)
         {
            ExpandedViewOptionsViewModel = new ExpandedViewOptionsViewModel(this, rasterViewBaseOptionViewModel);
         }

         base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
      }

      /// <summary>
      /// Sets the state data of the PdRasterImage.
      /// </summary>
      /// <param name="stateDataBase">The state data of the PdRasterImage.</param>
      public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
      {
         base.SetRasterImageStateOrFilter(stateDataBase);

         UpdateWorkingStates(stateDataBase);
      }

      /// <summary>
      /// Sets the zoom value of the PdRasterImage.
      /// </summary>
      /// <param name="srcZoomValue">The source of the zoom value of the PdRasterImage.</param>
      /// <param name="kvZoomValue">The value of the zoom value of the PdRasterImage.</param>
      public override void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
      {
         base.SetRasterImageZoom(out srcZoomValue, kvZoomValue);

         // The rear bar height is refitted only when the warp needle bar is shown, since its
         // height depends on the new zoom.
         if (ExpandedViewOptionsViewModel is { VmfRasterViewBaseOptionsViewModel.ShowWarpNeedleBar: true })
         {
            FitWarpRearBarHeight();
         }
      }

      public void UpdateWorkingStates(IStateDataBase stateDataBase)
      {
         // The visual and drawing working states both point to the same state shown in this view.
         VisualWorkingState = stateDataBase;
         DrawingWorkingState = stateDataBase;
      }

      protected internal override void CreatePatternViewModel_Right()
      {
         // The right-hand view shares the state view model and the options with this one and
         // differs only in its side.
         ExpandedViewViewModel_Right = new ExpandedViewViewModel(ExpandedStateViewModel, VmfRasterViewOptionsBaseViewModel, SplitViewSides.Right);
      }

      #endregion
   }
}
