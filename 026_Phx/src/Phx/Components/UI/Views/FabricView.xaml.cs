/*
 * Renders a knitted-fabric simulation through DirectX into a WPF D3DImage and turns mouse, wheel,
 * hotkey and scrollbar input into camera moves, zooms and element highlights. The constructor
 * creates the DirectX device and the option forms and hooks CompositionTarget.Rendering; Init must
 * then supply the state data, because OnRendering creates the PatternConverter from
 * ViewModel.State on its first frame. From then on, every frame collects the changed-row range
 * from the view model and starts conversion or distortion threads while the converter is idle. It
 * redraws only when the full-redraw or echo-redraw flag is set. Scrollbar values mirror the
 * DirectX translation (horizontal value equals -tx, vertical equals ty), and ignoreScollerChanges
 * keeps the two from feeding back into each other. Cleanup stops the listener and converter
 * threads, detaches the back buffer and then releases the device.
 */
using System;
using Phx.Components.UI.Views.GA_Processor;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using static Phx.Components.Native.Direct3dInterfaceTypes;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Views;
using Phx.Infrastructure.Graphics;
using Phx.Translation;
using Phx.Components.UI.BasicControls.BaseClasses;
using ViewBase = Phx.Components.UI.BasicControls.BaseClasses.ViewBase;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.Infrastructure.Win32Helper;
using Phx.Components.Business;

namespace Phx.Components.UI.Views
{
    public partial class FabricView : ViewBase, IFabricView, IHotKeyClient, ICleanup, IHotkeyConfigurationFabricView, 
        IHotKeyMouseOverClient, IEventAggregatorConsumer<CursorPositionMessage>, IMouseOverStateDataDataSource
        {
            /// <summary>
            /// Maps the key to an action through HotkeyConfiguration. Scroll actions only change
            /// the scrollbar Value, in world units; the camera follows through the scrollbar
            /// ValueChanged handlers further down.
            /// </summary>
            public override bool HandleHotKey(KeyEventArgs e)
            {
                HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);
                switch (action)
                {
                    case HotkeyActions.ToggleZoom:
                        ToggleZoom();
                        break;
                    case HotkeyActions.MoveDown:
                        // A single step is 1 world unit, because CalculateScrollRanges sets the
                        // scrollbar ranges in world coordinates.
                        vScrollNeedleData.Value += 1;
                        break;
                    case HotkeyActions.PageDown:
                        // LargeChange is the visible height in world units (set in
                        // CalculateScrollRanges), so a page step moves the view by one screenful.
                        vScrollNeedleData.Value += vScrollNeedleData.LargeChange;
                        break;
                    case HotkeyActions.MoveUp:
                        vScrollNeedleData.Value -= 1;
                        break;
                    case HotkeyActions.PageUp:
                        vScrollNeedleData.Value -= vScrollNeedleData.LargeChange;
                        break;
                    case HotkeyActions.MoveLeft:
                        hScrollNeedleData.Value -= 1;
                        break;
                    case HotkeyActions.PageLeft:
                        hScrollNeedleData.Value -= hScrollNeedleData.LargeChange;
                        break;
                    case HotkeyActions.MoveRight:
                        hScrollNeedleData.Value += 1;
                        break;
                    case HotkeyActions.PageRight:
                        hScrollNeedleData.Value += hScrollNeedleData.LargeChange;
                        break;
                    case HotkeyActions.ZoomIn:
                        // Goes through SetZoomLevel, which clamps to 0..MaxZoomLevel and zooms
                        // around the mouse. Unlike ZoomIn(), this path leaves zoomToggleLevel as
                        // it is.
                        SetZoomLevel(GetZoomLevel() + 1);
                        break;
                    case HotkeyActions.ZoomOut:
                        SetZoomLevel(GetZoomLevel() - 1);
                        break;
                    case HotkeyActions.HomeH:
                        hScrollNeedleData.Value = hScrollNeedleData.Minimum;
                        break;
                    case HotkeyActions.HomeV:
                        vScrollNeedleData.Value = vScrollNeedleData.Minimum;
                        break;
                    case HotkeyActions.EndH:
                        // Minimum and Maximum are the scroll limits from CalculateScrollRanges;
                        // when the scene fits the view, both are 0.
                        hScrollNeedleData.Value = hScrollNeedleData.Maximum;
                        break;
                    case HotkeyActions.EndV:
                        vScrollNeedleData.Value = vScrollNeedleData.Maximum;
                        break;
                    case HotkeyActions.ShowInverted:
                        ViewModel.ShowInverted = !ViewModel.ShowInverted;
                        break;
                    default:
                        // Unrecognised actions go to the base class, whose return value is passed
                        // on; e.Handled is not touched on this path.
                        return base.HandleHotKey(e);
                }
                // Set only for actions handled above, so other key handlers skip this event.
                e.Handled = true;
                return true;
            }

            /// <summary>
            /// Null until Init assigns the DataContext, or whenever DataContext holds another type,
            /// because of the 'as' cast.
            /// </summary>
            public FabricViewModel ViewModel { get { return DataContext as FabricViewModel; } }
            /// <summary>
            /// Checked at the start of Cleanup; Init sets it back to false each time a state is
            /// attached.
            /// </summary>
            bool alreadyClean = false;

            /// <summary>
            /// Must run before the first useful frame, because OnRendering builds the
            /// PatternConverter from ViewModel.State. Each call replaces the view model with a new
            /// FabricViewModel bound to this view.
            /// </summary>
            public void Init(ISinglePatternStateDataBase data)
            {
                this.DataContext = new FabricViewModel(this);
                ViewModel.State = data;
                alreadyClean = false;

                // Init the listen thread for UDP message from Shoe3d
                if (data is IExpandedStateData)
                {
                    // The listener runs on its own named thread, and only for expanded state data.
                    // Cleanup stops it and waits at most one second for it.
                    udpLoader = new UdpPatternLoader(this);
                    ThreadStart runPtr = udpLoader.StartListener;
                    udpLoaderThread = new Thread(runPtr);
                    udpLoaderThread.Name = "Shoe3d Loader";
                    udpLoaderThread.Start();
                }
                // check for default texture size override
                if (System.IO.File.Exists("c:\\3dTest.on"))
                {
                    // Optional override file with one line holding an integer above 256 and at
                    // most 32768. For example "4096" sets bigRenderSize to 4096, while "256",
                    // extra lines or non-numbers are ignored.
                    string[] lines = System.IO.File.ReadAllLines("c:\\3dTest.on");
                    int k;
                    if (lines.Length == 1 && int.TryParse(lines[0], out k) &&
                        k > 256 && k <= 32768)
                    {
                        // directX is assigned in the constructor, so after normal construction
                        // this test passes.
                        if (directX != null)
                            directX.bigRenderSize = k;
                    }
                }
                // Created after State is set, and with this view as its data source through
                // IMouseOverStateDataDataSource.
                ViewModel.MouseOverStateDataViewModel = new MouseOverStateDataViewModel(this);
            }

            /// <summary>
            /// Zoom bounds come from DXInterface. SetZoomLevel clamps the lower end to 0 and the
            /// upper end to MaxZoomLevel.
            /// </summary>
            public static int MinZoomLevel { get { return DXInterface.MinZoomIndex; } }
            public static int MaxZoomLevel { get { return DXInterface.MaxZoomIndex; } }

            /// <summary>
            /// Replaces the closed options form with a fresh one. The new form receives the same
            /// displayParams instance, so settings made earlier remain.
            /// </summary>
            public void OptionsFormClosed()
            {
                this.optionsForm = null;
                this.optionsForm = new OptionsForm(this, displayParams);
            }

            /// <summary>
            /// Builds a DynamicMethod whose IL is just 'sizeof t; ret' and invokes it. For a value
            /// type this gives its managed size (typeof(int) gives 4); for a reference type IL
            /// sizeof gives the size of a reference. A new method is emitted on every call.
            /// </summary>
            public static uint SizeOFType(Type t)
            {
                var method = new System.Reflection.Emit.DynamicMethod(
                  "GetManagedSizeImpl",
                  typeof(uint),
                  new Type[0],
                  typeof(ValueType),
                  false);

                var gen = method.GetILGenerator();

                gen.Emit(System.Reflection.Emit.OpCodes.Sizeof, t);
                gen.Emit(System.Reflection.Emit.OpCodes.Ret);

                var func =
                  (Func<uint>)method.CreateDelegate(typeof(Func<uint>));

                return func();
            }

            /// <summary>
            /// Knit column and row of the last element highlighted by SetKEUnderCursor. OnMouseMove
            /// uses it for row lookups, and GetMouseOverStatePosition falls back to it.
            /// </summary>
            Position<int> curPos = new Position<int>(0, 0);
            /// <summary>
            /// One instance is shared with both option forms and passed by ref to the
            /// PatternConverter, so edits in the forms reach the renderer.
            /// </summary>
            internal GA_DisplayParameters displayParams = new GA_DisplayParameters();
            /// <summary>
            /// Passed by ref to the PatternConverter. OnRendering overwrites its limits before each
            /// distortion run.
            /// </summary>
            private GA_DistortionParameters distortionParams = new GA_DistortionParameters();
            /// <summary>
            /// -1 means no level is remembered; ToggleZoom stores the level it leaves here and
            /// restores it on the next toggle.
            /// </summary>
            private float zoomToggleLevel = -1;

