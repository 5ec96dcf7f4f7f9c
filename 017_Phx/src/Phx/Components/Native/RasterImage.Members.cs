/*
 * Ties a managed raster image to a native raster service that it allocates and holds. Settings are
 * forwarded to the service, and a change either re-renders the image or, when it alters the
 * layout, first recomputes the shown rows and columns in StateSizeChanged. Every render goes
 * through InitAll and uses the dimX and dimY computed there. While isInitialize is set, changes
 * only set isChangedProperty instead of rendering. Hit tests and layout queries read positions
 * back from the service. Events from the state, its configuration and the palette mappers feed
 * into the same two paths.
 */
namespace Phx.Components.Native
{
    /// <summary>
    /// The members of RasterImage that its decompiled form lost: the constructor and the IRasterImage
    /// members that hand settings to the native raster engine (CRasterService) or ask it for its
    /// layout and for what lies at a position.
    /// </summary>
    public partial class RasterImage
    {
        public unsafe RasterImage()
        {
            // Records the call stack, with source information, where this instance was created.
            stackTrace = new System.Diagnostics.StackTrace(true);
            // The native service is constructed in place in memory of its size; the same size is
            // passed to delete when it is released (Dispose).
            CRasterService* service = (CRasterService*)Module1.@new(560uL);
            // Set only after Module1.cnw returns. If it throws, the finally block releases the raw
            // memory with the same size it was allocated with. On success the memory belongs to
            // rasterService.
            bool constructed = false;
            try
            {
                rasterService = (service != null) ? Module1.cnw(service) : null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    Module1.delete(service, 560uL);
                }
            }
            // All collections and caches start empty. The rear and front bar collections are told
            // which side they belong to.
            knitVectorCache = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.Vectors.IKnitVectorCache2>();
            mask = new RasterImageMask();
            rearBars = new RasterBarCollection(this, true);
            frontBars = new RasterBarCollection(this, false);
            visibleControlData = new System.Collections.Generic.List<RasterImageControlDataKind>(0);
            requestedControlData = new System.Collections.Generic.HashSet<RasterImageControlDataKind>();
            visibleColumnData = new System.Collections.Generic.List<RasterImageColumnDataKind>(0);
            requestedColumnData = new System.Collections.Generic.HashSet<RasterImageColumnDataKind>();
            tablePaletteMapperCache = new System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Tables.TableKind, TablePaletteMapper>();
            rasteredFormSizes = new System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Pattern.IPendingFormData, Phx.Components.Data.Dimension<int>>();
            renderEngineMeasure = new System.Diagnostics.Stopwatch();
            isStitchDensityStretchingPossible = true;
            // Both static caches are initialised on every construction, after the service exists.
            InitNumericCache();
            InitImageCache();
        }

        ~RasterImage()
        {
            // Passes false, the usual dispose pattern flag for a call that does not come from
            // Dispose().
            Dispose(false);
        }

        public virtual double Zoom
        {
            get
            {
                unsafe
                {
                    return Module1.CRasterService.GetZoom(rasterService);
                }
            }
            set
            {
                unsafe
                {
                    // Zoom is kept between 0.001 and 1000 percent.
                    double zoom = System.Math.Clamp(value, 0.001, 1000.0);
                    // The clamped value is compared, so setting 2000 while the zoom is already
                    // 1000 changes nothing and does not render.
                    if (Module1.CRasterService.GetZoom(rasterService) != zoom)
                    {
                        Module1.CRasterService.SetZoom(rasterService, zoom);
                        // Outside initialisation a change renders at once, if there is a state.
                        // During initialisation it is only flagged in isChangedProperty.
                        if (!isInitialize)
                        {
                            CheckForRenderingInitAll();
                        }
                        else
                        {
                            isChangedProperty = true;
                        }
                    }
                }
            }
        }

