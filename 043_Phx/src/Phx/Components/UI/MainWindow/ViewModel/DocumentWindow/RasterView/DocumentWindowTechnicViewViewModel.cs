/*
 * Shows the technic state of a single pattern in a drawing view and keeps the user's position
 * while that view is dropped and rebuilt. The constructor loads technic content on demand and
 * picks a start position, either from stored view options or by mapping a source row and needle
 * onto the technic rows. SetInactiveAndCleanContent saves the layout and stores the current center
 * in the open parameter. SetActiveAndCreateContent later rebuilds the view and recenters it,
 * preferring a position saved by SaveCenterPositionForTechnicProcessing over that offset, and
 * Cleanup unloads the technic content once no live view still uses it.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.UI.MainWindow.Service.ViewManagerService;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.RasterView
{
    public class DocumentWindowTechnicViewViewModel : DocumentWindowPatternViewViewModel, IDocumentWindowTechnicViewViewModel
    {
        [CanBeNull]
        public new TechnicViewViewModel TechnicViewViewModel
        {
            get => DrawingViewViewModelBase as TechnicViewViewModel;
            set => DrawingViewViewModelBase = value;
        }

        [NotNull]
        public new OpenRasterViewSinglePatternTechnicViewParameter OpenViewParameter
        {
            get => (OpenRasterViewSinglePatternTechnicViewParameter)base.OpenViewParameter;
            protected set => base.OpenViewParameter = value;
        }

        /// <inheritdoc />
        public IVmfTechnicViewOptionsViewModel VmfRasterViewOptionsBaseViewModel => TechnicViewViewModel?.VmfRasterViewOptionsBaseViewModel;

        /// <summary>
        /// Kept so SetActiveAndCreateContent can recreate the technic view with the same options
        /// after the view was cleaned up.
        /// </summary>
        private readonly IVmfTechnicViewOptionsViewModel viewOptionBackup;

        /// <summary>
        /// Holds row and column ids, not indices, of the view center saved before technic
        /// processing. They are resolved again by id against the rebuilt state, and the value is
        /// consumed after one use.
        /// </summary>
        private (uint RowId, uint ColumnId)? centerPositionForTechnicProcessing;

        internal DocumentWindowTechnicViewViewModel([NotNull] MainWindow.MainWindowViewModelBase mainWindowViewModel, [NotNull] OpenRasterViewSinglePatternTechnicViewParameter openRasterViewSinglePatternViewParameter, SourceInformation sourceInfos) : base(mainWindowViewModel, DocumentWindowType.TechnicView, openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel)
        {
            // Technic content is loaded only when a technic state exists and is not loaded yet, so
            // the view built below works on loaded content.
            if (openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.TechnicState != null && !openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.TechnicState.IsContentLoaded)
            {
                openRasterViewSinglePatternViewParameter.SinglePatternDataViewModel.TechnicState.LoadContent();
            }

            Icon16 = "SymbolViewTech16";

            OpenViewParameter = openRasterViewSinglePatternViewParameter;

            IVmfTechnicViewOptionsViewModel rasterViewOptionBackup = MainWindowViewModel.FileOptionViewModel.GetRasterViewSinglePatternTechnicOptionViewModel(openRasterViewSinglePatternViewParameter);
            TechnicViewViewModel = new TechnicViewViewModel(OpenViewParameter.SinglePatternDataViewModel.TechnicStateViewModel, rasterViewOptionBackup, RasterViewViewModel.SplitViewSides.LeftMaster);

            // A stored scroll or needle offset wins; only when it equals the default value is the
            // position derived from the source information.
            if (rasterViewOptionBackup.ScrollViewerOrNeedlePositionOffset != default)
            {
                OpenViewParameter.Offset = new Position<ushort>((ushort)rasterViewOptionBackup.ScrollViewerOrNeedlePositionOffset.X, (ushort)rasterViewOptionBackup.ScrollViewerOrNeedlePositionOffset.Y);
            }
            else if (sourceInfos.HasInformation)
            {
                // The first technic row whose source-row occurrences contain the source row id and
                // whose source-needle list contains the needle gives the offset. For example, the
                // needle at list index 7 in a row numbered 12 gives offset (7, 12). A row that
                // matches only by row id does not stop the search.
                IRowData row = sourceInfos.SourceState.GetRowByIndex(sourceInfos.Row);
                if (row != null)
                {
                    foreach (IRowData newRow in TechnicViewViewModel.StateData.Rows)
                    {
                        if (newRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(row.RowId))
                        {
                            INeedleDataSourceNeedle column = newRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                            if (column.Occurrences.Contains(sourceInfos.Needle))
                            {
                                int index = column.IndexOf(sourceInfos.Needle);
                                OpenViewParameter.Offset = new Position<ushort>((ushort)index, (ushort)newRow.RowNumber);
                                break;
                            }
                        }
                    }
                }
            }

            // Stored only after the offset is chosen; its initial floating size sizes a floating
            // window.
            viewOptionBackup = rasterViewOptionBackup;
            InitialFloatingSize = viewOptionBackup.InitialFloatingSize;

            OnWindowsClosing += OnOnWindowsClosing;
        }

        public void SaveCenterPositionForTechnicProcessing()
        {
            // Nothing is saved without a view or state, and any earlier saved position is kept.
            if (DrawingViewViewModelBase == null || StateData == null)
            {
                return;
            }

            Position<int> indexPosition = DrawingViewViewModelBase.GetCenteredVisibleStateDataPositionIndex();
            // Negative coordinates mean there is no visible center cell, so the saved position is
            // left as it was.
            if (indexPosition.X < 0 || indexPosition.Y < 0)
            {
                return;
            }

            // Converts the center index into ids: for a center index (5, 10), the row at index 10
            // and the column at index 5 are looked up and their ids stored. If either is missing,
            // the saved position is cleared.
            IRowData row = StateData.GetRowByIndex(indexPosition.Y);
            IColumnData column = StateData.GetColumnByIndex(indexPosition.X);
            if (row != null && column != null)
            {
                centerPositionForTechnicProcessing = (row.RowId, column.ColumnId);
            }
            else
            {
                centerPositionForTechnicProcessing = null;
            }
        }

        /// <inheritdoc/>
        public new ITechnicStateData StateData => (ITechnicStateData)base.StateData;

        /// <inheritdoc/>
        public override void Cleanup()
        {
            OnWindowsClosing -= OnOnWindowsClosing;

            // The state is read before base cleanup, so the same object can be checked and
            // unloaded afterwards.
            ITechnicStateData technicStateData = StateData;
            base.Cleanup();

            // Content is unloaded only when no other live view refers to this technic state, so
            // other views of the same state keep their content.
            if (!MainWindowViewModel.ViewManagerService.IsAnyViewAlive(technicStateData))
            {
                technicStateData?.UnloadContent();
            }
        }

        /// <inheritdoc />
        public override void SaveLayout()
        {
            // Without an initialized view there is no center to read, so nothing is saved, not
            // even the base layout.
            if (!IsViewInitialized)
                return;

            base.SaveLayout();
            // The centered position in ids is written to the view options, where the constructor
            // reads it as the stored offset.
            Position<uint>? scrollViewerOffset = TechnicViewViewModel?.GetCenteredVisibleStateDataPositionId();
            if (scrollViewerOffset != null)
            {
                TechnicViewViewModel.VmfRasterViewOptionsBaseViewModel.ScrollViewerOrNeedlePositionOffset = new Position<double>(scrollViewerOffset.Value.X, scrollViewerOffset.Value.Y);
            }
        }

        internal override void SetActiveAndCreateContent()
        {
            if (!IsViewInitialized)
            {
                // Without a technic state the window stays uninitialized.
                if (SinglePatternDataViewModel.TechnicState == null) return;
                DrawingViewViewModelBase = new TechnicViewViewModel(SinglePatternDataViewModel.TechnicStateViewModel, viewOptionBackup, RasterViewViewModel.SplitViewSides.LeftMaster);
                // The window's state data is switched to the current technic state, so the row and
                // column lookups below use it.
                UpdateStateData(SinglePatternDataViewModel.TechnicState);

                IsViewInitialized = true;
                CanClose = true;

                if (centerPositionForTechnicProcessing != null)
                {
                    IRowData currentTechnicSourceRow = StateData.GetRowByUid(centerPositionForTechnicProcessing.Value.RowId);
                    IColumnData currentTechnicSourceColumn = StateData.GetColumnByUid(centerPositionForTechnicProcessing.Value.ColumnId);

                    if (currentTechnicSourceRow != null && currentTechnicSourceColumn != null)
                    {
                        // A position saved for technic processing takes priority over the offset
                        // and is cleared after one use, even when its row or column no longer
                        // exists. IsInitialActivation is cleared only when a center is actually
                        // applied.
                        IsInitialActivation = false;
                        DrawingViewViewModelBase?.InitializeViewCenterPosition(new Position<uint>(currentTechnicSourceColumn.ColumnId, currentTechnicSourceRow.RowId));
                    }
                    centerPositionForTechnicProcessing = null;
                }
                // eventuell gespeicherte Scroll-Position setzen.
                else if (OpenViewParameter.Offset != null)
                {
                    IsInitialActivation = false;
                    Position<uint> position = new((uint)OpenViewParameter.Offset.Value.X, (uint)OpenViewParameter.Offset.Value.Y);
                    DrawingViewViewModelBase?.InitializeViewCenterPosition(position);
                }

                // The overview tool window is refreshed to follow the newly built view.
                RefreshOverviewWindow();
            }
        }

        internal override void SetInactiveAndCleanContent()
        {
            if (IsViewInitialized)
            {
                // SaveLayout is called before IsViewInitialized is cleared, because it returns
                // early when the view is not initialized.
                SaveLayout();

                IsViewInitialized = false;
                CanClose = false;

                // The current center is kept in the open parameter, so the next
                // SetActiveAndCreateContent recenters on it.
                Position<uint>? vmfCurrentPosition = TechnicViewViewModel?.GetCenteredVisibleStateDataPositionId();
                if (vmfCurrentPosition != null)
                {
                    OpenViewParameter.Offset = new Position<ushort>((ushort)vmfCurrentPosition.Value.X, (ushort)vmfCurrentPosition.Value.Y);
                }

                DrawingViewViewModelBase?.Cleanup();
                // The overview is detached after the view is cleaned up, and only if it was
                // synchronized to this view.
                ClearOverviewWindow();
            }
        }
        private void OnOnWindowsClosing(object sender, EventArgs e)
        {
            // Records both the last active layout and the last container layout whenever a window
            // closes.
            DocumentWindowViewModelBaseLayoutHelper.SetLastActiveLayout();
            DocumentWindowViewModelBaseLayoutHelper.SetLastContainerLayout();
        }
    }
}
