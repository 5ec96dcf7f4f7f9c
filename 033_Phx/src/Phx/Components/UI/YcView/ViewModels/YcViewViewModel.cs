/*
 * Coordinates the yarn carrier view. The constructor builds the rendering wrappers and the mouse,
 * drop, selection, option and update helpers, each handed this view model. It then takes the
 * recolor state from the order, fills the evidence messages and resolves the native IYcViewCpp.
 * Hotkeys, commands and evidence-message host calls scroll or center through YcViewCpp and
 * TransformationHandler, then invalidate DirectXWrapper to redraw. StateData is the shared state
 * behind drawing, picking and mouse-over queries. Synchronizing with the design state replaces
 * StateData while the update and selection services are detached.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Statistics;
using Phx.Components.Data.Statistics.Class;
using Phx.Components.Data.Statistics.EvidenceData;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.Types;
using Phx.Components.Meta;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.YcView.Common.Dialog;
using Phx.Components.UI.YcView.Common.Notifications;
using Phx.Components.UI.YcView.Drawing;
using Phx.Components.UI.YcView.Infrastructure.Extensions;
using Phx.Components.UI.YcView.ViewModels.Options;
using Phx.Components.UI.YcView.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;

namespace Phx.Components.UI.YcView.ViewModels
{
    public class YcViewViewModel : ViewModelBase, IHotkeyConfigurationYcView, IHotKeyMouseOverClient, IMouseOverStateDataDataSource, IEvidenceMessageHostBase
    {
		#region Fields

		GpuInformationCpp gpuInformationCpp;

		public YcViewViewModel( OpenYarnCarrierViewParameter openYcViewParameter, IVmfYcViewOptionsViewModel yarnCarrierVmfRasterViewOptionsViewModel, IUpdateRecolorSlimStateService updateRecolorSlimStateService)
        {
	        UpdateRecolorSlimStateService = updateRecolorSlimStateService;
            // The wrappers and handlers receive this instance before StateData is set, so
            // StateData is still null while they are constructed.
            DirectXWrapper = new DirectXWrapperWriteableBitmap(this);
            DirectXWrapperOverviewBitmap = new DirectXWrapperOverviewBitmap(this);

            TransformationHandler = new TransformationHandler(this);
            MouseHandler = new MouseHandler(this);
            DropHandler = new DropHandler(this);
            SelectionService = new SelectionService(this);
            OptionViewModel = new OptionViewModel(this, yarnCarrierVmfRasterViewOptionsViewModel);
            UpdateService = new UpdateService(this);

            PatternProjectDataViewModel = openYcViewParameter.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel;

            // When the pattern collection view model is null, the constructor returns here,
            // leaving OrderDataViewModel, StateData, EvidenceMessagesViewModel, YcViewCpp,
            // MouseOverStateDataViewModel and every command null.
            if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
                return;
            OrderDataViewModel = openYcViewParameter.OrderDataViewModel;
            StateData = OrderDataViewModel.RecolorSlimState;
            EvidenceMessagesViewModel =
                new EvidenceMessagesViewModel(this);
            EvidenceMessagesViewModel.UpdateMessages(StateData.Id, StateData.EvidenceMessages);

            // Pin selection changes in the message list are forwarded to the native view through
            // OnSelectedPinsChanged.
            EvidenceMessagesViewModel.SelectedPinsChanged += OnSelectedPinsChanged;

            YcViewCpp = DependencyInjectionFactory.GetInstance<IYcViewCpp>();
            // If the native view cannot be resolved, the user sees a message box and construction
            // stops, so UpdateService.Init, the mouse-over model and the commands are not set up.
            if (YcViewCpp == null)
            {
                MessageBox.Show("YcViewCpp could not be created", "Dependency Injection Error", MessageBoxButton.OK);
                return;
            }
            UpdateService.Init();
            MouseOverStateDataViewModel = new MouseOverStateDataViewModel(this);
            // ToolTipViewModel = new ToolTipViewModel(this); (ToolTipViewModel is declared nowhere; no code shows what it caches or shows)

            ForceRenderCommand = new ActionCommand(OnForceRenderCommandExecute);
            // The label is a translation key, and the hotkey is looked up under the drawing view's
            // hotkey configuration, not this view's.
            ShowTooltipNeedleDataCommand =new ActionRibbonCommand(OnShowTooltipNeedleDataExecute) {LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltip", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ViewLeftClickNdInformationSelectOne, typeof(IHotkeyConfigurationDrawingView))};
            ShowTooltipNeedleDataKePreviewCommand =new ActionRibbonCommand(OnShowTooltipNeedleDataKePreviewExecute) {LabelTranslationKey = "SymbolView_ContextMenu_NeedleAreaShowNdTooltipWithKePreview"};
            SynchronizeWithDesignStateCommand = new ActionCommand(OnSynchronizeWithDesignStateCommandExecute, OnSynchronizeWithDesignStateCommandCanExecute);
            OpenOverviewTestDialogCommand = new ActionCommand(OnOpenOverviewTestDialogCommandExecute);
        }
		#endregion Constructor

		public ActionCommand OpenOverviewTestDialogCommand { get; }

		/// <summary>
		/// Each execution opens another non-modal dialog owned by the main window, bound to a new
		/// view model that refers back to this instance.
		/// </summary>
		private void OnOpenOverviewTestDialogCommandExecute()
		{
			OverviewTestDialog senderObject = new OverviewTestDialog();
			OverviewTestDialogViewModel dataContext = new OverviewTestDialogViewModel(this);
			senderObject.DataContext = dataContext;
			senderObject.DoNonModal(Application.Current.MainWindow);
		}

        /// <summary>
        /// Enabled only while the recolor state is marked out of date and no synchronization is
        /// running, so a second run cannot start while the first is awaiting.
        /// </summary>
        private bool OnSynchronizeWithDesignStateCommandCanExecute(object obj)
        {
	        return OrderDataViewModel.RecolorSlimStateViewModel.IsOutOfDate && isSynchronizationStarted == false;
        }

        /// <summary>
        /// Runs on a worker thread and completes once a read lock on the expanded-state lock can be
        /// taken, that is, after any writer holding it has released it. The lock is released at
        /// once and nothing is read under it.
        /// </summary>
        private Task BeginSynchronizeWithDesignState()
        {
	        return Task.Factory.StartNew(() =>
            {
	            OrderDataViewModel.OrderData.LockForExpandedStates.EnterReadLock();
	            OrderDataViewModel.OrderData.LockForExpandedStates.ExitReadLock();
            });
        }

        /// <summary>
        /// True for the duration of a synchronization; read by the CanExecute check.
        /// </summary>
        bool isSynchronizationStarted;
		/// <summary>
		/// After the lock wait, the rest resumes on the captured calling context. If
		/// RefreshDataFromDesign returns false, only the flag reset and the redraw run.
		/// </summary>
		private async void OnSynchronizeWithDesignStateCommandExecute()
		{
			isSynchronizationStarted = true;
			await BeginSynchronizeWithDesignState();
			if (UpdateRecolorSlimStateService.AllRegionsRecolor.RefreshDataFromDesign())
			{
				// The update and selection services are detached before StateData is replaced and
				// are reattached only after UpdateAll has run against the new state.
				UpdateService.DetachToAll();
				SelectionService.Detach();
				StateData = OrderDataViewModel.RecolorSlimState;
				// Evidence messages are rebuilt from the refreshed recolor data and stored on the
				// new state before the table update and the message list read them.
				StateData.EvidenceMessages = UpdateRecolorSlimStateService.AllRegionsRecolor.Messages().Select(d => d.Data).ToArray();
				UpdateRecolorSlimStateService.YcViewBusiness.UpdateYcTableFixedType(StateData);
				OrderDataViewModel.RecolorSlimStateViewModel.ResetOutOfDate();
				var updateColorParameterTable = DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>();
				updateColorParameterTable.Update(OrderDataViewModel.OrderData);
				UpdateService.UpdateAll();
				UpdateService.AttachToAll();
				EvidenceMessagesViewModel.UpdateMessages(StateData.Id, StateData.EvidenceMessages);
				SelectionService.ClearSelection();
				SelectionService.Attach();
			}
	
			// The flag is reset and both bitmaps are invalidated whether or not the refresh
			// changed anything.
			isSynchronizationStarted = false;
			DirectXWrapper.InvalidateAll();
			DirectXWrapperOverviewBitmap.InvalidateAll();
		}

		public ActionCommand SynchronizeWithDesignStateCommand { get; }

		private void OnSelectedPinsChanged(object sender, EventArgs e)
		{
			// Each selected pin contributes its back-reference rectangles, so the native view
			// receives one list entry per selected pin.
			YcViewCpp.UpdateSelectedEvidenceMessages(EvidenceMessagesViewModel.SelectedEvidencePinModelBases
				.Select(itm => itm.EvidenceMessageDataBackReferenceRectangles).ToList());
		}

		public EvidenceMessagesViewModel EvidenceMessagesViewModel { get; }
		public IUpdateRecolorSlimStateService UpdateRecolorSlimStateService { get; }

		public ActionRibbonCommand ShowTooltipNeedleDataCommand { get; }
		public ActionRibbonCommand ShowTooltipNeedleDataKePreviewCommand { get; }

		private void OnShowTooltipNeedleDataKePreviewExecute()
		{
			// Toggles the knitting element preview in the tooltip options; the command keeps no
			// state of its own.
			OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive = !OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsKnittingElementPreviewActive;
		}

		private void OnShowTooltipNeedleDataExecute()
		{
			OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive = !OptionViewModel.GeneralOptionViewModel.SymbolViewToolTipOptionViewModel.IsSymbolViewToolTipActive;
		}

		public bool IsCpsDesignMode { get; set; }
		public OptionViewModel OptionViewModel { get; }
		public SelectionService SelectionService { get; }
		public UpdateService UpdateService { get; }
		public ActionCommand ForceRenderCommand { get; }
        public IYcViewCpp YcViewCpp { get; set; }
		public TransformationHandler TransformationHandler { get; }

		public DirectXWrapperWriteableBitmap DirectXWrapper { get; }
		public DirectXWrapperOverviewBitmap DirectXWrapperOverviewBitmap { get; }

		public MouseHandler MouseHandler { get; }
		public DropHandler DropHandler { get; }

		public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; }
		// public ToolTipViewModel ToolTipViewModel { get; } (declared nowhere; no code shows what it caches or shows)

		/// <summary>
		/// Index -1 marks "nothing under the mouse"; GetMouseOverStatePosition accepts only Index
		/// &gt;= 0.
		/// </summary>
		MouseOverInformationCpp mouseOverInformationCpp = new MouseOverInformationCpp { Index = -1 };
        public MouseOverInformationCpp MouseOverInformation
        {
            get { return mouseOverInformationCpp; }
            set
            {
                // Only a change of Index stores the new value and notifies. A value with the same
                // Index but another row or column is dropped: Index 5 at row 2 followed by Index 5
                // at row 3 keeps row 2.
                if (mouseOverInformationCpp.Index != value.Index)
                {
                    mouseOverInformationCpp = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public GpuInformationCpp GpuInformation
        {
            get { return gpuInformationCpp; }
            set
            {
                if (gpuInformationCpp != value)
                {
                    gpuInformationCpp = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        bool isMouseOverViewArea;
        public bool IsMouseOverViewArea
		{
			get { return isMouseOverViewArea; }
			set
			{
				if (IsMouseOverViewArea != value)
				{
					isMouseOverViewArea = value;
                    OnAutoPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Called once DirectX rendering has started; the option, selection and update helpers are
		/// told in that order.
		/// </summary>
		public void DirectXIsStarted()
		{
			OptionViewModel.ViewIsReady();
			SelectionService.ViewIsReady();
			UpdateService.ViewIsReady();
        }


		public override bool HandleHotKey(KeyEventArgs e)
		{
			// Cases that return true consume the key. The scroll-to-start/end, scroll-left/right,
			// large-scroll and selection-cancel cases break instead, so those keys still go to the
			// base handler, as unmatched keys do.
			var hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
			switch (hotKeyAction)
			{
				case HotkeyActions.ViewRepaint:
					UpdateService.UpdateAll();
					return true;
				// Zoom out passes a wheel delta of 1 and zoom in passes -1.
				case HotkeyActions.ViewZoomOutStitch:
					MouseHandler.ZoomByWheel(1);
                    return true;
				case HotkeyActions.ViewZoomInStitch:
					MouseHandler.ZoomByWheel(-1);
					return true;
				case HotkeyActions.ViewScrollToEnd:
					TransformationHandler.ScrollValueY = TransformationHandler.MaxScrollRangeY;
					break;
				case HotkeyActions.ViewScrollToStart:
					TransformationHandler.ScrollValueY = TransformationHandler.MinScrollRangeY;
					break;
				case HotkeyActions.ViewScrollToLeft:
					TransformationHandler.ScrollValueX = TransformationHandler.MinScrollRangeX;
					break;
				case HotkeyActions.ViewScrollToRight:
					TransformationHandler.ScrollValueX = TransformationHandler.MaxScrollRangeX;
					break;
				case HotkeyActions.ViewLeftSmallScroll:
					TransformationHandler.SmallScrollToDirection(Direction.Left);
					return true;
				case HotkeyActions.ViewDownSmallScroll:
					TransformationHandler.SmallScrollToDirection(Direction.Down);
					return true;
				case HotkeyActions.ViewRightSmallScroll:
					TransformationHandler.SmallScrollToDirection(Direction.Right);
					return true;
				case HotkeyActions.ViewUpSmallScroll:
					TransformationHandler.SmallScrollToDirection(Direction.Up);
					return true;
				case HotkeyActions.ViewLeftLargeScroll:
					TransformationHandler.LargeScrollToDirection(Direction.Left);
					break;
				case HotkeyActions.ViewUpLargeScroll:
					TransformationHandler.LargeScrollToDirection(Direction.Up);
					break;
				case HotkeyActions.ViewDownLargeScroll:
					TransformationHandler.LargeScrollToDirection(Direction.Down);
					break;
				case HotkeyActions.ViewRightLargeScroll:
					TransformationHandler.LargeScrollToDirection(Direction.Right);
					break;
				case HotkeyActions.ViewSelectShapeCancel:
					SelectionService.ClearSelection();
					break;
				case HotkeyActions.ViewShowTooltip:
					OptionViewModel.YcOptionViewModel.ShowToolTip = !OptionViewModel.YcOptionViewModel.ShowToolTip;
					return true;
			}			
			return base.HandleHotKey(e);
        }
		
		/// <summary>
		/// There is no merged shape state here, so null is returned.
		/// </summary>
		public IStateDataBase GetMergedShapeState()
		{
			return null;
		}

		public IStateDataBase GetPickingState()
		{
			return StateData;
		}

		/// <summary>
		/// Drawing, visual and picking state all resolve to the same StateData, so replacing it
		/// during synchronization switches all three.
		/// </summary>
		public IStateDataBase DrawingWorkingState => StateData;

		public IStateDataBase VisualWorkingState => StateData;

		IStateDataBase IEvidenceMessageHostBase.StateData => StateData;

		public string ErrorMessage { get; set; }
		public IStateFilter RasterImageStateFilter => null;

		void IEvidenceMessageHostBase.CenterView(Position<int> needlePositionIndex)
		{
			CenterView(needlePositionIndex);
		}

		/// <summary>
		/// These position queries return Empty regardless of input; the nullable variant below also
		/// returns Empty rather than null.
		/// </summary>
		public Position<uint> GetCenteredVisibleStateDataPositionId()
		{
			return Position<uint>.Empty;
		}

		public Position<int> GetCenteredVisibleStateDataPositionIndex()
		{
			return Position<int>.Empty;
		}

		public Position<int>? GetVirtualPositionByStateIndexes(int stateColIndex, int stateRowIndex)
		{
			return Position<int>.Empty;
		}

		/// <summary>
		/// Ids are matched against RowId and ColumnId and turned into indexes, and an id that is
		/// not found yields index 0. For example, an unknown column id with a row whose RowIndex is
		/// 7 gives (0, 7).
		/// </summary>
		public Position<int>? GetVirtualPositionByUniqueStatePosition(Position<uint> uidPosition)
		{
			var rowData = StateData.Rows.FirstOrDefault(rowData => rowData.RowId == uidPosition.Y);
			return new Position<int>(StateData.Columns.FirstOrDefault(columnData=>columnData.ColumnId==uidPosition.X)?.ColumnIndex??0,rowData?.RowIndex??0);
		}

		public void ScrollToVirtualNeedlePositionIndexRequest(Position<int> virtualNeedlePositionIndex)
		{
			CenterView(virtualNeedlePositionIndex);	
		}

		/// <summary>
		/// Centers the native view with Y as the row and X as the column, then invalidates the
		/// transformation handler and the main bitmap.
		/// </summary>
		internal void CenterView(Position<int> position)
		{
			YcViewCpp.CenterView(position.Y, position.X);
			TransformationHandler.InvalidateAll();
			DirectXWrapper.InvalidateAll();
		}
		private void OnForceRenderCommandExecute()
		{
			DirectXWrapper.InvalidateAll();
        }

		bool IMouseOverStateDataDataSource.GetShowRacking()
		{
			return false;
		}

		IStateDataBase IMouseOverStateDataDataSource.StateData => StateData;

		/// <summary>
		/// YcViewCpp is disposed after the services that use it are cleaned up. Disposal is skipped
		/// when it was never resolved.
		/// </summary>
		public override void Cleanup()
		{
			UpdateService.Cleanup();
			SelectionService.Cleanup();
			OptionViewModel.Cleanup();
			DirectXWrapper.Cleanup();
			YcViewCpp?.Dispose();
			base.Cleanup();
		}

		#region Properties
		public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }
		public IOrderDataViewModel OrderDataViewModel { get; }
		/// <summary>
		/// The private setter lets only this class replace the state, which the synchronization
		/// command does after construction.
		/// </summary>
		public IRecolorSlimStateData StateData { get; private set; }

		int indexMouseOver;
		public int IndexMouseOver
        {
            get { return indexMouseOver; }
			set
			{
				if (IndexMouseOver != value)
				{
					indexMouseOver = value;
					OnAutoPropertyChanged();
				}
			}
		}

		#endregion
		#region Methods
		#region Options
		/// <summary>
		/// Empty: no options are saved from here.
		/// </summary>
		public void SaveOptions()
		{
		}
		#endregion
		/// <summary>
		/// rowId is matched against RowId, and the found row's RowIndex is passed on. A
		/// row that is not found leaves the view unchanged.
		/// </summary>
		public void CenterView(uint rowId, int columnIndex)
		{
			IRowData rowData = null;
			// Linear scan over all rows; the first row with a matching RowId wins.
			for (int n = 0; n < StateData.Rows.Count; n++)
			{
				IRowData rd = StateData.Rows[n];
				if (rd.RowId == rowId)
				{
					rowData = rd;
					break;
				}
			}
			if (rowData != null)
			{
				YcViewCpp.CenterView(rowData.RowIndex, columnIndex);

				TransformationHandler.InvalidateAll();
				DirectXWrapper.InvalidateAll();
			}
		}

		/// <summary>
		/// Uses the same row lookup as CenterView by row id, but only highlights the stitch and
		/// redraws the cursor; an unknown rowId does nothing.
		/// </summary>
		public void SyncMousePosition(int columnIndex, uint rowId)
		{
			IRowData rowData = null;
			for (int n = 0; n < StateData.Rows.Count; n++)
			{
				IRowData r = StateData.Rows[n];
				if (r.RowId == rowId)
				{
					rowData = r;
					break;
				}
			}
			if (rowData != null)
			{
				YcViewCpp.HighlightStitch(rowData.RowIndex, columnIndex);
				DirectXWrapper.InvalidateCursor();
			}
		}
        /// <summary>
        /// Returns the raw row and column indexes from the native mouse-over data. With nothing
        /// under the mouse, both are 0 and the result is false.
        /// </summary>
        public bool GetMouseOverStatePosition(out int columnIndex, out int rowIndex)
		{
			if (MouseOverInformation.Index >= 0)
			{
				rowIndex = MouseOverInformation.Position_Row;
				columnIndex = MouseOverInformation.Position_Column;
				return true;
			}
			else
			{
				rowIndex = 0;
				columnIndex = 0;
				return false;
			}
		}
		/// <summary>
		/// Converts the hovered row index into its RowId. The result is false with zeros when
		/// nothing is hovered or no row has that index.
		/// </summary>
		public bool GetMouseOverStatePosition(out int columnIndex, out uint rowIndex)
		{
			if (MouseOverInformation.Index >= 0)
			{
				var row = StateData.GetRowByIndex(MouseOverInformation.Position_Row);
				if (row != null)
				{
					rowIndex = row.RowId;
					columnIndex = MouseOverInformation.Position_Column;
					return true;
				}
			}

			rowIndex = 0;
			columnIndex = 0;
			return false;
		}

		/// <summary>
		/// The tool tip model's term reads false: its class is declared nowhere.
		/// </summary>
		internal bool UpdateMouseOverState()
		{
			// The column becomes X and the row becomes Y of the state position.
			var stateDataPosition = new Data.Position<int>(MouseOverInformation.Position_Column, MouseOverInformation.Position_Row);
			var updateMouseOverSettings = MouseOverStateDataViewModel.UpdateAfterMouseMoveYPosition(stateDataPosition, Key16.Empty);
			// The result is true only when the mouse-over data model reports a change.
			return updateMouseOverSettings |
				false /* ToolTipViewModel.UpdateAfterMouseMove(stateDataPosition) (ToolTipViewModel is declared nowhere) */;
		}

		public void OnActivated()
		{
		}

		public void OnDeactivated()
		{
		}

		#endregion
	}
}