        public virtual RasterImageDesignViewMode DesignViewImageMode
        {
            get
            {
                unsafe
                {
                    return (RasterImageDesignViewMode)Module1.CRasterService.GetDesignViewMode(rasterService);
                }
            }
            set
            {
                unsafe
                {
                    // Same pattern as Zoom: only a real change reaches the engine, and rendering
                    // is deferred while initialising.
                    if ((RasterImageDesignViewMode)Module1.CRasterService.GetDesignViewMode(rasterService) != value)
                    {
                        Module1.CRasterService.SetDesignViewMode(rasterService, (int)value);
                        if (!isInitialize)
                        {
                            CheckForRenderingInitAll();
                        }
                        else
                        {
                            isChangedProperty = true;
                        }
                    }
                }
            }
        }

        public virtual ControlDataVisualWidthBehaviorKind ControlDataVisualWidthBehavior
        {
            get
            {
                unsafe
                {
                    return (ControlDataVisualWidthBehaviorKind)Module1.CRasterService.GetControlDataVisualWidthBehavior(rasterService);
                }
            }
            set
            {
                unsafe
                {
                    // The engine takes both width values in one call, so the current fixed width
                    // is read back and passed on unchanged. A width change alters the layout, so a
                    // full relayout follows rather than a plain render.
                    if (ControlDataVisualWidthBehavior != value)
                    {
                        Module1.CRasterService.SetControlDataVisualWidth(rasterService, (int)value, Module1.CRasterService.GetControlDataVisualFixedWidth(rasterService));
                        StateSizeChanged();
                    }
                }
            }
        }

        public virtual ControlDataVisualFixedWidthKind ControlDataVisualFixedWidth
        {
            get
            {
                unsafe
                {
                    return (ControlDataVisualFixedWidthKind)Module1.CRasterService.GetControlDataVisualFixedWidth(rasterService);
                }
            }
            set
            {
                unsafe
                {
                    if (ControlDataVisualFixedWidth != value)
                    {
                        // The mirror of the setter above: the current behaviour is passed on
                        // unchanged.
                        Module1.CRasterService.SetControlDataVisualWidth(rasterService, Module1.CRasterService.GetControlDataVisualWidthBehavior(rasterService), (int)value);
                        StateSizeChanged();
                    }
                }
            }
        }

