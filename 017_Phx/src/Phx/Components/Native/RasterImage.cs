/*
 * Shows a pattern state as a set of raster bitmaps and keeps them in step with the state's data
 * and with the view settings. Most setters store a value and then either re-render at once through
 * CheckForRenderingInitAll or, between BeginInit and EndInit, only set isChangedProperty so that
 * EndInit renders once. Settings that change the raster's size call StateSizeChanged directly.
 * SetStateOrFilter swaps the source state: it detaches handlers from the old state, attaches them
 * to the new one, recomputes the required data and palettes, and moves CurrentSituation through
 * StatePropertyMissing to CommonState. Pending forms are tracked through collection and change
 * events. Dispose detaches everything and frees the native raster service.
 */
namespace Phx.Components.Native
{
    /// <summary>
    /// 				This class is used to show raster images.
    /// </summary>
    public partial class RasterImage : IRasterImage
    {
        /// <summary>
        /// 			raised when bitmaps or bitmap sizes has changed
        /// </summary>
        public virtual event System.EventHandler NdAreaBitmapInstancesChanged;
        /// <summary>
        /// Forwards the given sender and arguments to every subscribed handler and does nothing
        /// when none is subscribed, so a subclass override can replace or extend the notification
        /// for the needle area bitmaps.
        /// </summary>
        protected virtual void raise_NdAreaBitmapInstancesChanged(object sender, System.EventArgs e)
        {
            // The null test is needed because invoking a field-like event with no subscribers
            // would throw a NullReferenceException.
            if (NdAreaBitmapInstancesChanged != null)
            {
                NdAreaBitmapInstancesChanged.Invoke(sender, e);
            }
        }
        /// <summary>
        /// 			raised when bitmaps or bitmap sizes has changed
        /// </summary>
        public virtual event System.EventHandler NdBarAreaBitmapInstancesChanged;
        /// <summary>
        /// Same pattern as the needle area raiser, for the bar bitmaps of the needle area; the
        /// sender is passed through unchanged rather than replaced by this instance.
        /// </summary>
        protected virtual void raise_NdBarAreaBitmapInstancesChanged(object sender, System.EventArgs e)
        {
            if (NdBarAreaBitmapInstancesChanged != null)
            {
                NdBarAreaBitmapInstancesChanged.Invoke(sender, e);
            }
        }
        /// <summary>
        /// 			raised when bitmaps or bitmap sizes has changed
        /// </summary>
        public virtual event System.EventHandler CdAreaBitmapInstancesChanged;
        /// <summary>
        /// Raiser for the control data area bitmaps; the three cd area bitmap fields can be null
        /// after VisibleControlData is set to an empty array, so handlers should expect null
        /// getters.
        /// </summary>
        protected virtual void raise_CdAreaBitmapInstancesChanged(object sender, System.EventArgs e)
        {
            if (CdAreaBitmapInstancesChanged != null)
            {
                CdAreaBitmapInstancesChanged.Invoke(sender, e);
            }
        }
        /// <summary>
        /// 			raised when bitmaps or bitmap sizes has changed
        /// </summary>
        public virtual event System.EventHandler CdDefaultAreaBitmapInstancesChanged;
        /// <summary>
        /// Raiser for the default control data area bitmaps, which are set to null when
        /// IsDefaultControlDataVisible is turned off.
        /// </summary>
        protected virtual void raise_CdDefaultAreaBitmapInstancesChanged(object sender, System.EventArgs e)
        {
            if (CdDefaultAreaBitmapInstancesChanged != null)
            {
                CdDefaultAreaBitmapInstancesChanged.Invoke(sender, e);
            }
        }
        /// <summary>
        /// Carries the StateDataChangedMessage of the state change to subscribers as the typed
        /// event argument.
        /// </summary>
        public virtual event System.EventHandler<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage> StateDataHasChangedAndHandled;
        /// <summary>
        /// Typed variant of the raise pattern: the message object is handed on as it is, so every
        /// handler sees the same instance.
        /// </summary>
        protected virtual void raise_StateDataHasChangedAndHandled(object sender, Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage e)
        {
            if (StateDataHasChangedAndHandled != null)
            {
                StateDataHasChangedAndHandled.Invoke(sender, e);
            }
        }
        /// <summary>
        /// 			raised when the current situation has changed
        /// </summary>
        public virtual event System.EventHandler<RasterSituation> CurrentSituationChanged;
        /// <summary>
        /// Plain notification with EventArgs; listeners have to read the new size from the control
        /// themselves.
        /// </summary>
        public virtual event System.EventHandler VirtualPanelSizeChangeEvent;
        protected virtual void raise_VirtualPanelSizeChangeEvent(object sender, System.EventArgs e)
        {
            if (VirtualPanelSizeChangeEvent != null)
            {
                VirtualPanelSizeChangeEvent.Invoke(sender, e);
            }
        }
        /// <summary>
        /// The int payload is whatever the caller of raise_Rendered passes, so its meaning is fixed
        /// there and not by the event.
        /// </summary>
        public virtual event System.EventHandler<int> Rendered;
        /// <summary>
        /// Forwards the int payload to the subscribed handlers without changing it.
        /// </summary>
        protected virtual void raise_Rendered(object sender, int e)
        {
            if (Rendered != null)
            {
                Rendered.Invoke(sender, e);
            }
        }
        /// <summary>
        /// Unlike the other events this one and its raiser are not virtual, so a subclass can
        /// subscribe to it but cannot override how it is raised.
        /// </summary>
        public event System.EventHandler CheckRenderingDone;
        protected void raise_CheckRenderingDone(object sender, System.EventArgs e)
        {
            if (CheckRenderingDone != null)
            {
                CheckRenderingDone.Invoke(sender, e);
            }
        }
        /// <summary>
        /// 			Gets the rasterService.
        /// </summary>
        /// <returns>
        /// 			(CRasterService*) Pointer to the rasterService.
        /// </returns>
        public unsafe CRasterService* RasterService
        {
            // Returns the raw native pointer; Dispose(true) deletes the native object and sets the
            // field to null, so after disposal callers get null and must not keep an older copy.
            get
            {
                return rasterService;
            }
        }
        /// <summary>
        /// 			Gets the ndAreaBackgroundBitmap.
        /// 			The bitmap contains all data needed to show the
        /// 			default area for the current situation.
        /// </summary>
        /// <returns>
        /// 			(WriteableBitmap) the bitmap.
        /// </returns>
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaBackgroundBitmap
        {
            // Each bitmap getter returns the current field as it is, without creating a bitmap, so
            // a getter can return null until the field is set.
            get
            {
                return ndAreaBackgroundBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaSymbolsBitmap
        {
            get
            {
                return ndAreaSymbolsBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaSystemModificationBitmap
        {
            get
            {
                return ndAreaSystemModificationBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaFormSymbolsBitmap
        {
            get
            {
                return ndAreaFormSymbolsBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaRasterFormSymbolsBitmap
        {
            get
            {
                return ndAreaRasterFormSymbolsBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaFormOutsideBitmap
        {
            get
            {
                return ndAreaFormOutsideBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaSelectionBitmap
        {
            get
            {
                return ndAreaSelectionBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaAllocationBitmap
        {
            get
            {
                return ndAreaAllocationBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdAreaYarnCarrierMovementBitmap
        {
            get
            {
                // The property name and the field name differ, but both refer to the yarn carrier
                // movement bitmap of the needle area.
                return ndAreaYcMovementBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdBarAreaBackgroundBitmap
        {
            get
            {
                return ndBarAreaBackgroundBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdBarAreaSymbolsBitmap
        {
            get
            {
                return ndBarAreaSymbolsBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap NdBarAreaSelectionBitmap
        {
            get
            {
                return ndBarAreaSelectionBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdAreaSymbolsBitmap
        {
            get
            {
                return cdAreaSymbolsBitmap;
            }
        }
        /// <summary>
        /// VisibleControlData set to an empty array clears this field together with the symbols and
        /// default bitmaps, while the selection bitmap is left as it is.
        /// </summary>
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdAreaBackgroundBitmap
        {
            get
            {
                return cdAreaBackgroundBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdAreaSelectionBitmap
        {
            get
            {
                return cdAreaSelectionBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdAreaDefaultBitmap
        {
            get
            {
                return cdAreaDefaultBitmap;
            }
        }
        /// <summary>
        /// Both default area bitmaps are cleared together when IsDefaultControlDataVisible is
        /// switched off.
        /// </summary>
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdDefaultAreaBackgroundBitmap
        {
            get
            {
                return cdDefaultAreaBackgroundBitmap;
            }
        }
        public virtual System.Windows.Media.Imaging.WriteableBitmap CdDefaultAreaSymbolsBitmap
        {
            get
            {
                return cdDefaultAreaSymbolsBitmap;
            }
        }
        /// <summary>
        /// Returns the stored byte count; the value is assigned elsewhere in the class and is not
        /// computed by this getter.
        /// </summary>
        public virtual uint MemorySizeSingleBitmap
        {
            get
            {
                return memorySizeSingleBitmap;
            }
        }
        public virtual uint MemorySizeAllBitmaps
        {
            get
            {
                return memorySizeAllBitmaps;
            }
        }
        public virtual RasterSituation CurrentSituation
        {
            get
            {
                return currentSituation;
            }
            // The setter is the single place that raises CurrentSituationChanged, and it raises it
            // only on a real change.
            set
            {
                // Example: when the situation is CommonState, SetStateOrFilter first sets
                // StatePropertyMissing, which raises one event, and then CommonState, which raises
                // a second; assigning CommonState twice in a row raises only once.
                if (currentSituation != value)
                {
                    currentSituation = value;
                    raise_CurrentSituationChanged(this, value);
                }
            }
        }
        /// <summary>
        /// 			Gets <see cref = "IsNeedleBedMiddleVisible" /> / Sets <see cref = "IsNeedleBedMiddleVisible" />.
        /// </summary>
        /// <returns>
        /// 			(bool) value indicating wether the middle needlebed is visible
        /// </returns>
        /// <see cref = "IsNeedleBedMiddleVisible" />
        /// <see cref = "IsNeedleBedMiddleVisible" />
        public virtual bool IsNeedleBedMiddleVisible
        {
            get
            {
                return isNeedleBedMiddleVisible;
            }
            // UnmanagedType.U1 describes the bool parameter as a single byte for native interop;
            // managed callers are not affected by the attribute.
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isNeedleBedMiddleVisible != value)
                {
                    isNeedleBedMiddleVisible = value;
                    // Outside an init block this setter calls InitAll, while the other view
                    // settings call CheckForRenderingInitAll; inside a block the change is only
                    // marked, and EndInit then uses CheckForRenderingInitAll.
                    if (!isInitialize)
                    {
                        InitAll();
                    }
                    else
                    {
                        isChangedProperty = true;
                    }
                }
            }
        }
        /// <summary>
        /// 			Gets <see cref = "IsStitchDensityStretchingEnabled" /> / Sets <see cref = "IsStitchDensityStretchingEnabled" />.
        /// </summary>
        /// <returns>
        /// 			(bool) value indicating wether the data for the mask should be stretched due to a higher stitch density
        /// </returns>
        /// <see cref = "IsStitchDensityStretchingEnabled" />
        /// <see cref = "IsStitchDensityStretchingEnabled" />
        public virtual bool IsStitchDensityStretchingEnabled
        {
            get
            {
                return isStretchingStitchDensityEnabled;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isStretchingStitchDensityEnabled != value)
                {
                    isStretchingStitchDensityEnabled = value;
                    // Turning stretching off marks stretching as possible again, so
                    // IsStitchDensityStretchingPossible reads true after the property is disabled.
                    if (!value)
                    {
                        isStitchDensityStretchingPossible = true;
                    }
                    // The raster size depends on stretching, so StateSizeChanged runs at once and
                    // is not deferred by BeginInit.
                    StateSizeChanged();
                }
            }
        }
        /// <summary>
        /// 			Gets <see cref = "IsStitchDensityStretchingPossible" />.
        ///  Indicate wether the data in the state is stretchable.
        /// </summary>
        /// <returns>
        /// 			(bool) value indicating wether the data in the state is stretchable
        /// </returns>
        /// <see cref = "IsStitchDensityStretchingPossible" />
        public virtual bool IsStitchDensityStretchingPossible
        {
            get
            {
                return isStitchDensityStretchingPossible;
            }
        }
        /// <summary>
        /// Shows the state that the filter refers to, limited to the rows and columns the filter
        /// selects; a null filter and a filter with a null state are both rejected.
        /// </summary>
        public virtual void SetStateOrFilter([JetBrains.Annotations.NotNull] Phx.Components.Data.Filters.IStateFilter filter)
        {
            if (filter == null)
            {
                throw new System.ArgumentException("filter", "Filter cannot be null -> not supported, use Dispose to kill instance");
            }
            if (filter.StateData == null)
            {
                throw new System.ArgumentException("filter.StateData", "State in filter cannot be null -> not supported, use Dispose to kill instance");
            }
            // Must run on the UI dispatcher thread, because it replaces handlers and bitmaps that
            // the UI uses; any other thread gets an InvalidOperationException before anything is
            // changed.
            if (!Phx.Components.Infrastructure.ApplicationSettings.UIDispatcher.CheckAccess())
            {
                throw new System.InvalidOperationException("The calling thread cannot access this object because a different thread owns it.");
            }
            // Records whether the state or the filter reference changed; only then is the
            // expensive StateSizeChanged run at the end.
            bool doUpdate = false;
            if (sourceState != filter.StateData)
            {
                doUpdate = true;
                // The situation is StatePropertyMissing while the state is swapped, then
                // CommonState once handlers, required data and palettes match the new state.
                CurrentSituation = RasterSituation.StatePropertyMissing;
                // Handlers have to be detached while sourceState and mergedStateLayerCache still
                // point at the old objects, because UnregisterStateChanges reads both fields to
                // find what to detach from.
                if (sourceState != null)
                {
                    UnregisterStateChanges();
                }
                sourceState = filter.StateData;
                // On the filter path no merged layer cache is used; clearing it before registering
                // means a later unregister detaches the Changed handler from the state itself and
                // not from a cache.
                mergedStateLayerCache = null;
                RegisterStateChanges();
                UpdateRequiredControlData();
                UpdateRequiredColumnData();
                UpdateTablePalettes();
                CurrentSituation = RasterSituation.CommonState;
            }
            // Filters are compared by reference, so passing the same filter object again does not
            // count as a change even if its contents differ.
            if (currentFilter != filter)
            {
                doUpdate = true;
                currentFilter = filter;
            }
            bool[] newFilterValuesRows;
            if (currentFilter != null)
            {
                // The row and column filter arrays are read from the filter on every call, even
                // when nothing else changed; without a change of state or filter reference the new
                // arrays are stored but no re-render is started.
                newFilterValuesRows = currentFilter.CompleteRowFilterInfo;
            }
            else
            {
                newFilterValuesRows = null;
            }
            filteredRows = newFilterValuesRows;
            bool[] newFilterValuesColumns;
            if (currentFilter != null)
            {
                newFilterValuesColumns = currentFilter.CompleteColumnFilterInfo;
            }
            else
            {
                newFilterValuesColumns = null;
            }
            filteredColumns = newFilterValuesColumns;
            if (doUpdate)
            {
                StateSizeChanged();
            }
        }
        /// <summary>
        /// Shows a whole state with no merged layer cache and with shape symbols not ignored.
        /// </summary>
        public virtual void SetStateOrFilter([JetBrains.Annotations.NotNull] Phx.Components.Data.PatternData.State.IStateDataBase state)
        {
            SetStateOrFilter(state, null);
        }
        /// <summary>
        /// Uses the given cache, or none when it is null, and does not ignore shape symbols.
        /// </summary>
        public virtual void SetStateOrFilter([JetBrains.Annotations.NotNull] Phx.Components.Data.PatternData.State.IStateDataBase state, Phx.Components.Business.IMergedStateLayerCache newMergedStateLayerCache)
        {
            SetStateOrFilter(state, newMergedStateLayerCache, false);
        }
        /// <summary>
        /// Shows the whole state with no filter, optionally reading its data through a merged layer
        /// cache; it runs the same null and thread checks as the filter overload.
        /// </summary>
        public virtual void SetStateOrFilter([JetBrains.Annotations.NotNull] Phx.Components.Data.PatternData.State.IStateDataBase state, Phx.Components.Business.IMergedStateLayerCache newMergedStateLayerCache, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool doIgnoreShapeSymbols)
        {
            if (state == null)
            {
                throw new System.ArgumentException("newState", "State cannot be null -> not supported, use Dispose to kill instance");
            }
            if (!Phx.Components.Infrastructure.ApplicationSettings.UIDispatcher.CheckAccess())
            {
                throw new System.InvalidOperationException("The calling thread cannot access this object because a different thread owns it.");
            }
            bool doUpdate = false;
            // A new cache for the same state also counts as a swap, so handlers move from the old
            // cache to the new one.
            if (sourceState != state || mergedStateLayerCache != newMergedStateLayerCache)
            {
                doUpdate = true;
                CurrentSituation = RasterSituation.StatePropertyMissing;
                if (sourceState != null)
                {
                    UnregisterStateChanges();
                }
                sourceState = state;
                mergedStateLayerCache = newMergedStateLayerCache;
                // The flag is taken only during a swap: calling again with the same state and
                // cache but a different flag leaves the stored flag unchanged and renders nothing.
                doIgnoreShapeSymbolsInMergedStateLayerCache = doIgnoreShapeSymbols;
                RegisterStateChanges();
                UpdateRequiredControlData();
                UpdateRequiredColumnData();
                UpdateTablePalettes();
                CurrentSituation = RasterSituation.CommonState;
            }
            // This overload always ends with no filter; dropping a filter that was set before
            // forces StateSizeChanged even when the state itself did not change.
            if (currentFilter != null)
            {
                doUpdate = true;
                currentFilter = null;
            }
            filteredRows = null;
            filteredColumns = null;
            if (doUpdate)
            {
                StateSizeChanged();
            }
        }
        public virtual Phx.Components.Data.PatternData.State.IStateDataBase State
        {
            get
            {
                return sourceState;
            }
        }
        public virtual Phx.Components.Data.Filters.IStateFilter Filter
        {
            get
            {
                return currentFilter;
            }
        }
        public virtual Phx.Components.Data.PatternData.State.IColorsAndSettingsForRasterViewsData ColorsAndSettings
        {
            get
            {
                return colorsAndSettings;
            }
            // Swapping the settings object detaches the handler from the old object and attaches
            // it to the new one; assigning null only detaches.
            set
            {
                if (colorsAndSettings != value)
                {
                    // The change handler follows the settings object, as Dispose detaches it.
                    System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.State.ColorsAndSettingsForRasterViewsDataProperties>> h = OnColorsAndSettingsChanged;
                    if (colorsAndSettings is not null)
                    {
                        colorsAndSettings.Changed -= h;
                    }
                    colorsAndSettings = value;
                    if (colorsAndSettings is not null)
                    {
                        colorsAndSettings.Changed += h;
                    }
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
        /// <summary>
        /// BeginInit and EndInit do not nest: a single EndInit ends the block however often
        /// BeginInit was called.
        /// </summary>
        public virtual void BeginInit()
        {
            isInitialize = true;
        }
        /// <summary>
        /// Runs at most one CheckForRenderingInitAll for all property changes made during the
        /// block, and only when some setter marked a change; without a preceding BeginInit it does
        /// nothing.
        /// </summary>
        public virtual void EndInit()
        {
            if (isInitialize)
            {
                isInitialize = false;
                if (isChangedProperty)
                {
                    CheckForRenderingInitAll();
                    isChangedProperty = false;
                }
            }
        }
        /// <summary>
        /// 			Gets <see cref = "Width" /> / Sets <see cref = "Width" />.
        /// </summary>
        /// <returns>
        /// 			(double) value of the width of the RasterImage control.
        /// </returns>
        /// <see cref = "Width" />
        /// <see cref = "Width" />
        public virtual double Width
        {
            get
            {
                return width;
            }
            // An explicit width cannot be set while auto width is on; values of zero or less, and
            // the current value, are ignored without an error.
            set
            {
                if (isAutoWidth)
                {
                    throw new System.NotSupportedException("AutoWidth is active");
                }
                if (value > 0 && width != value)
                {
                    width = value;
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
        /// <summary>
        /// 			Gets <see cref = "Height" /> / Sets <see cref = "Height" />.
        /// </summary>
        /// <returns>
        /// 			(double) value of the height of the RasterImage control.
        /// </returns>
        /// <see cref = "Height" />
        /// <see cref = "Height" />
        public virtual double Height
        {
            get
            {
                return height;
            }
            // Same rules as Width: NotSupportedException while auto height is on, and values of
            // zero or less, or equal to the current height, are ignored.
            set
            {
                if (isAutoHeight)
                {
                    throw new System.NotSupportedException("AutoHeight is active");
                }
                if (value > 0 && height != value)
                {
                    height = value;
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
        /// <summary>
        /// 			Gets <see cref = "IsAutoHeight" /> / Sets <see cref = "IsAutoHeight" />.
        /// </summary>
        /// <returns>
        /// 			(bool) value indicating wether the height value is ignored
        /// </returns>
        /// <see cref = "IsAutoHeight" />
        /// <see cref = "IsAutoHeight" />
        public virtual bool IsAutoHeight
        {
            get
            {
                return isAutoHeight;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                // The flag is stored without a change check and without a re-render; it takes
                // effect at the next render started by some other change.
                isAutoHeight = value;
            }
        }
        /// <summary>
        /// 			Gets <see cref = "IsAutoWidth" /> / Sets <see cref = "IsAutoWidth" />.
        /// </summary>
        /// <returns>
        /// 			(bool) value indicating wether the width value is ignored
        /// </returns>
        /// <see cref = "IsAutoWidth" />
        /// <see cref = "IsAutoWidth" />
        public virtual bool IsAutoWidth
        {
            get
            {
                return isAutoWidth;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                isAutoWidth = value;
            }
        }
        /// <summary>
        /// 			Sets the maximum size for auto sizing.
        /// </summary>
        /// <param name = "maxX">
        /// 			(ushort) maximum width
        /// </param>
        /// <param name = "maxY">
        /// 			(ushort) maximum height
        /// </param>
        public virtual void SetAutoSizeMaximum(ushort maxX, ushort maxY)
        {
            autoWidthMax = maxX;
            autoHeightMax = maxY;
        }
        /// <summary>
        /// 			Gets <see cref = "VerticalOffset" /> / Sets <see cref = "VerticalOffset" />.
        /// </summary>
        /// <returns>
        /// 			(double) value of the vertical offset.
        /// </returns>
        /// <see cref = "VerticalOffset" />
        /// <see cref = "VerticalOffset" />
        public virtual double VerticalOffset
        {
            get
            {
                return verticalOffset;
            }
            set
            {
                double oldOffset = verticalOffset;
                // Negative values are ignored, and so is a repeated value.
                if (value >= 0 && oldOffset != value)
                {
                    // For example, with an offset of 10, setting -5 or 10 does nothing, while
                    // setting 12 stores it and re-renders or marks the change.
                    verticalOffset = value;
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
        /// <summary>
        /// 			Gets <see cref = "HorizontalOffset" /> / Sets <see cref = "HorizontalOffset" />.
        /// </summary>
        /// <returns>
        /// 			(double) value of the horizontal offset.
        /// </returns>
        /// <see cref = "HorizontalOffset" />
        /// <see cref = "HorizontalOffset" />
        public virtual double HorizontalOffset
        {
            get
            {
                return horizontalOffset;
            }
            set
            {
                // Any different value is accepted here, including a negative one, and it
                // re-renders or marks the change.
                if (horizontalOffset != value)
                {
                    horizontalOffset = value;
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
        public virtual RasterImageBackgroundMode BackgroundMode
        {
            get
            {
                return backgroundMode;
            }
            set
            {
                // The setters from here on share one pattern: ignore the current value, store a
                // new one, then render now or mark the change for EndInit.
                if (backgroundMode != value)
                {
                    backgroundMode = value;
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
        public virtual bool IsFormBorderColorVisible
        {
            get
            {
                return isFormBorderColorVisible;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isFormBorderColorVisible != value)
                {
                    isFormBorderColorVisible = value;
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
        public virtual System.Windows.Media.Color BackgroundUserColor
        {
            get
            {
                return backgroundUserColor;
            }
            set
            {
                if (backgroundUserColor != value)
                {
                    backgroundUserColor = value;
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
        public virtual RasterImageSymbolMode SymbolMode
        {
            get
            {
                return symbolMode;
            }
            set
            {
                if (symbolMode != value)
                {
                    symbolMode = value;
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
        public virtual RasterImageShapeSymbolMode ShapeSymbolMode
        {
            get
            {
                return shapeSymbolMode;
            }
            set
            {
                if (shapeSymbolMode != value)
                {
                    shapeSymbolMode = value;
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
        public virtual RasterImageForegroundMode ForegroundMode
        {
            get
            {
                return foregroundMode;
            }
            set
            {
                if (foregroundMode != value)
                {
                    foregroundMode = value;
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
        public virtual IRasterBarCollection RearBars
        {
            get
            {
                return rearBars;
            }
        }
        public virtual IRasterBarCollection FrontBars
        {
            get
            {
                return frontBars;
            }
        }
        public virtual RasterImageControlDataKind[] VisibleControlData
        {
            get
            {
                // Returns a copy, so callers cannot change the internal list; KeepAlive keeps the
                // instance reachable until the copy is made.
                RasterImageControlDataKind[] visibleKinds = visibleControlData.ToArray();
                System.GC.KeepAlive(this);
                return visibleKinds;
            }
            set
            {
                if (value != null)
                {
                    // Only an empty array clears the control data area bitmaps; a null array
                    // clears the list but leaves those bitmaps alone.
                    if (value.Length == 0)
                    {
                        if (cdAreaBackgroundBitmap != null)
                        {
                            cdAreaBackgroundBitmap = null;
                        }
                        if (cdAreaSymbolsBitmap != null)
                        {
                            cdAreaSymbolsBitmap = null;
                        }
                        if (cdAreaDefaultBitmap != null)
                        {
                            cdAreaDefaultBitmap = null;
                        }
                    }
                    // The list is rebuilt from the array in the given order; duplicate kinds are
                    // kept.
                    visibleControlData = new System.Collections.Generic.List<RasterImageControlDataKind>();
                    foreach (RasterImageControlDataKind kind in value)
                    {
                        switch (kind)
                        {
                            // Design control data is shown only for Pattern, Arrange and Sequence
                            // states. Without a source state it is dropped.
                            // (other version: this version has no Design, RackingFront or RackingRear control data kind, so every kind takes the default arm)
                            // case RasterImageControlDataKind.Design:
                                // {
                                    // Phx.Components.Data.PatternData.State.IStateDataBase designStateData = sourceState;
                                    // if (designStateData != null)
                                    // {
                                        // if (designStateData.StateKind == Phx.Components.Data.PatternData.State.StateKind.Pattern || sourceState.StateKind == Phx.Components.Data.PatternData.State.StateKind.Arrange || sourceState.StateKind == Phx.Components.Data.PatternData.State.StateKind.Sequence)
                                        // {
                                            // visibleControlData.Add(kind);
                                        // }
                                    // }
                                    // break;
                                // }
                            // Racking columns are shown for every state kind except Pattern, and
                            // not at all without a source state.
                            // case RasterImageControlDataKind.RackingFront:
                            // case RasterImageControlDataKind.RackingRear:
                                // {
                                    // Phx.Components.Data.PatternData.State.IStateDataBase designStateData = sourceState;
                                    // if (designStateData != null && designStateData.StateKind != Phx.Components.Data.PatternData.State.StateKind.Pattern)
                                    // {
                                        // visibleControlData.Add(kind);
                                    // }
                                    // break;
                                // }
                            default:
                                {
                                    // Every kind given is added as it is.
                                    visibleControlData.Add(kind);
                                    break;
                                }
                        }
                    }
                }
                else
                {
                    visibleControlData = new System.Collections.Generic.List<RasterImageControlDataKind>(0);
                }
                // Required control data is recomputed before column data and palettes, then the
                // change renders now or is marked for EndInit.
                UpdateRequiredControlData();
                UpdateRequiredColumnData();
                UpdateTablePalettes();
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
        public virtual RasterImageColumnDataKind[] VisibleColumnData
        {
            get
            {
                // Returns a copy of the list, in the same way as VisibleControlData.
                RasterImageColumnDataKind[] visibleKinds = visibleColumnData.ToArray();
                System.GC.KeepAlive(this);
                return visibleKinds;
            }
            set
            {
                // As for the control data, a null list shows no column data and the required
                // data and palettes are recomputed.
                visibleColumnData = (value != null) ? new System.Collections.Generic.List<RasterImageColumnDataKind>(value) : new System.Collections.Generic.List<RasterImageColumnDataKind>(0);
                // Only the column data and palettes are recomputed here; required control data
                // stays as it is.
                UpdateRequiredColumnData();
                UpdateTablePalettes();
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
        public virtual bool IsDefaultControlDataVisible
        {
            get
            {
                return isDefaultControlDataVisible;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isDefaultControlDataVisible != value)
                {
                    // The default area bitmaps are cleared only when the area is hidden; when it
                    // is shown again new bitmaps come from the next render.
                    if (!value)
                    {
                        // The check looks only at the symbols bitmap, but both default area
                        // bitmaps are set to null together.
                        if (cdDefaultAreaSymbolsBitmap != null)
                        {
                            cdDefaultAreaBackgroundBitmap = null;
                            cdDefaultAreaSymbolsBitmap = null;
                        }
                    }
                    isDefaultControlDataVisible = value;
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
        public virtual bool IsRacking
        {
            get
            {
                return isRacking;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value != isRacking)
                {
                    isRacking = value;
                    // Racking changes the raster's geometry, so StateSizeChanged runs at once even
                    // inside an init block.
                    StateSizeChanged();
                }
            }
        }
        public virtual bool IsKnittingElementBorder
        {
            get
            {
                return isKnittingElementBorder;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isKnittingElementBorder != value)
                {
                    isKnittingElementBorder = value;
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
        public virtual bool IsStructureShadesVisible
        {
            get
            {
                return isStructureShadesVisible;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isStructureShadesVisible != value)
                {
                    isStructureShadesVisible = value;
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
        public virtual bool IsKwLayerShadesVisible
        {
            get
            {
                return isKwLayerShadesVisible;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (isKwLayerShadesVisible != value)
                {
                    isKwLayerShadesVisible = value;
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
        public virtual bool IsGridVisible
        {
            get
            {
                return isGridVisible;
            }
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set
            {
                if (value != isGridVisible)
                {
                    isGridVisible = value;
                    // The grid is refreshed through UpdateGrid at once, without the deferral that
                    // BeginInit gives to the other settings.
                    UpdateGrid();
                }
            }
        }
        public virtual RasterImagePendingFormMode PendingFormMode
        {
            get
            {
                return pendingFormMode;
            }
            set
            {
                if (value != pendingFormMode)
                {
                    pendingFormMode = value;
                    // Changing the pending form mode always runs StateSizeChanged, and this is not
                    // deferred by BeginInit.
                    StateSizeChanged();
                }
            }
        }
        public virtual IRasterImageMask Mask
        {
            get
            {
                return mask;
            }
        }
        public virtual RasterImageNeedleAllocationMode NeedleAllocationMode
        {
            get
            {
                return needleAllocationMode;
            }
            set
            {
                if (needleAllocationMode != value)
                {
                    needleAllocationMode = value;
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
        public virtual RasterImageYarnCarrierMovementMode YarnCarrierMovementMode
        {
            get
            {
                return ycMovementMode;
            }
            set
            {
                if (ycMovementMode != value)
                {
                    ycMovementMode = value;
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
        /// <summary>
        /// Reacts only to the FinishingState property of the current source state, and moves the
        /// OnSourceStateDataChanged subscription from the old finishing state to the new one.
        /// </summary>
        public void OnSourceStateDataPropertyChanged(object sender, System.EventArgs<string> msg)
        {
            // The property name arrives as a string, so it is compared with the enum member's
            // name.
            if (msg.Argument == Phx.Components.Data.PatternData.State.DesignStateDataProperties.FinishingState.ToString())
            {
                Phx.Components.Data.PatternData.State.IStateDataBase designStateData = sourceState;
                if (sender as Phx.Components.Data.PatternData.State.IDesignStateData == designStateData)
                {
                    Phx.Components.Data.PatternData.State.IDesignStateData myDesignState = designStateData as Phx.Components.Data.PatternData.State.IDesignStateData;
                    // The stored closure detaches from the finishing state that was subscribed
                    // earlier, even though the property now returns a different object.
                    if (finishingStateUnsubscribe != null)
                    {
                        finishingStateUnsubscribe();
                        finishingStateUnsubscribe = null;
                    }
                    if (myDesignState.FinishingState != null)
                    {
                        var finishingState = myDesignState.FinishingState;
                        // Removing the handler before adding it keeps it from being attached twice
                        // when the same finishing state is reported again.
                        finishingState.Changed -= OnSourceStateDataChanged;
                        finishingState.Changed += OnSourceStateDataChanged;
                        // The closure captures the local finishingState, so a later call detaches
                        // from exactly this object.
                        finishingStateUnsubscribe = () => { finishingState.Changed -= OnSourceStateDataChanged; };
                    }
                }
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Keeps a single cursor echo per image: the first call creates it, and every call runs
        /// Create again with the given attributes and returns the same instance, which Dispose
        /// later disposes.
        /// </summary>
        public virtual IRasterImageCursorEcho CreateCursorEcho(Phx.Components.Business.IDrawingAttribute.IDictionaryDrawingAttributes drawingAttributes, Phx.Components.Business.IDrawingAttribute.IDrawingAttributeInsertMode insertMode)
        {
            if (cursorEcho == null)
            {
                cursorEcho = new RasterImageCursorEcho();
            }
            cursorEcho.Create(this, drawingAttributes, insertMode);
            return cursorEcho;
        }
        /// <summary>
        /// Works out the absolute racking value of each row in order: a relative value is added to
        /// the previous row's total, an absolute value replaces it, and a row without a value
        /// resets the total to 0. Example: absolute 2, relative +1, no value, relative -3 gives 2,
        /// 3, 0, -3.
        /// </summary>
        private void InitRacking(System.Collections.Generic.List<System.ValueTuple<int, Phx.Components.Data.PatternData.State.IRowData>> rowsToHandle)
        {
            int rackingValueOfLastRow = 0;
            // The array has one entry per row handled, and Item1 is used as the index, so each
            // Item1 must lie between 0 and Count - 1.
            rackingValuesOfRows = new sbyte[rowsToHandle.Count];
            foreach ((int, Phx.Components.Data.PatternData.State.IRowData) rowIndexToHandle in rowsToHandle)
            {
                int rackingIndexOfThisRow = rowIndexToHandle.Item1;
                Phx.Components.Data.PatternData.State.IRowData thisRow = rowIndexToHandle.Item2;
                Phx.Components.Data.PatternData.State.IControlDataRackingRearValue rackingValue = thisRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataRackingRearValue>(Phx.Components.Data.PatternData.State.ControlDataKind.RackingRearValue);
                if (rackingValue.Value != null)
                {
                    sbyte rackingAddToLastRow = rackingValue.Value.Value;
                    if (rackingValue.RackingRelationInstruction.Value == Phx.Components.Data.PatternData.State.RackingRelation.Relative)
                    {
                        // The total is kept as an int, so a relative chain is added onto the full
                        // sum and not onto the narrowed value stored for the previous row.
                        rackingValueOfLastRow = rackingValueOfLastRow + rackingAddToLastRow;
                    }
                    else
                    {
                        rackingValueOfLastRow = rackingAddToLastRow;
                    }
                }
                else
                {
                    rackingValueOfLastRow = 0;
                }
                // The int total is narrowed to sbyte for storage; in an unchecked context a total
                // of 130 is stored as -126, while the next relative row still adds onto 130.
                rackingValuesOfRows[rackingIndexOfThisRow] = (sbyte)rackingValueOfLastRow;
            }
        }
        /// <summary>
        /// Detaches every handler that ties this image to the current source state and disposes the
        /// palette mappers built for it; sourceState is not cleared here, because the callers
        /// replace or clear it afterwards.
        /// </summary>
        private void UnregisterStateChanges()
        {
            System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>> stateChangedHandler;
            System.EventHandler<System.EventArgs<string>> propertyChangedHandler;
            Phx.Components.Data.PatternData.State.IStateDataBase designStateData = sourceState;
            if (designStateData != null)
            {
                // With a merged layer cache the state change handler is attached to the cache's
                // DesignStateDataChanged event and not to the state, so removal has to target the
                // same object.
                if (mergedStateLayerCache != null)
                {
                    stateChangedHandler = OnSourceStateDataChanged;
                    mergedStateLayerCache.DesignStateDataChanged -= stateChangedHandler;
                }
                else
                {
                    {
                        stateChangedHandler = OnSourceStateDataChanged;
                        designStateData.Changed -= stateChangedHandler;
                    }
                }
                propertyChangedHandler = OnSourceStateDataPropertyChanged;
                sourceState.PropertyChanged -= propertyChangedHandler;
            }
            // Table palette mappers are disposed one by one and the dictionary is emptied, so no
            // mapper built for the old state carries over to the next one.
            foreach (var cacheEntry in tablePaletteMapperCache)
            {
                TablePaletteMapper mapper = cacheEntry.Value;
                if (mapper != null)
                {
                    mapper.Dispose();
                }
            }
            tablePaletteMapperCache.Clear();
            System.EventHandler<System.ValueTuple<ushort, ModuleChangeIdentity>> moduleHandler;
            // Each mapper has its UpdateRequired handler removed before it is disposed, so a
            // disposed mapper cannot call back into this image; the field is then cleared.
            if (ModulePaletteMapperCache != null)
            {
                moduleHandler = OnKnittingElementUpdateRequired;
                ModulePaletteMapperCache.UpdateRequired -= moduleHandler;
                if (ModulePaletteMapperCache != null)
                {
                    ModulePaletteMapperCache.Dispose();
                }
            }
            ModulePaletteMapperCache = null;
            if (ColorArrangementPaletteMapperCache != null)
            {
                System.EventHandler<System.ValueTuple<ushort, ColorArrangementChangeIdentity>> colorArrangementHandler = OnColorArrangeElementUpdateRequired;
                ColorArrangementPaletteMapperCache.UpdateRequired -= colorArrangementHandler;
                if (ColorArrangementPaletteMapperCache != null)
                {
                    ColorArrangementPaletteMapperCache.Dispose();
                }
            }
            ColorArrangementPaletteMapperCache = null;
            if (knittingArrangeElementPaletteMapperCache != null)
            {
                System.EventHandler<System.ValueTuple<ushort, ModuleArrangementChangeIdentity>> knittingArrangementHandler = OnModuleArrangeElementUpdateRequired;
                knittingArrangeElementPaletteMapperCache.UpdateRequired -= knittingArrangementHandler;
                if (knittingArrangeElementPaletteMapperCache != null)
                {
                    knittingArrangeElementPaletteMapperCache.Dispose();
                }
            }
            knittingArrangeElementPaletteMapperCache = null;
            // Configuration handlers were attached both to the single pattern's configuration and
            // to the configuration of its pattern collection, so both are detached.
            Phx.Components.Data.PatternData.State.ISinglePatternStateDataBase singlePatternStateData = sourceState as Phx.Components.Data.PatternData.State.ISinglePatternStateDataBase;
            if (singlePatternStateData is not null)
            {
                System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Config.ConfigurationProperties>> configurationChangedHandler = OnConfigurationChanged;
                singlePatternStateData.SinglePattern.Configuration.Changed -= configurationChangedHandler;
                System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Config.ConfigurationProperties>> patternConfigurationChangedHandler = OnConfigurationChanged;
                singlePatternStateData.SinglePattern.PatternProject.PatternCollection.PatternConfiguration.Changed -= patternConfigurationChangedHandler;
            }
            Phx.Components.Data.PatternData.State.IDesignStateData designState = sourceState as Phx.Components.Data.PatternData.State.IDesignStateData;
            if (designState is not null)
            {
                System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.PendingFormsChangeType, Phx.Components.Data.PatternData.Pattern.IPendingFormData>> pendingFormsChangedHandler = OnPendingFormsCollectionChanged;
                designState.SinglePattern.PendingFormsCollectionChanged -= pendingFormsChangedHandler;
                System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.SinglePatternProperties>> singlePatternChangedHandler = OnSinglePatternChanged;
                designState.SinglePattern.Changed -= singlePatternChangedHandler;
                System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Pattern.StateDataChangedMessage>> finishingStateChangedHandler = OnSourceStateDataChanged;
                // The finishing state that the state holds now is detached directly, and the
                // closure covers one that was subscribed through a property change.
                if (designState.FinishingState != null)
                {
                    designState.FinishingState.Changed -= finishingStateChangedHandler;
                }
                if (finishingStateUnsubscribe != null)
                {
                    finishingStateUnsubscribe();
                    finishingStateUnsubscribe = null;
                }
                // Each pending form is unregistered; during Dispose, isDisposed is already true,
                // so UnregisterPendingForm stops before its native call and InitAll, but on a
                // state swap each form triggers a render.
                if (hasPendingForms)
                {
                    foreach (Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm in designState.SinglePattern.PendingForms)
                    {
                        UnregisterPendingForm(pendingForm);
                    }
                }
                // The stitch density handler is removed and the reference cleared, so
                // OnTableItemStitchDensityChanged ignores any later event from the old item.
                Phx.Components.Data.PatternData.Tables.ITableItemRefStitchDensity designStitchDensity = tableItemStichDensity;
                if (designStitchDensity is not null)
                {
                    System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.Tables.TableItemRefStitchDensityProperties>> stitchDensityChangedHandler = OnTableItemStitchDensityChanged;
                    designStitchDensity.TableItemChanged -= stitchDensityChangedHandler;
                    tableItemStichDensity = null;
                }
            }
        }
        /// <summary>
        /// Subscribes to the form's changes, lets the update service update the form, and when the
        /// form already has a rastered form registers its shape, anchors it and records its size
        /// for ResizeStateByForm. The source state must be a design state, because the cast throws
        /// for any other kind.
        /// </summary>
        private unsafe void RegisterPendingForm(Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm)
        {
            pendingForm.Changed += OnPendingFormChanged;
            Phx.Components.Business.IUpdatePendingFormService updatePendingFormService = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.IUpdatePendingFormService>();
            Phx.Components.Data.PatternData.State.IDesignStateData designState = (Phx.Components.Data.PatternData.State.IDesignStateData)sourceState;
            bool isPending = false /* designState.SinglePattern.KnittingTechnology == KnittingTechnology.Warp (other version) */;
            updatePendingFormService.UpdateForm(pendingForm.SingleShape, pendingForm, isPending);
            // The flag is set before the rastered form check, so a form without a rastered form
            // still counts as pending.
            hasPendingForms = true;
            // Without a rastered form nothing can be anchored or measured, so the method stops
            // here.
            if (pendingForm.RasteredForm == null)
            {
                System.GC.KeepAlive(this);
                return;
            }
            isPending = false /* designState.SinglePattern.KnittingTechnology == KnittingTechnology.Warp (other version) */;
            updatePendingFormService.RegisterSingleShape(pendingForm.SingleShape, pendingForm, isPending);
            UpdatePendingForm(pendingForm);
            int rowCount = pendingForm.RasteredForm.StateData.NrOfRows;
            int needleCount = pendingForm.RasteredForm.StateData.NrOfNeedles;
            // Dimension is built as (needles, rows), so Width holds the needle count and Height
            // holds the row count.
            rasteredFormSizes[pendingForm] = new Phx.Components.Data.Dimension<int>(needleCount, rowCount);
            if (false /* currentSituation == RasterSituation.Form (other version: no form situation here) */)
            {
                Module1.cjg(rasterService);
                InitAll();
            }
        }
        /// <summary>
        /// Undoes RegisterPendingForm for one form when the source is a design state: detaches its
        /// handler, unregisters its shape, forgets its size and re-renders unless the image is
        /// being disposed.
        /// </summary>
        private unsafe void UnregisterPendingForm(Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm)
        {
            Phx.Components.Data.PatternData.State.IDesignStateData designState = sourceState as Phx.Components.Data.PatternData.State.IDesignStateData;
            if (designState is not null)
            {
                pendingForm.Changed -= OnPendingFormChanged;
                Phx.Components.Business.IUpdatePendingFormService updateForm = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.IUpdatePendingFormService>();
                bool isPending = false /* designState.SinglePattern.KnittingTechnology == KnittingTechnology.Warp (other version) */;
                updateForm.UnregisterSingleShape(pendingForm.SingleShape, pendingForm, isPending);
                // When the last form has gone, the pending flag is cleared and the raster form
                // flag is set, which makes the palettes update before InitAll.
                if (designState.SinglePattern.PendingForms.Count == 0)
                {
                    hasPendingForms = false;
                    hasRasterForm = true;
                }
                if (rasteredFormSizes.ContainsKey(pendingForm))
                {
                    rasteredFormSizes.Remove(pendingForm);
                }
                // The bookkeeping above runs even during Dispose, but the native call and
                // rendering are skipped, because the raster service is deleted right afterwards.
                if (isDisposed)
                {
                    return;
                }
                Module1.cjg(rasterService);
                if (hasRasterForm)
                {
                    UpdateTablePalettes();
                }
                InitAll();
            }
        }
        /// <summary>
        /// When both the form's fabric piece and the pattern define a start element, removes the
        /// pattern's picking up and start elements and anchors the form at its start row and its
        /// anchor column.
        /// </summary>
        private void UpdatePendingForm(Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm)
        {
            Phx.Components.Data.PatternData.State.IDesignStateData designState = sourceState as Phx.Components.Data.PatternData.State.IDesignStateData;
            if (pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsEmpty == false && designState.SinglePattern.StartData.StartElementKeyOrId.IsEmpty == false)
            {
                Phx.Components.Business.IReplaceStart replaceStartService = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.IReplaceStart>();
                if (!designState.SinglePattern.PickingUpElementKeyOrId.IsEmpty)
                {
                    replaceStartService.RemovePickingUp(designState, designState.SinglePattern.PickingUpElementKeyOrId);
                }
                replaceStartService.RemoveStart(designState, designState.SinglePattern.StartData.StartElementKeyOrId);
                Phx.Components.Data.PatternData.State.IPatternElementStateData patternElementStateData = pendingForm.RasteredForm.StateData;
                // The anchor row comes from the rastered form's own state: a start height of 5,
                // for example, selects row index 5 of that state.
                int heightOfAnchor = pendingForm.RasteredForm.FormInfoCenter.HeightOfStart;
                Phx.Components.Data.PatternData.State.IRowData rowOfAnchor = patternElementStateData.GetRowByIndex(heightOfAnchor);
                Phx.Components.Data.PatternData.State.IColumnData colOfAnchor = pendingForm.ColumnOfAnchor;
                pendingForm.SetLocation(colOfAnchor, rowOfAnchor);
                // The transaction client is updated directly only when no transaction is open.
                if (!Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.ITransactionManager>().IsTransactionOpened)
                {
                    designState.UpdateTransactionClient();
                }
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// For design states only, grows the source state when a form's rastered size has changed
        /// and no longer fits, then stores the new size; other state kinds are left unchanged.
        /// </summary>
        private void ResizeStateByForm(Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm)
        {
            if (sourceState.StateKind == Phx.Components.Data.PatternData.State.StateKind.Design)
            {
                // Despite its name, needleCountOfForm holds the form's row count, and it is
                // compared with the stored Height.
                int needleCountOfForm = pendingForm.RasteredForm.StateData.NrOfRows;
                int needleCount = pendingForm.RasteredForm.StateData.NrOfNeedles;
                // A form with no stored size keeps -1 here, so its first size always counts as a
                // change.
                int oldNeedleCountOfForm = -1;
                int oldNeedleCount = -1;
                {
                    Phx.Components.Data.Dimension<int> storedSize;
                    if (rasteredFormSizes.TryGetValue(pendingForm, out storedSize))
                    {
                        oldNeedleCountOfForm = storedSize.Height;
                        oldNeedleCount = storedSize.Width;
                    }
                }
                if (needleCountOfForm != oldNeedleCountOfForm || needleCount != oldNeedleCount)
                {
                    // Example: in a state of 100 rows and 80 needles, a form with 100 rows exceeds
                    // 99 and triggers the resize around the form's anchor cell.
                    if (needleCountOfForm > sourceState.NrOfRows - 1 || needleCount > sourceState.NrOfNeedles - 1)
                    {
                        int col = pendingForm.ColumnIndexOfAnchor;
                        int row = pendingForm.RowIndexOfAnchor;
                        Phx.Components.Data.Position<int> anchorCellCoords = new Phx.Components.Data.Position<int>(col, row);
                        Phx.Components.Business.IResizeStateFromShape resizeStateFromShapeService = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.IResizeStateFromShape>();
                        resizeStateFromShapeService.Resize((Phx.Components.Data.PatternData.State.IDesignStateData)sourceState, pendingForm.RasteredForm, ref anchorCellCoords, false, false);
                    }
                }
                // The size is stored even when no resize was needed, so the next change is
                // compared with the latest size.
                rasteredFormSizes[pendingForm] = new Phx.Components.Data.Dimension<int>(needleCount, needleCountOfForm);
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Keeps registration and the pending and raster form flags in step with the pattern's
        /// pending form collection.
        /// </summary>
        private void OnPendingFormsCollectionChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Pattern.PendingFormsChangeType, Phx.Components.Data.PatternData.Pattern.IPendingFormData> e)
        {
            if (e.FirstArgument == Phx.Components.Data.PatternData.Pattern.PendingFormsChangeType.Added)
            {
                // An added form is registered first and the flags are set afterwards from the
                // collection count.
                RegisterPendingForm(e.SecondArgument);
                byte pendingFormsPresent = (e.SecondArgument.SinglePattern.PendingForms.Count > 0) ? (byte)1 : (byte)0;
                hasPendingForms = (0 != pendingFormsPresent);
                hasRasterForm = (0 != pendingFormsPresent);
            }
            else
            {
                // A removed form has its flags set before unregistering, so UnregisterPendingForm
                // sees the count that no longer includes the form.
                byte pendingFormsPresent = (e.SecondArgument.SinglePattern.PendingForms.Count > 0) ? (byte)1 : (byte)0;
                hasPendingForms = (0 != pendingFormsPresent);
                hasRasterForm = (0 != pendingFormsPresent);
                UnregisterPendingForm(e.SecondArgument);
            }
            System.GC.KeepAlive(this);
        }
        /// <summary>
        /// Moves the call onto the UI thread and then, for changes other than location, resizes the
        /// state when needed, re-anchors the form and updates the raster size.
        /// </summary>
        private unsafe void OnPendingFormChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Pattern.PendingFormDataProperties> e)
        {
            if (!Phx.Components.Infrastructure.ApplicationSettings.UIDispatcher.CheckAccess())
            {
                // Dispatcher.Invoke runs this handler again on the UI thread and waits for it to
                // finish, after which this call returns.
                Phx.Components.Infrastructure.ApplicationSettings.UIDispatcher.Invoke(new System.Action<object, System.EventArgs<Phx.Components.Data.PatternData.Pattern.PendingFormDataProperties>>(OnPendingFormChanged), sender, e);
                System.GC.KeepAlive(this);
                return;
            }
            // Nothing happens before a state is set, before rowsOfFilteredState is filled, or for
            // a form without a rastered form.
            if (sourceState == null || rowsOfFilteredState == null || ((Phx.Components.Data.PatternData.Pattern.IPendingFormData)sender).RasteredForm == null)
            {
                return;
            }
            Phx.Components.Data.ITransactionManager transactionManager = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.ITransactionManager>();
            // A current transaction with this id makes the handler return without resizing or
            // rendering.
            if (transactionManager.Current != null && (uint)transactionManager.Current.TransactionId == 60004)
            {
                return;
            }
            // A pure location change leaves the raster unchanged, so neither resize nor render
            // runs.
            if (e.Argument != Phx.Components.Data.PatternData.Pattern.PendingFormDataProperties.Location)
            {
                // During undo or redo the state is not resized, but the form is still re-anchored
                // and the size updated.
                if (!transactionManager.IsUndoRedoState)
                {
                    ResizeStateByForm((Phx.Components.Data.PatternData.Pattern.IPendingFormData)sender);
                }
                // The native call on the raster service comes before re-anchoring and
                // StateSizeChanged.
                Module1.cjg(rasterService);
                UpdatePendingForm((Phx.Components.Data.PatternData.Pattern.IPendingFormData)sender);
                StateSizeChanged();
            }
        }
        /// <summary>
        /// On a change of knitting technology while forms are pending, drops each form's rastered
        /// form and registers its shape again, then re-renders.
        /// </summary>
        private void OnSinglePatternChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Pattern.SinglePatternProperties> e)
        {
            Phx.Components.Data.PatternData.Pattern.ISinglePatternData singlePatternData = (Phx.Components.Data.PatternData.Pattern.ISinglePatternData)sender;
            if (e.Argument == Phx.Components.Data.PatternData.Pattern.SinglePatternProperties.KnittingTechnology && hasPendingForms)
            {
                Phx.Components.Business.IUpdatePendingFormService updatePendingFormService = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Business.IUpdatePendingFormService>();
                foreach (Phx.Components.Data.PatternData.Pattern.IPendingFormData pendingForm in ((Phx.Components.Data.PatternData.Pattern.ISinglePatternData)sender).PendingForms)
                {
                    // Clearing the rastered form first makes registration build it again.
                    pendingForm.RasteredForm = null;
                    bool isPending = true /* singlePatternData.KnittingTechnology != KnittingTechnology.Warp (other version) */;
                    updatePendingFormService.UnregisterSingleShape(pendingForm.SingleShape, pendingForm, isPending);
                    isPending = false /* singlePatternData.KnittingTechnology == KnittingTechnology.Warp (other version) */;
                    updatePendingFormService.RegisterSingleShape(pendingForm.SingleShape, pendingForm, isPending);
                }
                CheckForRenderingInitAll();
            }
            if (false /* e.Argument == SinglePatternProperties.NrOfRepeats (other version: no repeats property here) */)
            {
                StateSizeChanged();
            }
        }
        /// <summary>
        /// Reacts only to the stitch density item tracked for the current state, and only to
        /// changes in its row or needle count, since only those change the raster size.
        /// </summary>
        private void OnTableItemStitchDensityChanged(object sender, System.EventArgs<Phx.Components.Data.PatternData.Tables.TableItemRefStitchDensityProperties> e)
        {
            if (sender == tableItemStichDensity)
            {
                if (e.Argument == Phx.Components.Data.PatternData.Tables.TableItemRefStitchDensityProperties.Rows || e.Argument == Phx.Components.Data.PatternData.Tables.TableItemRefStitchDensityProperties.Needles)
                {
                    StateSizeChanged();
                }
            }
        }
        /// <summary>
        /// The disposing path marks the instance as disposed before detaching handlers, so pending
        /// form unregistration skips rendering. It then clears the state, filter and rows and frees
        /// the native raster service.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                {
                    // This flag must be set before UnregisterStateChanges runs, because
                    // UnregisterPendingForm checks it to skip its native call and InitAll.
                    isDisposed = true;
                    UnregisterStateChanges();
                    if (colorsAndSettings is not null)
                    {
                        // Detach change handler
                        System.EventHandler<System.EventArgs<Phx.Components.Data.PatternData.State.ColorsAndSettingsForRasterViewsDataProperties>> colorsAndSettingsChangedHandler;
                        Phx.Components.Data.PatternData.State.IColorsAndSettingsForRasterViewsData colorsAndSettings_tmp = colorsAndSettings;
                        colorsAndSettingsChangedHandler = OnColorsAndSettingsChanged;
                        colorsAndSettings_tmp.Changed -= colorsAndSettingsChangedHandler;
                    }
                    // Cursor echo
                    if (cursorEcho is not null)
                    {
                        cursorEcho.Dispose();
                        cursorEcho = null;
                    }
                    sourceState = null;
                    currentFilter = null;
                    rowsOfFilteredState = null;
                    // Setting the situation raises CurrentSituationChanged when it was not already
                    // StatePropertyMissing, so subscribers are notified during disposal.
                    CurrentSituation = RasterSituation.StatePropertyMissing;
                }
                {
                    unsafe
                    {
                        // The native service is passed to cnv and then deleted; clearing the field
                        // makes RasterService return null and makes a second Dispose skip this
                        // block.
                        CRasterService* rasterService_tmp = rasterService;
                        if (rasterService_tmp != null)
                        {
                            Module1.cnv(rasterService_tmp);
                            Module1.delete(rasterService_tmp, 560);
                        }
                        rasterService = null;
                    }
                }
            }
            else
            {
                // The finalizer path only acts when Dispose was never called: it traces the frames
                // held in stackTrace and then runs the full Dispose.
                if (!isDisposed)
                {
                    System.Diagnostics.Trace.TraceError("!!!! RasterImage::Finalizer() without previous Dispose() !!!!!");
                    {
                        int i = 0;
                        // The count check before the do-while makes an empty stack trace print no
                        // frames.
                        if (0 < stackTrace.FrameCount)
                        {
                            do
                            {
                                System.Diagnostics.StackFrame sf;
                                sf = stackTrace.GetFrame(i);
                                System.Reflection.MethodBase method;
                                method = sf.GetMethod();
                                System.Diagnostics.Trace.TraceError(string.Format("{0}:{1}", method, sf.GetFileLineNumber()));
                                i = i + 1;
                            }
                            while (i < stackTrace.FrameCount);
                        }
                    }
                    System.Diagnostics.Trace.TraceError("!!!! RasterImage::Finalizer() !!!!!");
                    Dispose();
                }
                System.GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Disposes the instance and suppresses the finalizer, so the finalizer warning path does
        /// not run afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
            System.GC.KeepAlive(this);
        }
        System.Windows.Media.Imaging.WriteableBitmap ndAreaBackgroundBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaSymbolsBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaSystemModificationBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaFormSymbolsBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaRasterFormSymbolsBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaFormOutsideBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaSelectionBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaAllocationBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndAreaYcMovementBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndBarAreaBackgroundBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndBarAreaSymbolsBitmap;
        System.Windows.Media.Imaging.WriteableBitmap ndBarAreaSelectionBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdAreaBackgroundBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdAreaSymbolsBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdAreaDefaultBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdAreaSelectionBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdDefaultAreaBackgroundBitmap;
        System.Windows.Media.Imaging.WriteableBitmap cdDefaultAreaSymbolsBitmap;
        private RasterImageMask mask;
        /// <summary>
        /// Native raster service owned by this instance; Dispose(true) deletes it and sets the
        /// field to null.
        /// </summary>
        private unsafe CRasterService* rasterService;
        /// <summary>
        /// Read only by the finalizer path, which prints its frames when the instance was not
        /// disposed.
        /// </summary>
        private System.Diagnostics.StackTrace stackTrace;
        private RasterImageCursorEcho cursorEcho;
        private uint memorySizeSingleBitmap;
        private uint memorySizeAllBitmaps;
        private RasterImageBackgroundMode backgroundMode;
        private bool isFormBorderColorVisible;
        private System.Windows.Media.Color backgroundUserColor;
        private RasterImageSymbolMode symbolMode;
        private RasterImageForegroundMode foregroundMode;
        private RasterImageShapeSymbolMode shapeSymbolMode;
        /// <summary>
        /// Replaced completely by each VisibleControlData assignment and never changed in place, so
        /// earlier copies given to callers stay unchanged.
        /// </summary>
        private System.Collections.Generic.List<RasterImageControlDataKind> visibleControlData;
        private System.Collections.Generic.HashSet<RasterImageControlDataKind> requestedControlData;
        private ControlDataInfo[] controlDataDimensions;
        private bool isDefaultControlDataVisible;
        private bool isControlDataYarnCarrier;
        private bool isNeedleBedMiddleVisible;
        private RasterImageNeedleAllocationMode needleAllocationMode;
        private Phx.Components.Data.Vectors.IKnitVectorCache2 knitVectorCache;
        private RasterImageYarnCarrierMovementMode ycMovementMode;
        private System.Collections.Generic.List<RasterImageColumnDataKind> visibleColumnData;
        private System.Collections.Generic.HashSet<RasterImageColumnDataKind> requestedColumnData;
        private RasterBarCollection rearBars;
        private RasterBarCollection frontBars;
        /// <summary>
        /// One palette mapper per table kind; UnregisterStateChanges disposes all of them and
        /// empties the dictionary when the state changes.
        /// </summary>
        private System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Tables.TableKind, TablePaletteMapper> tablePaletteMapperCache;
        private ModulePaletteMapper ModulePaletteMapperCache;
        private ColorArrangementPaletteMapper ColorArrangementPaletteMapperCache;
        private ModuleArrangementPaletteMapper knittingArrangeElementPaletteMapperCache;
        /// <summary>
        /// The shown state; null before the first SetStateOrFilter and after Dispose, and read by
        /// UnregisterStateChanges to find what to detach from.
        /// </summary>
        private Phx.Components.Data.PatternData.State.IStateDataBase sourceState;
        private Phx.Components.Data.PatternData.State.IStateDataBase workingStateForCaching;
        private Phx.Components.Data.Filters.IStateFilter currentFilter;
        /// <summary>
        /// Pairs of row index and row; OnPendingFormChanged does nothing while this is null, and
        /// Dispose clears it.
        /// </summary>
        private System.Collections.Generic.List<System.ValueTuple<int, Phx.Components.Data.PatternData.State.IRowData>> rowsOfFilteredState;
        /// <summary>
        /// Column and row selections copied from the current filter; the state overloads of
        /// SetStateOrFilter set both to null.
        /// </summary>
        private bool[] filteredColumns;
        private bool[] filteredRows;
        /// <summary>
        /// When set, the state change handler is attached to this cache and not to the state.
        /// </summary>
        private Phx.Components.Business.IMergedStateLayerCache mergedStateLayerCache;
        private bool doIgnoreShapeSymbolsInMergedStateLayerCache;
        private bool isStretchingStitchDensityEnabled;
        /// <summary>
        /// Set to true whenever stretching is disabled; other changes are made outside the members
        /// shown here.
        /// </summary>
        private bool isStitchDensityStretchingPossible;
        private Phx.Components.Data.PatternData.Tables.ITableItemRefStitchDensity tableItemStichDensity;
        private Phx.Components.Data.PatternData.State.IColorsAndSettingsForRasterViewsData colorsAndSettings;
        private System.Diagnostics.Stopwatch renderEngineMeasure;
        private int renderFlags;
        private bool has4NeedleBeds;
        private bool has4NeedleBedsDevided;
        private bool isSentEventNdRequired;
        private bool isSentEventCdRequired;
        private bool isSentEventNdbRequired;
        private bool isSentEventCddRequired;
        /// <summary>
        /// isInitialize marks an open BeginInit block, and isChangedProperty records that a setter
        /// changed something inside it, so EndInit renders once.
        /// </summary>
        private bool isInitialize;
        private bool isChangedProperty;
        /// <summary>
        /// Set at the start of Dispose(true); the finalizer path checks it to decide whether to
        /// warn and dispose.
        /// </summary>
        private bool isDisposed;
        private double width;
        private double height;
        private bool isAutoHeight;
        private bool isAutoWidth;
        private ushort autoWidthMax;
        private ushort autoHeightMax;
        private double verticalOffset;
        private double horizontalOffset;
        private bool isKnittingElementBorder;
        private bool isStructureShadesVisible;
        private bool isKwLayerShadesVisible;
        private bool isEchoActive;
        private bool isGridVisible;
        /// <summary>
        /// Last known rastered size of each pending form, with Width as the needle count and Height
        /// as the row count, used by ResizeStateByForm to detect growth.
        /// </summary>
        private System.Collections.Generic.Dictionary<Phx.Components.Data.PatternData.Pattern.IPendingFormData, Phx.Components.Data.Dimension<int>> rasteredFormSizes;
        private RasterImagePendingFormMode pendingFormMode;
        private bool hasPendingForms;
        private bool hasRasterForm;
        /// <summary>
        /// Detaches the handler from the finishing state that was subscribed last; it is called and
        /// cleared when the finishing state changes and when unregistering.
        /// </summary>
        private System.Action finishingStateUnsubscribe;
        private bool isRacking;
        /// <summary>
        /// Absolute racking per row as computed by InitRacking, indexed by the row indices it was
        /// given.
        /// </summary>
        private sbyte[] rackingValuesOfRows;
        private RasterSituation currentSituation;
        private int dimX;
        private int dimY;
        private int strideX;
        private int strideY;
        private int dimXControlData;
        private int dimYDefaultControlData;
        private int dimYColumnData;
        private int leftRenderingColumnIndex;
        private int topRenderingRowIndex;
    }
}