            /// <summary>
            /// The D3DImage and its ImageBrush are registered under the FabricViewScene resource
            /// key before InitializeComponent, so the resource exists when the markup is loaded.
            /// The DirectX device is created last.
            /// </summary>
            public FabricView()
            {
                // Ticks per second, used by OnMouseLeftButtonUp to turn counter differences into
                // seconds for click detection.
                Win32Kernel32.QueryPerformanceFrequency(out performanceFrequency);
                // Passed as the software-fallback argument of every SetBackBuffer call below.
                // Because it is true, the condition on the next lines is false and the
                // front-buffer handler is not attached; Cleanup applies the same test.
                enableSoftwareFallback = true;
                fabricViewImageSource = new System.Windows.Interop.D3DImage();
                if (fabricViewImageSource as System.Windows.Interop.D3DImage != null && !enableSoftwareFallback)
                {
                    ((System.Windows.Interop.D3DImage)fabricViewImageSource).IsFrontBufferAvailableChanged += new DependencyPropertyChangedEventHandler(OnIsFrontBufferAvailableChanged);
                }
                // Layout passes are used to notice size changes of ViewArea; see
                // FabricView_LayoutUpdated.
                LayoutUpdated += FabricView_LayoutUpdated;
                Resources["FabricViewScene"] = new ImageBrush(fabricViewImageSource);
                d3DSceneFabric = IntPtr.Zero;
                InitializeComponent();
                displayParams.Init();
                distortionParams.Init();
                displayOptionsForm = new DisplayOptions(this, displayParams);
                optionsForm = new OptionsForm(this, displayParams);
                // Per-frame callback on the UI thread. OnRendering does all scheduling and drawing
                // from here.
                CompositionTarget.Rendering += OnRendering;
                // Registers for CursorPositionMessage, which other views send to move the
                // highlight in this view.
                EventAggregator.Subscribe(this);
                // Cleared so that scrollbar changes move the camera; only range and position
                // updates set it for a moment.
                ignoreScollerChanges = false;
                directX = new DXInterface();
                directX.CreateDevice();
                // The range starts empty because min > max. For example, after rows 10..12 and
                // then 5..7 arrive, OnRendering widens it to 5..12.
                minChangedRowAccumulated = int.MaxValue;
                maxChangedRowAccumulated = int.MinValue;
                globalUpdateRequired = false;
            }
			
			/// <summary>
			/// Compares the pixel size of ViewArea with the DirectX window size and only marks a
			/// full redraw on mismatch. The buffers are resized later, in RenderScene through
			/// ResizeIfNecessary.
			/// </summary>
			public void FabricView_LayoutUpdated(object sender, EventArgs e)
            {
                if (viewDisposed)
                {
                    return;
                }
                if (!IsVisible)
                {
                    return;
                }
                Point p = new Point(ViewArea.ActualWidth, ViewArea.ActualHeight);

                // Converts the DIU size to device pixels. At 150 % scaling, a 400x300 area becomes
                // 600x450.
                var q = TransformDIUToPixels(p);

                p = q.Item1;
                directX.GetWindowSize(out var w1, out var h1);
                // The window size is truncated to int before comparing, so fractional pixel sizes
                // do not cause a redraw on every layout pass.
                if (w1 != (int)p.X || h1 != (int)p.Y)
                {
                    this.InvalidateAll();
                }
            }

            // Raising CleanUp method. 
            public override void Cleanup()
            {
                // Teardown order matters: threads are stopped first, WPF is detached from the
                // DirectX surface next, and the renderer buffers and the device are released last.
                if (alreadyClean)
                {
                    return;
                }
                // Set first, so OnRendering, LayoutUpdated and CenterView return early while
                // resources are torn down.
                viewDisposed = true;
               
                if (udpLoader != null)
                {
                    // Stop asks the listener to end; Join waits up to 1000 ms, so Cleanup does not
                    // block on a listener that is slow to exit.
                    udpLoader.Stop();
                    udpLoaderThread.Join((int)1000);
                    var joinkey = udpLoaderThread.IsAlive;
                    udpLoader = null;
                }
               
                // unhook view-model cleanup
                if (ViewModel != null)
                {
                    ViewModel.MouseOverStateDataViewModel?.Cleanup();
                    // Stops the view model from collecting further change ranges for this view.
                    ViewModel.ReleaseChangeSink();
                }
                // unhook direct3d handling
                if (fabricViewImageSource is System.Windows.Interop.D3DImage)
                {
                    System.Windows.Interop.D3DImage d3dimgage = fabricViewImageSource as System.Windows.Interop.D3DImage;
                    if (!enableSoftwareFallback)
                        d3dimgage.IsFrontBufferAvailableChanged -= new DependencyPropertyChangedEventHandler(this.OnIsFrontBufferAvailableChanged);
                    // The back buffer is cleared inside Lock/Unlock with a zero pointer, so WPF
                    // drops its reference to the surface before the device is released.
                    d3dimgage.Lock();
                    d3dimgage.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, (IntPtr)0);
                    d3dimgage.Unlock();
                }

                // unhook events
                this.LayoutUpdated -= new System.EventHandler(this.FabricView_LayoutUpdated);
                // Stops the per-frame callbacks and the cursor messages from the event aggregator.
                CompositionTarget.Rendering -= OnRendering;
                EventAggregator.Unsubscribe(this);

                // clean up WPF resources
                Resources["FabricViewScene"] = null;
                d3DSceneFabric = IntPtr.Zero;

                // clean up forms
                displayOptionsForm.ClearReferences();
                // Each form first clears its references to this view and the shared parameters,
                // then is disposed.
                displayOptionsForm.Dispose();
                optionsForm.ClearReferences();
                optionsForm.Dispose();