        public virtual bool IsColumnCyclesVisible
        {
            get
            {
                unsafe
                {
                    return Module1.CRasterService.IsColumnCyclesVisible(rasterService);
                }
            }
            // The bool crosses to native code as a single byte.
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                unsafe
                {
                    if (Module1.CRasterService.IsColumnCyclesVisible(rasterService) != value)
                    {
                        Module1.CRasterService.SetColumnCyclesVisible(rasterService, value);
                        StateSizeChanged();
                    }
                }
            }
        }

        public virtual System.Windows.Size CellSize
        {
            get
            {
                unsafe
                {
                    int cellWidth, cellHeight, virtualWidth, virtualHeight, stateOffset;
                    // GetLayout always fills all five values. Each getter keeps one, so reading
                    // several of them asks the engine several times.
                    Module1.CRasterService.GetLayout(rasterService, &cellWidth, &cellHeight, &virtualWidth, &virtualHeight, &stateOffset);
                    return new System.Windows.Size(cellWidth, cellHeight);
                }
            }
        }

        public virtual System.ValueTuple<int, int> VisualStateDimension
        {
            get
            {
                // The counts of shown columns and rows from the last StateSizeChanged, 0 and 0
                // without a state.
                return new System.ValueTuple<int, int>(dimX, dimY);
            }
        }

        public virtual int HorizontalStateOffset
        {
            get
            {
                unsafe
                {
                    int cellWidth, cellHeight, virtualWidth, virtualHeight, stateOffset;
                    Module1.CRasterService.GetLayout(rasterService, &cellWidth, &cellHeight, &virtualWidth, &virtualHeight, &stateOffset);
                    return stateOffset;
                }
            }
        }

        public virtual int CalculateVirtualStateHeight()
        {
            unsafe
            {
                int cellWidth, cellHeight, virtualWidth, virtualHeight, stateOffset;
                Module1.CRasterService.GetLayout(rasterService, &cellWidth, &cellHeight, &virtualWidth, &virtualHeight, &stateOffset);
                return virtualHeight;
            }
        }

        public virtual int CalculateVirtualStateWidth()
        {
            unsafe
            {
                int cellWidth, cellHeight, virtualWidth, virtualHeight, stateOffset;
                Module1.CRasterService.GetLayout(rasterService, &cellWidth, &cellHeight, &virtualWidth, &virtualHeight, &stateOffset);
                return virtualWidth;
            }
        }

        public virtual bool ExportImage(string imageFullPath, RasterImageExportFormats imageFormat, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool withConture)
        {
            unsafe
            {
                // The final false is the only difference from ExportImageFromSelection, which
                // passes true.
                return Module1.CRasterService.ExportImage(rasterService, imageFullPath, (int)imageFormat, withConture, false);
            }
        }

        public virtual bool ExportImageFromSelection(string imageFullPath, RasterImageExportFormats imageFormat, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool withConture)
        {
            unsafe
            {
                return Module1.CRasterService.ExportImage(rasterService, imageFullPath, (int)imageFormat, withConture, true);
            }
        }

        public virtual System.ValueTuple<System.Windows.Rect, RasterImageCellKind, int, int> GetNdAreaInfoAtMousePosition(int xPosition, int yPosition)
        {
            // The same hit test as the next method, on a different area kind.
            return GetNdAreaInfo(RasterArea.NdArea, xPosition, yPosition);
        }

        public virtual System.ValueTuple<System.Windows.Rect, RasterImageCellKind, int, int> GetNdAreaInfoAtMousePosition2(int xPosition, int yPosition)
        {
            return GetNdAreaInfo(RasterArea.NdAreaByRowHeight, xPosition, yPosition);
        }

        /// <summary>
        /// An empty rectangle and -1 as column and row where no cell lies at the position.
        /// </summary>
        private unsafe System.ValueTuple<System.Windows.Rect, RasterImageCellKind, int, int> GetNdAreaInfo(RasterArea area, int xPosition, int yPosition)
        {
            RasterHit hit;
            if (!Module1.CRasterService.HitTest(rasterService, area, xPosition, yPosition, &hit))
            {
                // A miss gives Rect.Empty, kind Cell and -1 for column and row. Cell is also a
                // real kind, so callers must test the index, not the kind.
                return new System.ValueTuple<System.Windows.Rect, RasterImageCellKind, int, int>(System.Windows.Rect.Empty, RasterImageCellKind.Cell, -1, -1);
            }
            // The order is rectangle, kind, column, then row.
            return new System.ValueTuple<System.Windows.Rect, RasterImageCellKind, int, int>(new System.Windows.Rect(hit.Left, hit.Top, hit.Width, hit.Height), (RasterImageCellKind)hit.Kind, hit.Column, hit.Row);
        }

        public virtual unsafe System.ValueTuple<int, int, Phx.Components.Data.Key16, int, int> GetNdAreaStateInfoAtMousePosition(int xPosition, int yPosition)
        {
            RasterHit hit;
            if (!Module1.CRasterService.HitTest(rasterService, RasterArea.NdArea, xPosition, yPosition, &hit))
            {
                return new System.ValueTuple<int, int, Phx.Components.Data.Key16, int, int>(-1, -1, Phx.Components.Data.Key16.Empty, -1, -1);
            }
            // The order here is row before column, then key, state column and state row, unlike
            // GetNdAreaInfo, which returns column before row.
            return new System.ValueTuple<int, int, Phx.Components.Data.Key16, int, int>(hit.Row, hit.Column, new Phx.Components.Data.Key16(hit.Key), hit.StateColumn, hit.StateRow);
        }

        public virtual unsafe System.ValueTuple<System.Windows.Rect, RasterImageControlDataKind, int, CdInfoBase> GetCdAreaInfoAtMousePosition(int xPosition, int yPosition)
        {
            RasterHit hit;
            if (!Module1.CRasterService.HitTest(rasterService, RasterArea.CdArea, xPosition, yPosition, &hit))
            {
                return new System.ValueTuple<System.Windows.Rect, RasterImageControlDataKind, int, CdInfoBase>(System.Windows.Rect.Empty, default(RasterImageControlDataKind), -1, null);
            }
            // The third element is the hit row.
            return new System.ValueTuple<System.Windows.Rect, RasterImageControlDataKind, int, CdInfoBase>(new System.Windows.Rect(hit.Left, hit.Top, hit.Width, hit.Height), (RasterImageControlDataKind)hit.Kind, hit.Row, null);
        }

        public virtual unsafe System.ValueTuple<int, Phx.Components.Data.Key16, int> GetCdAreaStateInfoAtMousePosition(int yPosition)
        {
            RasterHit hit;
            // x is fixed at 0, so only the vertical position decides the hit.
            if (!Module1.CRasterService.HitTest(rasterService, RasterArea.CdArea, 0, yPosition, &hit))
            {
                return new System.ValueTuple<int, Phx.Components.Data.Key16, int>(-1, Phx.Components.Data.Key16.Empty, -1);
            }
            return new System.ValueTuple<int, Phx.Components.Data.Key16, int>(hit.Row, new Phx.Components.Data.Key16(hit.Key), hit.StateRow);
        }

        public virtual unsafe System.ValueTuple<System.Windows.Rect, RasterImageColumnDataKind, int> GetNdBarAreaInfoAtMousePosition(int xPosition, int yPosition)
        {
            RasterHit hit;
            if (!Module1.CRasterService.HitTest(rasterService, RasterArea.NdBarArea, xPosition, yPosition, &hit))
            {
                return new System.ValueTuple<System.Windows.Rect, RasterImageColumnDataKind, int>(System.Windows.Rect.Empty, RasterImageColumnDataKind.NeedleData, -1);
            }
            return new System.ValueTuple<System.Windows.Rect, RasterImageColumnDataKind, int>(new System.Windows.Rect(hit.Left, hit.Top, hit.Width, hit.Height), (RasterImageColumnDataKind)hit.Kind, hit.Column);
        }

        public virtual unsafe int GetNdBarAreaStateInfoAtMousePosition(int xPosition)
        {
            RasterHit hit;
            // y is fixed at 0, so only the horizontal position decides the hit.
            if (!Module1.CRasterService.HitTest(rasterService, RasterArea.NdBarArea, xPosition, 0, &hit))
            {
                return -1;
            }
            return hit.StateColumn;
        }

        /// <summary>
        /// The control data areas the engine has laid out: kind, area index and top position.
        /// </summary>
        public virtual unsafe System.ValueTuple<RasterImageControlDataKind, int, int>[] GetCdAreaVisibleInformation()
        {
            // Sized by the engine's count, so with no area laid out the result is an empty array.
            System.ValueTuple<RasterImageControlDataKind, int, int>[] areas = new System.ValueTuple<RasterImageControlDataKind, int, int>[Module1.CRasterService.GetVisibleAreaCount(rasterService, RasterArea.CdArea)];
            for (int i = 0; i < areas.Length; i++)
            {
                RasterHit area;
                Module1.CRasterService.GetVisibleArea(rasterService, RasterArea.CdArea, i, &area);
                // The hit row serves as the area index and the top edge as the position.
                areas[i] = new System.ValueTuple<RasterImageControlDataKind, int, int>((RasterImageControlDataKind)area.Kind, area.Row, area.Top);
            }
            return areas;
        }

        /// <summary>
        /// The column data areas the engine has laid out: kind, area index and left position.
        /// </summary>
        public virtual unsafe System.ValueTuple<RasterImageColumnDataKind, int, int>[] GetNdBarAreaVisibleInformation()
        {
            System.ValueTuple<RasterImageColumnDataKind, int, int>[] areas = new System.ValueTuple<RasterImageColumnDataKind, int, int>[Module1.CRasterService.GetVisibleAreaCount(rasterService, RasterArea.NdBarArea)];
            for (int i = 0; i < areas.Length; i++)
            {
                RasterHit area;
                Module1.CRasterService.GetVisibleArea(rasterService, RasterArea.NdBarArea, i, &area);
                areas[i] = new System.ValueTuple<RasterImageColumnDataKind, int, int>((RasterImageColumnDataKind)area.Kind, area.Column, area.Left);
            }
            return areas;
        }

        public virtual unsafe Phx.Components.Data.Position<int>? GetVirtualPositionByStateIndexes(int stateColIndex, int stateRowIndex)
        {
            int x, y;
            // When the engine reports no position for these indexes, the result is null.
            if (!Module1.CRasterService.GetVirtualPosition(rasterService, stateColIndex, stateRowIndex, &x, &y))
            {
                return null;
            }
            return new Phx.Components.Data.Position<int>(x, y);
        }

        public virtual Phx.Components.Data.Position<int>? GetVirtualPositionByUniqueStatePosition(Phx.Components.Data.Position<uint> uidPosition)
        {
            // The unique ids of a column and a row are the state's indexes of them.
            if (sourceState == null)
            {
                return null;
            }
            Phx.Components.Data.PatternData.State.IColumnData column = sourceState.GetColumnByUid(uidPosition.X);
            Phx.Components.Data.PatternData.State.IRowData row = sourceState.GetRowByUid(uidPosition.Y);
            // An id unknown to the state gives null instead of a position.
            if (column == null || row == null)
            {
                return null;
            }
            return GetVirtualPositionByStateIndexes(column.ColumnIndex, row.RowIndex);
        }

        public virtual void UpdateEcho([JetBrains.Annotations.NotNull] IRasterImageEchoProxy raster)
        {
            unsafe
            {
                // An empty echo is not rendered; it resets a shown one.
                if (raster.IsEmpty)
                {
                    ResetEcho();
                    return;
                }
                // The echo state and insert information go to the engine. The flag records that
                // ResetEcho has something to clear.
                Module1.CRasterService.SetEcho(rasterService, raster.GetCalculatedEchoState(), raster.GetInsertInformation());
                isEchoActive = true;
                // Calls InitAll directly, so it renders even during initialisation or without a
                // source state. Only disposal stops it.
                InitAll();
            }
        }

        public virtual void ResetEcho()
        {
            unsafe
            {
                // Only a shown echo is reset, so repeated calls do not re-render.
                if (isEchoActive)
                {
                    Module1.CRasterService.ResetEcho(rasterService);
                    isEchoActive = false;
                    InitAll();
                }
            }
        }

        protected virtual void raise_CurrentSituationChanged(object value0, RasterSituation value1)
        {
            if (CurrentSituationChanged != null)
            {
                CurrentSituationChanged.Invoke(value0, value1);
            }
        }

        /// <summary>
        /// The digit and symbol images the engine draws with are loaded once for all instances.
        /// </summary>
        internal static void InitNumericCache()
        {
            Module1.CRasterService.InitNumericCache();
        }

        internal static void InitImageCache()
        {
            Module1.CRasterService.InitImageCache();
        }

        /// <summary>
        /// Renders only when there is a state to render; otherwise the settings are kept for later.
        /// </summary>
        private void CheckForRenderingInitAll()
        {
            // Skips rendering both without a state and after disposal. Settings already given to
            // the engine stay there.
            if (sourceState != null && !isDisposed)
            {
                InitAll();
            }
        }

        /// <summary>
        /// The engine renders the shown rows and columns; Rendered reports the time it took in
        /// milliseconds.
        /// </summary>
        private unsafe void InitAll()
        {
            // InitAll is the only path that calls Render, so this check covers every caller,
            // including the echo methods.
            if (isDisposed)
            {
                return;
            }
            // Restart clears the previous time, so each report covers only this render. The
            // milliseconds are truncated to an int.
            renderEngineMeasure.Restart();
            Module1.CRasterService.Render(rasterService, dimX, dimY);
            renderEngineMeasure.Stop();
            raise_Rendered(this, (int)renderEngineMeasure.ElapsedMilliseconds);
        }

        /// <summary>
        /// Recomputes the shown rows (those the filter lets through, in state order) with their
        /// racking, the shown size and the mask, then re-renders.
        /// </summary>
        private void StateSizeChanged()
        {
            // All derived layout is cleared first, so without a state the shown size is 0 by 0 and
            // no rows are listed.
            rowsOfFilteredState = null;
            rackingValuesOfRows = null;
            dimX = 0;
            dimY = 0;
            if (sourceState != null)
            {
                rowsOfFilteredState = new System.Collections.Generic.List<System.ValueTuple<int, Phx.Components.Data.PatternData.State.IRowData>>();
                for (int row = 0; row < sourceState.NrOfRows; row++)
                {
                    // A null filter shows every row, and a row beyond the filter's length is
                    // hidden. With 5 rows and filter true, false, true, rows 0 and 2 are shown as
                    // entries (0, row 0) and (1, row 2), and dimY becomes 2.
                    if (filteredRows == null || (row < filteredRows.Length && filteredRows[row]))
                    {
                        // The first value is the position among shown rows, not the state's row
                        // index.
                        rowsOfFilteredState.Add(new System.ValueTuple<int, Phx.Components.Data.PatternData.State.IRowData>(rowsOfFilteredState.Count, sourceState.GetRowByIndex(row)));
                    }
                }
                for (int column = 0; column < sourceState.NrOfNeedles; column++)
                {
                    // The same rule as for rows, but columns are only counted.
                    if (filteredColumns == null || (column < filteredColumns.Length && filteredColumns[column]))
                    {
                        dimX = dimX + 1;
                    }
                }
                dimY = rowsOfFilteredState.Count;
                if (isRacking)
                {
                    // Racking values are computed only when racking is on. Otherwise
                    // rackingValuesOfRows stays null.
                    InitRacking(rowsOfFilteredState);
                }
                unsafe
                {
                    // The mask receives the state and the current filter after every relayout.
                    mask.SetState(rasterService, sourceState, currentFilter);
                }
            }
            // Raised even without a state, before any render, so the panel can resize first.
            raise_VirtualPanelSizeChangeEvent(this, System.EventArgs.Empty);
            if (!isInitialize)
            {
                CheckForRenderingInitAll();
            }
            else
            {
                isChangedProperty = true;
            }
        }

        /// <summary>
        /// The control data the view needs: the visible kinds and the kind a row colour bar with a
        /// height shows.
        /// </summary>
        internal void UpdateRequiredControlData()
        {
            // Rebuilt from scratch, and the set collapses a kind that is both visible and shown in
            // a bar.
            requestedControlData.Clear();
            foreach (RasterImageControlDataKind kind in visibleControlData)
            {
                requestedControlData.Add(kind);
            }
            foreach (RasterBarCollection bars in new RasterBarCollection[] { rearBars, frontBars })
            {
                IRasterBarRowColor rowColor = bars.RowColor;
                // A row colour bar adds its kind only when it has a height above 0 and shows
                // control data.
                if (rowColor.Height > 0 && rowColor.Kind == RowColorKind.ControlData)
                {
                    requestedControlData.Add(rowColor.ControlDataKind);
                }
            }
        }

        private void UpdateRequiredColumnData()
        {
            requestedColumnData.Clear();
            foreach (RasterImageColumnDataKind kind in visibleColumnData)
            {
                requestedColumnData.Add(kind);
            }
        }

        /// <summary>
        /// The palettes of the state's project: one for the knitting elements, the colour and the
        /// module arrangements, and one for each table the required control data names (and the
        /// colour table of the needles). A palette that reports a change re-renders the image.
        /// </summary>
        private unsafe void UpdateTablePalettes()
        {
            Phx.Components.Data.PatternData.PatternProject.IPatternProjectData patternProject = sourceState?.PatternProject;
            if (patternProject == null)
            {
                return;
            }
            // Each of the three mappers is created and subscribed once, on the first call with a
            // project, so no handler is attached twice.
            if (ModulePaletteMapperCache == null)
            {
                ModulePaletteMapperCache = new ModulePaletteMapper(patternProject, rasterService);
                ModulePaletteMapperCache.UpdateRequired += OnKnittingElementUpdateRequired;
            }
            if (ColorArrangementPaletteMapperCache == null)
            {
                ColorArrangementPaletteMapperCache = new ColorArrangementPaletteMapper(patternProject, rasterService);
                ColorArrangementPaletteMapperCache.UpdateRequired += OnColorArrangeElementUpdateRequired;
            }
            if (knittingArrangeElementPaletteMapperCache == null)
            {
                knittingArrangeElementPaletteMapperCache = new ModuleArrangementPaletteMapper(patternProject, rasterService);
                knittingArrangeElementPaletteMapperCache.UpdateRequired += OnModuleArrangeElementUpdateRequired;
            }
            System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.Tables.TableKind> tableKinds = new System.Collections.Generic.HashSet<Phx.Components.Data.PatternData.Tables.TableKind>();
            // The colour table is always included, whatever control data is requested.
            tableKinds.Add(Phx.Components.Data.PatternData.Tables.TableKind.Color);
            foreach (RasterImageControlDataKind kind in requestedControlData)
            {
                Phx.Components.Data.PatternData.Tables.TableKind tableKind = Phx.Components.ViewModelFactory.Base.ControlDataKindHelper.ToTableKind(Phx.Components.ViewModelFactory.Base.ControlDataKindHelper.ToControlDataKind(kind));
                // Kinds that map to the zero value of TableKind have no table and are skipped.
                if (tableKind != 0)
                {
                    tableKinds.Add(tableKind);
                }
            }
            foreach (Phx.Components.Data.PatternData.Tables.TableKind tableKind in tableKinds)
            {
                // A mapper is created once per kind and only if the project has that table.
                // Existing mappers are kept even when their kind is no longer requested.
                if (!tablePaletteMapperCache.ContainsKey(tableKind) && patternProject.GetTable(tableKind) != null)
                {
                    TablePaletteMapper mapper = new TablePaletteMapper(tableKind, patternProject, rasterService);
                    mapper.UpdateRequired += OnTableUpdateRequired;
                    tablePaletteMapperCache[tableKind] = mapper;
                }
            }
        }

        private void UpdateGrid()
        {
            // The same deferral as the property setters: render now, or flag the change while
            // initialising.
            if (!isInitialize)
            {
                CheckForRenderingInitAll();
            }
            else
            {
                isChangedProperty = true;
            }
        }

        /// <summary>
        /// The counterpart of UnregisterStateChanges: the same handlers on the same sources.
        /// </summary>
        private void RegisterStateChanges()
        {
            // One delegate serves every source of state data changes below.
            System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>> h = OnSourceStateDataChanged;
            // When a merged layer cache exists, its design data event replaces the state's own
            // Changed event as the source of data changes.
            if (mergedStateLayerCache != null)
            {
                mergedStateLayerCache.DesignStateDataChanged += h;
            }
            else
            {
                sourceState.Changed += h;
            }
            sourceState.PropertyChanged += OnSourceStateDataPropertyChanged;
            Phx.Components.Data.PatternData.State.ISinglePatternStateDataBase singlePatternStateData = sourceState as Phx.Components.Data.PatternData.State.ISinglePatternStateDataBase;
            if (singlePatternStateData is not null)
            {
                // Changes to both the pattern's and the collection's configuration lead to a full
                // relayout in OnConfigurationChanged.
                singlePatternStateData.SinglePattern.Configuration.Changed += OnConfigurationChanged;
                singlePatternStateData.SinglePattern.PatternProject.PatternCollection.PatternConfiguration.Changed += OnConfigurationChanged;
            }
            Phx.Components.Data.PatternData.State.IDesignStateData designState = sourceState as Phx.Components.Data.PatternData.State.IDesignStateData;
            if (designState is not null)
            {
                designState.SinglePattern.PendingFormsCollectionChanged += OnPendingFormsCollectionChanged;
                designState.SinglePattern.Changed += OnSinglePatternChanged;
                if (designState.FinishingState != null)
                {
                    // Changes of the finishing state are handled like changes of the state's own
                    // data.
                    designState.FinishingState.Changed += h;
                }
                foreach (Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm in designState.SinglePattern.PendingForms)
                {
                    // Forms that already exist are registered here. Later ones arrive through
                    // PendingFormsCollectionChanged.
                    RegisterPendingForm(pendingForm);
                }
                // Kept in a field and subscribed only when the pattern has a stitch density item.
                tableItemStichDensity = designState.SinglePattern.StitchDensityItem;
                if (tableItemStichDensity is not null)
                {
                    tableItemStichDensity.TableItemChanged += OnTableItemStitchDensityChanged;
                }
            }
        }

        /// <summary>
        /// A change of the state's size lays the rows and columns out anew, any other change
        /// re-renders; then the views are told that the change is handled.
        /// </summary>
        private void OnSourceStateDataChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage> e)
        {
            // Kind is a set of flags. Any change that includes SizeChanged gets a full relayout,
            // which also renders.
            if ((e.Argument.Kind & Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage.ChangeKind.SizeChanged) != 0)
            {
                StateSizeChanged();
            }
            else
            {
                CheckForRenderingInitAll();
            }
            // Raised only after the change has been handled, in both cases.
            raise_StateDataHasChangedAndHandled(this, e.Argument);
        }

        private void OnConfigurationChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Config.ConfigurationProperties> e)
        {
            // A configuration change can change which rows and columns exist, so the layout is
            // recomputed.
            StateSizeChanged();
        }

        private void OnColorsAndSettingsChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.State.ColorsAndSettingsForRasterViewsDataProperties> e)
        {
            CheckForRenderingInitAll();
        }

        private void OnKnittingElementUpdateRequired(object sender, System.ValueTuple<ushort, ModuleChangeIdentity> e)
        {
            // A palette change alters only colours, so a render is enough and the layout stays as
            // it is.
            CheckForRenderingInitAll();
        }

        private void OnColorArrangeElementUpdateRequired(object sender, System.ValueTuple<ushort, ColorArrangementChangeIdentity> e)
        {
            CheckForRenderingInitAll();
        }

        private void OnModuleArrangeElementUpdateRequired(object sender, System.ValueTuple<ushort, ModuleArrangementChangeIdentity> e)
        {
            CheckForRenderingInitAll();
        }

        private void OnTableUpdateRequired(object sender, ushort key)
        {
            CheckForRenderingInitAll();
        }

        /// <summary>
        /// The bars above (rear) or below (front) the needles take room in the layout.
        /// </summary>
        internal void OnBarChanged([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isAbove)
        {
            // A change on either side gives the same full relayout.
            StateSizeChanged();
        }
    }
}
