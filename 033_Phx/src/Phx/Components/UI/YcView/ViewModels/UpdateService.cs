/*
 * Keeps a native yarn-area view and its DirectX surfaces in step with the pattern state data.
 * CreateInputData turns the rows and yarn areas of YcViewViewModel.StateData into arrays of
 * YcViewInputData, KnitOutInputData and SinglePatternArea. It first builds a row-to-visual-row
 * map, which the knit-out and area steps read when collapsed pattern rows are shown. Init and
 * UpdateAll hand these arrays to YcViewCpp. Handlers attached by ViewIsReady and removed by
 * Cleanup push narrower updates for colours, knit-out data and pattern names, and ChangesFinished
 * runs a rebuild when isUpdateNeeded is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure.Algorithms;
using Phx.Components.Native.Types;
using Phx.Components.Technic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Infrastructure.Graphics;

namespace Phx.Components.UI.YcView.ViewModels
{
    /// <summary>
    /// Owns the arrays passed to YcViewCpp and rebuilds them on demand or on events; it must be
    /// attached with ViewIsReady and detached with Cleanup in pairs, since each attach adds one
    /// more subscription per event.
    /// </summary>
    public class UpdateService : BindingBase
    {
        /// <summary>
        /// Backing field of IsOutOfDate; it mirrors the recolor state's out-of-date event and is
        /// cleared by UpdateAll.
        /// </summary>
        private bool isOutOfDate;

        /// <summary>
        /// Marks that a rebuild is pending until the recolor service raises ChangesFinished; both
        /// full update paths clear it.
        /// </summary>
        private bool isUpdateNeeded;

        // Internal field
        // Needed for other ViewModels that need the YC-Keys for the selection of a YarnArea
        internal List<IYarnAreaData> yarnAreaData;
        /// <summary>
        /// One entry per state row that has knit-out infos, rebuilt by GenerateKnitOutData;
        /// internal so other view models can read the last built array.
        /// </summary>
        internal KnitOutInputData[] knitOutInputData;
        /// <summary>
        /// One entry per yarn area, in the same order as yarnAreaData, so index i in both arrays
        /// describes the same area.
        /// </summary>
        private YcViewInputData[] currentViewData;
        /// <summary>
        /// Maps a state row index to its visual row once nested regions are stacked; only valid for
        /// the row list seen by the last BuildRowIndexToVisualRowArray call.
        /// </summary>
        private int[] rowIndexToVisualRow;
        /// <summary>
        /// One entry per run of consecutive rows sharing a region or single-pattern key; empty when
        /// there are no rows.
        /// </summary>
        private SinglePatternArea[] singlePatternAreas;

        public UpdateService(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
            // Pushes the current collapsed-rows option into the recolor service at construction,
            // so the passed view model must already expose OptionViewModel and
            // UpdateRecolorSlimStateService.
            SetShowCollapsedPatternRows();
        }

        /// <summary>
        /// The owning view model, through which every collaborator (state data, native view,
        /// DirectX wrappers, option and order view models) is reached.
        /// </summary>
        public YcViewViewModel YcViewViewModel { get; }

        /// <summary>
        /// Bound flag for the UI; the setter calls OnAutoPropertyChanged on every assignment,
        /// including when the value is unchanged.
        /// </summary>
        public bool IsOutOfDate
        {
            get => isOutOfDate;
            set
            {
                isOutOfDate = value;
                OnAutoPropertyChanged(nameof(IsOutOfDate));
            }
        }

        /// <summary>
        /// Switches between collapsed and expanded row display: the view mode goes to the recolor
        /// service first, the selection is cleared because row indices change, and then everything
        /// is rebuilt.
        /// </summary>
        public void UpdateShowCollapsedPatternRows()
        {
            SetShowCollapsedPatternRows();

            YcViewViewModel.SelectionService.ClearSelection();
            YcViewViewModel.UpdateService.UpdateAll();
        }

        /// <summary>
        /// Rebuilds all input data and passes it to the native view, then invalidates both views
        /// and transformations. It also clears pending update and
        /// out-of-date flags.
        /// </summary>
        public void UpdateAll()
        {
            // The arrays must be rebuilt before the native call, since UpdateAll passes the fields
            // that CreateInputData overwrites.
            CreateInputData();
            YcViewViewModel.YcViewCpp.UpdateAll(YcViewViewModel.StateData, currentViewData, knitOutInputData,
                singlePatternAreas);
            IsOutOfDate = false;
            // YcViewViewModel.ToolTipViewModel.GenerateYarnAreaToolTipCache(); (ToolTipViewModel is declared nowhere; no code shows what it caches or shows)
            // YcViewViewModel.ToolTipViewModel.GenerateKnitOutToolTipCache(); (ToolTipViewModel is declared nowhere)
            YcViewViewModel.DirectXWrapper.InvalidateAll();
            YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
            YcViewViewModel.TransformationHandler.InvalidateAll();
            isUpdateNeeded = false;
        }

        /// <summary>
        /// First hand-off to the native view; unlike UpdateAll it also passes display parameters
        /// and leaves IsOutOfDate and isUpdateNeeded untouched.
        /// </summary>
        public void Init()
        {
            CreateInputData();
            // The native side receives a new array made by ToArray from singlePatternAreas, plus
            // the display parameters from the option view model.
            YcViewViewModel.YcViewCpp.Init(YcViewViewModel.StateData, currentViewData, knitOutInputData,
                singlePatternAreas.ToArray(), YcViewViewModel.OptionViewModel.GetDisplayParameterCpp());
        }

        /// <summary>
        /// Counterpart of ViewIsReady; removes every handler that AttachToAll added.
        /// </summary>
        internal void Cleanup()
        {
            DetachToAll();
        }

        internal void DetachToAll()
        {
            DetachToColorTable();
            DetachToRecolorSlimState();
            DetachToAllRegionsRecolor();
            DetachToColorParameterTable();
            DetachToOrder();
            // Unsubscribing a handler that was never added has no effect on a C# event, so calling
            // this twice leaves no stale handler.
            YcViewViewModel.UpdateRecolorSlimStateService.ChangesFinished -= OnUpdateRecolorSlimStateServiceChangesFinished;
        }

        internal void ViewIsReady()
        {
            AttachToAll();
        }

        /// <summary>
        /// Attaches the same handlers that DetachToAll removes; calling it twice without a detach
        /// in between would run each handler twice per event.
        /// </summary>
        internal void AttachToAll()
        {
            AttachToColorTable();
            AttachToRecolorSlimState();
            AttachToAllRegionsRecolor();
            AttachToColorParameterTable();
            AttachToOrder();
            YcViewViewModel.UpdateRecolorSlimStateService.ChangesFinished += OnUpdateRecolorSlimStateServiceChangesFinished;
        }

        //Needed for nested regions
        private void BuildRowIndexToVisualRowArray()
        {
            var runingRegionKey = default(Key16);
            var nestedOffset = 0;
            var rows = YcViewViewModel.StateData.Rows;
            rowIndexToVisualRow = new int[rows.Count];

            for (var rowIndex = 0; rowIndex < rows.Count; rowIndex++)
            {
                var row = rows[rowIndex];

                // Default mapping for a row inside the current run, using the offset accumulated
                // so far.
                rowIndexToVisualRow[rowIndex] = row.VisualRowNumber + nestedOffset;

                // A key change starts a new run; the first row's key is compared against
                // default(Key16).
                if (!runingRegionKey.Equals(row.RegionOrSinglePatternKey))
                {
                    runingRegionKey = row.RegionOrSinglePatternKey;

                    // The first row has no previous run, so no offset is added for it.
                    if (rowIndex != 0)
                    {
                        var previousRow = rows[rowIndex - 1];
                        nestedOffset += previousRow.VisualRowNumber;
                    }

                    // Recomputed because nestedOffset changed above; without it the first row of
                    // each new run would keep the old offset.
                    rowIndexToVisualRow[rowIndex] = row.VisualRowNumber + nestedOffset;
                }
            }
        }
        /// <summary>
        /// Builds one SinglePatternArea per run of consecutive rows with the same key, so a key
        /// that appears in two separate runs yields two areas. Each area's bounds are row indices,
        /// or mapped visual rows when collapsed rows are shown; it reads rowIndexToVisualRow and
        /// must run after BuildRowIndexToVisualRowArray.
        /// </summary>
        private void GenerateSinglePatternAreas()
        {
            // Reset first, so an empty row list leaves an empty array rather than areas from a
            // previous build.
            singlePatternAreas = Array.Empty<SinglePatternArea>();
            var spAreas = new List<SinglePatternArea>();

            var runningSinglePatternKey16 = default(Key16);
            SinglePatternArea singlePatternArea = null;
            var rows = YcViewViewModel.StateData.Rows;
            var showCollapsedPatternRows = YcViewViewModel.OptionViewModel.YcOptionViewModel.ShowCollapsedPatternRows;
            for (var i = 0; i < rows.Count; i++)
            {
                var row = rows[i];
                if (!runningSinglePatternKey16.Equals(row.RegionOrSinglePatternKey))
                {
                    runningSinglePatternKey16 = row.RegionOrSinglePatternKey;

                    if (singlePatternArea != null)
                    {
                        // Closes the previous run at the start index of the new run. For example,
                        // with runs starting at rows 0 and 5, the first area gets Min 0 and Max 5.
                        singlePatternArea.MaxRowIndex = (uint)i;

                        if (showCollapsedPatternRows)
                        {
                            singlePatternArea.MaxRowIndex = (uint)rowIndexToVisualRow[i];
                        }
                    }

                    // First throws InvalidOperationException if no single pattern in the order
                    // carries the row's key, so every row key must exist in
                    // SinglePatternCollection.
                    var singlePattern = YcViewViewModel.OrderDataViewModel.SinglePatternCollection
                        .First(itm => itm.Key.Equals(runningSinglePatternKey16));

                    // The display name is rendered to a bitmap each time a run starts, so a rename
                    // needs this method to run again.
                    var nameAsBitmap = RenderTextToBitmap(singlePattern.DisplayName);
                    singlePatternArea = new SinglePatternArea
                    {
                        MinRowIndex = (uint)i,
                        MaxRowIndex = 0, //MaxRowIndex is set on the next nameRunKeyChange
                        NameAsBitmap = nameAsBitmap,
                        Name = singlePattern.DisplayName,
                    };

                    if (showCollapsedPatternRows)
                    {
                        singlePatternArea.MinRowIndex = (uint)rowIndexToVisualRow[i];
                    }

                    spAreas.Add(singlePatternArea);
                }
            }

            // No rows means no area was started; the field keeps the empty array set at the top.
            if (singlePatternArea == null)
            {
                return;
            }

            // The last run has no following key change, so it is closed here at the row count, for
            // example 8 when there are 8 rows.
            singlePatternArea.MaxRowIndex = (uint)rows.Count;

            if (showCollapsedPatternRows)
            {
                // With collapsed rows shown, the last area ends at the mapped visual row of the
                // last row, index rows.Count - 1, not at a following run's start.
                singlePatternArea.MaxRowIndex = (uint)rowIndexToVisualRow[rows.Count - 1];
            }

            singlePatternAreas = spAreas.ToArray();
        }

        /// <summary>
        /// Sorts all yarn areas by display id and converts each into one YcViewInputData entry
        /// holding its id, colour key, the keys from YcOrMagazinKeys, raw polygon points and
        /// covering rectangles; the sorted list is kept in yarnAreaData for other view models.
        /// </summary>
        private void GenerateInputData()
        {
            yarnAreaData = YcViewViewModel.StateData.GetAllYarnAreaData().OrderBy(itm => itm.YarnAreaIdForDisplay).ToList();
            var createdInputData = new YcViewInputData[yarnAreaData.Count];

            for (var i = 0; i < yarnAreaData.Count; i++)
            {
                var yarnAreadata = yarnAreaData[i];
                // One float point array per polygon; a polygon whose Points is null leaves a null
                // entry in this jagged array.
                var polygonPoints = new FloatVector2d[yarnAreadata.YarnAreaPolygons.Length][];

                for (var polygonIndex = 0; polygonIndex < yarnAreadata.YarnAreaPolygons.Length; polygonIndex++)
                {
                    var yarnAreaPolygon = yarnAreadata.YarnAreaPolygons[polygonIndex];
                    if (yarnAreaPolygon.Points != null)
                    {
                        polygonPoints[polygonIndex] = new FloatVector2d[yarnAreaPolygon.Points.Length];
                        for (var pointIndex = 0; pointIndex < yarnAreaPolygon.Points.Length; pointIndex++)
                        {
                            var point = yarnAreaPolygon.Points[pointIndex];
                            polygonPoints[polygonIndex][pointIndex] = new FloatVector2d((float)point.X, (float)point.Y);
                        }
                    }
                }

                // The float polygons are handed to PolygonSplitter, which returns min/max
                // rectangles converted to Rect further down.
                var rects = PolygonSplitter.SplitPloygonsIntoRectangles(polygonPoints);

                // Fields are set on the array element in place, index i matching yarnAreaData[i].
                createdInputData[i].Id = yarnAreadata.YarnAreaIdForDisplay;
                createdInputData[i].ColorKey = yarnAreadata.DesignColorKey.Key;
                createdInputData[i].YcOrMagazinKeys = yarnAreadata.YcOrMagazinKeys.Select(itm => itm.Key).ToArray();

                createdInputData[i].PolygonPoints = new System.Windows.Point[yarnAreadata.YarnAreaPolygons.Length][];
                for (var polygonIndex = 0; polygonIndex < yarnAreadata.YarnAreaPolygons.Length; polygonIndex++)
                {
                    // The stored polygons keep the original double-precision Points of each yarn
                    // area polygon, not the float copies used for splitting.
                    createdInputData[i].PolygonPoints[polygonIndex] = yarnAreadata.YarnAreaPolygons[polygonIndex].Points;
                }

                createdInputData[i].Rects = new Rect[rects.Length];
                for (var m = 0; m < rects.Length; m++)
                {
                    // Converts min/max corners to position and size; for example xmin 2, xmax 5,
                    // ymin 1, ymax 4 gives Rect(2, 1, 3, 3).
                    createdInputData[i].Rects[m] = new Rect(rects[m].xmin, rects[m].ymin, rects[m].xmax - rects[m].xmin, rects[m].ymax - rects[m].ymin);
                }
            }

            currentViewData = createdInputData;
        }

        /// <summary>
        /// Collects the rows that have knit-out infos; RowIndex is the state row index, or the
        /// mapped visual row when collapsed rows are shown, so rowIndexToVisualRow must already be
        /// built for the current rows.
        /// </summary>
        private void GenerateKnitOutData()
        {
            var knitOutData = new List<KnitOutInputData>();

            for (var i = 0; i < YcViewViewModel.StateData.Rows.Count; i++)
            {
                var row = YcViewViewModel.StateData.Rows[i];

                // Rows without knit-out infos are skipped, so the result can be shorter than the
                // row list and is empty when no row has any.
                if (row.KnitOutInfos == null)
                {
                    continue;
                }

                var knitOut = new KnitOutInputData
                {
                    RowIndex = (uint)i,
                    KnitInAndOutInfos = row.KnitOutInfos,
                };

                if (YcViewViewModel.OptionViewModel.YcOptionViewModel.ShowCollapsedPatternRows)
                {
                    knitOut.RowIndex = (uint)rowIndexToVisualRow[i];
                }

                knitOutData.Add(knitOut);
            }

            knitOutInputData = knitOutData.ToArray();
        }


        /// <summary>
        /// Renders text in white at size 120 with 4 units of padding left and right into a frozen
        /// RenderTargetBitmap, then copies its pixels into a WriteableBitmap of the same size and
        /// format.
        /// </summary>
        private static WriteableBitmap RenderTextToBitmap(string text)
        {
            var padding = new Thickness(4, 0, 4, 0);
            var formattedText = new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                120,
                Brushes.White,
                BasicControls.Helpers.VisualHelperClass.PixelsPerDip);
            var width = formattedText.Width;
            var height = formattedText.Height;
            // Padding widens the text box; for example a text width of 100.6 becomes 108.6, and
            // the bitmaps below are (int)108.6 + 1 = 109 pixels wide.
            width += padding.Left + padding.Right;
            height += padding.Top + padding.Bottom;
            // The text is drawn at the left padding so it is not clipped at the edge.
            var offset = new Point(padding.Left, padding.Top);

            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawText(formattedText, offset);
            }

            // Adding one pixel after truncating the size keeps the fractional edge of the text
            // inside the bitmap.
            var bitmap = new RenderTargetBitmap((int)width + 1, (int)height + 1, BasicControls.Helpers.VisualHelperClass.DpiX, BasicControls.Helpers.VisualHelperClass.DpiY, PixelFormats.Pbgra32);
            bitmap.Render(drawingVisual);
            bitmap.Freeze();

            var writeableBitmap = new WriteableBitmap((int)width + 1, (int)height + 1, BasicControls.Helpers.VisualHelperClass.DpiX, BasicControls.Helpers.VisualHelperClass.DpiY, PixelFormats.Pbgra32, null);
            // The back buffer may only be written between Lock and Unlock.
            writeableBitmap.Lock();

            // Both bitmaps share size and pixel format, so a buffer of stride times height bytes
            // holds the whole copied image.
            bitmap.CopyPixels(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), writeableBitmap.BackBuffer, writeableBitmap.BackBufferStride * writeableBitmap.PixelHeight, writeableBitmap.BackBufferStride);
            // Marks the whole bitmap dirty so the new pixels are shown after Unlock.
            writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, (int)width + 1, (int)height + 1));

            writeableBitmap.Unlock();

            return writeableBitmap;
        }

        /// <summary>
        /// The order matters: the visual-row map comes first because GenerateKnitOutData and
        /// GenerateSinglePatternAreas read it when collapsed rows are shown.
        /// </summary>
        private void CreateInputData()
        {
            BuildRowIndexToVisualRowArray();
            GenerateInputData();
            GenerateKnitOutData();
            GenerateSinglePatternAreas();
        }

        /// <summary>
        /// Full rebuild run after ChangesFinished; it works like UpdateAll but also refreshes the
        /// highlighted yarn areas of the selection, and leaves IsOutOfDate as it is.
        /// </summary>
        private void UpdateYcOrMagazinKeys()
        {
            CreateInputData();
            YcViewViewModel.YcViewCpp.UpdateAll(YcViewViewModel.StateData, currentViewData, knitOutInputData, singlePatternAreas);
            // Highlights are refreshed after the native update so they match the newly built
            // yarn-area data.
            YcViewViewModel.SelectionService.UpdateHighlightYarnAreas();
            // YcViewViewModel.ToolTipViewModel.GenerateYarnAreaToolTipCache(); (ToolTipViewModel is declared nowhere; no code shows what it caches or shows)
            YcViewViewModel.DirectXWrapper.InvalidateAll();
            YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
            YcViewViewModel.TransformationHandler.InvalidateAll();
            isUpdateNeeded = false;
        }

        private void OnUpdateRecolorSlimStateServiceChangesFinished(object sender, EventArgs e)
        {
            // Rebuilds only when isUpdateNeeded was set, so a ChangesFinished event without a
            // pending change costs nothing.
            if (isUpdateNeeded)
            {
                UpdateYcOrMagazinKeys();
            }
        }

        /// <summary>
        /// Subscribes each single pattern currently in the collection; items added later are not
        /// subscribed until the next AttachToAll.
        /// </summary>
        private void AttachToOrder()
        {
            foreach (var item in YcViewViewModel.OrderDataViewModel.SinglePatternCollection)
            {
                item.Changed += OnSinglePatternDataViewModelChanged;
            }
        }

        private void DetachToOrder()
        {
            foreach (var item in YcViewViewModel.OrderDataViewModel.SinglePatternCollection)
            {
                item.Changed -= OnSinglePatternDataViewModelChanged;
            }
        }

        /// <summary>
        /// Only a name change is handled, since the names are the only single-pattern data baked
        /// into the area bitmaps.
        /// </summary>
        private void OnSinglePatternDataViewModelChanged(object sender, EventArgs<SinglePatternProperties> e)
        {
            if (e.Argument == SinglePatternProperties.Name)
            {
                UpdateSinglePatternNames();
            }
        }

        /// <summary>
        /// Rebuilds only the pattern areas and their name bitmaps from the last row map and redraws
        /// the main surface; the overview bitmap is not invalidated here.
        /// </summary>
        private void UpdateSinglePatternNames()
        {
            GenerateSinglePatternAreas();
            YcViewViewModel.YcViewCpp.UpdateSinglePattern(singlePatternAreas);
            YcViewViewModel.DirectXWrapper.InvalidateAll();
        }
        private void AttachToColorParameterTable()
        {
            YcViewViewModel.PatternProjectDataViewModel.TableColorParameterViewModel.KnitOutParameterChanged += OnTableColorParameterKnitOutParameterChanged;
        }

        /// <summary>
        /// A knit-out parameter change touches only the knit-out array, which is rebuilt with the
        /// last row map and passed to the native view, and then the main surface is redrawn.
        /// </summary>
        private void OnTableColorParameterKnitOutParameterChanged(object sender, EventArgs<IKnitOutParameterViewModel, KnitOutParameterRefProperties> e)
        {
            GenerateKnitOutData();
            YcViewViewModel.YcViewCpp.UpdateKnitOut(knitOutInputData);
            // YcViewViewModel.ToolTipViewModel.GenerateKnitOutToolTipCache(); (ToolTipViewModel is declared nowhere)
            YcViewViewModel.DirectXWrapper.InvalidateAll();
        }

        private void DetachToColorParameterTable()
        {
            YcViewViewModel.PatternProjectDataViewModel.TableColorParameterViewModel.KnitOutParameterChanged -= OnTableColorParameterKnitOutParameterChanged;
        }

        private void AttachToAllRegionsRecolor()
        {
            YcViewViewModel.UpdateRecolorSlimStateService.AllRegionsRecolor.KnitInAndOutChanged += OnAllRegionsRecolorKnitInAndOutChanged;
        }

        private void DetachToAllRegionsRecolor()
        {
            YcViewViewModel.UpdateRecolorSlimStateService.AllRegionsRecolor.KnitInAndOutChanged -= OnAllRegionsRecolorKnitInAndOutChanged;
        }

        /// <summary>
        /// Same knit-out rebuild as for parameter changes, but without invalidating any surface.
        /// </summary>
        private void OnAllRegionsRecolorKnitInAndOutChanged(object sender, EventArgs e)
        {
            GenerateKnitOutData();
            YcViewViewModel.YcViewCpp.UpdateKnitOut(knitOutInputData);
        }

        private void AttachToRecolorSlimState()
        {
            YcViewViewModel.StateData.Changed += OnStateDataHasChanged;
            YcViewViewModel.StateData.PropertyChanged += OnStateDataPropertyChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.OutOfDateChanged += RecolorSlimStateViewModelOnOutOfDateChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemChanged += OnTableYcItemChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged += OnTableYcItemSubTechnicChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged += OnTableYcItemSubYarnCarrierChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableMultiSystemYarnCarrierViewModel.ItemChanged += OnTableMultiSystemItemChanged;
            YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TablePlatingYarnCarrierViewModel.ItemChanged += OnTablePlatingItemChanged;
        }

        private void OnTableYcItemSubYarnCarrierChanged(object sender, EventArgs<IYcDataViewModel, YcProperties> e)
        {
            var property = e.SecondArgument;
        }

        private void OnTableYcItemSubTechnicChanged(object sender, EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties> e)
        {
            var property = e.SecondArgument;
            if (false /* property == TableItemRefTechnicColorProperties.ColorIsActive ||
                property == TableItemRefTechnicColorProperties.DesignColorKey ||
                property == TableItemRefTechnicColorProperties.EvidenceMessages ||
                property == TableItemRefTechnicColorProperties.Priority (other version: the technic colour raises none of these) */)
            {
                isUpdateNeeded = true;
            }
        }

        private void OnTablePlatingItemChanged(object sender, EventArgs<ITableItemPlatingYarnCarrierViewModel, TableItemRefPlatingYarnCarrierProperties> e)
        {
            var property = e.SecondArgument;
        }

        private void OnTableMultiSystemItemChanged(object sender, EventArgs<ITableItemMultiSystemYarnCarrierViewModel, TableItemRefMultiSystemYarnCarrierProperties> e)
        {
            var property = e.SecondArgument;
        }

        private void OnTableYcItemChanged(
            object sender,
            EventArgs<ITableItemYcViewModel, TableItemRefYcProperties> e)
        {
            var property = e.SecondArgument;

            switch (property)
            {
                // (other version: the yarn carrier item raises none of these)
                // case TableItemRefYcProperties.ColorKey:
                // case TableItemRefYcProperties.EvidenceMessages:
                // case TableItemRefYcProperties.Orders:
                // case TableItemRefYcProperties.YcColorIsActive:
                    // break;
            }
        }

        /// <summary>
        /// The property name arrives as a string, so it is compared with the enum member's ToString
        /// name.
        /// </summary>
        private void OnStateDataPropertyChanged(object sender, EventArgs<string> e)
        {
            if (e.Argument == StateDataBaseProperties.EvidenceMessages.ToString())
            {
                // Pushes the state's current evidence messages, keyed by the state id, to the
                // messages view model.
                YcViewViewModel.EvidenceMessagesViewModel.UpdateMessages(YcViewViewModel.StateData.Id, YcViewViewModel.StateData.EvidenceMessages, false);
            }
        }

        private void OnStateDataHasChanged(object sender, EventArgs<StateDataChangedMessage> e)
        {
            if (e.Argument.ChangedNeedleData.Any(needleDataKind =>
                    false /* needleDataKind == NeedleDataKind.ReverseKnitting
                    || needleDataKind == NeedleDataKind.EnterRef
                    || needleDataKind == NeedleDataKind.TransferRef (other version: NeedleDataKind holds none of them) */))
            {
                isUpdateNeeded = true;
            }
        }

        private void DetachToRecolorSlimState()
        {
            YcViewViewModel.StateData.Changed -= OnStateDataHasChanged;
            YcViewViewModel.StateData.PropertyChanged -= OnStateDataPropertyChanged;
            // When the order has no recolor state view model there is nothing to detach from its
            // tables.
            if (YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel is not null)
            {
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.OutOfDateChanged -= RecolorSlimStateViewModelOnOutOfDateChanged;
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemChanged -= OnTableYcItemChanged;
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeTechnicYarnChanged -= OnTableYcItemSubTechnicChanged;
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableYcViewModel.ItemSubNodeYarnCarrierChanged -= OnTableYcItemSubYarnCarrierChanged;
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TableMultiSystemYarnCarrierViewModel.ItemChanged -= OnTableMultiSystemItemChanged;
                YcViewViewModel.OrderDataViewModel.RecolorSlimStateViewModel.TablePlatingYarnCarrierViewModel.ItemChanged -= OnTablePlatingItemChanged;
            }
        }

        /// <summary>
        /// Copies the event argument into IsOutOfDate; either branch raises the property
        /// notification.
        /// </summary>
        private void RecolorSlimStateViewModelOnOutOfDateChanged(object sender, EventArgs<bool> e)
        {
            if (e.Argument)
            {
                IsOutOfDate = true;
                return;
            }

            IsOutOfDate = false;
        }

        private void AttachToColorTable()
        {
            YcViewViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged += OnTableColorItemChanged;
        }

        private void DetachToColorTable()
        {
            YcViewViewModel.PatternProjectDataViewModel.TableColorViewModel.ItemChanged -= OnTableColorItemChanged;
        }

        private void OnTableColorItemChanged(
            object sender,
            EventArgs<ITableItemColorViewModel, TableItemRefColorProperties> e)
        {
            // Only a change of the item colour is forwarded; other colour table properties are
            // ignored.
            if (e.SecondArgument == TableItemRefColorProperties.ItemColor)
            {
                UpdateColor(e.FirstArgument.DataItem);
            }
        }

        private void SetShowCollapsedPatternRows()
        {
            // The option maps inversely onto the mode: ShowCollapsedPatternRows true selects
            // ViewMode.Expanded, false selects ViewMode.Collapsed.
            var viewModeFlag = YcViewViewModel.OptionViewModel.YcOptionViewModel.ShowCollapsedPatternRows
                ? IAllRegionsRecolor.ViewMode.Expanded
                : IAllRegionsRecolor.ViewMode.Collapsed;

            YcViewViewModel.UpdateRecolorSlimStateService.AllRegionsRecolor.SetViewMode(viewModeFlag);
        }

        /// <summary>
        /// A colour change is applied to the native view per item, without rebuilding any input
        /// arrays, and then both DirectX surfaces are redrawn.
        /// </summary>
        private void UpdateColor(ITableItemRefColor changedColor)
        {
            YcViewViewModel.YcViewCpp.UpdateColorItem(changedColor);
            YcViewViewModel.DirectXWrapper.InvalidateAll();
            YcViewViewModel.DirectXWrapperOverviewBitmap.InvalidateAll();
        }
    }
}