                if (patConv != null)
                {
                    lock (patConv)
                    {
                        var patConvThreadAlive = patConv.patConvThread;
                    }
                    // A running distortion calculation is asked to stop; any other converter run
                    // is allowed to finish, and the Join below then waits for it without a
                    // timeout, on the UI thread.
                    if (patConv.RuningUpdate() == PatternConverter.RunningProcess.Distortions)
                    {
                        patConv.StopDistortionCalculation();
                    }
                    patConv.patConvThread?.Join();
                    if (patConv.Renderer != null)
                    {
                        // Renderer buffers are released before the render targets and the device
                        // they belong to.
                        patConv.Renderer.ReleaseAllBuffers();
                    }
                }
                // Render targets go first and the device after them; base.Cleanup runs only once
                // all DirectX objects are released.
                directX.ReleaseRenderTargets();
                directX.ReleaseDevice();
                base.Cleanup();
            }
            UdpPatternLoader udpLoader = null;
            Thread udpLoaderThread = null;

            private PatternConverter patConv = null;

            /// <summary>
            /// Does nothing until the converter exists and has produced pattern data. It applies
            /// the texture settings and adds a full redraw when displayParams reports
            /// DX11ReloadNecessary.
            /// </summary>
            public void ParametersChangedNeedingRedisplay()
            {
                if (patConv == null)
                    return;
                if (patConv.GetPatternData() != null)
                {
                    ParametersChanged();
                    if (displayParams.DX11ReloadNecessary == true)
                    {
                       this.InvalidateAll();
                    }
                }
            }
            /// <summary>
            /// Pushes texture index, name and scale to DirectX; each setter reports whether a
            /// reload is needed and the results are OR-ed. A reload or forceRedraw marks a full
            /// redraw; otherwise only the cheaper echo redraw is requested.
            /// </summary>
            public void ParametersChanged(bool forceRedraw = false)
            {
                bool reload = false;
                if (directX != null)
                {
                    reload |= directX.SetTextureIndex(displayParams.TextureMapIndex);
                    // The texture name is sent only for index values above 4. Lower indices use
                    // only the index set above.
                    if (displayParams.TextureMapIndex > 4)
                    {
                        // LastTextureMapName is updated whatever SetTextureName returns, so the
                        // same name is never sent twice in a row.
                        if (displayParams.TextureMapName != displayParams.LastTextureMapName)
                        {
                            reload |= directX.SetTextureName(displayParams.TextureMapName);
                            // don't trigger reload if name changes
                            displayParams.LastTextureMapName = displayParams.TextureMapName;
                        }
                    }
                }
                if (directX != null)
                {
                    reload |= directX.SetTextureScale(displayParams.TextureScaleU, displayParams.TextureScaleV);
                }
                if (reload || forceRedraw)
                {
                    this.InvalidateAll();
                }
                else
                {
                    // An echo redraw draws without clearing. RenderScene passes
                    // !IsReadrawNecessary as its incremental flag and draws the highlighted
                    // element only in this mode.
                    IsRedrawEchoNecessary = true;
                }
            }

            /// <summary>
            /// Acts as a toggle: a running distortion calculation is stopped; otherwise a start is
            /// requested, and OnRendering carries it out once the converter is idle and no global
            /// or row update is pending.
            /// </summary>
            public void StartOrAbortCalculation()
            {
                if (patConv == null)
                    return;
                if (patConv.RuningUpdate() == PatternConverter.RunningProcess.Distortions)
                {
                    this.patConv.StopDistortionCalculation();   // will get cancelled later in OnRendering
                }
                else
                {
                    this.startCalculateDistortions = true;
                }
            }
			
			/// <summary>
			/// The message has no Sender, so Handle does not skip it as its own. It is processed
			/// only in this view and not published.
			/// </summary>
			public override void SyncMousePosition(int columnIndex, uint rowId)
            {
                var msg = new CursorPositionMessage
                {
                    Data = ViewModel.State,
                    NeedleIndex = columnIndex,
                    RowId = rowId
                };
                Handle(msg);
            }

            /// <summary>
            /// Messages sent by this view are skipped. Others are mapped from the sender's state to
            /// this view's state, and the element at that position becomes the highlight. Nothing
            /// happens without a converter, message data or pattern data.
            /// </summary>
            public void Handle(CursorPositionMessage message)
            {
                if (message.Sender != null && message.Sender.Equals(this))
                    return;

                if (patConv == null)
                    return;
                if (message.Data == null)
                    return;
                GA_PatternData pdata = patConv.GetPatternData();
                if (pdata == null)
                    return;      // normal for drawBmps

                bool redrawEchoNeeded = false;

                int needleIndex;
                int visibleRow;
                // Maps the sender's row id and needle into this view's needle index and visible
                // row; when this fails, the highlight stays as it is.
                if (NeedlePositionStateTransformer.TryTransformPosition((IStateDataBase)message.Data, message.RowId, (ushort)message.NeedleIndex, this.ViewModel.State, out needleIndex, out visibleRow))
                {
                    GA_KnittingElementLoopTuckFloat ke = pdata.Converter.KEForPosition(needleIndex, visibleRow);
                    if (ke != null)
                    {
                        FloatVector2d p = ke.GetFloatEndpoint();
                        FloatVector3d wc = new FloatVector3d(p.X, p.Y, 0);
                        FloatVector3d po = new FloatVector3d();
                        // When the element's world position cannot be brought to the screen, the
                        // method returns before the highlight is changed.
                        if (!directX.TransformWorldToScreen(ref wc, ref po))
                        {
                            return;
                        }
                        this.SetKEUnderCursor(ke);
                        if (po.X > 0f && po.Y > 0f && po.X < ViewArea.ActualWidth && po.Y < ViewArea.ActualHeight)
                            redrawEchoNeeded = true;
                    }
                }
                else
                {
                    redrawEchoNeeded = true;
                }
            }

            /// <summary>
            /// Wheel input is ignored until a render surface exists. Ctrl zooms, Shift scrolls
            /// horizontally, and a plain wheel scrolls vertically. e.Handled is never set here, and
            /// the base handler runs only for Ctrl.
            /// </summary>
            protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
            {
                if (d3DSceneFabric == System.IntPtr.Zero)
                    return;
                if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)))
                {
                    base.OnPreviewMouseWheel(e);
                    // Zoom grows with the square of the notch count, and its sign comes from
                    // Delta. Delta 120 gives 0.1 level, 240 gives 0.4, and -120 gives -0.1.
                    double numberOfClicks = e.Delta / 120.0;
                    double sign = Math.Sign(e.Delta);
                    numberOfClicks = 0.1 * Math.Pow(Math.Abs(numberOfClicks), 2);
                    float number = (float)(numberOfClicks * sign);
                    SetZoomLevel(GetZoomLevel() + number);
                }
                else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    double newValue = hScrollNeedleData.Value;
                    // SmallChange is 1 % of the viewport, so one 120 notch moves 4 SmallChange,
                    // which is 4 % of the view width. A positive Delta lowers the value. The
                    // result is clamped to the scroll range.
                    newValue -= e.Delta / 30.0 * hScrollNeedleData.SmallChange;
                    if (newValue < hScrollNeedleData.Minimum)
                        newValue = hScrollNeedleData.Minimum;
                    if (newValue > hScrollNeedleData.Maximum)
                        newValue = hScrollNeedleData.Maximum;
                    hScrollNeedleData.Value = newValue;
                }
                else
                {
                    double newValue = vScrollNeedleData.Value;
                    // The same scaling and clamping as the horizontal case, applied to the
                    // vertical scrollbar.
                    newValue -= e.Delta / 30.0 * vScrollNeedleData.SmallChange;
                    if (newValue < vScrollNeedleData.Minimum)
                        newValue = vScrollNeedleData.Minimum;
                    if (newValue > vScrollNeedleData.Maximum)
                        newValue = vScrollNeedleData.Maximum;
                    vScrollNeedleData.Value = newValue;
                }
            }
            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
            {
                if (d3DSceneFabric == System.IntPtr.Zero)
                    return;
                // Records the press time for the click test in OnMouseLeftButtonUp. Before a
                // surface exists nothing is recorded, and the button-up handler also returns at
                // once.
                Win32Kernel32.QueryPerformanceCounter(out this.buttonDownCounter);
                base.OnMouseLeftButtonDown(e);
            }
            /// <summary>
            /// Converts the click position to device pixels and stops when the view is not
            /// connected to a presentation source.
            /// </summary>
            protected void OnMouseLeftButtonClick(MouseButtonEventArgs e)
            {
                if (d3DSceneFabric == System.IntPtr.Zero)
                    return;
                Point p = e.GetPosition(this);

                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return;
                }
            }

            /// <summary>
            /// A null element is sent to DirectX as uint.MaxValue, meaning no highlight. Only when
            /// DirectX reports a change are the field and the echo redraw updated. curPos is
            /// updated only for non-null elements, so it keeps the last position.
            /// </summary>
            protected void SetKEUnderCursor(GA_KnittingElementLoopTuckFloat ke)
            {
                uint keIndex = uint.MaxValue;
                if (ke != null)
                {
                    keIndex = ke.KEIndex;
                }
                if (directX.SetHighlightKEIndex(keIndex))
                {
                    this.highLightKE = ke;
                    ParametersChanged();
                }

                if (ke != null)
                {
                    curPos.X = ke.KnitCol;
                    curPos.Y = ke.KnitRow;
                }

            }

            /// <summary>
            /// Returns p as a device-pixel offset from this control's origin: PointToScreen(p)
            /// minus PointToScreen(0,0). At 125 % scaling, (100,40) becomes (125,50). Without a
            /// PresentationSource, or if PointToScreen throws, it returns (MinValue, MinValue) with
            /// false, and every caller checks that flag.
            /// </summary>
            protected (Point, bool) TransformDIUToPixels(Point p)
            {
                PresentationSource source = PresentationSource.FromVisual(this);
                if (source == null)
                {
                    return (new Point(double.MinValue, double.MinValue), false);
                }
                Vector DiuToPixelVector = new Vector(1.0, 1.0);
                try
                {
                    Point RefPoint = this.PointToScreen(new Point(0, 0));
                    Point InPoint = this.PointToScreen(p);
                    return (new Point(0, 0) + (InPoint - RefPoint), true);
                }
                catch (Exception)
                {
                    // ViewArea may have been reset
                    return (new Point(double.MinValue, double.MinValue), false);
                }
            }

            /// <summary>
            /// Crosshair margins stay in DIU and sit 1 DIU past the cursor. The pixel position is
            /// then turned into world coordinates for RenderAll, and only an echo redraw is
            /// requested.
            /// </summary>
            protected override void OnPreviewMouseMove(MouseEventArgs e)
            {
                base.OnPreviewMouseMove(e);
                if (ViewModel.IsCrossHairCursor)
                {
                    Point p = e.GetPosition(this);
                    ViewModel.CrossHairX = new Thickness(p.X + 1, 0, 0, 0);
                    ViewModel.CrossHairY = new Thickness(0, p.Y + 1, 0, 0);
                    ViewModel.CrossHairColor = Brushes.Red;

                    var q = TransformDIUToPixels(p);
                    p = q.Item1;
                    if (q.Item2 == false)
                    {
                        return;
                    }

                    FloatVector3d sc;
                    sc.X = (float)p.X;
                    sc.Y = (float)p.Y;
                    sc.Z = 0;
                    FloatVector3d wc = new FloatVector3d();
                    directX.TransformScreenToWorld(ref sc, ref wc);
                    ViewModel.CrossHairXWorldCoordinates = wc.X;
                    ViewModel.CrossHairYWorldCoordinates = wc.Y;
                    IsRedrawEchoNecessary = true;
                }
            }
            /// <summary>
            /// Registers this view as the hotkey mouse-over client while the pointer is inside, and
            /// shows the crosshair when that mode is on. OnMouseLeave undoes both.
            /// </summary>
            protected void OnMouseEnter(object sender, MouseEventArgs e)
            {
                DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService.SetHotKeyMouseOverClient(this);
                if (ViewModel.IsCrossHairCursor)
                {
                    ViewModel.CrossHairVisibility = Visibility.Visible;
                }

                // Selected in Mouse Over
                ViewModel.MouseOverStateDataViewModel.SetMouseOverHighlight();
            }
            protected void OnMouseLeave(object sender, MouseEventArgs e)
            {
                DependencyInjectionFactory.GetInstance<IApplicationService>().HotKeyMouseOverService.ResetHotKeyMouseOverClient(this);
                if (ViewModel.IsCrossHairCursor)
                {
                    ViewModel.CrossHairVisibility = Visibility.Hidden;
                }
                ViewModel.MouseOverStateDataViewModel.ResetMouseOverHighlight();
            }


            /// <summary>
            /// Picks the element under the pointer from the DirectX index buffer and highlights it.
            /// It then looks up the row data and publishes a cursor message for other views. Each
            /// guard returns early while the surface, converter, pattern data or ViewArea is
            /// missing.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                base.OnMouseMove(e);
                if (d3DSceneFabric == System.IntPtr.Zero)
                    return;
                if (patConv == null)
                    return;
                GA_PatternData pdata = patConv.GetPatternData();
                if (pdata == null)
                    return;      // normal for drawBmps
                if (ViewArea == null)
                    return;
                Point p = e.GetPosition(ViewArea);

                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return;
                }

                FloatVector3d sc;
                sc.X = (float)p.X;
                sc.Y = (float)p.Y;
                sc.Z = 0;
                // Keeps the world point under the pointer in
                // translationCurrentPointInWorldCoordinates on every move that gets this far.
                directX.TransformScreenToWorld(ref sc, ref this.translationCurrentPointInWorldCoordinates);

                uint keIndex = directX.GetKEIndex((int)p.X, (int)p.Y);
                GA_KnittingElementLoopTuckFloat kf = pdata.Converter.KEForIndex(keIndex);
                SetKEUnderCursor(kf);

                // Row lookup and publishing need a non-zero index, a resolved element and a state.
                // The highlight above has already been applied either way.
                if (keIndex != 0 && kf != null && ViewModel != null && ViewModel.State != null)
                {
                    // Handle row selection in Mouse Over inside fabric view
                    IRowData rowFabricState = null;

                    var ps = ViewModel.State as IExpandedStateData;
                    if (ps != null)
                    {
                        // A zero timeout means the UI thread never waits. If the lock is held by a
                        // writer, the rest of this mouse move is skipped and the next move tries
                        // again.
                        bool check = ps.SinglePattern.Order.LockForExpandedStates.TryEnterReadLock(0);
                        if (check == false)
                        {
                            return;
                        }
                        try
                        {
                            // curPos.Y was just set from the element's KnitRow by
                            // SetKEUnderCursor, and is used here as the row index.
                            rowFabricState = ViewModel.State.GetRowByIndex(curPos.Y);
                        }
                        finally
                        {
                            ps.SinglePattern.Order.LockForExpandedStates.ExitReadLock();
                        }

                    }
                    else
                    {
                        var pt = ViewModel.State as ITechnicStateData;
                        if (pt != null)
                        {
                            // Technic state data uses the same non-blocking read-lock pattern on
                            // the pattern's order lock.
                            bool check = pt.SinglePattern.Order.LockForExpandedStates.TryEnterReadLock(0);
                            if (check == false)
                            {
                                return;
                            }
                            try
                            {
                                rowFabricState = ViewModel.State.GetRowByIndex(curPos.Y);
                            }
                            finally
                            {
                                pt.SinglePattern.Order.LockForExpandedStates.ExitReadLock();
                            }
                        }

                    }

                    if (rowFabricState != null)
                    {
                        // The mouse-over view model gets the knit column together with the row's
                        // RowNumber, and the row's region or pattern key.
                        Position<int> absolutePosition = new Position<int>(curPos.X, rowFabricState.RowNumber);
                        this.ViewModel.MouseOverStateDataViewModel?.UpdateAfterMouseMoveYPosition(absolutePosition, rowFabricState.RegionOrSinglePatternKey);

                        CursorPositionMessage msg = new CursorPositionMessage()
                        {
                            Data = ViewModel.State,
                            Sender = this,
                            Part = CursorPositionMessagePart.Fabricview,
                            NeedleIndex = this.curPos.X,
                            RowId = rowFabricState.RowId
                        };
                        // Sender is this view, so this view's own Handle ignores the echo of this
                        // message.
                        EventAggregator.MultiPublish(msg);
                    }
                }
            }
            
            /// <summary>
            /// A release within 0.5 s of the press counts as a click. With 10,000,000 ticks per
            /// second, a 3,000,000-tick gap is 0.3 s and calls OnMouseLeftButtonClick.
            /// </summary>
            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
            {
                if (d3DSceneFabric == IntPtr.Zero)
                    return;
                base.OnMouseLeftButtonUp(e);
                // check for click
                long curCounter = 0;
                Win32Kernel32.QueryPerformanceCounter(out curCounter);
                if (((double)(curCounter - this.buttonDownCounter) / (double)this.performanceFrequency) < .5)
                    OnMouseLeftButtonClick(e);
            }
            /// <summary>
            /// Starts or stops rendering when the D3DImage front buffer appears or disappears. The
            /// constructor attaches it only when software fallback is off.
            /// </summary>
            protected void OnIsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                if (this.fabricViewImageSource is System.Windows.Interop.D3DImage)
                {
                    if ((this.fabricViewImageSource as System.Windows.Interop.D3DImage).IsFrontBufferAvailable)
                        this.BeginRenderingScene();
                    else
                        this.StopRenderingScene();
                }
            }

            /// <summary>
            /// Runs every frame on the UI thread. It creates the converter lazily, updates the
            /// progress display, collects changed rows and starts at most one background job while
            /// idle. It then draws if a redraw flag is set.
            /// </summary>
            protected void OnRendering(object sender, EventArgs e)
            {
                // Always true, so any non-empty row range received from the view model also forces
                // a global update.
                bool ar = true;
                {
                    if (viewDisposed)
                    {
                        return;
                    }
                    if (!IsVisible)
                    {
                        return;
                    }
                    Stopwatch onRendFunction = new Stopwatch();
                    onRendFunction.Start();
                    // The first frame after Init that finds a state creates the converter and
                    // starts a global update at once on its own thread.
                    if (patConv == null && ViewModel.State != null)
                    {
                        patConv = new PatternConverter(ViewModel.State, ref this.distortionParams, ref this.displayParams, this.directX);
                        ThreadStart patConvRunPtr = patConv.ProcessGlobalUpdate;
                        patConv.patConvThread = new Thread(patConvRunPtr);
                        patConv.patConvThread.Name = "Pattern Converter";
                        patConv.patConvThread.Start();
                    }

                    if (patConv == null)
                        return;
                    // While idle, the progress bar is hidden and the status shows the phase. While
                    // busy, the bar shows ProcessingRow out of MaxRows and the translated message
                    // receives the phase as both format arguments.
                    if (patConv.RuningUpdate() == PatternConverter.RunningProcess.Idle)
                    {
                        this.progressBar1.Visibility = Visibility.Hidden;
                        StatusLineLabel.Text = patConv.ActivePhase.ToString();
                        optionsForm.SetCalculationRunning(false);
                    }
                    else
                    {
                        this.progressBar1.Visibility = Visibility.Visible;
                        this.StatusLineLabel.Visibility = Visibility.Visible;
                        this.progressBar1.Minimum = 0;
                        this.progressBar1.Maximum = patConv.MaxRows;
                        this.progressBar1.Value = patConv.ProcessingRow;
                        ResourceString rs = TranslationManager.Translation["CalculatingFabricViewMessage"];
                        string sstr = rs.ToString();
                        StatusLineLabel.Text = string.Format(sstr, patConv.ActivePhase, patConv.ActivePhase);
                    }
                    // get the update range accumulated from the view model
                    int minRow, maxRow;
                    bool globalUpdateFromViewModel;
                    // Reads the view model's accumulated range and clears it; min > max means
                    // nothing changed since the last frame.
                    ViewModel.GetAndClearUpdateRange(out minRow, out maxRow, out globalUpdateFromViewModel);
                    this.globalUpdateRequired |= globalUpdateFromViewModel;
                    if (minRow <= maxRow)
                    {
                        this.globalUpdateRequired |= ar;

                        // Ranges are merged across frames that arrive while the converter is busy.
                        // They are only used and reset once it is idle.
                        this.minChangedRowAccumulated = Math.Min(this.minChangedRowAccumulated, minRow);
                        this.maxChangedRowAccumulated = Math.Max(this.maxChangedRowAccumulated, maxRow);
                    }
                    // only look for a change to start re-calculating while idle
                    if (patConv.RuningUpdate() == PatternConverter.RunningProcess.Idle)
                    {
                        if (globalUpdateRequired)
                        {
                            // Marks the converter as starting on the UI thread before the worker
                            // thread begins. The pending range and the global flag are reset right
                            // after the thread starts.
                            this.patConv.SetStateToStarting();
                            ThreadStart patConvRunPtr = patConv.ProcessGlobalUpdate;
                            patConv.patConvThread = new Thread(patConvRunPtr);
                            patConv.patConvThread.Name = "Pattern Converter";
                            patConv.patConvThread.Start();
                            this.minChangedRowAccumulated = int.MaxValue;
                            this.maxChangedRowAccumulated = int.MinValue;
                            this.globalUpdateRequired = false;
                        }
                        else if (this.minChangedRowAccumulated <= this.maxChangedRowAccumulated)
                        {
                            this.patConv.SetStateToStarting();
                            ThreadStart patConvRunPtr = patConv.ProcessGlobalUpdate;
                            patConv.patConvThread = new Thread(patConvRunPtr);
                            patConv.patConvThread.Name = "Pattern Converter";
                            patConv.patConvThread.Start();
                            this.minChangedRowAccumulated = int.MaxValue;
                            this.maxChangedRowAccumulated = int.MinValue;
                            this.globalUpdateRequired = false;
                            this.minChangedRowAccumulated = int.MaxValue;
                            this.maxChangedRowAccumulated = int.MinValue;
                        }
                        else if (startCalculateDistortions)
                        {
                            startCalculateDistortions = false;
                            this.patConv.SetStateToStarting();
                            // Each requested run covers all rows (0 to int.MaxValue) with fixed
                            // limits: time 10, remaining-force norm 0.08, the line-by-line
                            // algorithm and a 10 % step size.
                            this.distortionParams.MinRow = 0;
                            this.distortionParams.MaxRow = int.MaxValue;
                            this.distortionParams.MaxCalculationTime = 10;
                            this.distortionParams.MaxRemainingNormOfForce = (float)0.08;
                            this.distortionParams.RelaxationAlgorithm = GA_DistortionParameters.Algorithm.AlgorithmLineByLine;
                            this.distortionParams.StepSizePercent = (float)10.0;
                            ThreadStart patConvRunPtr = patConv.ProcessDistortions;
                            patConv.patConvThread = new Thread(patConvRunPtr);
                            patConv.patConvThread.Name = "Distortion Calculation";
                            patConv.patConvThread.Start();
                            // Tells the options form a calculation is running; the idle branch
                            // above clears this on a later frame.
                            optionsForm.SetCalculationRunning(true);
                        }
                        else if (ReloadDataToDirectX)
                        {
                            // Without pattern data the flag stays set, so the reload is tried
                            // again on the next idle frame.
                            var pd = patConv.GetPatternData();
                            if (pd != null)
                            {
                                patConv.Renderer.UpdateAll(pd,displayParams,patConv);
                                ReloadDataToDirectX = false;
                            }
                        }
                    }
                    // Lets the renderer ask for a full repaint by itself.
                    if (patConv.Renderer != null && patConv.Renderer.RepaintNecessary())
                        this.InvalidateAll();
                    // ready to start rendering process
                    if ((IsReadrawNecessary || IsRedrawEchoNecessary))
                    {
                        if (patConv.Renderer != null)
                        {
                            // transform line width to device units for drawing
                            float zoomLevel = this.directX.GetZoomLevel();
                            float effectiveWidth = displayParams.LineWidth;
                            if (zoomLevel < 2.0)
                            {
                                effectiveWidth = Math.Max(effectiveWidth, ((float)0.08));
                            }
                            this.directX.SetLineWidth(effectiveWidth);
                            this.directX.SetTangentLenghtScaleFactor(displayParams.tangentScaleFactor);
                            this.RenderScene();
                            // Scroll ranges are recomputed after each draw, because size and zoom
                            // may have changed. The full-redraw flag is cleared here; RenderScene
                            // clears the echo flag itself.
                            CalculateScrollRanges();
                            IsReadrawNecessary = false;
                        }
                    }
                    onRendFunction.Stop();
                    long TimeGlobal = onRendFunction.ElapsedMilliseconds;
                }
            }
            /// <summary>
            /// Fetches the DirectX 9 render target and attaches it as the D3DImage back buffer, but
            /// only while the front buffer is available; a full redraw is then requested.
            /// </summary>
            protected void BeginRenderingScene()
            {
                if (fabricViewImageSource is System.Windows.Interop.D3DImage)
                {
                    System.Windows.Interop.D3DImage d3dimgage = fabricViewImageSource as System.Windows.Interop.D3DImage;

                    if (d3dimgage.IsFrontBufferAvailable)
                    {
                        this.d3DSceneFabric = this.directX.GetDX9RenderTarget();
                        d3dimgage.Lock();
                        {
                            d3dimgage.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.d3DSceneFabric, this.enableSoftwareFallback);
                        }
                        d3dimgage.Unlock();
                        // Make sure something gets rendered on startup.
                        InvalidateAll();
                    }
                }
            }

            /// <summary>
            /// Releases the render targets and zeroes the surface pointer, so input handlers and
            /// RenderScene return early until a new surface is attached.
            /// </summary>
            protected void StopRenderingScene()
            {
                directX.ReleaseRenderTargets();
                this.d3DSceneFabric = IntPtr.Zero;
            }

            /// <summary>
            /// Resizes the DirectX buffers when ViewArea's pixel size differs from the window size,
            /// and attaches the new surface to the D3DImage. It returns without change when the
            /// pixel conversion fails or ViewArea has zero width or height.
            /// </summary>
            protected void ResizeIfNecessary()
            {
                Point p = new Point(ViewArea.ActualWidth, ViewArea.ActualHeight);
                Vector DiuToPixelVector = new Vector(1.0, 1.0);
                Vector extraPadding = new Vector(0, 0);
                try
                {
                    Point RefPoint = this.PointFromScreen(new Point(0, 0));
                    Point InPoint = this.PointFromScreen(new Point(1, 1));
                    extraPadding = (InPoint - RefPoint);
                }
                catch (Exception)
                {
                }
                // ViewArea's size in DIU becomes pixels here. A 400x300 area at 125 % gives
                // 500x375, and if DirectX still reports 400x300 the buffers are resized.
                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return;
                }
                uint w, h;
                directX.GetWindowSize(out w, out h);
                if (this.ViewArea.ActualWidth == 0 || this.ViewArea.ActualHeight == 0)
                {
                    return;
                }
                if (w != (uint)p.X || h != (uint)p.Y)
                {
                    // ResizeBuffers returns the new surface; the pointer is stored before being
                    // handed to the D3DImage under its lock.
                    IntPtr iSurface = directX.ResizeBuffers((uint)p.X, (uint)p.Y);
                    d3DSceneFabric = iSurface;
                    if (fabricViewImageSource is System.Windows.Interop.D3DImage)
                    {
                        System.Windows.Interop.D3DImage d3dimgage = fabricViewImageSource as System.Windows.Interop.D3DImage;
                        d3dimgage.Lock();
                        {
                            d3dimgage.SetBackBuffer(System.Windows.Interop.D3DResourceType.IDirect3DSurface9, this.d3DSceneFabric, enableSoftwareFallback);
                        }
                        d3dimgage.Unlock();
                    }
                }
            }

            /// <summary>
            /// Resizes first, then draws into the locked D3DImage. The visible world rectangle
            /// comes from the screen corners. The surface is cleared only on a full redraw, and the
            /// whole surface is marked dirty afterwards.
            /// </summary>
            private void RenderScene()
            {  
                if (patConv.Renderer == null)
                    return;
                PatternRenderer rd = patConv.Renderer;
                this.ResizeIfNecessary();
                // Without a surface, nothing is drawn and the echo flag stays set for a later
                // frame.
                if (this.d3DSceneFabric == System.IntPtr.Zero)
                    return;
                rd.UpdateSizesAndTransformation();
                if (fabricViewImageSource is System.Windows.Interop.D3DImage)
                    ((System.Windows.Interop.D3DImage)fabricViewImageSource).Lock();

                SIZE sizeScreen = new SIZE();
                directX.GetSize(ref sizeScreen);
                // An echo-only redraw keeps the previous image and draws over it.
                if (this.IsReadrawNecessary)
                    directX.Clear();
                FloatVector3d screenCoordinate = new FloatVector3d();
                FloatVector3d wcTopLeft = new FloatVector3d();
                FloatVector3d wcBottomRight = new FloatVector3d();
                FloatVector3d wcFabricLoop1 = new FloatVector3d();
                FloatVector3d wcFabricLoop2 = new FloatVector3d();
                screenCoordinate.X = 0;
                screenCoordinate.Y = 0;
                screenCoordinate.Z = 0;
                // World coordinates of the top-left and bottom-right screen corners bound what
                // RenderAll has to draw.
                directX.TransformScreenToWorld(ref screenCoordinate, ref wcTopLeft);
                screenCoordinate.X = sizeScreen.Width;
                screenCoordinate.Y = sizeScreen.Height;
                directX.TransformScreenToWorld(ref screenCoordinate, ref wcBottomRight);
                screenCoordinate.X = 0;
                screenCoordinate.Y = 0;
                screenCoordinate.Z = 0;
                this.directX.TransformWorldToScreen(ref screenCoordinate, ref wcFabricLoop1);
                screenCoordinate.X = 1;
                screenCoordinate.Y = 1;
                screenCoordinate.Z = 0;
                this.directX.TransformWorldToScreen(ref screenCoordinate, ref wcFabricLoop2);

                GA_KnittingElementLoopTuckFloat curKE = null;
                if (this.highLightKE != null)
                {
                    // The highlighted element is passed only on an echo redraw.
                    if ((IsRedrawEchoNecessary == true))
                    {
                        curKE = this.highLightKE;
                    }
                }

                bool crosshairEnabled = (ViewModel.CrossHairVisibility == Visibility.Hidden);
                rd.RenderAll(displayParams, wcTopLeft, wcBottomRight, curKE, !IsReadrawNecessary,
                    crosshairEnabled, this.ViewModel.CrossHairXWorldCoordinates, this.ViewModel.CrossHairYWorldCoordinates, null, null, null);
                // Only the echo flag is cleared here; OnRendering clears the full-redraw flag
                // after this method returns.
                IsRedrawEchoNecessary = false;
                // update D3DImage
                if (fabricViewImageSource is System.Windows.Interop.D3DImage)
                {
                    ((System.Windows.Interop.D3DImage)fabricViewImageSource).AddDirtyRect(new System.Windows.Int32Rect(0, 0, sizeScreen.Width, sizeScreen.Height));
                    ((System.Windows.Interop.D3DImage)fabricViewImageSource).Unlock();
                }
            }  

            //
            // User interface button event handling
            //
            internal void ButtonOptions_Click(object sender, System.Windows.RoutedEventArgs e)
            {
                if (this.optionsForm.Visible)
                {
                    this.displayOptionsForm.Hide();
                }
                else
                {
                    this.displayOptionsForm.Show();
                }
            }


            //
            // Event handling functions for IFabricView implementation and form dependencies
            //

            private void InvalidateAll()
            {
                // Only sets the flag; drawing happens on the next OnRendering frame, so several
                // calls in one frame cause one redraw.
                IsReadrawNecessary = true;
            }

            /// <summary>
            /// Resets the pattern's start data. The widening and narrowing items are copied to
            /// arrays first, because each delete changes the collection being removed from. Then
            /// widths are zeroed, doubling is switched off and all keys are emptied.
            /// </summary>
            private void DeleteStart(IDesignStateData designState)
            {
                IStartData sd = designState.SinglePattern.StartData;

                IMultiStepWideningItemRef[] multiStepStitchWideningem = sd.MultiStepWideningItems.ToArray();

                foreach (IMultiStepWideningItemRef i in multiStepStitchWideningem)
                {
                    sd.DeleteMultiStepWideningItem(i);
                }

                IMultiStepNarrowingItemRef[] multiStepStitchNarrowingem = sd.MultiStepNarrowingItems.ToArray();

                foreach (IMultiStepNarrowingItemRef i in multiStepStitchNarrowingem)
                {
                    sd.DeleteMultiStepNarrowingItem(i);
                }

                sd.DoublingWidthLeft = 0;
                sd.DoublingWidthRight = 0;
                sd.InverseDoublingWidthLeft = 0;
                sd.InverseDoublingWidthRight = 0;
                sd.UseDoubling = false;
                sd.UseInverseDoubling = false;
                sd.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
                sd.StartElementKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
                sd.StartRowRangeMarkKeys = null;
                sd.DoublingElementKeyOrId = new UnionKeKeyOrId(KeKey16.Empty);
                sd.ColorKey = Phx.Components.Data.Key16.Empty;
            }

            private void DeleteControlData(IRowData row, ControlDataKind kind)
            {
                // The writable control data for this kind is set to automatic and written back to
                // the row with Set.
                IControlDataBaseRw cd = row.GetOrDefault(kind).GetWriteable();
                cd.IsAuto = true;
                row.Set(kind, cd);
            }

            private void DeleteControlData(IRowData row)
            {
                // other version: DeleteControlData(row, ControlDataKind.DesignAirPressureLeftSplit);
                // other version: DeleteControlData(row, ControlDataKind.DesignAirPressureRightSplit);
                // other version: DeleteControlData(row, ControlDataKind.DesignAirPressureLeftTakeDown);
                // other version: DeleteControlData(row, ControlDataKind.DesignAirPressureSinker);
                // other version: DeleteControlData(row, ControlDataKind.YarnTension4);
                // other version: DeleteControlData(row, ControlDataKind.YarnTension5);
                // other version: DeleteControlData(row, ControlDataKind.YarnTension6);
                // other version: DeleteControlData(row, ControlDataKind.YarnTension7);
                // other version: DeleteControlData(row, ControlDataKind.YarnTension8);
                // other version: DeleteControlData(row, ControlDataKind.DesignAirPressureLeftTakeDown);
                // other version: DeleteControlData(row, ControlDataKind.DoublingElement);
                // other version: DeleteControlData(row, ControlDataKind.InverseDoublingElement);
                // other version: DeleteControlData(row, ControlDataKind.DesignSpeedPhase1);
                // other version: DeleteControlData(row, ControlDataKind.PlaceInComplexUFeederArea);
            }

            internal void ProcessShoe3dMessage(byte[] receiveBytes)
            {
            }

            /// <summary>
            /// Matches the design state's size to a width x height bitmap when resizing is allowed.
            /// Rows and needles are removed from index 0 or inserted before the last one. With 100
            /// rows and height 120, 20 rows are inserted at row 99; with height 80, 20 rows are
            /// removed from row 0.
            /// </summary>
            internal void FindPositionForBitmapInPattern(int width, int height, bool resizeIfNecessary)
            {
                IDesignStateData expandedState = ViewModel.State.SinglePattern.DesignState;

                var heightOfBitmap = (height - expandedState.NrOfRows);

                var widthOfBitmap = (width - expandedState.NrOfNeedles);

                if (resizeIfNecessary)
                {
                    if (heightOfBitmap < 0)
                        expandedState.RemoveRows(0, -heightOfBitmap);
                    else if (heightOfBitmap > 0)
                        expandedState.InsertRows(expandedState.NrOfRows - 1, heightOfBitmap, true, false, false);

                    if (widthOfBitmap < 0)
                        expandedState.RemoveNeedles(0, -widthOfBitmap, false);
                    else if (widthOfBitmap > 0)
                        expandedState.InsertNeedles(expandedState.NrOfNeedles - 1, widthOfBitmap, true, false, false);
                }
                
                widthOfBitmap = expandedState.NrOfNeedles - width;

                if (!resizeIfNecessary)
                {
                    FindFirstNonTechnikRow();
                }
            }

            internal void SetFormDataForPattern(int width, int height, byte[] bytes)
            {
            }

            internal void SetNeedleDataForPattern(int width, int height, byte[] bytes)
            {
            }
            internal void ClearNeedleDataInPattern()
            {
            }
            /// <summary>
            /// Scans converted rows from the first one and stops at the first row containing an
            /// element whose FdfIndex is inside fdfInfos and whose DesignColorIndex is below 200.
            /// It returns that row's VisualRowNumber - 1, or 0 when no row qualifies. It needs the
            /// converter's pattern data to exist.
            /// </summary>
            private int FindFirstNonTechnikRow()
            {
                int startRow = 0;

                GA_PatternData pdata = patConv.GetPatternData();
                pdata.GetFdfInfos(out GA_Types.FdfInfo[] fdfInfos);
                for (int i = 0; i < pdata.Converter.NumRows; i++)
                {
                    bool skip = false;
                    foreach (var ke in pdata.Converter.AllKEsInRow(i))
                    {
                        // The FdfIndex range check keeps negative or too-large indices out of the
                        // fdfInfos lookup.
                        if (ke.FdfIndex >= 0 && ke.FdfIndex < fdfInfos.Length && fdfInfos[ke.FdfIndex].DesignColorIndex < 200)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if (skip)
                    {
                        startRow = i;
                        startRow = ViewModel.State.GetRowByIndex(i).VisualRowNumber - 1;
                        break;
                    }
                }
                return startRow;
            }

            /// <summary>
            /// Returns the head Y of the first element, in row-scan order, whose VisualRow exceeds
            /// visualRow. For visualRow 3 this is the first element with VisualRow 4 or more. When
            /// none exists, visualRow itself is returned as the value.
            /// </summary>
            private float FindVisualRowBaseY(int visualRow)
            {
                GA_PatternData pdata = patConv.GetPatternData();
                pdata.GetFdfInfos(out GA_Types.FdfInfo[] fdfInfos);
                for (int i = 0; i < pdata.Converter.NumRows; i++)
                {
                    foreach (var ke in pdata.Converter.AllKEsInRow(i))
                    {
                        if (ke != null && ke.VisualRow >= visualRow+1)
                        {
                            return ke.HeadCoordinates().Y;
                        }
                    }
                }
                return visualRow;    
            }

            /// <summary>
            /// These state properties all return ViewModel.State, so reading them before Init
            /// throws, because ViewModel is still null.
            /// </summary>
            public Phx.Components.Data.PatternData.State.IStateDataBase DrawingWorkingState
            {
                get { return StateData; }
            }

            public Phx.Components.Data.PatternData.State.IStateDataBase VisualWorkingState
            {
                get { return StateData; }
            }

            public Phx.Components.Data.PatternData.State.IStateDataBase StateData
            {
                get { return ViewModel.State; }
            }

            /// <summary>
            /// This view always reports no racking and no merged shape state.
            /// </summary>
            public bool GetShowRacking()
            {
                return false;
            }

            public Phx.Components.Data.PatternData.State.IStateDataBase GetMergedShapeState()
            {
                return null;
            }

            /// <summary>
            /// Scrolls so the element at the row id and needle lies in the middle of the view. It
            /// does nothing while disposed, hidden, without a surface or pattern data, or while the
            /// converter's phase is not the enum default. The row number must be above 0 and below
            /// NumRows.
            /// </summary>
            public override void CenterView(uint rowId, int needleIndex)
            {
                if (viewDisposed)
                {
                    return;
                }
                if (!IsVisible)
                {
                    return;
                }
                if (this.fabricViewImageSource == null)
                    return;
                if (d3DSceneFabric == System.IntPtr.Zero)
                    return;
                if (patConv == null)
                    return;
                if (patConv.ActivePhase != default(GA_ProgressMonitor.Phase))
                    return;
                GA_PatternData pdata = patConv.GetPatternData();
                if (pdata == null)
                    return;      // normal during drawbmps

                int rowNumber = pdata.TransformRowIdToRowNumber(rowId);
                if (rowNumber <= 0)
                    return;
                if (rowNumber >= pdata.Converter.NumRows)
                    return;



                if (pdata.Converter == null)
                    return;
                if (pdata.Converter.NC == null)
                    return;
                GA_KnittingElementLoopTuckFloat[][][] arrOfRow = pdata.Converter.NC[rowNumber];
                if (arrOfRow == null)
                {
                    return;
                }
                GA_KnittingElementLoopTuckFloat kE = null;
                // Each row holds four element layers per needle; the first non-empty list from
                // layer 0 upward supplies the element.
                for (int i = 0; i < 4; i++)
                {
                    GA_KnittingElementLoopTuckFloat[][] elementOfLoop = arrOfRow[i];
                    if (elementOfLoop != null)
                    {
                        if (elementOfLoop[needleIndex] != null && elementOfLoop[needleIndex].Length != 0)
                        {
                            kE = elementOfLoop[needleIndex][0];
                            break;
                        }
                    }
                }
                if (kE != null)
                {
                    GA_GridPoint point = kE.GetFloatLineEndpoint();
                    if (point != null)
                    {
                        FloatVector2d fv = point.Pos;
                        Point p = new Point(ViewArea.ActualWidth, ViewArea.ActualHeight);

                        var q = TransformDIUToPixels(p);
                        if (q.Item2 == false)
                        {
                            return;
                        }

                        p = q.Item1;
                        var refP = p;
                        FloatVector3d sc;
                        // The middle of the view in pixels is turned into world coordinates, and
                        // the distance from there to the element's endpoint is the required shift.
                        sc.X = (float)refP.X / 2;
                        sc.Y = (float)refP.Y / 2;
                        sc.Z = 0;
                        FloatVector3d wc = new FloatVector3d();
                        directX.TransformScreenToWorld(ref sc, ref wc);
                        float middleXInWC = fv.X - wc.X;
                        float middleYInWC = fv.Y - wc.Y;

                        double minHScroll = hScrollNeedleData.Minimum;
                        double maxHScroll = hScrollNeedleData.Maximum;
                        double minVScroll = vScrollNeedleData.Minimum;
                        double maxVScroll = vScrollNeedleData.Maximum;

                        float tx, ty;
                        directX.GetTranslation(out tx, out ty);
                        // With the Y rotation applied the axes are mirrored, so the shift is
                        // negated before clamping and negated back afterwards.
                        if (directX.GetYRotation() != 0F)
                        {
                            middleXInWC = -middleXInWC;
                            middleYInWC = -middleYInWC;
                        }
                        // Example: middle (10,5), element (14,2) and translation (0,0) give a
                        // shift (4,-3), so nx = -4 and ny = 3. After clamping, Translate receives
                        // (-4,3).
                        float nx = tx - middleXInWC;
                        float ny = ty - middleYInWC;
                        // The horizontal scroll value equals -tx, so -nx is compared with the
                        // horizontal range; the vertical value equals ty, so ny is compared
                        // directly.
                        if (-nx < minHScroll)
                            nx = -(float)minHScroll;
                        if (-nx > maxHScroll)
                            nx = -(float)maxHScroll;
                        if (ny < minVScroll)
                            ny = (float)minVScroll;
                        if (ny > maxVScroll)
                            ny = (float)maxVScroll;
                        middleXInWC = tx - nx;
                        middleYInWC = ty - ny;
                        if (directX.GetYRotation() != 0F)
                        {
                            middleXInWC = -middleXInWC;
                            middleYInWC = -middleYInWC;
                        }
                        // After moving the camera, the scrollbars are synced and a full redraw is
                        // requested.
                        directX.Translate(-middleXInWC, -middleYInWC);
                        UpdateScrollPosition();
                        InvalidateAll();

                    }
                }
            }

            /// <summary>
            /// Always false here.
            /// </summary>
            public override bool IsPositionVisible(uint rowId, int needleIndex)
            {
                return false;
            }

            /// <summary>
            /// Reports the column and row id under the mouse. Both outputs are zeroed first, and
            /// the result is true only when the pointer is over a valid element position whose row
            /// data exists.
            /// </summary>
            public override bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
            {
                if (directX == null)
                {
                    columnIndex = 0;
                    rowId = 0;
                    return false;
                }
                columnIndex = 0;
                rowId = 0;
                Point p = Mouse.GetPosition(this);

                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return false;
                }

                // point over fabric area?
                if (p.X < 0 || p.Y < 0)
                    return false;
                if (p.X >= ViewArea.ActualWidth || p.Y >= ViewArea.ActualHeight)
                    return false;
                if (patConv == null)
                    return false;
                GA_PatternData pdata = patConv.GetPatternData();   
                if (pdata == null)
                    return false;
                uint keIndex = directX.GetKEIndex((int)p.X, (int)p.Y);
                // When the index maps to no element, the last highlighted position in curPos is
                // used instead.
                if (keIndex != uint.MaxValue)    // uint.MaxValue = not over fabric clicked
                {
                    GA_KnittingElementLoopTuckFloat kf = pdata.Converter.KEForIndex(keIndex);
                    int x_ = -1;
                    int y_ = -1;
                    if (kf != null)
                    {
                        x_ = kf.KnitCol;
                        y_ = kf.KnitRow;
                    }
                    else
                    {
                        x_ = this.curPos.X;
                        y_ = this.curPos.Y;
                    }

                    // mouse over fabric and needle position has changed
                    if ((x_ >= 0 && x_ < pdata.Converter.NumCols) && (y_ >= 0 && y_ < pdata.Converter.NumRows))
                    {
                        IRowData rowFabricState = ViewModel.State.GetRowByIndex(y_);

                        if (rowFabricState == null)
                        {
                            return false;
                        }
                        rowId = rowFabricState.RowId;
                        columnIndex = x_;

                        return true;
                    }
                }

                return false;
            }

            //
            //    Scrollbar functions
            //

            private void CalculateScrollRanges()
            {
                // Sets scroll limits centred on 0 from the scene size and the visible world size,
                // with the limit being (scene - visible) / 2. A scene 200 wide seen 80 wide gives
                // -60..60, LargeChange 80 and SmallChange 0.8. When the scene fits, anything under
                // 0.0001 becomes 0.
                if (patConv == null)
                    return;
                SIZE size = new SIZE();
                directX.GetSize(ref size);
                FloatVector3d screenCoordinate = new FloatVector3d();
                FloatVector3d wcTopLeft = new FloatVector3d();
                FloatVector3d wcBottomRight = new FloatVector3d();

                screenCoordinate.X = 0;
                screenCoordinate.Y = 0;
                screenCoordinate.Z = 0;
                directX.TransformScreenToWorld(ref screenCoordinate, ref wcTopLeft);

                screenCoordinate.X = size.Width;
                screenCoordinate.Y = size.Height;
                directX.TransformScreenToWorld(ref screenCoordinate, ref wcBottomRight);

                float widthFabric = Math.Abs(wcTopLeft.X - wcBottomRight.X);
                float heightFabric = Math.Abs(wcTopLeft.Y - wcBottomRight.Y);
                float fabricWidthInWorldCoordinates, fabricHeightInWorldCoordinates;
                if (patConv.Renderer != null)
                    patConv.Renderer.GetSceneSize(out fabricWidthInWorldCoordinates, out fabricHeightInWorldCoordinates);
                else
                    return;
                float maxrightViewable = fabricWidthInWorldCoordinates / 2.0f - widthFabric / 2.0f;
                float maxupViewable = fabricHeightInWorldCoordinates / 2.0f - heightFabric / 2.0f;
                if (maxrightViewable < 0.0001)
                    maxrightViewable = 0;
                if (maxupViewable < 0.0001)
                    maxupViewable = 0;
                float maxleftViewable = -maxrightViewable;
                float maxdownViewable = -maxupViewable;

                // Set while the scrollbars are updated, so changes to their ranges and values do
                // not move the camera through the ValueChanged handlers.
                this.ignoreScollerChanges = true;
                hScrollNeedleData.Visibility = Visibility.Visible;
                hScrollNeedleData.Minimum = maxleftViewable;
                hScrollNeedleData.Maximum = maxrightViewable;
                hScrollNeedleData.LargeChange = widthFabric;
                hScrollNeedleData.SmallChange = hScrollNeedleData.LargeChange / 100.0;
                this.hScrollNeedleData.ViewportSize = widthFabric;

                vScrollNeedleData.Visibility = Visibility.Visible;
                vScrollNeedleData.Minimum = maxdownViewable;
                vScrollNeedleData.Maximum = maxupViewable;
                vScrollNeedleData.LargeChange = heightFabric;
                vScrollNeedleData.SmallChange = vScrollNeedleData.LargeChange / 100.0;
                this.vScrollNeedleData.ViewportSize = heightFabric;
                this.ignoreScollerChanges = false;
            }

            /// <summary>
            /// Rebuilds the translation from both scrollbars, with tx = -horizontal and ty =
            /// vertical. A scrollbar whose range is empty (Minimum not below Maximum) leaves its
            /// axis at the current translation.
            /// </summary>
            private void ScrollbarVertical_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                if (ignoreScollerChanges)
                    return;
                float tx, ty;
                directX.GetTranslation(out tx, out ty);
                if (this.hScrollNeedleData.Minimum < this.hScrollNeedleData.Maximum)
                {
                    tx = -(float)hScrollNeedleData.Value;
                }
                if (this.vScrollNeedleData.Minimum < this.vScrollNeedleData.Maximum)
                {
                    ty = (float)vScrollNeedleData.Value;
                }
                directX.SetTranslation(tx, ty);
                this.InvalidateAll();
            }
            /// <summary>
            /// Same mapping as the vertical handler, so either scrollbar applies both axes at once.
            /// </summary>
            private void ScrollbarHorizontal_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
            {
                if (ignoreScollerChanges)
                    return;
                float tx, ty;
                directX.GetTranslation(out tx, out ty);
                if (this.hScrollNeedleData.Minimum < this.hScrollNeedleData.Maximum)
                {
                    tx = -(float)hScrollNeedleData.Value;
                }
                if (this.vScrollNeedleData.Minimum < this.vScrollNeedleData.Maximum)
                {
                    ty = (float)vScrollNeedleData.Value;
                }
                directX.SetTranslation(tx, ty);
                this.InvalidateAll();
            }
            /// <summary>
            /// Inverse of the scrollbar handlers: horizontal value = -tx and vertical value = ty.
            /// It runs under the guard flag so the handlers do not write the values back.
            /// </summary>
            private void UpdateScrollPosition()
            {
                ignoreScollerChanges = true;
                float tx, ty;
                directX.GetTranslation(out tx, out ty);
                this.hScrollNeedleData.Value = -tx;
                this.vScrollNeedleData.Value = ty;
                this.InvalidateAll();
                ignoreScollerChanges = false;
            }
            /// <summary>
            /// Clamps the current translation into the scroll ranges and writes it back only when
            /// something changed. With range -60..60 and tx = -75, nx = 75 is clamped to 60, so tx
            /// becomes -60.
            /// </summary>
            private void ClipTranslation()
            {
                float tx, ty;
                directX.GetTranslation(out tx, out ty);
                float nx = -tx;
                float ny = ty;
                if (nx < hScrollNeedleData.Minimum)
                    nx = (float)hScrollNeedleData.Minimum;
                if (nx > hScrollNeedleData.Maximum)
                    nx = (float)hScrollNeedleData.Maximum;
                if (ny < vScrollNeedleData.Minimum)
                    ny = (float)vScrollNeedleData.Minimum;
                if (ny > vScrollNeedleData.Maximum)
                    ny = (float)vScrollNeedleData.Maximum;
                if (nx == -tx && ny == ty)
                    return;
                ignoreScollerChanges = true;
                tx = -nx;
                ty = ny;
                hScrollNeedleData.Value = -tx;
                vScrollNeedleData.Value = ty;
                this.directX.SetTranslation(tx, ty);
                this.InvalidateAll();
                ignoreScollerChanges = false;
            }
            /// <summary>
            /// Resets the toggle memory so the next ToggleZoom records a fresh level.
            /// </summary>
            internal void ZoomIn()
            {
                this.zoomToggleLevel = -1;
                Zoom(+1);
            }
            internal void ZoomOut()
            {
                this.zoomToggleLevel = -1;
                Zoom(-1);
            }
            /// <summary>
            /// Zooms one step around the world point under the mouse. When DirectX reports a
            /// change, ranges are recomputed, the translation is clipped and the scrollbars are
            /// synced.
            /// </summary>
            private void Zoom(int direction)
            {
                Point p = Mouse.GetPosition(this);

                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return;
                }

                FloatVector3d sc;
                sc.X = (float)p.X;
                sc.Y = (float)p.Y;
                sc.Z = 0;
                FloatVector3d wc = new FloatVector3d();
                directX.TransformScreenToWorld(ref sc, ref wc);
                if (directX.Zoom(direction, wc.X, wc.Y))
                {                    // re-calculate the scroll bar ranges as the zoom factor changes
                    CalculateScrollRanges();
                    ClipTranslation();
                    UpdateScrollPosition();
                    this.InvalidateAll();
                }
            }
            /// <summary>
            /// The first call remembers the current level and jumps to 0; the next call restores
            /// it. From 3.5 it goes to 0 and then back to 3.5. ZoomIn and ZoomOut clear the memory.
            /// </summary>
            private void ToggleZoom()
            {
                if (this.zoomToggleLevel == -1)
                {
                    this.zoomToggleLevel = this.directX.GetZoomLevel();
                    SetZoomLevel(0);
                }
                else
                {
                    SetZoomLevel(this.zoomToggleLevel);
                    this.zoomToggleLevel = -1;
                }
            }
            /// <summary>
            /// Returns 0 when there is no DirectX interface.
            /// </summary>
            internal float GetZoomLevel()
            {
                if (directX != null)
                {
                    return directX.GetZoomLevel();
                }
                return 0;
            }
            /// <summary>
            /// Clamps to 0..MaxZoomLevel, so -0.3 becomes 0. DirectX receives both the screen point
            /// under the mouse and its world coordinate. On a change, the scroll ranges and
            /// translation are updated and the view model is told.
            /// </summary>
            internal void SetZoomLevel(float zoomLevel)
            {
                if (zoomLevel < 0)
                {
                    zoomLevel = 0;
                }
                else if (zoomLevel > MaxZoomLevel)
                {
                    zoomLevel = MaxZoomLevel;
                }

                Point p = Mouse.GetPosition(this);

                var q = TransformDIUToPixels(p);
                p = q.Item1;
                if (q.Item2 == false)
                {
                    return;
                }

                FloatVector3d sc;
                sc.X = (float)p.X;
                sc.Y = (float)p.Y;
                sc.Z = 0;
                FloatVector3d wc = new FloatVector3d();
                directX.TransformScreenToWorld(ref sc, ref wc);
                if (directX.SetZoomLevel(zoomLevel, wc, sc))
                {                    // re-calculate the scroll bar ranges as the zoom factor changes
                    CalculateScrollRanges();
                    ClipTranslation();
                    this.InvalidateAll();
                    ViewModel.ZoomChanged();
                }
            }

            //
            // Wrappers to support 'hidden' GA_DisplayParameters properties
            //
            internal bool ShowInverted
            {
                // The view counts as inverted whenever the Y rotation is not zero.
                get { return directX.GetYRotation() != 0F; }
                set
                {
                    // only make change if something to do
                    float currentRotation = this.directX.GetYRotation();
                    // Parsed as (currentRotation == 0F) == value, so it passes only for a real
                    // switch. Rotation 0 with value true, or rotation π with value false, goes
                    // ahead; asking for the current state does nothing.
                    if (currentRotation == 0F == value)
                    {
                        this.displayParams.ShowInverted = value;
                        if (this.displayParams.ShowInverted)
                            currentRotation = (float)Math.PI;
                        else
                            currentRotation = 0F;
                        this.directX.SetYRotation(currentRotation);
                        // With YC colours on, the data is also reloaded into DirectX on the next
                        // idle frame.
                        if (this.displayParams.ShowYcColors)
                        {
                            this.ReloadDataToDirectX = true;
                        }
                        // The rotation changed how the translation maps to the view, so the
                        // scrollbars are re-read from it.
                        UpdateScrollPosition();
                        this.InvalidateAll();
                    }
                }
            }
            internal bool ShowDroppedStiches
            {
                get { return this.displayParams.showDroppedStiches; }
                set
                {
                    // Dropped stitches need both a reload and a new global conversion, whereas YC
                    // colours need only a reload and the grid only a redraw.
                    if (this.displayParams.showDroppedStiches != value)
                    {
                        this.displayParams.showDroppedStiches = value;
                        this.ReloadDataToDirectX = true;
                        this.globalUpdateRequired = true;
                        this.InvalidateAll();
                    }
                }
            }

            internal bool ShowYcColors
            {
                get { return this.displayParams.ShowYcColors; }
                set
                {
                    if (this.displayParams.ShowYcColors != value)
                    {
                        this.displayParams.ShowYcColors = value;
                        this.ReloadDataToDirectX = true;
                        this.InvalidateAll();
                    }
                }
            }

            internal bool ShowGrid
            {
                get { return this.displayParams.ShowGrid; }
                set
                {
                    if (this.displayParams.ShowGrid != value)
                    {
                        this.displayParams.ShowGrid = value;
                        this.InvalidateAll();
                    }
                }
            }

            /// <summary>
            /// IsReadrawNecessary requests a cleared full redraw; IsRedrawEchoNecessary requests an
            /// overlay redraw without clearing, for the highlight and crosshair.
            /// </summary>
            private bool IsReadrawNecessary = false;
            private bool IsRedrawEchoNecessary = false;
            private DisplayOptions displayOptionsForm = null;
            private OptionsForm optionsForm = null;
            /// <summary>
            /// Performance-counter value at the last left-button press; it is compared against
            /// performanceFrequency.
            /// </summary>
            private long buttonDownCounter = 0;
            /// <summary>
            /// Set by StartOrAbortCalculation; OnRendering clears it when it starts the distortion
            /// thread.
            /// </summary>
            private bool startCalculateDistortions = false;
            /// <summary>
            /// While true, the scrollbar ValueChanged handlers return without touching the
            /// translation.
            /// </summary>
            private bool ignoreScollerChanges;

            private readonly DXInterface directX;
            private readonly bool enableSoftwareFallback;
            private readonly long performanceFrequency;
            /// <summary>
            /// Changed-row range collected across frames; empty when the minimum is above the
            /// maximum.
            /// </summary>
            private int minChangedRowAccumulated;
            private int maxChangedRowAccumulated;
            /// <summary>
            /// Set by the view model or by display options, and cleared once a global update thread
            /// has been started.
            /// </summary>
            private bool globalUpdateRequired;
            /// <summary>
            /// Handled only when the converter is idle and no global update, row range or
            /// distortion request is waiting.
            /// </summary>
            private bool ReloadDataToDirectX;
            /// <summary>
            /// Element most recently accepted by DirectX as the highlight; RenderScene draws it on
            /// echo redraws.
            /// </summary>
            private GA_KnittingElementLoopTuckFloat highLightKE = null;

            // direct3d fields
            private readonly System.Windows.Media.ImageSource fabricViewImageSource = null;
            /// <summary>
            /// Zero means no surface is attached; input handlers, CenterView and RenderScene then
            /// return early.
            /// </summary>
            private IntPtr d3DSceneFabric = IntPtr.Zero;

            // shape handling
            public bool ShapeMoved = false;
            public FloatVector2d[] ShapeCoordinates = null;
            public int[][] ShapeTextureIndices = null;
            public float ShapeXMin = 0.0F;
            public float ShapeXMax = 0.0F;
            public float ShapeYMin = 0.0F;
            public float ShapeYMax = 0.0F;
            public float ShapeXMinWithoutScaling = 0.0F;
            public float ShapeXMaxWithoutScaling = 0.0F;
            public float ShapeYMinWithoutScaling = 0.0F;
            public float ShapeYMaxWithoutScaling = 0.0F;
            public float ShapeXMinBigBitmap = 0.0F;
            public float ShapeXMaxBigBitmap = 0.0F;
            public float ShapeYMinBigBitmap = 0.0F;
            public float ShapeYMaxBigBitmap = 0.0F;
            public Phx.Components.Native.IPhxDX11VertexBuffer vbShapeEcho = null;
            public Phx.Components.Native.IPhxDX11IndexBuffer[] ibShapeEcho = null;
            /// <summary>
            /// World point under the pointer, written on each OnMouseMove that reaches the
            /// transform.
            /// </summary>
            private FloatVector3d translationCurrentPointInWorldCoordinates;
            /// <summary>
            /// Set by Cleanup; frame, layout and centering callbacks stop working once it is true.
            /// </summary>
            private bool viewDisposed = false;
        }
}
