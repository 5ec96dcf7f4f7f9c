/*
 * Writes a raster-image echo into pattern states. The echo proxy holds a drawing area, its hit
 * points and a native insert-information block. Each public entry method picks what to do from the
 * interfaces the needle-design drawing implements and from the kind of its active state. Entry
 * methods first store the horizontal offset and racking flag in fields, because the shared write
 * step ApplyInsertInformation passes those fields to NativeModule together with the
 * insert-information pointer. Row deletion, insertion, moves and plain echoes go to native code,
 * while needle deletion works out a column range in managed code, widens it for margin-loop
 * layers, clamps it to the state, removes it and refreshes the state's net and stripe twill
 * jacquards. Multi-copy first limits the hit points to the filtered rows and columns and to
 * unprotected areas, writes them, and may then check the result and select the needles that break
 * the symbol and needle-action rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Native.Drawing;
using PhxMisc = Phx.Components.Infrastructure;
using PatternData = Phx.Components.Data.PatternData;
using PatternState = Phx.Components.Data.PatternData.State;
using PatternElements = Phx.Components.Data.PatternData.KnittingElements;
using PhxPC = Phx.Components;
using IDrawingX = Phx.Components.Native.Drawing.IDrawing2;
using PhxDebug = System.Diagnostics.Debug;
using PhxDependencyInjectionFactory = Phx.DependencyInjectionFactory;
using Phx.Components.Data;

using Phx.Components.Business;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native
{
    #region HitPointApply

    public partial class HitPointApply : IHitPointApply
    {
        /// <summary>
        /// Exclusive upper bound on the numeric value of a raster control data kind.
        /// SetDefaultToControlDataOfRow only resets kinds whose value, read as unsigned, is below
        /// it, so a kind of 252 or more is left untouched.
        /// </summary>
        private const uint ControlDataKindLimit = 252;
        /// <summary>
        /// The one control data kind below the limit that SetDefaultToControlDataOfRow still skips.
        /// It is tested after the limit, so rows keep their data of this kind.
        /// </summary>
        private const RasterImageControlDataKind ExcludedControlDataKind = (RasterImageControlDataKind)40;

        private Phx.Components.Business.ICASegments caBusiness;        

        /// <summary>
        /// Column offset handed to the native write. Every entry method stores it and
        /// ApplyInsertInformation reads it later. Because it lives on the instance, the value from
        /// the latest entry call is the one used.
        /// </summary>
        private int horizontalStateOffset;
        /// <summary>
        /// Racking display flag handed to the native write together with the offset.
        /// ApplyInColorArrangeElement always stores false, and the other entry methods that take
        /// the flag store the caller's value. CreatePatternElementFromEcho leaves it as the
        /// previous call set it.
        /// </summary>
        private bool isShowRacking;

        // Bits für die komprimierte Darstellung Kompfenspur
        private bool isCollapsedColumnLayerL0;
        private bool isCollapsedColumnLayerL1;

        /// <summary>
        /// Starts with zero offset and racking off. Apply and the ApplyIn entry methods overwrite
        /// offset and racking before any write, so these starting values only reach a write through
        /// CreatePatternElementFromEcho, which sets the offset alone.
        /// </summary>
        public HitPointApply()
        {
            horizontalStateOffset = 0;
            isShowRacking = false;
            isCollapsedColumnLayerL0 = false; 
            isCollapsedColumnLayerL1 = false; 
        }

        /// <summary>
        /// Main apply for a drawing. When the needle-design area exists, each drawing interface it
        /// implements is tested in turn: delete rows, delete needles, insert rows, insert needles,
        /// move, multi-copy. There is no else, so an area implementing several of them runs every
        /// matching operation in that order and returns the last result. If none matches, or there
        /// is only a color-design or needle-bar area, the protected hit points are removed and the
        /// plain echo is written. A null proxy, or one with no area at all, gives InternError.
        /// </summary>
        public virtual HitPointApplyResult Apply(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset, bool isShowRacking, IReadOnlyCollection<PatternState.IRowData> protectedRowsOfStart, bool isGsDrawingWithSelectionActive)
        {
            if (echoProxy == null)
            {
                return HitPointApplyResult.InternError;
            }

            // Stored before any branch, since every native write below reads these fields rather
            // than the parameters.
            this.horizontalStateOffset = horizontalStateOffset;
            this.isShowRacking = isShowRacking;

            // Direct cast: a proxy that implements IRasterImageEchoProxy but is not a
            // RasterImageEchoProxy throws InvalidCastException here instead of returning
            // InternError.
            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;

            unsafe
            {
                if (rasterEchoProxy.DrawingNdArea != null)
                {
                    // Fetched once and shared by the insert and move branches. The delete branches
                    // work on the drawing's own data and do not take it.
                    CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                    HitPointApplyResult result = HitPointApplyResult.InternError;
                    // Records whether any operation ran. The result starts as InternError, so the
                    // result alone could not tell "nothing matched" from a failed operation.
                    bool hasCalled = false;

                    IDrawing2DeleteRows drawingDeleteRows = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteRows;

                    if (drawingDeleteRows != null)
                    {
                        // Row deletion works on the hit-point matrix of the drawing's cloud of
                        // points and reports Applied.
                        result = ApplyDelete(drawingDeleteRows);
                        hasCalled = true;
                    }

                    IDrawing2DeleteNeedles drawingDeleteNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteNeedles;

                    if (drawingDeleteNeedles != null)
                    {
                        // Needle deletion is computed in managed code, and its outcome depends on
                        // the active state's kind; see ApplyDelete_Kw.
                        result = ApplyDelete(drawingDeleteNeedles);
                        hasCalled = true;
                    }

                    IDrawing2InsertRows drawingInsertRows = rasterEchoProxy.DrawingNdArea as IDrawing2InsertRows;

                    if (drawingInsertRows != null)
                    {
                        result = ApplyInsert(drawingInsertRows, ci);
                        hasCalled = true;
                    }

                    IDrawing2InsertNeedles drawingInsertNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2InsertNeedles;

                    if (drawingInsertNeedles != null)
                    {
                        result = ApplyInsert(drawingInsertNeedles, ci);
                        hasCalled = true;
                    }

                    IDrawing2Move drawingMove = rasterEchoProxy.DrawingNdArea as IDrawing2Move;

                    if (drawingMove != null)
                    {
                        result = ApplyMove(drawingMove, ci);
                        hasCalled = true;
                    }

                    IDrawing2MultiCopy drawingMultiCopy = rasterEchoProxy.DrawingNdArea as IDrawing2MultiCopy;

                    if (drawingMultiCopy != null)
                    {
                        // Multi-copy gets the whole proxy and the protected start rows. It builds
                        // its own row list, limits the hit points to it and removes protected
                        // areas itself before writing.
                        result = ApplyMultiCopy(echoProxy, insertExtensionMode, protectedRowsOfStart, isGsDrawingWithSelectionActive);
                        hasCalled = true;
                    }

                    // When no operation matched, control leaves the needle-design block and falls
                    // through to the plain echo below.
                    if (hasCalled)
                    {
                        return result;
                    }
                }

                // A needle-design area that matched no operation also reaches this check and
                // passes it. Only a proxy with none of the three areas is refused.
                if (rasterEchoProxy.DrawingNdArea == null && rasterEchoProxy.DrawingCdArea == null && rasterEchoProxy.DrawingNdBarArea == null)
                {
                    return HitPointApplyResult.InternError;
                }

                // Protected hit points are taken out of the insert information before the write,
                // so the write below works on the reduced set.
                RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);
                
                // Keeps this instance reachable up to this point while native code works through
                // raw pointers. Each NativeModule call in this class is followed by the same call.
                GC.KeepAlive(this);

                // The plain echo goes through the same native write as inserts and moves, using
                // the offset and racking stored above.
                return ApplyEchoInformation(echoProxy, insertExtensionMode, protectedRowsOfStart, isGsDrawingWithSelectionActive);

            } // End of unsafe
        }

        /// <summary>
        /// Applies the echo inside a knitting element, with the racking display of the caller. The
        /// protected areas are removed from the hit points first, as for the plain echo of Apply.
        /// </summary>
        public virtual HitPointApplyResult ApplyInKnittingElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive)
        {
            if (echoProxy == null)
            {
                return HitPointApplyResult.InternError;
            }

            // The racking flag comes from the caller here, unlike the color-arrangement entry,
            // which forces it off.
            this.horizontalStateOffset = horizontalStateOffset;
            this.isShowRacking = isShowRacking;

            // There is no dispatch on drawing interfaces here. A delete, insert or move drawing
            // inside a knitting element is written as a plain echo after the protected areas are
            // removed.
            RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);

            // No protected start rows are passed for knitting elements.
            return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
        }

        /// <summary>
        /// Entry for color arrangements. It only acts when the active state of an area is a
        /// color-arrangement state, checking the needle-design area first, then the color-design
        /// and needle-bar areas. Unlike Apply, each branch returns at once, so only the first
        /// matching drawing interface runs. Racking is always off here. The color-design and
        /// needle-bar branches write the echo without first removing protected hit points.
        /// </summary>
        public virtual HitPointApplyResult ApplyInColorArrangeElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isGsDrawingWithSelectionActive)
        {
            if (echoProxy == null)
            {
                return HitPointApplyResult.InternError;
            }

            this.horizontalStateOffset = horizontalStateOffset;
            // Forced off whatever the caller shows, so the native write sees no racking for color
            // arrangements.
            this.isShowRacking = false;

            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;

            unsafe
            {
                // A needle-design area whose state is not a color arrangement is passed over, and
                // the remaining areas are tried instead.
                if (rasterEchoProxy.DrawingNdArea != null && rasterEchoProxy.DrawingNdArea.CurrentActiveState is IColorArrangementStateData)
                {
                    IDrawing2DeleteRows drawingDeleteRows = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteRows;

                    if (drawingDeleteRows != null)
                    {
                        return ApplyDelete(drawingDeleteRows);
                    }

                    IDrawing2DeleteNeedles drawingDeleteNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteNeedles;

                    if (drawingDeleteNeedles != null)
                    {
                        return ApplyDelete(drawingDeleteNeedles);
                    }
                    
                    IDrawing2InsertRows drawingInsertRows = rasterEchoProxy.DrawingNdArea as IDrawing2InsertRows;

                    if (drawingInsertRows != null)
                    {
                        // Insert information is fetched only inside the branches that pass it on.
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyInsert(drawingInsertRows, ci);
                    }

                    IDrawing2InsertNeedles drawingInsertNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2InsertNeedles;

                    if (drawingInsertNeedles != null)
                    {
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyInsert(drawingInsertNeedles, ci);
                    }

                    IDrawing2Move drawingMove = rasterEchoProxy.DrawingNdArea as IDrawing2Move;

                    if (drawingMove != null)
                    {
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyMove(drawingMove, ci);
                    }

                    // Multi-copy is handed no protected start rows here.
                    if (rasterEchoProxy.DrawingNdArea is IDrawing2MultiCopy)
                    {
                        return ApplyMultiCopy(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                    }
                    
                    // Reached when the needle-design area implements none of the edit interfaces:
                    // protected areas are removed, then the plain echo is written.
                    RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);

                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                if (rasterEchoProxy.DrawingCdArea != null && rasterEchoProxy.DrawingCdArea.CurrentActiveState is IColorArrangementStateData)
                {
                    // Color-design area: written directly, with the protected hit points left in
                    // place.
                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                if (rasterEchoProxy.DrawingNdBarArea != null && rasterEchoProxy.DrawingNdBarArea.CurrentActiveState is IColorArrangementStateData)
                {
                    // Needle-bar area: the same direct write as the color-design area.
                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                // No area holds a color-arrangement state, for example when a needle-design area
                // holds a module arrangement.
                return HitPointApplyResult.InternError;

            } // End of unsafe
        }

        /// <summary>
        /// Entry for module arrangements, built like the color-arrangement entry but keyed on
        /// module-arrangement states and using the caller's racking flag. The first matching
        /// drawing interface of the needle-design area runs and returns. Color-design and
        /// needle-bar areas get a plain echo without protected-area removal, and anything else
        /// gives InternError.
        /// </summary>
        public virtual HitPointApplyResult ApplyInModuleArrangeElement(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isDetermineControlData, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive)
        {
            if (echoProxy == null)
            {
                return HitPointApplyResult.InternError;
            }

            this.horizontalStateOffset = horizontalStateOffset;
            this.isShowRacking = isShowRacking;

            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;
            
            unsafe
            {
                // Same precedence as the color entry: needle-design, then color-design, then
                // needle-bar. An area is used only when its active state is a module arrangement.
                if (rasterEchoProxy.DrawingNdArea != null && rasterEchoProxy.DrawingNdArea.CurrentActiveState is IModuleArrangementStateData)
                {
                    IDrawing2DeleteRows drawingDeleteRows = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteRows;

                    if (drawingDeleteRows != null)
                    {
                        return ApplyDelete(drawingDeleteRows);
                    }

                    IDrawing2DeleteNeedles drawingDeleteNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2DeleteNeedles;

                    if (drawingDeleteNeedles != null)
                    {
                        return ApplyDelete(drawingDeleteNeedles);
                    }

                    IDrawing2InsertRows drawingInsertRows = rasterEchoProxy.DrawingNdArea as IDrawing2InsertRows;

                    if (drawingInsertRows != null)
                    {
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyInsert(drawingInsertRows, ci);
                    }

                    IDrawing2InsertNeedles drawingInsertNeedles = rasterEchoProxy.DrawingNdArea as IDrawing2InsertNeedles;

                    if (drawingInsertNeedles != null)
                    {
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyInsert(drawingInsertNeedles, ci);
                    }

                    IDrawing2Move drawingMove = rasterEchoProxy.DrawingNdArea as IDrawing2Move;

                    if (drawingMove != null)
                    {
                        CInsertInformation* ci = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();
                        return ApplyMove(drawingMove, ci);
                    }

                    if (rasterEchoProxy.DrawingNdArea is IDrawing2MultiCopy)
                    {
                        return ApplyMultiCopy(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                    }

                    // Plain echo after removing protected areas, for a needle-design area that
                    // implements no edit interface.
                    RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);

                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                // Simple ColorDesign
                if (rasterEchoProxy.DrawingCdArea != null && rasterEchoProxy.DrawingCdArea.CurrentActiveState is IModuleArrangementStateData)
                {
                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                // NeedleDesign/Bar
                if (rasterEchoProxy.DrawingNdBarArea != null  && rasterEchoProxy.DrawingNdBarArea.CurrentActiveState is IModuleArrangementStateData)
                {
                    return ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);
                }

                // None of the areas holds a module-arrangement state.
                return HitPointApplyResult.InternError;

            } // End of unsafe
        }

        /// <summary>
        /// Overlay entry. Row and needle deletion, row and needle insertion and moves are refused
        /// with a message box and InternError. Otherwise it finds the design state of the first
        /// present area (needle-design, color-design, needle-bar) and makes sure it has a finishing
        /// state. It then writes either the multi-copy or the plain echo through the overlay paths.
        /// </summary>
        public virtual HitPointApplyResult ApplyInOverlay(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset, bool isShowRacking, bool isGsDrawingWithSelectionActive)
        {
            if (echoProxy == null)
            {
                return HitPointApplyResult.InternError;
            }
            
            this.horizontalStateOffset = horizontalStateOffset;
            this.isShowRacking = isShowRacking;

            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;

            if(rasterEchoProxy.DrawingNdArea != null)
            {
                // Each refused edit shows the same message box and returns before any state is
                // touched.
                if (rasterEchoProxy.DrawingNdArea is IDrawing2DeleteRows)
                {
                    MessageBox.Show("Im Overlay nicht unterstützt");
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }

                if (rasterEchoProxy.DrawingNdArea is IDrawing2DeleteNeedles)
                {
                    MessageBox.Show("Im Overlay nicht unterstützt");
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }

                if (rasterEchoProxy.DrawingNdArea is IDrawing2InsertRows)
                {
                    MessageBox.Show("Im Overlay nicht unterstützt");
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }

                if (rasterEchoProxy.DrawingNdArea is IDrawing2InsertNeedles)
                {
                    MessageBox.Show("Im Overlay nicht unterstützt");
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }

                if (rasterEchoProxy.DrawingNdArea is IDrawing2Move)
                {
                    MessageBox.Show("Im Overlay nicht unterstützt");
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }
            }
            
            // The first present area decides. A needle-design area is used even when its state is
            // not a design state; designState then stays null and the call fails below, without
            // trying the other areas.
            IDesignStateData designState = null;

            if (rasterEchoProxy.DrawingNdArea != null)
            {
                designState = rasterEchoProxy.DrawingNdArea.CurrentActiveState as IDesignStateData;
            }
            else if (rasterEchoProxy.DrawingCdArea != null)
            {
                designState = rasterEchoProxy.DrawingCdArea.CurrentActiveState as IDesignStateData;
            }
            else if (rasterEchoProxy.DrawingNdBarArea != null)
            {
                designState = rasterEchoProxy.DrawingNdBarArea.CurrentActiveState as IDesignStateData;
            }

            if (designState == null)
            {
                GC.KeepAlive(this);
                return HitPointApplyResult.InternError;
            }

            // Debug.Assert only fires in debug builds. The missing finishing state is then
            // created, so the overlay write goes on in every build.
            if (designState.FinishingState == null)
            {
                PhxDebug.Assert(false, "FinishingState cannot be nullptr");
                designState.CreateFinishingState();
            }

            // The overlay multi-copy writes without first removing protected hit points, unlike
            // the plain overlay echo below.
            if (rasterEchoProxy.DrawingNdArea != null && rasterEchoProxy.DrawingNdArea is IDrawing2MultiCopy)
            {
                GC.KeepAlive(this);
                return ApplyMultiCopy_Overlay(echoProxy, insertExtensionMode, isGsDrawingWithSelectionActive);
            }

            RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);

            return ApplyEchoInformation_Overlay(echoProxy, insertExtensionMode, isGsDrawingWithSelectionActive);
        }

        /// <summary>
        /// Builds a new pattern element in the source state's project and writes the echo into it.
        /// The needle-design area gives the width and height of the hit-point bounding rectangle,
        /// so a 12 by 5 rectangle gives 12 needles and 5 rows. The color-design area gives the
        /// state's needle count by its bounding height, and the needle-bar area its bounding width
        /// by the state's row count. Returns null for a null proxy, when no project is found, or
        /// when the collection creates no element. Only the offset field is set here.
        /// </summary>
        public virtual PatternElements.IPatternElementData CreatePatternElementFromEcho(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, int horizontalStateOffset)
        {
            if (echoProxy == null)
            {
                return null;
            }

            PhxPC.Data.PatternData.KnittingElements.IPatternElementData targetPatternElement = null;

            this.horizontalStateOffset = horizontalStateOffset;

            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;

            PhxPC.Data.PatternData.PatternProject.IPatternProjectData targetProject = null;
            PatternState.IStateDataBase sourceState = null;

            targetPatternElement = null;
            int height = 0;
            int width = 0;

            // Areas are tried in this order, and only the first present one sets the source state
            // and size.
            if (rasterEchoProxy.DrawingNdArea != null)
            {
                sourceState = rasterEchoProxy.DrawingNdArea.CurrentActiveState;
                width = rasterEchoProxy.DrawingNdArea.HitPointsBoundingRectangle.Width;
                height = rasterEchoProxy.DrawingNdArea.HitPointsBoundingRectangle.Height;
            }
            else if (rasterEchoProxy.DrawingCdArea != null)
            {
                sourceState = rasterEchoProxy.DrawingCdArea.CurrentActiveState;
                width = sourceState.NrOfNeedles;
                height = rasterEchoProxy.DrawingCdArea.BoundingHeight;
            }
            else if (rasterEchoProxy.DrawingNdBarArea != null)
            {
                sourceState = rasterEchoProxy.DrawingNdBarArea.CurrentActiveState;

                width = rasterEchoProxy.DrawingNdBarArea.BoundingWidth;
                height = sourceState.NrOfRows;
            }
            // The project is looked up through the state's owner: a single pattern state, then a
            // pattern element state, then a module state. With no area, sourceState is null, every
            // cast gives null and the method returns null.
            if (targetProject == null)
            { 
                ISinglePatternStateDataBase singlePatternState = sourceState as ISinglePatternStateDataBase;
                if (singlePatternState != null)
                {
                    targetProject = singlePatternState.PatternProject;
                }
                if (targetProject == null)
                {
                    IPatternElementStateData patternElementState = sourceState as IPatternElementStateData;
                    if (patternElementState != null)
                    {
                        targetProject = patternElementState.PatternElement.PatternProject;
                    }
                    if (targetProject == null)
                    {
                        IModuleStateData moduleState = sourceState as IModuleStateData;
                        if (moduleState != null)
                        {
                            targetProject = moduleState.Module.PatternProject;
                        }
                    }
                }
            }

            if (targetProject != null)
            {
                // The element is created by the project's own pattern element collection.
                targetPatternElement = targetProject.PatternElementCollection.CreatePatternElement();
            }

            if (targetPatternElement != null)
            {
                // Allocates the element's needle and row grid from the size worked out above.
                targetPatternElement.CreatePatternElement(width, height);
                
                // Both needle actions default to dont-care before the echo is written (the fade-out
                // transparency of empty needles is another version's).
                // other version: targetPatternElement.StateData.DefaultNeedleData.DefaultTransparencyValue = NeedleTransparency.FadingOut; (no such transparency here; the default needle data keeps its own value)
                targetPatternElement.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.DontCare; // other version: Set
                targetPatternElement.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.DontCare; // other version: Set

                // The echo goes through the same native insert write as the other paths, after the
                // defaults above are in place.
                ApplyEchoInformationToPatternElement(targetPatternElement, echoProxy, insertExtensionMode);

                // The fixed name together with the Drawing source mark the element as one built
                // from a drawing echo.
                targetPatternElement.MetaData.Name = "_DrawingEcho_";
                // other version: targetPatternElement.MetaData.SourceStateKind = PatternState.StateKind.DrawingOrEcho; (no such kind here)
                targetPatternElement.MetaData.Source = PatternElements.PatternElementSource.Drawing; // other version: System (the element is the drawing's echo)
                                
                GC.KeepAlive(this);

                return targetPatternElement;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the column cycle keys of the state so that each key covers one unbroken run of
        /// columns, from the first column where it appears to the last. The first pass builds one
        /// span per key. The second clears and refills the cycle list of every column between the
        /// lowest span start and the highest span end. Returns true when some key had a gap, which
        /// the rebuild then fills. Example: a key on columns 3, 4 and 6 gives start 3 and count 4,
        /// reports the gap and ends up on columns 3 to 6.
        /// </summary>
        public virtual bool UpdateColumnCycles(PatternState.IStateDataBase targetState)
        {
            int spanEndEnd;
            Dictionary<PhxPC.Data.Key16, PhxPC.Data.PhxSpan<int>> spanDict = new Dictionary<Key16, PhxSpan<int>>();
            PatternState.IColumnData column;
            int columnCount, cyclesIndex;

            PatternState.IControlDataColumnCyclesRw cycles;
            Key16 cyclesKey;
            Key16[] keys;
            PatternState.IColumnData nextColumn;
            bool isErrorInCycles = false;


            // The first pass expects the columns in ascending ColumnIndex order, since each later
            // hit can only lengthen a span.
            for (columnCount = 0; columnCount < targetState.Columns.Count; columnCount++)
            {
                nextColumn = targetState.Columns[columnCount];

                // Get all Cycles of Column
                keys = nextColumn.GetOrDefault<PatternState.IControlDataColumnCycles>(PatternState.ControlDataKind.ColumnCycles).Keys;

                for (cyclesIndex = 0; cyclesIndex < keys.Length; cyclesIndex++)
                {

                    cyclesKey = keys[cyclesIndex];

                    PhxSpan<int> span = new PhxSpan<int>();

                    // Known key: the span is lengthened to reach this column.
                    if (spanDict.TryGetValue(cyclesKey, out span))
                    {
                        int differenz = 1 - span.Start;
                        // Length from the span start through this column: start 3 and column 6
                        // give 6 + (1 - 3) = 4.
                        int currentCount = nextColumn.ColumnIndex + differenz;

                        // A growth of more than one column means the key was missing from the
                        // columns between. Count 2 growing to 4 skips column 5 and sets the error
                        // flag.
                        if (currentCount - span.Count > 1)
                        {
                            isErrorInCycles = true;
                        }

                        span.Count = currentCount;
                        spanDict[cyclesKey] = span;
                    }
                    else
                    {
                        // First sighting opens a span of one column at this column.
                        PhxSpan<int> spanNewElement = new PhxSpan<int>(nextColumn.ColumnIndex, 1);
                        spanDict[cyclesKey] = spanNewElement;
                    }
                }
            }
            // With an empty dictionary these stay at their extremes, the refill loop below does
            // not run and the method returns false.
            int lowestStartIndex = Int32.MaxValue;
            int heigthestEndIndex = Int32.MinValue;

            foreach (KeyValuePair<Key16, PhxSpan<int>> loop in spanDict)
            {
                lowestStartIndex = (lowestStartIndex < loop.Value.Start == true ? lowestStartIndex : loop.Value.Start);
                // Last column index covered by the span: start 3 and count 4 give 6.
                spanEndEnd = loop.Value.Start - 1 + loop.Value.Count;
                heigthestEndIndex = (heigthestEndIndex > spanEndEnd == true ? heigthestEndIndex : spanEndEnd);
            }
            // The refill indexes Columns by the ColumnIndex values gathered above, so list
            // position and ColumnIndex must agree over this range.
            for (columnCount = lowestStartIndex; columnCount <= heigthestEndIndex; columnCount++)
            {
                column = targetState.Columns[columnCount];
                // Clear vorhandene Liste
                cycles = column.GetOrDefault<PatternState.IControlDataColumnCycles>(PatternState.ControlDataKind.ColumnCycles).GetWriteable();
                // The list is emptied first, so a key is kept on a column only if its span covers
                // that column.
                cycles.Clear();

                // fülle neue Liste
                foreach (KeyValuePair<Key16, PhxSpan<int>> loop in spanDict)
                {
                    // A key is added when start <= column index < start + count.
                    if (loop.Value.Start <= column.ColumnIndex)
                    {
                        if (loop.Value.Count + loop.Value.Start > column.ColumnIndex)
                        {
                            cyclesKey = loop.Key;
                            cycles.Add(cyclesKey);
                        }
                    }
                } 

                // The rebuilt list is written back. Columns outside the range keep their lists.
                column.Set(PatternState.ControlDataKind.ColumnCycles, cycles);
            }
            return isErrorInCycles;
        }

        /// <summary>
        /// Deletes the hit needle columns from a Technic, KnittingElement or PatternElement
        /// state. A design filter state is passed on to ApplyDelete_DesignFilterState, and the
        /// remaining kinds are refused. State kinds not named in the switch fall through to the
        /// delete as well.
        /// </summary>
        HitPointApplyResult ApplyDelete_Kw(IDrawing2DeleteNeedles drawingDeleteNeedles)
        {
            // A missing drawing or active state returns InternError without changing anything.
            if (drawingDeleteNeedles != null && drawingDeleteNeedles.CurrentActiveState != null)
            {
                PatternState.IStateDataBase stateData = drawingDeleteNeedles.CurrentActiveState;

                int needlesCount;
                int lastNeedle;
                int firstNeedle;
                int currentNeedle;
                int currentIndex;

                PhxPC.Data.Filters.IStateFilter filterData = drawingDeleteNeedles.CurrentFilter;

                // Color and module arrangements are refused and design filter states go to their
                // own delete. A Technic state is flagged as changed by the user before the common
                // delete below.
                switch (stateData.StateKind)
                {
                    // other version: case PatternState.StateKind.Drawing, KnittingSequenceProcessingInfo, KeProcessingInfo (no such kinds here)
                    case PatternState.StateKind.ColorArrangement:
                    case PatternState.StateKind.ModuleArrangement:
                        {
                            GC.KeepAlive(this);
                            return HitPointApplyResult.InternError;
                        }
                    case PatternState.StateKind.Technic:
                        {
                            ((ITechnicStateData)stateData).IsModifiedByUser = true;
                            break;
                        }
                    case PatternState.StateKind.KnittingElement: // other version: Module (the kind of IModuleStateData)
                    // other version: case PatternState.StateKind.DrawingOrEcho: (no such kind here)
                    case PatternState.StateKind.PatternElement:
                        {
                            break;
                        }
                    case PatternState.StateKind.DesignFilter:
                        {
                            GC.KeepAlive(this);
                            return ApplyDelete_DesignFilterState(drawingDeleteNeedles);
                        }
                }

                // A filter whose column count differs from the state's maps each echo column
                // through the filter to its state column. With no filter, or a filter of the same
                // width, the range path in the else branch runs.
                if ((filterData != null) && (filterData.NrOfColumns != stateData.NrOfNeedles))
                {
                    // Es muss ein Filter zugeordnet sein, aber dieser ist nicht 1:1 zur Köperzeichnung,
                    // sondern dieses Filter zeigt auch die rechte Spur bzw. linke Spur an.
                    // deshalb muss hier immer die Anzahl von Spalten im Ecco und die Anzahl von Spalten im Filter verglichen werden
                    Int32Rect dataSize = drawingDeleteNeedles.HitPointsBoundingRectangle;

                    // Index von der 1. Spalte vom Ecco
                    firstNeedle = dataSize.X - drawingDeleteNeedles.HorizontalStateOffset;

                    // Index von der letzten Spalte vom Ecco
                    lastNeedle = dataSize.Width + firstNeedle - 1;

                    // Anzahl Spalten im State
                    needlesCount = stateData.NrOfNeedles;

                    // Für das Löschen muss die Anzahl aller selektierten Spalten ermittelt werden, damit letzte Spalte = Temprechts nicht verloren geht
                    currentIndex = 0;

                    // Jetzt von Ecco rechts bis Ecco links (Richtung dekrement Pointer) prüfen
                    currentNeedle = lastNeedle;

                    // The echo is walked from its right end to its left end, removing at most one
                    // state column per step.
                    while (currentNeedle >= firstNeedle)
                    {
                        int stateColumnIndex = filterData.GetColumnIndexOfState(currentNeedle);
                        // Counts the echo columns visited so far.
                        currentIndex++;

                        // Wenn es die Spalte Letzte Spur Temp [rechts] ist, diese nicht löschen.
                        if (currentIndex < needlesCount)
                        {
                            // Only the first needlesCount - 1 visited columns are removed. With a
                            // 4-needle state and a 6-column echo, the three rightmost echo columns
                            // go and the other three are skipped, so the state keeps at least one
                            // column.
                            stateData.RemoveNeedles(stateColumnIndex, 1, true);
                        }

                        currentNeedle--;
                    }
                }
                else
                {
                    // Filter ist zugeordnet und hat korrekte Anzahl von Spalten = 1:1 zu State
                    Int32Rect dataSize = drawingDeleteNeedles.HitPointsBoundingRectangle;
                    // Start column in state coordinates: X 10 with offset 2 gives 8.
                    firstNeedle = dataSize.X - drawingDeleteNeedles.HorizontalStateOffset;
                    // From here on lastNeedle is a column count, not an index; RemoveNeedles below
                    // takes the start and this count.
                    lastNeedle = +dataSize.Width;

                    // Prüfen, ob firstNeedle in der rechten Randschlaufe liegt
                    // - die linke Randschlaufe wird nicht berücksichtigt
                    if (firstNeedle < 0)
                    {
                        // Echo starting left of the state: the count shrinks by the overhang and
                        // the start moves to 0. Start -2 with count 5 gives start 0 and count 3.
                        lastNeedle += firstNeedle;
                        firstNeedle = 0;
                    }

                    // Rechte Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                    IColumnData rightMarginLoop_Col = stateData.GetColumnByIndex(firstNeedle);
                    // A null column lookup means no widening on this side.
                    if (rightMarginLoop_Col != null)
                    {
                        
                        Nullable<KwLayer> kwLayer = rightMarginLoop_Col.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                        // A first column in layer L0 pulls its left neighbour into the
                        // deletion. The count grows by one so that the right end stays where it
                        // was.
                        if (kwLayer.HasValue && kwLayer == KwLayer.L0 && firstNeedle > 0)
                        {
                            firstNeedle -= 1;
                            lastNeedle += 1;
                            
                        }
                    }

                    // linke Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                    IColumnData leftMarginLoop_Col = stateData.GetColumnByIndex(lastNeedle + firstNeedle - 1);
                    // The column tested for the L1 layer is the last one of the range, at start +
                    // count - 1.
                    if (leftMarginLoop_Col != null)
                    {

                        Nullable<KwLayer> kwLayer = leftMarginLoop_Col.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                        // An L1 last column pulls its right neighbour in, but only when that
                        // neighbour lies inside the state.
                        if (kwLayer.HasValue && kwLayer == KwLayer.L1 && (lastNeedle + firstNeedle) < stateData.NrOfNeedles)
                        {
                            lastNeedle += 1;  // =5+1=6; d.h Spalten 2..7 o. beruecksichtigung der GruppenAnfangs/-EndeMarke

                        }
                    }

                    //Wenn der letzte Index der letzte Index im gesamten Datenraum oder außerhalb des Datenraums ist, versuche eine Position weiter links zu gehen.
                    if (stateData.NrOfNeedles <= (lastNeedle + firstNeedle))
                    {                        
                        // A range reaching or passing the right end is cut to end on the last
                        // state column: 10 needles, start 6 and count 6 give count 4.
                        lastNeedle = stateData.NrOfNeedles - firstNeedle;
                    }
                    // A range that starts at 0 and covers the whole state is cut by two: 10
                    // needles and count 10 give count 8, so columns 8 and 9 stay.
                    if (firstNeedle == 0)
                    {
                        if (lastNeedle >= stateData.NrOfNeedles)
                        {
                            lastNeedle = stateData.NrOfNeedles - 2;                         
                        }
                    }
                    // The removal runs only when the count is below the state's needle count.
                    if (lastNeedle < stateData.NrOfNeedles)
                    {
                        stateData.RemoveNeedles(firstNeedle, lastNeedle, true);
                    }

                }

                // Runs after the column removal in both branches, so the jacquards are checked
                // against the new column layout.
                UpdateAllNetAndStripeTwillJacquards(stateData);

                GC.KeepAlive(this);

                // Applied is returned even when the guard above skipped the removal.
                return HitPointApplyResult.Applied;
            }

            GC.KeepAlive(this);

            return HitPointApplyResult.InternError;
        }

        // Loeschen der korrespondierenden Needle im Federstab-State und im korrespondierenden Filtersate, falls im Filter sichtbar

        HitPointApplyResult ApplyDelete_DesignFilterState(IDrawing2DeleteNeedles drawingDeleteNeedles)
        {
            // Deletes hit columns of a design filter state and the matching columns of its parent
            // design state. For the kind All the filter columns match the parent one to one, so
            // one range is removed from both. Other kinds map filter columns to parent columns by
            // uid and recompute the parent range from the two resolved columns. Both paths widen
            // the parent range for margin-loop layers and clamp it as the needle delete does. The
            // parent's jacquards are refreshed after every successful delete, the filter's only on
            // the mapped path.
            int firstNeedle;
            int lastNeedle;

            PatternState.IDesignStateData parentDesignState;
            PatternState.IDesignFilterStateData filterStateData;
            int lastCol, column, count;

            PatternState.IColumnData set_firstColumn = null, set_lastColumn = null;
            UInt16[] filterStateColumns = null;

            // Only a design filter state is handled; anything else returns InternError.
            if (drawingDeleteNeedles != null &&
                drawingDeleteNeedles.CurrentActiveState != null &&
                drawingDeleteNeedles.CurrentActiveState.StateKind == PatternState.StateKind.DesignFilter)
            {
                filterStateData = (IDesignFilterStateData)drawingDeleteNeedles.CurrentActiveState;
                // The parent design state holds the columns the filter shows. The kind read next
                // has its flag bits 8 and 16 cleared, so that the comparison with All below
                // ignores them.
                parentDesignState = filterStateData.DesignState;

                // Bits entfernen
                DesignFilterStateKind kind = filterStateData.DesignFilterStateKind & (DesignFilterStateKind)0xFFF7 & (DesignFilterStateKind)0xFFEF;

                if (false /* (((ushort)(kind) & (ushort)PhxPC.Data.PatternData.State.DesignFilterStateKind.KwSideLeft) != 0)
                    || (((ushort)(kind) & (ushort)PhxPC.Data.PatternData.State.DesignFilterStateKind.KwSideRight) != 0): other version, no such kinds here */)
                { 
                    GC.KeepAlive(this);
                    return HitPointApplyResult.InternError;
                }

                // Index von der 1. Spalte des zu löschenden Bereichs
                Int32Rect dataSize = drawingDeleteNeedles.HitPointsBoundingRectangle;
                // Start column in filter coordinates. lastNeedle holds the column count from here
                // on, as in the needle delete.
                firstNeedle = dataSize.X - drawingDeleteNeedles.HorizontalStateOffset;

                // Anzahl Spalten des zu löschenden Bereichs
                lastNeedle = dataSize.Width;

                // Overhang left of the state is cut off: start -2 with count 5 becomes start 0 and
                // count 3.
                if (firstNeedle < 0)
                {
                    lastNeedle += firstNeedle;
                    firstNeedle = 0;
                }

                // Temprechts-Bereich einbeziehen
                if (parentDesignState.NrOfNeedles <= lastNeedle)
                {
                    // An echo at least as wide as the parent moves its start right by one and
                    // drops one column: 8 parent needles, start 0 and count 8 give start 1 and
                    // count 7.
                    firstNeedle++;
                    lastNeedle--;
                }

                // The kind All (no filter) maps filter columns 1:1 onto parent columns, so the same
                // index range is removed from both states. Every other kind maps each filter column
                // to a parent column uid through the SourceNeedle data of filter row 0.
                bool isSimpleFilterKind = kind == DesignFilterStateKind.All           //HorMirror normal (other version: None)
                    || false /* kind == DesignFilterStateKind.Primitive */            //HorMirror, FilterPfeil (other version)
                    || false /* kind == DesignFilterStateKind.Ribbed */;              //HorMirror, jeder 2. N-Stab ist N-Gasse (other version)

                // Mapped path, taken for every kind other than All.
                if (filterStateData != null && !isSimpleFilterKind)
                { // Zwei Zeilen !!!!! für Design Filter löschen

                    // lastCol is the column count inside the filter.
                    lastCol = lastNeedle;

                    // Index von der 1. Spalte des zu löschenden Bereichs im Filter-State
                    if (filterStateData.NrOfNeedles <= firstNeedle)
                    {
                        // A start at or beyond the filter's last column leaves nothing to map.
                        GC.KeepAlive(this);
                        return HitPointApplyResult.InternError;
                    }

                    IRowData row = filterStateData.Rows[0];
                    filterStateColumns = null;
                    IDangerousTryGetInternalNeedleDataBuffer<UInt16> sourceNeedles = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle);
                    // The SourceNeedle buffer of row 0 holds, for each filter column, the uid of the
                    // parent column it shows. The parent columns are resolved before the filter
                    // deletion changes the indexing.
                    sourceNeedles.TryGetInternalBuffer(out filterStateColumns);

                    // A null result from either uid lookup skips the parent removal below.
                    set_firstColumn = parentDesignState.GetColumnByUid(filterStateColumns[firstNeedle]);
                    set_lastColumn = parentDesignState.GetColumnByUid(filterStateColumns[lastCol + firstNeedle - 1]);

                    // The filter range is cut at the filter's right end, as in the needle delete.
                    if (filterStateData.NrOfNeedles <= (lastCol + firstNeedle))
                    {
                        lastCol = filterStateData.NrOfNeedles - firstNeedle;
                    }

                    // A filter range from 0 that would take every filter column keeps one: 6
                    // filter columns give count 5.
                    if (firstNeedle == 0)
                    {
                        if (lastCol >= filterStateData.NrOfNeedles)
                        {
                            lastCol = filterStateData.NrOfNeedles - 1;
                        }
                    }

                    // The filter removal runs when the start is past 0 or the count is below the
                    // parent's needle count.
                    if (firstNeedle > 0 || lastCol < parentDesignState.NrOfNeedles)
                    {
                        filterStateData.RemoveNeedles(firstNeedle, lastCol, true);
                    }

                    // Korrespondierende Loeschung im Federstab-State, falls im Filter sichtbar
                    if (set_firstColumn != null && set_lastColumn != null)
                    {

                        // The parent range is rebuilt from the two resolved columns: start at the
                        // first one's index, count = last - first + 1. Indices 4 and 9 give start
                        // 4 and count 6.
                        column = set_firstColumn.ColumnIndex;

                        count = 1 - column;
                        uint temp_rightLoopColumn = (uint)set_lastColumn.ColumnIndex + (uint)count;
                        int rightLoopColumn = (int)temp_rightLoopColumn;

                        int leftLoopColumn = set_firstColumn.ColumnIndex;

                        // linke Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                        Nullable<KwLayer> kwLayer = set_firstColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

                        // An L0 first column pulls its left neighbour in and lengthens the count
                        // by one, so the right end stays put.
                        if (kwLayer.HasValue && kwLayer == KwLayer.L0 && leftLoopColumn > 0)
                        {
                            leftLoopColumn -= 1;
                            rightLoopColumn += 1;
                        }
                        // rechte Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                        Nullable<KwLayer> kwLayer1 = set_lastColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;

                        // An L1 last column adds its right neighbour while start + count is still
                        // inside the parent.
                        if (kwLayer1.HasValue &&
                            kwLayer1 == KwLayer.L1 &&
                            leftLoopColumn + rightLoopColumn < parentDesignState.NrOfNeedles)
                        {
                            rightLoopColumn += 1;  // =5+1=6; d.h Spalten 2..7 o. beruecksichtigung der GruppenAnfangs/-EndeMarke
                        }

                        // Same right-end and whole-state cuts as the needle delete: with 10 parent
                        // needles, start 0 and count 10 become count 8.
                        if (parentDesignState.NrOfNeedles <= (leftLoopColumn + rightLoopColumn))
                        {
                            rightLoopColumn = parentDesignState.NrOfNeedles - leftLoopColumn;
                        }

                        if (leftLoopColumn == 0)
                        {
                            if (rightLoopColumn >= parentDesignState.NrOfNeedles)
                            {
                                rightLoopColumn = parentDesignState.NrOfNeedles - 2;
                            }
                        }

                        if (leftLoopColumn > 0 || rightLoopColumn < parentDesignState.NrOfNeedles)
                        {
                            parentDesignState.RemoveNeedles(leftLoopColumn, rightLoopColumn, true);
                        }
                    }

                    // Only the filter's jacquards are refreshed here; the parent's follow after
                    // both branches.
                    UpdateAllNetAndStripeTwillJacquards(filterStateData);
                }
                else
                { // Eine Zeile !!!!! für Design Filter löschen
                    // Kind All: filter and parent share column indices, so the widening is decided
                    // on the parent's own columns.
                    set_firstColumn = parentDesignState.GetColumnByIndex(firstNeedle);
                    if (set_firstColumn != null)
                    {
                        // linke Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                        Nullable<KwLayer> kwLayer = set_firstColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                        if (kwLayer.HasValue && kwLayer == KwLayer.L0 && firstNeedle > 0)
                        {
                            firstNeedle -= 1;
                            lastNeedle += 1;
                        }
                    }

                    // Last column of the range, at start + count - 1, tested for the L1 layer.
                    set_lastColumn = parentDesignState.GetColumnByIndex(lastNeedle + firstNeedle - 1);
                    if (set_lastColumn != null)
                    {
                        // rechte Randschlaufe muss evtl. darin aufgenommen werden - siehe lastNeedle
                        Nullable<KwLayer> kwLayer1 = set_lastColumn.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).KnittingLayer;
                        if (kwLayer1.HasValue && kwLayer1 == KwLayer.L1 && (lastNeedle + firstNeedle) < parentDesignState.NrOfNeedles)
                        {
                            lastNeedle += 1;
                        }
                    }

                    // Right-end cut: a start + count at or past the needle count ends the range on
                    // the last parent column.
                    if (parentDesignState.NrOfNeedles <= (lastNeedle + firstNeedle))
                    {
                        lastNeedle = parentDesignState.NrOfNeedles - firstNeedle;
                    }

                    // Whole-state cut: a range from 0 covering every parent column keeps two.
                    if (firstNeedle == 0)
                    {
                        if (lastNeedle >= parentDesignState.NrOfNeedles)
                        {
                            lastNeedle = parentDesignState.NrOfNeedles - 2;
                        }
                    }

                    if (firstNeedle > 0 || lastNeedle < parentDesignState.NrOfNeedles)
                    {
                        // The same start and count are removed from the parent and then from the
                        // filter, which keeps the two aligned.
                        parentDesignState.RemoveNeedles(firstNeedle, lastNeedle, true);

                        if (filterStateData != null)
                        {
                            filterStateData.RemoveNeedles(firstNeedle, lastNeedle, true);
                        }
                    }
                }

                // The parent's jacquards are refreshed after either branch.
                UpdateAllNetAndStripeTwillJacquards(parentDesignState);
                
                GC.KeepAlive(this);

                // Applied is returned even if a clamp skipped a removal.
                return HitPointApplyResult.Applied;
            }

            GC.KeepAlive(this);

            return HitPointApplyResult.InternError;
        }

        #region Apply steps of the engine
        // The raster echo engine writes an echo into the states: the hit points that the echo's
        // insert information holds go into the state the echo was calculated for (or into the
        // overlay, or into a new pattern element), after the protected areas and the outside-form
        // rows and columns are taken from them. Only the needle delete is this file's own
        // (ApplyDelete_Kw).

        HitPointApplyResult ApplyDelete(IDrawing2DeleteNeedles drawingDeleteNeedles)
        {
            // Needle deletion has one implementation; the state-kind switch is in ApplyDelete_Kw.
            return ApplyDelete_Kw(drawingDeleteNeedles);
        }

        /// <summary>
        /// Native deletion of the rows hit in the drawing's hit-point matrix. The result is Applied
        /// whatever the native call finds.
        /// </summary>
        unsafe HitPointApplyResult ApplyDelete(IDrawing2DeleteRows drawingDeleteRows)
        {
            NativeModule.DeleteHitRows((CHitPointMatrix*)drawingDeleteRows.CloudOfPoints.GetHitPoints());

            GC.KeepAlive(this);
            return HitPointApplyResult.Applied;
        }

        /// <summary>
        /// Row insertion goes to the shared native write of the insert information, using the
        /// offset and racking fields.
        /// </summary>
        unsafe HitPointApplyResult ApplyInsert(IDrawing2InsertRows drawingInsertRows, CInsertInformation* insertInformation)
        {
            return ApplyInsertInformation(insertInformation);
        }

        /// <summary>
        /// Needle insertion takes the same native write as row insertion.
        /// </summary>
        unsafe HitPointApplyResult ApplyInsert(IDrawing2InsertNeedles drawingInsertNeedles, CInsertInformation* insertInformation)
        {
            return ApplyInsertInformation(insertInformation);
        }

        /// <summary>
        /// A move also takes the same native write.
        /// </summary>
        unsafe HitPointApplyResult ApplyMove(IDrawing2Move drawingMove, CInsertInformation* insertInformation)
        {
            return ApplyInsertInformation(insertInformation);
        }

        /// <summary>
        /// Plain echo: the insert information is read from the proxy at write time.
        /// </summary>
        unsafe HitPointApplyResult ApplyEchoInformation(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, IReadOnlyCollection<PatternState.IRowData> protectedRowsOfStart, bool isGsDrawingWithSelectionActive)
        {
            return ApplyInsertInformation((CInsertInformation*)echoProxy.GetInsertInformation());
        }

        /// <summary>
        /// The overlay echo reaches the same native write as the plain echo.
        /// </summary>
        unsafe HitPointApplyResult ApplyEchoInformation_Overlay(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isGsDrawingWithSelectionActive)
        {
            return ApplyInsertInformation((CInsertInformation*)echoProxy.GetInsertInformation());
        }

        /// <summary>
        /// The overlay multi-copy also ends in the shared native write.
        /// </summary>
        unsafe HitPointApplyResult ApplyMultiCopy_Overlay(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, bool isGsDrawingWithSelectionActive)
        {
            return ApplyInsertInformation((CInsertInformation*)echoProxy.GetInsertInformation());
        }

        /// <summary>
        /// Writes the proxy's insert information through the shared native write after the caller
        /// has set up the new element.
        /// </summary>
        unsafe void ApplyEchoInformationToPatternElement(PatternElements.IPatternElementData targetPatternElement, IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode)
        {
            ApplyInsertInformation((CInsertInformation*)echoProxy.GetInsertInformation());
        }

        /// <summary>
        /// Native removal of protected hit points from the proxy's insert information, done before
        /// the write on the paths that call it.
        /// </summary>
        unsafe void RemoveProtectedAreasFromCloudOfHitpoints(IRasterImageEchoProxy echoProxy)
        {
            NativeModule.RemoveProtectedHitPoints((CInsertInformation*)echoProxy.GetInsertInformation());
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Hands the chosen rows and the per-column track flags (null without a filter) to
        /// NativeModule.SetOutsideForm with the insert information. Multi-copy calls it before
        /// removing protected areas and writing.
        /// </summary>
        unsafe void SetOutsideForm(CInsertInformation* insertInformation, List<PatternState.IRowData> rows, bool[] columnTrackInfo)
        {
            NativeModule.SetOutsideForm(insertInformation, rows, columnTrackInfo);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The engine writes the hit points of the insert information with the offset and racking
        /// display of the current apply.
        /// </summary>
        unsafe HitPointApplyResult ApplyInsertInformation(CInsertInformation* insertInformation)
        {
            // Reads the offset and racking from the fields, so an entry method that stores them
            // must run first on this instance.
            NativeModule.ApplyInsertInformation(insertInformation, horizontalStateOffset, isShowRacking);

            GC.KeepAlive(this);
            return HitPointApplyResult.Applied;
        }

        #endregion

        #region Multicopy
        /// <summary>
        /// Multi-copy is refused for Technic. KnittingElement, ColorArrangement and
        /// ModuleArrangement are applied and then validated. Any state kind not listed in the
        /// switch is applied without validation, just like PatternElement.
        /// </summary>
        unsafe HitPointApplyResult ApplyMultiCopy(IRasterImageEchoProxy echoProxy, InsertExtensionMode insertExtensionMode, IReadOnlyCollection<PatternState.IRowData> protectedRowsOfStart, bool isGsDrawingWithSelectionActive)
        {
            RasterImageEchoProxy rasterEchoProxy = (RasterImageEchoProxy)echoProxy;

            PatternState.IStateDataBase designState;

            IDrawing2MultiCopy drawingMulti = null;
            // Only the needle-design area is checked. Without a multi-copy drawing there, the
            // method ends with InternError.
            drawingMulti = rasterEchoProxy.DrawingNdArea as IDrawing2MultiCopy;

            List<PatternState.IRowData> rowList;
            PhxPC.Data.Filters.IStateFilter stateFilter;

            // A null insert-information pointer also leads to InternError.
            CInsertInformation* insertInformationPtr = (CInsertInformation*)rasterEchoProxy.GetInsertInformation();

            if (drawingMulti != null && insertInformationPtr != null && drawingMulti.CurrentActiveState != null)
            {
                designState = drawingMulti.CurrentActiveState;
                stateFilter = drawingMulti.CurrentFilter;

                bool finishFlag = false;

                // finishFlag marks the kinds that are checked after the write. Technic is refused
                // before anything is written.
                switch (designState.StateKind)
                {
                    // other version: case PatternState.StateKind.Drawing, KnittingSequenceProcessingInfo, KeProcessingInfo (no such kinds here)
                    case PatternState.StateKind.Technic:
                        {
                            GC.KeepAlive(this);

                            return HitPointApplyResult.InternError;
                        }
                    case PatternState.StateKind.KnittingElement: // other version: Module (the kind of IModuleStateData)
                    case PatternState.StateKind.ColorArrangement:
                    case PatternState.StateKind.ModuleArrangement:
                        {
                            finishFlag = true;
                            break;
                        }
                    // other version: case PatternState.StateKind.DrawingOrEcho: (no such kind here)
                    case PatternState.StateKind.PatternElement:
                        {
                            break;
                        }
                }

                bool[] columnTrackInfo = null;

                // Without a filter, every row of the state is used and no column flags are passed.
                if (stateFilter != null)
                {
                    columnTrackInfo = stateFilter.CompleteColumnFilterInfo;

                    bool[] rowTrackInfo = stateFilter.CompleteRowFilterInfo;

                    // Row flags are indexed by state row index, so the array must hold at least
                    // NrOfRows entries.
                    if (rowTrackInfo != null)
                    {

                        rowList = new List<PatternState.IRowData>();

                        for (int i = 0; i < designState.NrOfRows; i++)
                        {
                            // Rows with a set flag are collected in state order: flags true,
                            // false, true on three rows give rows 0 and 2.
                            if (rowTrackInfo[i])
                            {
                                rowList.Add(designState.GetRowByIndex(i));
                            }
                        }
                    }
                    else
                    {
                        // A filter that gives no row flags keeps every row.
                        rowList = designState.Rows.ToList();
                    }
                }
                else
                {
                    rowList = designState.Rows.ToList();
                }

                // Order matters: the outside form is set from the row list first, protected areas
                // are removed next, and only then is the echo written.
                SetOutsideForm(insertInformationPtr, rowList, columnTrackInfo);
                RemoveProtectedAreasFromCloudOfHitpoints(echoProxy);
                HitPointApplyResult returnValue = ApplyEchoInformation(echoProxy, insertExtensionMode, null, isGsDrawingWithSelectionActive);

                if (finishFlag)
                {
                   // The check runs only for users with the ProfiDesigner right, and after the
                   // write. A failure returns CorrectWrongKey with the echo already written and
                   // the offending needles selected by Check_KE_CA_MA_ForValidData.
                   if(PhxMisc.AccessSecurity.IsRightGranted(PhxMisc.SecurityRights.ProfiDesigner) && !Check_KE_CA_MA_ForValidData(designState))
                    {
                            GC.KeepAlive(this);
                            return HitPointApplyResult.CorrectWrongKey;
                    }

                }


                GC.KeepAlive(this);

                // Otherwise the result of the echo write is returned.
                return returnValue;
            }

            GC.KeepAlive(this);

            return HitPointApplyResult.InternError;
        }

        /// <summary>
        /// In RunningGauzeRibbed and ShadowRibbed modules, this removes every visual row that has
        /// no technical row. Design rows that are attribute, repeat or search rows are kept. Other
        /// state kinds and module types are left unchanged; those two module types are another
        /// version's, so here no row is removed.
        /// </summary>
        static void RemoveLonelyDesignRows(PatternState.IStateDataBase targetState)
        {
            // Only knitting element states go on.
            if (targetState.StateKind != PatternState.StateKind.KnittingElement) // other version: Module (the kind of IModuleStateData)
            {
                return;
            }
            PatternState.IRowData nextRow;
            if (!(false /* ((PatternState.IModuleStateData)targetState).Module.ModuleType == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.RunningGauzeRibbed
                        || (((PatternState.IModuleStateData)targetState).Module.ModuleType == Phx.Components.Data.PatternData.KnittingElements.ModuleTypes.ShadowRibbed): other version, no such module types here */))
            {
                return;
            }

            // Visual rows are numbered from 1 up to the visual row number of the state's last row.
            int lastVisualRow = targetState.LastRow.VisualRowNumber;
            List<PatternState.IRowData> visualRow;
            int count, visualCount;
            int countTechnical ;

            List<PatternState.IRowData> allNewLine_padListe = new List<PatternState.IRowData>();

            for (visualCount = 1; visualCount <= lastVisualRow; visualCount++)
            {
                visualRow = new List<PatternState.IRowData>();
                // All rows of one visual row, technical and design.
                visualRow.AddRange(targetState.GetRowsOfVisualRow(visualCount));
                countTechnical = 0;
                for (count = 0; count < visualRow.Count; count++)
                {
                    // Counts the technical rows of this visual row.
                    if (visualRow[count].IsTechnicalRow == true)

                        countTechnical++;
                }

                // visualRow ohne technische Zeile sind in padListe;
                if (countTechnical == 0)
                {
                    // Every row of a visual row without a technical row becomes a removal
                    // candidate.
                    allNewLine_padListe.AddRange(visualRow);
                }

            }

            // Walked backwards so that RemoveAt does not shift candidates not yet visited.
            for (count = (allNewLine_padListe.Count) -1; count >= 0; count--)
            {
                if (allNewLine_padListe[count].IsDesignRow == true)
                {
                    nextRow = allNewLine_padListe[count];

                    // Attribute, repeat and search design rows are taken off the list and so stay
                    // in the state.
                    if ((nextRow.IsAttributeRow() == true) ||
                        (nextRow.IsRepeatRow() == true )||
                        (nextRow.IsSearchRow() == true))
                    {
                        allNewLine_padListe.RemoveAt(count);
                    }
                    
                }
            }
            // Zeilen des TargetStats löschen
            if (allNewLine_padListe.Count > 0)
            {
                // The remaining candidates are removed in one call, and only when there is at
                // least one.
                targetState.RemoveRows(allNewLine_padListe);
            }
        }

        // Nadelaktionen vorne und hinten auf dont-care setzen
        static void SetDontCare(PatternState.IRowData row, int startIndex, int count)
        {
            // Sets both needle actions to DontCare on needles startIndex to startIndex + count -
            // 1: start 4 and count 3 cover 4, 5 and 6.
            int index, indexEnd;
            
            PatternState.INeedleDataNeedleActionRearRw needleActionRearInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionRear>(PatternState.NeedleDataKind.NeedleActionRear).GetWriteable();

            PatternState.INeedleDataNeedleActionFrontRw needleActionFrontInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionFront>(PatternState.NeedleDataKind.NeedleActionFront).GetWriteable();

            index = startIndex;
            indexEnd = startIndex + count;

            // The guard keeps the do-while from running once when count is zero or negative.
            if (startIndex < indexEnd)
            {
                do
                {
                    // Nadel rechts wird dont-care gesetzt
                    needleActionFrontInfo[index] = PatternState.NeedleActionId.DontCare; // other version: Set

                    // Nadel links wird dont-care gesetzt
                    needleActionRearInfo[index] = PatternState.NeedleActionId.DontCare; // other version: Set
                    
                    index++;

                } while (index < indexEnd);
            }

            // Both buffers are written back to the row even when the range was empty.
            row.Set(PatternState.NeedleDataKind.NeedleActionFront, needleActionFrontInfo);

            row.Set(PatternState.NeedleDataKind.NeedleActionRear, needleActionRearInfo);

            return;
        }

        
        /// <summary>
        /// Empties count needles from startIndex. The symbol at referenceColumnIndex decides the
        /// fill: a design needle (any symbol other than MaskeGroup) gives gaps (the symbol None; the
        /// gap needle actions are another version's), and a MaskeGroup
        /// needle gives a solid fill. Search, repeat and alternative excess width rows get
        /// MaskeGroup regardless.
        /// </summary>
        static void SetEmptyData_CA(PatternState.IRowData row, int startIndex, int count, int referenceColumnIndex)
        {
            int index, indexEnd, i;
            
            PatternState.INeedleDataNeedleActionFrontRw needleActionFrontInfo;
            PatternState.INeedleDataNeedleActionRearRw needleActionRearInfo;
            PatternState.INeedleDataSymbolIdRw symbolIdInfo;

            needleActionFrontInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionFront>(PatternState.NeedleDataKind.NeedleActionFront).GetWriteable();
            needleActionRearInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionRear>(PatternState.NeedleDataKind.NeedleActionRear).GetWriteable();
            symbolIdInfo = row.GetOrDefault<PatternState.INeedleDataSymbolId>(PatternState.NeedleDataKind.SymbolId).GetWriteable();

            // A reference column outside the row leaves the row unchanged; the bound is the length
            // of the front needle actions.
            if (referenceColumnIndex < 0 || referenceColumnIndex >= needleActionFrontInfo.Length)
            {
                return;
            }

            bool isDesignNeedle = false;

            // The symbol at the single reference needle decides the fill for the whole range.
            if (symbolIdInfo[referenceColumnIndex] != SymbolId.MaskeGroup)
            {
                isDesignNeedle = true;
            }
            // Search, repeat and alternative excess width rows skip this choice and take the
            // MaskeGroup fill below.
            if (!row.IsSearchRow() && !row.IsRepeatRow() && !row.IsAlternativeExcessWidthRow())
            {
                if (isDesignNeedle)
                {
                    //gap
                    for (i = startIndex; i < startIndex + count; i++)
                    {
                        // other version: needleActionFrontInfo[i] = NeedleActionId.Gap; needleActionRearInfo[i] = NeedleActionId.Gap; (no such action here)
                        symbolIdInfo[i] = SymbolId.None;
                    }
                }
                else
                {
                    //solid fill
                    for (i = startIndex; i < startIndex+ count; i++)
                    {
                        // Solid fill: both actions Not and symbol SolidFillSpace, the same values
                        // SetEmptyNeedleDataValuesInFullRow_CA puts in a whole row.
                        needleActionFrontInfo[i] = NeedleActionId.Not;
                        needleActionRearInfo[i] = NeedleActionId.Not;
                        symbolIdInfo[i] = SymbolId.SolidFillSpace;
                    }
                }
            }
            else
            {
                for (index = startIndex, indexEnd = startIndex + count; index < indexEnd; index++)
                {
                    needleActionFrontInfo[index] = NeedleActionId.Not;
                    needleActionRearInfo[index] =  NeedleActionId.Not;
                    symbolIdInfo[index] =  SymbolId.MaskeGroup;
                }
            }

            // Only the buffers that changed are written back; in the gap case only the symbols
            // change.
            if (needleActionFrontInfo.IsModified == true)
            {
                row.Set(PatternState.NeedleDataKind.NeedleActionFront, needleActionFrontInfo);
            }
            if (needleActionRearInfo.IsModified == true)
            {
                row.Set(PatternState.NeedleDataKind.NeedleActionRear, needleActionRearInfo);
            }
            if (symbolIdInfo.IsModified == true)
            {
                row.Set(PatternState.NeedleDataKind.SymbolId, symbolIdInfo);
            }
            return;
        }

        /// <summary>
        /// Returns true only for the listed table color types. Every other type, including any
        /// added later, counts as invalid; the listed ones are another version's, so here every
        /// type counts as invalid.
        /// </summary>
        static bool IsValidDrawingColor(Key16 colorKey)
        {

            switch (Phx.Components.Data.PatternData.Tables.ColorTableKeyExtension.GetTableColorType(colorKey))
            {
                // other version: case TableColorTypes.Primary, Secondary, Neutral, Machine, FixedManual,
                // Custom, FixedSystem, Help: return true; (no such types here)
            }
            return false;
        }

        /// <summary>
        /// Checks that every needle follows the rule that a nonzero symbol has both needle actions
        /// zero, and a zero symbol has both needle actions nonzero. Each needle that breaks the
        /// rule is marked as selected. Returns false if any needle broke it.
        /// </summary>
        static bool Check_KE_CA_MA_ForValidData(PatternState.IStateDataBase stateData)
        {
            int colIndex;
            PatternState.IRowData row;

            bool returnValue;

            int currRow;

            bool isEntryFinished;

            PatternState.INeedleDataSelectionRw selectionData;
            bool isValidData;

            PatternState.SymbolId[] symbolID = null;
            PatternState.NeedleActionId[] nadelAction1 = null;
            PatternState.NeedleActionId[] nadelAction2 = null;
            
            isValidData = true;

            // A null state counts as valid.
            if (stateData != null)
            {
                for (currRow = 0; currRow < stateData.NrOfRows; currRow++)
                {
                    row = stateData.GetRowByIndex(currRow);

                    // In module arrangements, attribute, repeat and search rows are not checked;
                    // other kinds check every row.
                    if ((stateData.StateKind == PatternState.StateKind.ModuleArrangement)
                            && ((row.IsAttributeRow() == true
                            || row.IsRepeatRow() == true
                            || row.IsSearchRow() == true)))
                    {
                        continue;
                    }

                    symbolID = null;
                    nadelAction1 = null;
                    nadelAction2 = null;

                    selectionData = row.GetOrDefault<PatternState.INeedleDataSelection>(PatternState.NeedleDataKind.Selection).GetWriteable();
                    // The selection array is edited in place between OpenDirectData and
                    // CloseDirectData.
                    PatternState.SelectionKind[] selectionKind = selectionData.OpenDirectData();

                    isEntryFinished = false;

                    // The internal buffers are read directly, and the loop below reads them up to
                    // the state's needle count.
                    row.GetOrDefault<PatternState.INeedleDataSymbolId>(PatternState.NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbolID);
                    row.GetOrDefault<PatternState.INeedleDataNeedleAction>(PatternState.NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out nadelAction1);
                    row.GetOrDefault<PatternState.INeedleDataNeedleAction>(PatternState.NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out nadelAction2);


                    for (colIndex = 0; colIndex < stateData.NrOfNeedles; colIndex++)
                    {
                        // Example: symbol 7 with rear action 0 and front action 2 fails, since a
                        // nonzero symbol needs both actions zero.
                        if ((ushort)symbolID[colIndex] != 0)
                        {
                            if ((byte)nadelAction1[colIndex] != 0 || (byte)nadelAction2[colIndex] != 0)
                            {
                                isValidData = false;
                                selectionKind[colIndex] = PatternState.SelectionKind.Selection;
                                isEntryFinished = true;
                            }
                        }
                        if ((ushort)symbolID[colIndex] == 0)
                        {
                            // Example: symbol 0 with front action 0 fails, since an empty symbol
                            // needs both actions nonzero. A failing needle is selected, and
                            // selections already set on other needles stay.
                            if ((byte)nadelAction1[colIndex] == 0 || (byte)nadelAction2[colIndex] == 0)
                            {
                                isValidData = false;
                                selectionKind[colIndex] = PatternState.SelectionKind.Selection;
                                isEntryFinished = true;
                            }
                        }
                    }
                    // Close is told whether any entry of this row was changed.
                    selectionData.CloseDirectData(isEntryFinished);

                    if (isEntryFinished == true)
                    {
                        // Only rows that got a new selection are written back.
                        row.Set(PatternState.NeedleDataKind.Selection, selectionData);
                    }
                } // for (currRow =0; currRow...
            }

            returnValue = isValidData;

            return returnValue;
        }

        /// <summary>
        /// The jacquard service is taken from the dependency-injection factory on each call and
        /// checks the whole given state.
        /// </summary>
        static void UpdateAllNetAndStripeTwillJacquards(PatternState.IStateDataBase targetState)
        {
            PhxDependencyInjectionFactory.GetInstance<Phx.Components.Business.ICreateDesignJacquard>().CheckAndUpdateAllNetAndStripeTwillJacquardsInState(targetState, true);
        }

        /// <summary>
        /// Resets every needle data kind of the row to the state's empty values. Border color,
        /// shape mark and transparency are reset only for Design states; range marks, which the
        /// other version's DrawingOrEcho state reset, are not reset here.
        /// </summary>
        static void SetEmptyNeedleDataValuesInFullRow(PatternState.IRowData row, PatternState.IStateDataBase targetState)
        {
            PatternState.INeedleDataColorIndexFrontRw colorIndexFrontInfo;
            PatternState.INeedleDataColorIndexRearRw colorIndexRearInfo;
            PatternState.INeedleDataNeedleActionFrontRw needleActionFrontInfo;
            PatternState.INeedleDataNeedleActionRearRw needleActionRearInfo;
            PatternState.INeedleDataSymbolIdRw symbolIdInfo;
            PatternState.INeedleDataKeKeyRw keKeyInfo;
            PatternState.INeedleDataKeOffsetXRw keOffsetXInfo;
            PatternState.INeedleDataKeOffsetYRw keOffsetYInfo;
            PatternState.INeedleDataJacquardKeyRw jacquardKeyInfo;
            PatternState.INeedleDataFormFlagsRw formFlags;
            PatternState.INeedleDataFormModuleKeyRw formKeyInfo;
            PatternState.INeedleDataStitchLengthIndexFrontRw stitchFrontInfo;
            PatternState.INeedleDataStitchLengthIndexRearRw stitchRearInfo;
            PatternState.INeedleDataStitchLengthSecondFrontRw stitchSecondFrontInfo;
            PatternState.INeedleDataStitchLengthSecondRearRw stitchSecondRearInfo;
            PatternState.INeedleDataSystemModificationFrontRw systemFrontInfo;
            PatternState.INeedleDataSystemModificationRearRw systemRearInfo;
            PatternState.INeedleDataFormMarkKeyRw needleDataShapeMarkStateInfo;
            PatternState.INeedleDataFormBorderColorKeyRw needleDataBorderColorStateInfo;
            PatternState.INeedleDataTransparencyRw needleDataTransparencyInfo;

            PatternState.INeedleDataRangeMarksRw needleDataRangeMarkInfo;

            Key16 tempValue;
            PatternState.NeedleRangeMark tempValue3;
            PatternState.NeedleTransparency tempValue7;

            int length;

            // Each needle data kind takes the same steps: take a writable copy, fill its full
            // length with the state's empty value for that kind, and set it back on the row.
            colorIndexFrontInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexFront>(PatternState.NeedleDataKind.ColorIndexFront).GetWriteable();
            colorIndexFrontInfo.Fill(0, colorIndexFrontInfo.Length, targetState.DefaultNeedleData.EmptyColorIndexFrontValue);
            row.Set(PatternState.NeedleDataKind.ColorIndexFront, colorIndexFrontInfo);

            colorIndexRearInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexRear>(PatternState.NeedleDataKind.ColorIndexRear).GetWriteable();
            colorIndexRearInfo.Fill(0, colorIndexRearInfo.Length, targetState.DefaultNeedleData.EmptyColorIndexRearValue);
            row.Set(PatternState.NeedleDataKind.ColorIndexRear, colorIndexRearInfo);

            needleActionFrontInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionFront>(PatternState.NeedleDataKind.NeedleActionFront).GetWriteable();
            length = needleActionFrontInfo.Length;
            needleActionFrontInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyNeedleActionFrontValue);
            row.Set(PatternState.NeedleDataKind.NeedleActionFront, needleActionFrontInfo);

            needleActionRearInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionRear>(PatternState.NeedleDataKind.NeedleActionRear).GetWriteable();
            length = needleActionRearInfo.Length;
            needleActionRearInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyNeedleActionRearValue);
            row.Set(PatternState.NeedleDataKind.NeedleActionRear, needleActionRearInfo);

            symbolIdInfo = row.GetOrDefault<PatternState.INeedleDataSymbolId>(PatternState.NeedleDataKind.SymbolId).GetWriteable();
            length = symbolIdInfo.Length;
            symbolIdInfo.Fill(0, length, targetState.DefaultNeedleData.EmptySymbolIdValue);
            row.Set(PatternState.NeedleDataKind.SymbolId, symbolIdInfo);

            keKeyInfo = row.GetOrDefault<PatternState.INeedleDataKeKey>(PatternState.NeedleDataKind.KeKey).GetWriteable();
            keKeyInfo.Fill(0, keKeyInfo.Length, targetState.DefaultNeedleData.EmptyKeKeyValue);
            row.Set(PatternState.NeedleDataKind.KeKey, keKeyInfo);

            keOffsetXInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetX>(PatternState.NeedleDataKind.KeOffsetX).GetWriteable();
            length = keOffsetXInfo.Length;
            keOffsetXInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyKeOffsetXValue);
            row.Set(PatternState.NeedleDataKind.KeOffsetX, keOffsetXInfo);

            keOffsetYInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetY>(PatternState.NeedleDataKind.KeOffsetY).GetWriteable();
            length = keOffsetYInfo.Length;
            keOffsetYInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyKeOffsetYValue);
            row.Set(PatternState.NeedleDataKind.KeOffsetY, keOffsetYInfo);


            jacquardKeyInfo = row.GetOrDefault<PatternState.INeedleDataJacquardKey>(PatternState.NeedleDataKind.JacquardKey).GetWriteable();
            jacquardKeyInfo.Fill(0, jacquardKeyInfo.Length, targetState.DefaultNeedleData.EmptyJacquardKeyValue);
            row.Set(PatternState.NeedleDataKind.JacquardKey, jacquardKeyInfo);

            formFlags = row.GetOrDefault<PatternState.INeedleDataFormFlags>(PatternState.NeedleDataKind.FormFlags).GetWriteable();
            length = formFlags.Length;
            formFlags.Fill(0, length, targetState.DefaultNeedleData.EmptyFormFlagsValue);
            row.Set(PatternState.NeedleDataKind.FormFlags, formFlags);

            formKeyInfo = row.GetOrDefault<PatternState.INeedleDataFormModuleKey>(PatternState.NeedleDataKind.FormModuleKey).GetWriteable();
            formKeyInfo.Fill(0, formKeyInfo.Length, targetState.DefaultNeedleData.EmptyFormModuleKey);
            row.Set(PatternState.NeedleDataKind.FormModuleKey, formKeyInfo);

            stitchFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexFront>(PatternState.NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            stitchFrontInfo.Fill(0, stitchFrontInfo.Length, targetState.DefaultNeedleData.EmptyStitchLengthIndexFrontValue);
            row.Set(PatternState.NeedleDataKind.StitchLengthIndexFront, stitchFrontInfo);

            stitchRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexRear>(PatternState.NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            stitchRearInfo.Fill(0, stitchRearInfo.Length, targetState.DefaultNeedleData.EmptyStitchLengthIndexRearValue);
            row.Set(PatternState.NeedleDataKind.StitchLengthIndexRear, stitchRearInfo);

            stitchSecondFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondFront>(PatternState.NeedleDataKind.StitchLengthSecondFront).GetWriteable();
            length = stitchSecondFrontInfo.Length;
            stitchSecondFrontInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyStitchLengthSecondFrontValue);
            row.Set(PatternState.NeedleDataKind.StitchLengthSecondFront, stitchSecondFrontInfo);

            stitchSecondRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondRear>(PatternState.NeedleDataKind.StitchLengthSecondRear).GetWriteable();
            length = stitchSecondRearInfo.Length;
            stitchSecondRearInfo.Fill(0, length, targetState.DefaultNeedleData.EmptyStitchLengthSecondRearValue);
            row.Set(PatternState.NeedleDataKind.StitchLengthSecondRear, stitchSecondRearInfo);

            systemFrontInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationFront>(PatternState.NeedleDataKind.SystemModificationFront).GetWriteable();
            length = systemFrontInfo.Length;
            systemFrontInfo.Fill(0, length, targetState.DefaultNeedleData.EmptySystemModificationFrontValue);
            row.Set(PatternState.NeedleDataKind.SystemModificationFront, systemFrontInfo);

            systemRearInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationRear>(PatternState.NeedleDataKind.SystemModificationRear).GetWriteable();
            length = systemRearInfo.Length;
            systemRearInfo.Fill(0, length, targetState.DefaultNeedleData.EmptySystemModificationRearValue);
            row.Set(PatternState.NeedleDataKind.SystemModificationRear, systemRearInfo);

            if (false /* targetState.StateKind == PatternState.StateKind.DrawingOrEcho: other version */
                || targetState.StateKind == PatternState.StateKind.Design)
            {
                needleDataBorderColorStateInfo = row.GetOrDefault<PatternState.INeedleDataFormBorderColorKey>(PatternState.NeedleDataKind.FormBorderColorKey).GetWriteable();
                tempValue = targetState.DefaultNeedleData.EmptyBorderColorKeyValue;
                needleDataBorderColorStateInfo.Fill(0, needleDataBorderColorStateInfo.Length, tempValue);
                row.Set(PatternState.NeedleDataKind.FormBorderColorKey, needleDataBorderColorStateInfo);

                needleDataShapeMarkStateInfo = row.GetOrDefault<PatternState.INeedleDataFormMarkKey>(PatternState.NeedleDataKind.FormMarkKey).GetWriteable();
                tempValue = targetState.DefaultNeedleData.EmptyShapeMarkKeyValue;
                needleDataShapeMarkStateInfo.Fill(0, needleDataShapeMarkStateInfo.Length, tempValue);
                row.Set(PatternState.NeedleDataKind.FormMarkKey, needleDataShapeMarkStateInfo);
                                
                needleDataTransparencyInfo = row.GetOrDefault<PatternState.INeedleDataTransparency>(PatternState.NeedleDataKind.Transparency).GetWriteable();
                tempValue7 = targetState.DefaultNeedleData.EmptyTransparencyValue;
                length = needleDataTransparencyInfo.Length;
                needleDataTransparencyInfo.Fill(0, length, tempValue7);
                row.Set(PatternState.NeedleDataKind.Transparency, needleDataTransparencyInfo);
            }

            if (false /* targetState.StateKind == PatternState.StateKind.DrawingOrEcho: other version */)
            {
                needleDataRangeMarkInfo = row.GetOrDefault<PatternState.INeedleDataRangeMarks>(PatternState.NeedleDataKind.NeedleRangeMarks).GetWriteable();
                tempValue3 = targetState.DefaultNeedleData.EmptyRangeMarkValue;
                length = needleDataRangeMarkInfo.Length;
                needleDataRangeMarkInfo.Fill(0, length, tempValue3);
                row.Set(PatternState.NeedleDataKind.NeedleRangeMarks, needleDataRangeMarkInfo);
            }
        }

        /// <summary>
        /// Resets a whole row to the state's empty values, but only for module and
        /// module-arrangement states. Any other state, or a null row or state, leaves the row
        /// unchanged. Unlike SetEmptyNeedleDataValuesInFullRow, it resets the range marks and not
        /// the border color, shape mark or transparency.
        /// </summary>
        static void SetEmptyNeedleDataValuesInFullRow_KE_MA( PatternState.IRowData row, PatternState.IStateDataBase targetState)
        {
            if ((targetState != null) && (row != null))
            {
                if (targetState is PatternState.IModuleStateData || targetState is PatternState.IModuleArrangementStateData)
                {
                    PatternState.INeedleDataColorIndexFrontRw colorIndexFrontInfo;
                    PatternState.INeedleDataColorIndexRearRw colorIndexRearInfo;
                    PatternState.INeedleDataNeedleActionFrontRw needleActionFrontInfo;
                    PatternState.INeedleDataNeedleActionRearRw needleActionRearInfo;
                    PatternState.INeedleDataSymbolIdRw symbolIdInfo;
                    PatternState.INeedleDataKeKeyRw keKeyInfo;
                    PatternState.INeedleDataKeOffsetXRw keOffsetXInfo;
                    PatternState.INeedleDataKeOffsetYRw keOffsetYInfo;
                    PatternState.INeedleDataJacquardKeyRw jacquardKeyInfo;
                    PatternState.INeedleDataFormFlagsRw formFlags;
                    PatternState.INeedleDataFormModuleKeyRw formKeyInfo;
                    PatternState.INeedleDataStitchLengthIndexFrontRw stitchFrontInfo;
                    PatternState.INeedleDataStitchLengthIndexRearRw stitchRearInfo;
                    PatternState.INeedleDataStitchLengthSecondFrontRw stitchSecondFrontInfo;
                    PatternState.INeedleDataStitchLengthSecondRearRw stitchSecondRearInfo;
                    PatternState.INeedleDataSystemModificationFrontRw systemFrontInfo;
                    PatternState.INeedleDataSystemModificationRearRw systemRearInfo;
                    PatternState.INeedleDataRangeMarksRw needleDataRangeMarkInfo;

                    PatternState.NeedleRangeMark tempValue;
                    PatternState.SystemModificationKind tempValue1;
                    PatternState.StitchLengthSecondKind tempValue2;
                    PatternState.NeedleActionId tempValue3;
                    PatternState.SymbolId tempValue4;
                    Key16 tempValue5;
                    ushort tempValue6;
                    Key16 tempValue7;
                    PhxPC.Data.PatternData.FormFlags tempValue8;
                    KeKey16 tempValue9;
                    JKey16 tempValue10;
                    int length;

                    // Same copy, fill and set-back steps for each kind, with the fill value read
                    // from the state's defaults.
                    colorIndexFrontInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexFront>(PatternState.NeedleDataKind.ColorIndexFront).GetWriteable();
                    tempValue5 = targetState.DefaultNeedleData.EmptyColorIndexFrontValue;
                    colorIndexFrontInfo.Fill(0, colorIndexFrontInfo.Length, tempValue5);
                    row.Set(PatternState.NeedleDataKind.ColorIndexFront, colorIndexFrontInfo);

                    colorIndexRearInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexRear>(PatternState.NeedleDataKind.ColorIndexRear).GetWriteable();
                    tempValue7 = targetState.DefaultNeedleData.EmptyColorIndexRearValue;
                    colorIndexRearInfo.Fill(0, colorIndexRearInfo.Length, tempValue7);
                    row.Set(PatternState.NeedleDataKind.ColorIndexRear, colorIndexRearInfo);

                    needleActionFrontInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionFront>(PatternState.NeedleDataKind.NeedleActionFront).GetWriteable();
                    tempValue3 = targetState.DefaultNeedleData.EmptyNeedleActionFrontValue;
                    length = needleActionFrontInfo.Length;
                    needleActionFrontInfo.Fill(0, length, tempValue3);
                    row.Set(PatternState.NeedleDataKind.NeedleActionFront, needleActionFrontInfo);

                    needleActionRearInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionRear>(PatternState.NeedleDataKind.NeedleActionRear).GetWriteable();
                    tempValue3 = targetState.DefaultNeedleData.EmptyNeedleActionRearValue;
                    length = needleActionRearInfo.Length;
                    needleActionRearInfo.Fill(0, length, tempValue3);
                    row.Set(PatternState.NeedleDataKind.NeedleActionRear, needleActionRearInfo);

                    symbolIdInfo = row.GetOrDefault<PatternState.INeedleDataSymbolId>(PatternState.NeedleDataKind.SymbolId).GetWriteable();
                    tempValue4 = targetState.DefaultNeedleData.EmptySymbolIdValue;
                    length = symbolIdInfo.Length;
                    symbolIdInfo.Fill(0, length, tempValue4);
                    row.Set(PatternState.NeedleDataKind.SymbolId, symbolIdInfo);

                    keKeyInfo = row.GetOrDefault<PatternState.INeedleDataKeKey>(PatternState.NeedleDataKind.KeKey).GetWriteable();
                    tempValue9 = targetState.DefaultNeedleData.EmptyKeKeyValue;
                    keKeyInfo.Fill(0, keKeyInfo.Length, tempValue9);
                    row.Set(PatternState.NeedleDataKind.KeKey, keKeyInfo);

                    keOffsetXInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetX>(PatternState.NeedleDataKind.KeOffsetX).GetWriteable();
                    tempValue6 = targetState.DefaultNeedleData.EmptyKeOffsetXValue;
                    length = keOffsetXInfo.Length;
                    keOffsetXInfo.Fill(0, length, tempValue6);
                    row.Set(PatternState.NeedleDataKind.KeOffsetX, keOffsetXInfo);

                    keOffsetYInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetY>(PatternState.NeedleDataKind.KeOffsetY).GetWriteable();
                    tempValue6 = targetState.DefaultNeedleData.EmptyKeOffsetYValue;
                    length = keOffsetYInfo.Length;
                    keOffsetYInfo.Fill(0, length, tempValue6);
                    row.Set(PatternState.NeedleDataKind.KeOffsetY, keOffsetYInfo);

                    jacquardKeyInfo = row.GetOrDefault<PatternState.INeedleDataJacquardKey>(PatternState.NeedleDataKind.JacquardKey).GetWriteable();
                    tempValue10 = targetState.DefaultNeedleData.EmptyJacquardKeyValue;
                    jacquardKeyInfo.Fill(0, jacquardKeyInfo.Length, tempValue10);
                    row.Set(PatternState.NeedleDataKind.JacquardKey, jacquardKeyInfo);

                    formFlags = row.GetOrDefault<PatternState.INeedleDataFormFlags>(PatternState.NeedleDataKind.FormFlags).GetWriteable();
                    tempValue8 = targetState.DefaultNeedleData.EmptyFormFlagsValue;
                    length = formFlags.Length;
                    formFlags.Fill(0, length, tempValue8);
                    row.Set(PatternState.NeedleDataKind.FormFlags, formFlags);

                    formKeyInfo = row.GetOrDefault<PatternState.INeedleDataFormModuleKey>(PatternState.NeedleDataKind.FormModuleKey).GetWriteable();
                    tempValue9 = targetState.DefaultNeedleData.EmptyFormModuleKey;
                    formKeyInfo.Fill(0, formKeyInfo.Length, tempValue9);
                    row.Set(PatternState.NeedleDataKind.FormModuleKey, formKeyInfo);

                    stitchFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexFront>(PatternState.NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                    tempValue7 = targetState.DefaultNeedleData.EmptyStitchLengthIndexFrontValue;
                    stitchFrontInfo.Fill(0, stitchFrontInfo.Length, tempValue7);
                    row.Set(PatternState.NeedleDataKind.StitchLengthIndexFront, stitchFrontInfo);

                    stitchRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexRear>(PatternState.NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                    tempValue7 = targetState.DefaultNeedleData.EmptyStitchLengthIndexRearValue;
                    stitchRearInfo.Fill(0, stitchRearInfo.Length, tempValue7);
                    row.Set(PatternState.NeedleDataKind.StitchLengthIndexRear, stitchRearInfo);

                    stitchSecondFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondFront>(PatternState.NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                    tempValue2 = targetState.DefaultNeedleData.EmptyStitchLengthSecondFrontValue;
                    length = stitchSecondFrontInfo.Length;
                    stitchSecondFrontInfo.Fill(0, length, tempValue2);
                    row.Set(PatternState.NeedleDataKind.StitchLengthSecondFront, stitchSecondFrontInfo);

                    stitchSecondRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondRear>(PatternState.NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                    tempValue2 = targetState.DefaultNeedleData.EmptyStitchLengthSecondRearValue;
                    length = stitchSecondRearInfo.Length;
                    stitchSecondRearInfo.Fill(0, length, tempValue2);
                    row.Set(PatternState.NeedleDataKind.StitchLengthSecondRear, stitchSecondRearInfo);

                    systemFrontInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationFront>(PatternState.NeedleDataKind.SystemModificationFront).GetWriteable();
                    tempValue1 = targetState.DefaultNeedleData.EmptySystemModificationFrontValue;
                    length = systemFrontInfo.Length;
                    systemFrontInfo.Fill(0, length, tempValue1);
                    row.Set(PatternState.NeedleDataKind.SystemModificationFront, systemFrontInfo);

                    systemRearInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationRear>(PatternState.NeedleDataKind.SystemModificationRear).GetWriteable();
                    tempValue1 = targetState.DefaultNeedleData.EmptySystemModificationRearValue;
                    length = systemRearInfo.Length;
                    systemRearInfo.Fill(0, length, tempValue1);
                    row.Set(PatternState.NeedleDataKind.SystemModificationRear, systemRearInfo);

                    needleDataRangeMarkInfo = row.GetOrDefault<PatternState.INeedleDataRangeMarks>(PatternState.NeedleDataKind.NeedleRangeMarks).GetWriteable();
                    tempValue = targetState.DefaultNeedleData.EmptyRangeMarkValue;
                    length = needleDataRangeMarkInfo.Length;
                    needleDataRangeMarkInfo.Fill(0, length, tempValue);
                    row.Set(PatternState.NeedleDataKind.NeedleRangeMarks, needleDataRangeMarkInfo);
                }
            }
        }

        /// <summary>
        /// Color-arrangement reset: front and rear needle actions become Not and every symbol
        /// SolidFillSpace, fixed values rather than the state's empty values. All other kinds,
        /// range marks included, take the state's empty values. Other states or null input leave
        /// the row unchanged.
        /// </summary>
        static void SetEmptyNeedleDataValuesInFullRow_CA(PatternState.IRowData row, PatternState.IStateDataBase targetState)
        {
            if ((targetState != null) && (row != null) && (targetState is PatternState.IColorArrangementStateData))
            {
                PatternState.INeedleDataColorIndexFrontRw colorIndexFrontInfo;
                PatternState.INeedleDataColorIndexRearRw colorIndexRearInfo;
                PatternState.INeedleDataNeedleActionFrontRw needleActionFrontInfo;
                PatternState.INeedleDataNeedleActionRearRw needleActionRearInfo;
                PatternState.INeedleDataSymbolIdRw symbolIdInfo;
                PatternState.INeedleDataKeKeyRw keKeyInfo;
                PatternState.INeedleDataKeOffsetXRw keOffsetXInfo;
                PatternState.INeedleDataKeOffsetYRw keOffsetYInfo;
                PatternState.INeedleDataJacquardKeyRw jacquardKeyInfo;
                PatternState.INeedleDataFormFlagsRw formFlags;
                PatternState.INeedleDataFormModuleKeyRw formKeyInfo;
                PatternState.INeedleDataStitchLengthIndexFrontRw stitchFrontInfo;
                PatternState.INeedleDataStitchLengthIndexRearRw stitchRearInfo;
                PatternState.INeedleDataStitchLengthSecondFrontRw stitchSecondFrontInfo;
                PatternState.INeedleDataStitchLengthSecondRearRw stitchSecondRearInfo;
                PatternState.INeedleDataSystemModificationFrontRw systemFrontInfo;
                PatternState.INeedleDataSystemModificationRearRw systemRearInfo;

                PatternState.INeedleDataRangeMarksRw needleDataRangeMarkInfo;

                KeKey16 tempValue;
                ushort tempValue1;
                PatternState.NeedleRangeMark tempValue3;
                PatternState.SystemModificationKind tempValue4;
                PatternState.StitchLengthSecondKind tempValue5;
                Key16 tempValue7;
                Key16 tempValue8;
                PhxPC.Data.PatternData.FormFlags tempValue9;
                JKey16 tempValue10;
                int length;

                colorIndexFrontInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexFront>(PatternState.NeedleDataKind.ColorIndexFront).GetWriteable();
                tempValue7 = targetState.DefaultNeedleData.EmptyColorIndexFrontValue;
                colorIndexFrontInfo.Fill(0, colorIndexFrontInfo.Length, tempValue7);
                row.Set(PatternState.NeedleDataKind.ColorIndexFront, colorIndexFrontInfo);

                colorIndexRearInfo = row.GetOrDefault<PatternState.INeedleDataColorIndexRear>(PatternState.NeedleDataKind.ColorIndexRear).GetWriteable();
                tempValue8 = targetState.DefaultNeedleData.EmptyColorIndexRearValue;
                colorIndexRearInfo.Fill(0, colorIndexRearInfo.Length, tempValue8);
                row.Set(PatternState.NeedleDataKind.ColorIndexRear, colorIndexRearInfo);

                needleActionFrontInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionFront>(PatternState.NeedleDataKind.NeedleActionFront).GetWriteable();
                // Fixed values, matching the solid fill of SetEmptyData_CA.
                needleActionFrontInfo.Fill(0, needleActionFrontInfo.Length, PatternState.NeedleActionId.Not);
                row.Set(PatternState.NeedleDataKind.NeedleActionFront, needleActionFrontInfo);

                needleActionRearInfo = row.GetOrDefault<PatternState.INeedleDataNeedleActionRear>(PatternState.NeedleDataKind.NeedleActionRear).GetWriteable();
                needleActionRearInfo.Fill(0, needleActionRearInfo.Length, PatternState.NeedleActionId.Not);
                row.Set(PatternState.NeedleDataKind.NeedleActionRear, needleActionRearInfo);

                symbolIdInfo = row.GetOrDefault<PatternState.INeedleDataSymbolId>(PatternState.NeedleDataKind.SymbolId).GetWriteable();
                symbolIdInfo.Fill(0, symbolIdInfo.Length, PatternState.SymbolId.SolidFillSpace);
                row.Set(PatternState.NeedleDataKind.SymbolId, symbolIdInfo);

                keKeyInfo = row.GetOrDefault<PatternState.INeedleDataKeKey>(PatternState.NeedleDataKind.KeKey).GetWriteable();
                tempValue = targetState.DefaultNeedleData.EmptyKeKeyValue;
                keKeyInfo.Fill(0, keKeyInfo.Length, tempValue);
                row.Set(PatternState.NeedleDataKind.KeKey, keKeyInfo);

                keOffsetXInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetX>(PatternState.NeedleDataKind.KeOffsetX).GetWriteable();
                tempValue1 = targetState.DefaultNeedleData.EmptyKeOffsetXValue;
                length = keOffsetXInfo.Length;
                keOffsetXInfo.Fill(0, length, tempValue1);
                row.Set(PatternState.NeedleDataKind.KeOffsetX, keOffsetXInfo);

                keOffsetYInfo = row.GetOrDefault<PatternState.INeedleDataKeOffsetY>(PatternState.NeedleDataKind.KeOffsetY).GetWriteable();
                tempValue1 = targetState.DefaultNeedleData.EmptyKeOffsetYValue;
                length = keOffsetYInfo.Length;
                keOffsetYInfo.Fill(0, length, tempValue1);
                row.Set(PatternState.NeedleDataKind.KeOffsetY, keOffsetYInfo);

                jacquardKeyInfo = row.GetOrDefault<PatternState.INeedleDataJacquardKey>(PatternState.NeedleDataKind.JacquardKey).GetWriteable();
                tempValue10 = targetState.DefaultNeedleData.EmptyJacquardKeyValue;
                jacquardKeyInfo.Fill(0, jacquardKeyInfo.Length, tempValue10);
                row.Set(PatternState.NeedleDataKind.JacquardKey, jacquardKeyInfo);

                formFlags = row.GetOrDefault<PatternState.INeedleDataFormFlags>(PatternState.NeedleDataKind.FormFlags).GetWriteable();
                tempValue9 = targetState.DefaultNeedleData.EmptyFormFlagsValue;
                length = formFlags.Length;
                formFlags.Fill(0, length, tempValue9);
                row.Set(PatternState.NeedleDataKind.FormFlags, formFlags);

                formKeyInfo = row.GetOrDefault<PatternState.INeedleDataFormModuleKey>(PatternState.NeedleDataKind.FormModuleKey).GetWriteable();
                tempValue = targetState.DefaultNeedleData.EmptyFormModuleKey;
                formKeyInfo.Fill(0, formKeyInfo.Length, tempValue);
                row.Set(PatternState.NeedleDataKind.FormModuleKey, formKeyInfo);

                stitchFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexFront>(PatternState.NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                tempValue7 = targetState.DefaultNeedleData.EmptyStitchLengthIndexFrontValue;
                stitchFrontInfo.Fill(0, stitchFrontInfo.Length, tempValue7);
                row.Set(PatternState.NeedleDataKind.StitchLengthIndexFront, stitchFrontInfo);

                stitchRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthIndexRear>(PatternState.NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                tempValue7 = targetState.DefaultNeedleData.EmptyStitchLengthIndexRearValue;
                stitchRearInfo.Fill(0, stitchRearInfo.Length, tempValue7);
                row.Set(PatternState.NeedleDataKind.StitchLengthIndexRear, stitchRearInfo);

                stitchSecondFrontInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondFront>(PatternState.NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                tempValue5 = targetState.DefaultNeedleData.EmptyStitchLengthSecondFrontValue;
                length = stitchSecondFrontInfo.Length;
                stitchSecondFrontInfo.Fill(0, length, tempValue5);
                row.Set(PatternState.NeedleDataKind.StitchLengthSecondFront, stitchSecondFrontInfo);

                stitchSecondRearInfo = row.GetOrDefault<PatternState.INeedleDataStitchLengthSecondRear>(PatternState.NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                tempValue5 = targetState.DefaultNeedleData.EmptyStitchLengthSecondRearValue;
                length = stitchSecondRearInfo.Length;
                stitchSecondRearInfo.Fill(0, length, tempValue5);
                row.Set(PatternState.NeedleDataKind.StitchLengthSecondRear, stitchSecondRearInfo);

                systemFrontInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationFront>(PatternState.NeedleDataKind.SystemModificationFront).GetWriteable();
                tempValue4 = targetState.DefaultNeedleData.EmptySystemModificationFrontValue;
                length = systemFrontInfo.Length;
                systemFrontInfo.Fill(0, length, tempValue4);
                row.Set(PatternState.NeedleDataKind.SystemModificationFront, systemFrontInfo);

                systemRearInfo = row.GetOrDefault<PatternState.INeedleDataSystemModificationRear>(PatternState.NeedleDataKind.SystemModificationRear).GetWriteable();
                tempValue4 = targetState.DefaultNeedleData.EmptySystemModificationRearValue;
                length = systemRearInfo.Length;
                systemRearInfo.Fill(0, length, tempValue4);
                row.Set(PatternState.NeedleDataKind.SystemModificationRear, systemRearInfo);

                needleDataRangeMarkInfo = row.GetOrDefault<PatternState.INeedleDataRangeMarks>(PatternState.NeedleDataKind.NeedleRangeMarks).GetWriteable();
                tempValue3 = targetState.DefaultNeedleData.EmptyRangeMarkValue;
                length = needleDataRangeMarkInfo.Length;
                needleDataRangeMarkInfo.Fill(0, length, tempValue3);
                row.Set(PatternState.NeedleDataKind.NeedleRangeMarks, needleDataRangeMarkInfo);
            }
        }

        /// <summary>
        /// Passes null for each listed needle data kind of the row. Range marks, border color,
        /// shape mark and transparency are not in the list.
        /// </summary>
        static void SetDefaultNeedleDataValuesInFullRow( PatternState.IRowData row, PatternState.IStateDataBase targetState)
        {

            row.Set(PatternState.NeedleDataKind.ColorIndexFront, null);
            row.Set(PatternState.NeedleDataKind.ColorIndexRear, null);
            row.Set(PatternState.NeedleDataKind.NeedleActionFront, null);
            row.Set(PatternState.NeedleDataKind.NeedleActionRear, null);
            row.Set(PatternState.NeedleDataKind.SymbolId, null);
            row.Set(PatternState.NeedleDataKind.KeKey, null);
            row.Set(PatternState.NeedleDataKind.KeOffsetX, null);
            row.Set(PatternState.NeedleDataKind.KeOffsetY, null);
            row.Set(PatternState.NeedleDataKind.JacquardKey, null);
            row.Set(PatternState.NeedleDataKind.FormFlags, null);
            row.Set(PatternState.NeedleDataKind.FormModuleKey, null);

            row.Set(PatternState.NeedleDataKind.StitchLengthIndexFront, null);
            row.Set(PatternState.NeedleDataKind.StitchLengthIndexRear, null);
            row.Set(PatternState.NeedleDataKind.StitchLengthSecondFront, null);
            row.Set(PatternState.NeedleDataKind.StitchLengthSecondRear, null);
            // other version: row.Set(PatternState.NeedleDataKind.SystemModification, null); (no such kind here: the front and rear kinds follow)
            row.Set(PatternState.NeedleDataKind.SystemModificationFront, null);
            row.Set(PatternState.NeedleDataKind.SystemModificationRear, null);
        }

        /// <summary>
        /// Passes null for each visible control data kind of the row whose value is below
        /// ControlDataKindLimit and is not ExcludedControlDataKind. The raster kind is cast to the
        /// pattern ControlDataKind by its numeric value. A null list does nothing; a list with
        /// values 3, 40 and 300 touches only kind 3.
        /// </summary>
        static void SetDefaultToControlDataOfRow(IReadOnlyList<RasterImageControlDataKind> visibleControlDataKinds, PatternState.IRowData row)
        {
            if (visibleControlDataKinds != null)
            {
                foreach (RasterImageControlDataKind loop in visibleControlDataKinds)
                {
                    if ((uint)loop < ControlDataKindLimit && loop != ExcludedControlDataKind)
                    {
                        row.Set((PatternState.ControlDataKind)loop, null);
                    }
                }
            }
        }
        #endregion
    }

    #endregion
}
