/*
 * Builds frozen, tiled WPF DrawingBrush objects that render knitting symbols, each made from path
 * geometry and a transparent background area layered into one DrawingGroup. CreateSymbolBrush
 * routes a SymbolId by range, either to CreateNeedleActionBrush or to CreateVectorBrushSimple.
 * CreateNeedleActionBrush picks a design or a technic builder, and both read a per-symbol
 * attribute record and load path text from named streams. CreateOccupancySymbolBrush stacks up to
 * four occupancy marks, one per needle allocation. The builders share class-level geometries such
 * as bgAreaGeometry, the dot geometries and invalidSymbol, and the attribute tables.
 * TransformGeometry supplies the vertical displacement, and each builder freezes what it makes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Data.PatternData.State;

using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.Data.Vectors
{
    internal partial class KnitVectorCache2 : IKnitVectorCache2
    {
        #region Symbol geometry definitions

        #region Occupancy Symbols

        /// <summary>
        /// Stacks up to four marks, one for each allocation that is not Empty, in the order front,
        /// rear, aux front, aux rear, and then adds a transparent background area. Each mark takes
        /// its shape from its flags and its colour from the L1 and MultiOccupancy flags. If all
        /// four allocations are Empty, the brush holds only the transparent area. The method is an
        /// instance method because it reads the colour fields.
        /// </summary>
        private Brush CreateOccupancySymbolBrush(
            NeedleAllocationId needleAllocationFront,
            NeedleAllocationId needleAllocationRear,
            NeedleAllocationId needleAllocationAuxFront,
            NeedleAllocationId needleAllocationAuxRear, VectorVariants type, double displacement = 0)
        {
            // Children are drawn in the order they are added, so a later mark paints over an
            // earlier one where the two overlap.
            DrawingGroup drawingGroup = new DrawingGroup();
            
            //fist layer. symbols
            if (needleAllocationFront != NeedleAllocationId.Empty)
            {
                Geometry myGeometry;

                // SelectionNeedle is tested before AuxiliaryNeedle, so a value that carries both
                // flags gets the selection shape.
                if (needleAllocationFront.HasFlag(NeedleAllocationId.SelectionNeedle))
                {
                    // Technic gets one set of path data, and every other VectorVariants value gets
                    // the second set.
                    myGeometry = type == VectorVariants.Technic
                          ? Geometry.Parse("M3.37,26.22 A10.5,10.5 0 1 0 23.64,26.22 L20.12,32.23 A7.5,7.5 0 0 1 6.89,32.23z " +
                                           "M4.62,23.39 A10.5,10.5 0 0 1 22.4,23.39 L20.43,26.87 A7.25,7.25 0 0 0 6.6,26.87z")
                          : Geometry.Parse(
                              "M5.95,23.5 L8.92,23.5 9.61,25.25 10.3,23.5 13.25,23.5 11.35,28.35 A2.25,2.25 0 1 0 15.65,28.35 L13.75,23.5 16.7,23.5 17.39,25.25 18.08,23.5 21.03,23.5 18.16,30.84 A5.0,5.0 0 0 1 8.84,30.84z");
                }
                else
                {
                    if (needleAllocationFront.HasFlag(NeedleAllocationId.AuxiliaryNeedle))
                    {
                        myGeometry = type == VectorVariants.Technic
                            ? Geometry.Parse("M3.5,21.35 L5.10,30.5 A8.5,8.5 0 0 0 21.87,30.5 L23.5,21.35 19,20.55 17.44,29.71 A4,4 0 0 1 9.56,29.71 L7.93,20.55z")
                            : Geometry.Parse("M5.95,23.5 L8.92,23.5 11.47,30.0 A2.25,2.25 0, 0, 0 15.52,30.0 L18.08,23.5 21.03,23.5 18.16,30.84 A5.0,5.0 0 0 1 8.84,30.84z");
                    }
                    else
                    {
                        myGeometry = type == VectorVariants.Technic
                            ? Geometry.Parse("M13.49,39.5 A10.5,10.5 0 1 1 13.51,39.5z M13.49,36 A7,7 0 1 1 13.51,36z")
                            : Geometry.Parse("M10.3,23.5 L13.25,23.5 11.35,28.35 A2.25,2.25 0 1 0 15.65,28.35 L13.75,23.5 16.7,23.5 18.05,26.97 A5.0,5.0 0 1 1 8.95,26.97z");
                    }
                }

                // The comparison is exact, so any nonzero displacement, however small, goes
                // through TransformGeometry.
                if (!displacement.Equals(0))
                {
                    // Matrix (1,0,0,1,0,d) is a pure translation along y. With displacement 20,
                    // the point (13.49,39.5) moves to (13.49,59.5), which is downward because
                    // WPF's y axis grows down.
                    myGeometry = TransformGeometry(myGeometry, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                // Colour follows two flags: LayerL1 picks the L1 or L0 family, and MultiOccupancy
                // picks the double colour within it. For example, LayerL1 with MultiOccupancy
                // gives colorDoubleL1, and neither flag gives colorSingleL0.
                Color color = colorSingleL0;
                if (needleAllocationFront.HasFlag(NeedleAllocationId.LayerL1))
                {
                    color = needleAllocationFront.HasFlag(NeedleAllocationId.MultiOccupancy) ? colorDoubleL1 : colorSingleL1;
                }
                else
                {
                    if (needleAllocationFront.HasFlag(NeedleAllocationId.MultiOccupancy))
                    {
                        color = colorDoubleL0;
                    }
                }

                var brush2 = new SolidColorBrush(color);
                // The geometry is frozen before it is wrapped so that the drawing, the group and
                // the brush can all be frozen in turn. Once frozen, the objects cannot be changed
                // and can be shared across threads.
                myGeometry.Freeze();
                GeometryDrawing drawing2 = new GeometryDrawing(brush2, null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            // Takes the same steps as the front block, with its own path data for each flag case
            // and the same colour rule.
            if (needleAllocationRear != NeedleAllocationId.Empty)
            {
                Geometry myGeometry;

                // The same SelectionNeedle-first precedence applies here as in the front block.
                if (needleAllocationRear.HasFlag(NeedleAllocationId.SelectionNeedle))
                {
                    myGeometry = type == VectorVariants.Technic
                        ? Geometry.Parse("M16.37,13.79 A10.5,10.5 0 1 1 36.64,13.79 L33.22,7.77 A7.5,7.5 0 0 0 19.89,7.77z " +
                                         "M17.62,16.6 A10.5,10.5 0 0 0 35.4,16.6 L33.43,13.14 A7.25,7.25 0 0 1 19.6,13.14z")
                        : Geometry.Parse("M18.95,16.5 L21.91,16.5 22.6,14.74 23.29,16.5 26.24,16.5 24.34,11.65 A2.25,2.25 0 1 1 28.64,11.65 L26.73,16.5 29.68,16.5 30.37,14.74 31.06,16.5 34.02,16.5 31.15,9.16 A5.0,5.0 0 0 0 21.83,9.16z");
                }
                else
                {
                    if (needleAllocationRear.HasFlag(NeedleAllocationId.AuxiliaryNeedle))
                    {
                        myGeometry = type == VectorVariants.Technic
                             ? Geometry.Parse("M16.5,18.71 L18.1,9.55 A8.5,8.5 0 0 1 34.86,9.55 L36.5,18.71 32,19.5 30.41,10.23 A4,4 0 0 0 22.56,10.23 L20.93,19.5z")
                             : Geometry.Parse("M18.95,16.5 L21.91,16.5 24.46,9.99 A2.25,2.25 0 0 1 28.51,9.99 L31.06,16.5 34.02,16.5 31.15,9.16 A5.0,5.0 0 0 0 21.83,9.16z");
                    }
                    else
                    {
                        myGeometry = type == VectorVariants.Technic
                           ? Geometry.Parse("M26.49,0.5 A10.5,10.5 0 1 0 26.51,0.5z M26.49,4 A7,7 0 1 0 26.51,4z")
                           : Geometry.Parse("M23.29,16.5 L26.24,16.5 24.34,11.65 A2.25,2.25 0 1 1 28.64,11.65 L26.73,16.5 29.68,16.5 31.04,13.03 A5.0,5.0 0 1 0 21.93,13.03z");
                    }
                }

                if (!displacement.Equals(0))
                {
                    myGeometry = TransformGeometry(myGeometry, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                // Uses the same two-flag colour choice as the front mark.
                Color color = colorSingleL0;
                if (needleAllocationRear.HasFlag(NeedleAllocationId.LayerL1))
                {
                    color = needleAllocationRear.HasFlag(NeedleAllocationId.MultiOccupancy) ? colorDoubleL1 : colorSingleL1;
                }
                else
                {
                    if (needleAllocationRear.HasFlag(NeedleAllocationId.MultiOccupancy))
                    {
                        color = colorDoubleL0;
                    }
                }

                var brush2 = new SolidColorBrush(color);
                myGeometry.Freeze();
                GeometryDrawing drawing2 = new GeometryDrawing(brush2, null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            //Aux symbols

            if (needleAllocationAuxFront != NeedleAllocationId.Empty)
            {
                Geometry myGeometry;

                // The aux marks have no Technic split, so every variant gets the same path. Each
                // of the three cases shares the same second subpath after the space-separated
                // join.
                if (needleAllocationAuxFront.HasFlag(NeedleAllocationId.SelectionNeedle))
                {
                    myGeometry = Geometry.Parse("M18.3,25.5 L19.6,25.5 20.6,28.9 21.9,25.5 23.2,25.5 21.4,30.2 A2.25,2.25 0 1 0 25.6,30.2 L23.8,25.5 25.1,25.5 26.4,28.9 27.4,25.5 28.7,25.5 26.9,31.9 A3.5,3.5 0 0 1 20.1,31.9z " +
                                                "M18.5,39 L28.5,39 28.5,35 26.5,35 26.5,37 24.5,37 24.5,35 22.5,35 22.5,37 20.5,37 20.5,35 18.5,35z");
                }
                else
                {
                    // AuxiliaryNeedle is only reached when SelectionNeedle is absent.
                    if (needleAllocationAuxFront.HasFlag(NeedleAllocationId.AuxiliaryNeedle))
                    {
                        myGeometry = Geometry.Parse("M18.3,25.5 L19.6,25.5 21.3,31.6 A2.25,2.25 0 0 0 25.6,31.6 L27.4,25.5 28.7,25.5 26.9,31.9 A3.5,3.5 0 0 1 20.1,31.9z " +
                                                    "M18.5,39 L28.5,39 28.5,35 26.5,35 26.5,37 24.5,37 24.5,35 22.5,35 22.5,37 20.5,37 20.5,35 18.5,35z");
                    }
                    else
                    {
                        myGeometry = Geometry.Parse("M21.88,25.5 L20.25,29.7 A3.5,3.5 0 1 0 26.75,29.7 L25.15,25.5 23.8,25.5 25.58,30.15 A2.25,2.25 0 1 1 21.42,30.15 L23.2,25.5z " +
                                                    "M18.5,39 L28.5,39 28.5,35 26.5,35 26.5,37 24.5,37 24.5,35 22.5,35 22.5,37 20.5,37 20.5,35 18.5,35z");
                    }
                }

                // The aux marks move by the same displacement as the main marks.
                if (!displacement.Equals(0))
                {
                    myGeometry = TransformGeometry(myGeometry, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                Color color = colorSingleL0;
                if (needleAllocationAuxFront.HasFlag(NeedleAllocationId.LayerL1))
                {
                    color = needleAllocationAuxFront.HasFlag(NeedleAllocationId.MultiOccupancy) ? colorDoubleL1 : colorSingleL1;
                }
                else
                {
                    if (needleAllocationAuxFront.HasFlag(NeedleAllocationId.MultiOccupancy))
                    {
                        color = colorDoubleL0;
                    }
                }

                var brush2 = new SolidColorBrush(color);
                myGeometry.Freeze();
                GeometryDrawing drawing1 = new GeometryDrawing(brush2, null, myGeometry);
                drawing1.Freeze();
                drawingGroup.Children.Add(drawing1);
            }

            // Mirrors the aux front block, with its own path data and the same precedence and
            // colour rule.
            if (needleAllocationAuxRear != NeedleAllocationId.Empty)
            {
                Geometry myGeometry;

                if (needleAllocationAuxRear.HasFlag(NeedleAllocationId.SelectionNeedle))
                {
                    myGeometry = Geometry.Parse("M11.3,14.5L13.1,8.2A 3.5,3.5 0 0 1 19.9,8.2L21.7,14.5 20.4,14.5 19.4,11.2 18.2,14.5 16.8,14.5 18.6,9.8A 2.25,2.25 0 1 0 14.4,9.8L16.2,14.5 14.9,14.5 13.6,11.2 12.6,14.5z " +
                                                "M11.5,1 L21.5,1 21.5,5 19.5,5 19.5,3 17.5,3 17.5,5 15.5,5 15.5,3 13.5,3 13.5,5 11.5,5z");
                }
                else
                {
                    if (needleAllocationAuxRear.HasFlag(NeedleAllocationId.AuxiliaryNeedle))
                    {
                        myGeometry = Geometry.Parse("M11.3,14.5L13.1,8.2A3.5,3.5 0 0 1 19.9,8.2L21.7,14.5 20.4,14.5 18.7,8.4A2.25,2.25 0 0 0 14.3,8.4L12.6,14.5z " +
                                                    "M11.5,1 L21.5,1 21.5,5 19.5,5 19.5,3 17.5,3 17.5,5 15.5,5 15.5,3 13.5,3 13.5,5 11.5,5z");
                    }
                    else
                    {
                        myGeometry = Geometry.Parse("M14.88,14.5 L16.22,14.5 14.42,9.85 A2.25,2.25 0 1 1 18.58,9.85 L16.8,14.5 18.14,14.5 19.75,10.28 A3.5,3.5 0 1 0 13.25,10.28z " +
                                                    "M11.5,1 L21.5,1 21.5,5 19.5,5 19.5,3 17.5,3 17.5,5 15.5,5 15.5,3 13.5,3 13.5,5 11.5,5z");
                    }
                }

                // The displacement is applied after the shape is chosen and before freezing,
                // because a frozen geometry cannot take a Transform.
                if (!displacement.Equals(0))
                {
                    myGeometry = TransformGeometry(myGeometry, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                Color color = colorSingleL0;
                if (needleAllocationAuxRear.HasFlag(NeedleAllocationId.LayerL1))
                {
                    color = needleAllocationAuxRear.HasFlag(NeedleAllocationId.MultiOccupancy) ? colorDoubleL1 : colorSingleL1;
                }
                else
                {
                    if (needleAllocationAuxRear.HasFlag(NeedleAllocationId.MultiOccupancy))
                    {
                        color = colorDoubleL0;
                    }
                }

                var brush2 = new SolidColorBrush(color);
                myGeometry.Freeze();
                GeometryDrawing drawing1 = new GeometryDrawing(brush2, null, myGeometry);
                drawing1.Freeze();
                drawingGroup.Children.Add(drawing1);
            }

            //background dummny area
            GeometryDrawing drawing0 = new GeometryDrawing(Brushes.Transparent, null, bgAreaGeometry);
            // The transparent drawing over bgAreaGeometry gives the group a fixed extent. Without
            // it, the brush's content bounds would depend on which marks are present and where
            // they sit, and the tile would scale or shift.
            drawing0.Freeze();
            drawingGroup.Children.Add(drawing0);

            drawingGroup.Freeze();

            // With TileMode.Tile, the content repeats when the brush viewport is smaller than the
            // painted area.
            var brush = new DrawingBrush(drawingGroup) { TileMode = TileMode.Tile };
            brush.Freeze();
            return brush;
        }

        #endregion

        /// <summary>
        /// Clones the input so that the shared, possibly frozen, source geometry stays untouched,
        /// and sets the transform on the copy. GetFlattenedPathGeometry then bakes the transform
        /// into the coordinates and approximates arcs with line segments. The result therefore has
        /// no Transform of its own, and its curves become polylines. Reassigning the parameter only
        /// affects the local variable.
        /// </summary>
        private static Geometry TransformGeometry(Geometry textGeometry, Transform transformation)
        {
            Geometry newGeometry = textGeometry.Clone();
            newGeometry.Transform = transformation;
            textGeometry = newGeometry.GetFlattenedPathGeometry();
            return textGeometry;
        }

        /// <summary>
        /// Freezes the caller's geometry before wrapping it, so the caller cannot modify that
        /// geometry afterwards. A null pen means the shape is filled without an outline.
        /// </summary>
        private static void AddGeometryToDrawingGroup(Geometry myGeometry, DrawingGroup group, Brush brush, Pen pen)
        {
            myGeometry.Freeze();
            GeometryDrawing drawing = new GeometryDrawing(brush, pen, myGeometry);
            drawing.Freeze();
            group.Children.Add(drawing);
        }

        /// <summary>
        /// Ids up to EndOfElementSymbols, or from StartOfTiltSymbol upward, are needle actions.
        /// Every id strictly between those bounds goes to the simple vector brush. The displacement
        /// is passed only to the needle action path, and the simple path ignores it.
        /// </summary>
        private static Brush CreateSymbolBrush(Color color, SymbolId symbolId, VectorVariants type, double displacement = 0)
        {
            if (symbolId <= SymbolId.EndOfElementSymbols
                || symbolId >= SymbolId.StartOfTiltSymbol)
            {
                // For example, an id one above EndOfElementSymbols that is still below
                // StartOfTiltSymbol fails both tests and falls through to CreateVectorBrushSimple.
                return CreateNeedleActionBrush(color, symbolId, type, displacement);
            }
            return CreateVectorBrushSimple(color, symbolId, type);
        }

        #endregion
        
        private static Brush CreateNeedleActionBrush(Color color, SymbolId symbolId, VectorVariants type, double displacement)
        {
            // Design and ColorArrangement use the design attributes. Every other variant,
            // including Technic and KnittingElement, uses the technic attributes.
            if (type == VectorVariants.Design || type == VectorVariants.ColorArrangement)
            {
                return CreateNeedleActionBrushForDesignView(color, symbolId, displacement);
            }
            return CreateNeedleActionBrushForTechnicViews(color, symbolId, displacement);
        }

        /// <summary>
        /// Builds layers in this order: transparent area, front dot, rear dot, optional background
        /// shape, required foreground shape, and optional invalid marker. The preventMoving
        /// attribute keeps every layer at its original position regardless of displacement. A
        /// missing background or foreground stream throws ArgumentOutOfRangeException.
        /// </summary>
        private static Brush CreateNeedleActionBrushForDesignView(Color color, SymbolId symbolId, double displacement)
        {
            // Element ids index symbolAttributes directly by their numeric value. Tilt ids index
            // tiltSymbolAttributes by their offset, so StartOfTiltSymbol+2 reads entry 2.
            NeedleActionSymbolAttributes symbolAttributes = symbolId <= SymbolId.EndOfElementSymbols
                ? KnitVectorCache2.symbolAttributes[(int)symbolId]
                : tiltSymbolAttributes[symbolId - SymbolId.StartOfTiltSymbol];

            DrawingGroup drawingGroup = new DrawingGroup();

            // This dummy ensures that the border does not disappear when displaced relative to the body
            GeometryDrawing drawing0 = new GeometryDrawing(Brushes.Transparent, null, bgAreaGeometry);
            drawing0.Freeze();
            drawingGroup.Children.Add(drawing0);

            if (symbolAttributes.isFrontDotDesign)
            {
                // This starts from the shared class-level dot geometry. TransformGeometry returns
                // a new geometry, so displacing never changes the shared one. When there is no
                // displacement, the shared geometry itself is frozen and used.
                Geometry myGeometry = frontDotGeometry;

                // Both conditions must hold: a nonzero displacement and no preventMoving flag on
                // the symbol.
                if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                {
                    myGeometry = TransformGeometry(myGeometry,
                        new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                myGeometry.Freeze();
                var drawing2 = new GeometryDrawing(new SolidColorBrush(color), null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            // A symbol can have both dots, and each one gets its own drawing in the same colour.
            if (symbolAttributes.isRearDotDesign)
            {
                Geometry myGeometry = rearDotGeometry;

                if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                {
                    myGeometry = TransformGeometry(myGeometry,
                        new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                myGeometry.Freeze();
                var drawing2 = new GeometryDrawing(new SolidColorBrush(color), null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            // A null background name skips this layer. A name whose stream is not found throws.
            if (symbolAttributes.backgroundSymbolDesign != null)
            {
                //Load Background
                var bgStream = FindStream("Symbols." + symbolAttributes.backgroundSymbolDesign);
                if (bgStream != null)
                {
                    Geometry geoBG;
                    using (var textReader = new StreamReader(bgStream))
                    {
                        // Only the first line of the stream is parsed, so the whole path must sit
                        // on that one line.
                        geoBG = Geometry.Parse(textReader.ReadLine());

                        if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                        {
                            geoBG = TransformGeometry(geoBG, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                        }

                        geoBG.Freeze();
                    }

                    bgStream.Close();
                    // A backgroundBrush in the attributes overrides the requested colour. Only
                    // when it is null is the colour argument used.
                    var bgDrawing = new GeometryDrawing(symbolAttributes.backgroundBrush ?? new SolidColorBrush(color), null, geoBG);
                    bgDrawing.Freeze();
                    drawingGroup.Children.Add(bgDrawing);
                }
                else
                {
                    throw new ArgumentOutOfRangeException();
                }
            }

            // The foreground is required. If its stream is not found, the method throws instead of
            // returning a brush without it.
            var fgStream = FindStream("Symbols." + symbolAttributes.foregroundSymbolDesign);
            if (fgStream != null)
            {
                Geometry geoFG;
                using (var textReader = new StreamReader(fgStream))
                {
                    geoFG = Geometry.Parse(textReader.ReadLine());
                    if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                    {
                        geoFG = TransformGeometry(geoFG, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                    }

                    geoFG.Freeze();
                }

                fgStream.Close();

                // A rotation is applied only for a nonzero foregroundAngle.
                if (!symbolAttributes.foregroundAngle.Equals(0))
                {
                    // geoFG was frozen inside the using block, so this test is true whenever it is
                    // reached. Cloning gives an unfrozen copy that can take the RotateTransform.
                    if (geoFG.IsFrozen)
                    {
                        geoFG = geoFG.Clone();
                    }

                    // Rotates by foregroundAngle degrees about (20,20), the centre of the 40-unit
                    // cell also used for text centring. For example, 90 degrees maps (30,20) to
                    // (20,30). The rotation comes after any displacement and its centre is not
                    // shifted, so a displaced shape turns about the unshifted centre.
                    geoFG.Transform = new RotateTransform(symbolAttributes.foregroundAngle, 20, 20);
                    geoFG.Freeze();
                }

                // As with the background, a brush from the attributes overrides the colour
                // argument.
                var drawing = new GeometryDrawing(symbolAttributes.foregroundBrush ?? new SolidColorBrush(color), null, geoFG);
                drawing.Freeze();
                drawingGroup.Children.Add(drawing);
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }

            // The invalid overlay is added last, so it sits on top of every other layer. It is a
            // red fill with a white outline one unit wide.
            if (symbolAttributes.isInvalidSymbol)
            {
                Pen pen = new Pen(Brushes.White, 1);
                Geometry invalidSymbol = KnitVectorCache2.invalidSymbol;
                // This freezes the shared class-level invalidSymbol geometry, which every invalid
                // brush reuses.
                invalidSymbol.Freeze();
                GeometryDrawing drawing = new GeometryDrawing(Brushes.Red, pen, invalidSymbol);
                drawing.Freeze();
                drawingGroup.Children.Add(drawing);
            }

            drawingGroup.Freeze();
            var brush = new DrawingBrush(drawingGroup) { TileMode = TileMode.Tile };
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Follows the same layer order as the design builder, with three differences. No
        /// foreground rotation is applied. The dots turn black whenever the attributes carry a
        /// foregroundBrush. A missing stream throws ArgumentNullException instead of
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static Brush CreateNeedleActionBrushForTechnicViews(Color color, SymbolId symbolId, double displacement)
        {
            NeedleActionSymbolAttributes symbolAttributes = symbolId <= SymbolId.EndOfElementSymbols
                ? KnitVectorCache2.symbolAttributes[(int)symbolId]
                : tiltSymbolAttributes[symbolId - SymbolId.StartOfTiltSymbol];

            // The transparent area comes first here as well, so displaced layers cannot change the
            // content bounds.
            GeometryDrawing bgRect = new GeometryDrawing(Brushes.Transparent, null, bgAreaGeometry);
            bgRect.Freeze();

            DrawingGroup drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(bgRect);

            if (symbolAttributes.isFrontDotTechnic)
            {
                Geometry myGeometry = frontDotGeometry;

                if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                {
                    myGeometry = TransformGeometry(myGeometry,
                        new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                myGeometry.Freeze();
                // If the symbol defines its own foregroundBrush, the dot is black rather than
                // drawn in that brush or in the colour argument.
                var drawing2 = new GeometryDrawing(
                    symbolAttributes.foregroundBrush == null ? new SolidColorBrush(color) : new SolidColorBrush(Colors.Black), null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            if (symbolAttributes.isRearDotTechnic)
            {
                Geometry myGeometry = rearDotGeometry;

                if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                {
                    myGeometry = TransformGeometry(myGeometry,
                        new MatrixTransform(1, 0, 0, 1, 0, displacement));
                }

                myGeometry.Freeze();
                var drawing2 = new GeometryDrawing(
                    symbolAttributes.foregroundBrush == null ? new SolidColorBrush(color) : new SolidColorBrush(Colors.Black), null, myGeometry);
                drawing2.Freeze();
                drawingGroup.Children.Add(drawing2);
            }

            // The technic view reads its own background name, which can differ from or be absent
            // for the design view.
            if (symbolAttributes.backgroundSymbolTechnic != null)
            {
                //Load Background
                var bgStream = FindStream("Symbols." + symbolAttributes.backgroundSymbolTechnic);
                if (bgStream != null)
                {
                    Geometry geoBG;
                    using (var textReader = new StreamReader(bgStream))
                    {
                        // As in the design builder, only the first line of the stream is read as
                        // path data.
                        geoBG = Geometry.Parse(textReader.ReadLine());

                        if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                        {
                            geoBG = TransformGeometry(geoBG, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                        }

                        geoBG.Freeze();
                    }

                    bgStream.Close();
                    var bgDrawing = new GeometryDrawing(symbolAttributes.backgroundBrush ?? new SolidColorBrush(color), null, geoBG);
                    bgDrawing.Freeze();
                    drawingGroup.Children.Add(bgDrawing);
                }
                else
                {
                    throw new ArgumentNullException();
                }
            }

            // The foreground name comes from the technic attributes, and a missing stream throws.
            var fgStream = FindStream("Symbols." + symbolAttributes.foregroundSymbolTechnic);
            if (fgStream != null)
            {
                Geometry geoFG;
                using (var textReader = new StreamReader(fgStream))
                {
                    geoFG = Geometry.Parse(textReader.ReadLine());
                    if (!displacement.Equals(0) && !symbolAttributes.preventMoving)
                    {
                        geoFG = TransformGeometry(geoFG, new MatrixTransform(1, 0, 0, 1, 0, displacement));
                    }

                    geoFG.Freeze();
                }
                fgStream.Close();
                // A foregroundBrush in the attributes overrides the colour argument, while the
                // dots above use black instead.
                var drawing = new GeometryDrawing(symbolAttributes.foregroundBrush ?? new SolidColorBrush(color), null, geoFG);
                drawing.Freeze();
                drawingGroup.Children.Add(drawing);
            }
            else
            {
                throw new ArgumentNullException();
            }

            // Uses the same red and white invalid overlay as the design view, added last.
            if (symbolAttributes.isInvalidSymbol)
            {
                Pen pen = new Pen(Brushes.White, 1);
                Geometry invalidSymbol = KnitVectorCache2.invalidSymbol;
                invalidSymbol.Freeze();
                GeometryDrawing drawing = new GeometryDrawing(Brushes.Red, pen, invalidSymbol);
                drawing.Freeze();
                drawingGroup.Children.Add(drawing);
            }

            drawingGroup.Freeze();
            var brush = new DrawingBrush(drawingGroup) { TileMode = TileMode.Tile };
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Paints a top and a bottom background half, then either centred text or a loaded vector
        /// geometry. The text path returns a stretched, untiled brush, and the vector path returns
        /// a tiled one. SetVectorBrush may replace the foreground brush, and it receives the bottom
        /// background brush as input.
        /// </summary>
        private static Brush CreateVectorBrushSimple(Color foreColor, SymbolId symbolId, VectorVariants type)
        {
            Brush fgBrush = new SolidColorBrush(foreColor);

            // SetBgBrushes chooses both halves from the symbol id. The top brush is drawn over
            // bgAreaGeometryTop and the bottom brush over bgAreaGeometryBottom.
            SetBgBrushes(out var bgBrushBottom, out Brush bgBrushTop, symbolId);
            fgBrush = SetVectorBrush(symbolId, fgBrush, bgBrushBottom);

            GeometryDrawing drawingTop = new GeometryDrawing(bgBrushTop, null, bgAreaGeometryTop);
            drawingTop.Freeze();
            GeometryDrawing drawingBottom = new GeometryDrawing(bgBrushBottom, null, bgAreaGeometryBottom);
            drawingBottom.Freeze();

            DrawingGroup drawingGroup = new DrawingGroup();
            drawingGroup.Children.Add(drawingTop);
            drawingGroup.Children.Add(drawingBottom);

            // Draw element vectors
            if (type == VectorVariants.KnittingElement)
            {
                // Only KnittingElement views get this extra layer, and only for ids in the three
                // listed ranges or OtherThreeK.
                if ((symbolId >= SymbolId.StartOfFashionDesignOuterBorder && symbolId <= SymbolId.EndOfFashionDesignOuterBorder) ||
                    (symbolId >= SymbolId.StartOfDeviceVectors && symbolId <= SymbolId.EndOfDeviceVectors) ||
                    (symbolId >= SymbolId.StartOfDeviceCounterTechnicVectors && symbolId <= SymbolId.EndOfDeviceCounterTechnicVectors) ||
                    symbolId == SymbolId.OtherThreeK)
                {
                    // An alpha of 1 out of 255 makes the fill almost invisible while still being
                    // drawn content over geometryManuel. The pen is also alpha 1 with zero
                    // thickness.
                    SolidColorBrush backgroundBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
                    Pen myPen = new Pen(new SolidColorBrush(Color.FromArgb(1, 40, 40, 40)), 0);
                    GeometryDrawing backgroundDrawing = new GeometryDrawing(backgroundBrush, myPen, geometryManuel);
                    backgroundDrawing.Freeze();
                    drawingGroup.Children.Add(backgroundDrawing);
                }
            }

            //Tansform Text to Vector
            var symbolString = GetStringForSymbol(symbolId, out double fontSize, out string fontString);
            // A non-empty string takes the text path and returns early, so LoadVector is never
            // called for that symbol.
            if (symbolString.Length > 0)
            {
                // fgBrush is frozen before FormattedText uses it. The drawing added below is
                // frozen along with the group at the group freeze.
                fgBrush.Freeze();
                //Transform Text To Vector
                FormattedText formattedText = new FormattedText(symbolString, CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight, new Typeface(fontString), fontSize, fgBrush, VisualHelperClass.PixelsPerDip);

                // Centres the text in the 40-unit cell. For example, text 12 wide and 16 high gets
                // the origin (14,12).
                double centerX = (40d - formattedText.Width) / 2;
                double centerY = (40d - formattedText.Height) / 2;

                // BuildGeometry turns the glyphs into outline geometry at that origin, so the
                // brush holds shapes rather than live text. The fixed culture and the font from
                // GetStringForSymbol decide which glyphs are used.
                Geometry geo = formattedText.BuildGeometry(new Point(centerX, centerY));
                GeometryDrawing drawing = new GeometryDrawing(fgBrush, null, geo);
                drawingGroup.Children.Add(drawing);
                drawingGroup.Freeze();

                DrawingBrush myBrush = new DrawingBrush(drawingGroup);
                // With no tiling and Stretch.Fill, the content is scaled to cover the painted
                // area, and the scaling may be non-uniform. This differs from the tiled brush at
                // the end of the method.
                myBrush.TileMode = TileMode.None;
                myBrush.Stretch = Stretch.Fill;
                myBrush.Freeze();
                return myBrush;
            }

            // When the string is empty, the symbol's geometry comes from LoadVector and is filled
            // with the foreground brush, which may be the one SetVectorBrush returned.
            Geometry myGeometry = LoadVector(symbolId);
            GeometryDrawing drawing2 = new GeometryDrawing(fgBrush, null, myGeometry);
            drawing2.Freeze();
            drawingGroup.Children.Add(drawing2);
            // Freezing the group also freezes its children, including the unfrozen foreground
            // brush.
            drawingGroup.Freeze();

            // Unlike the text path, this brush keeps the default stretch and tiles its content.
            DrawingBrush myBrush2 = new DrawingBrush(drawingGroup) { TileMode = TileMode.Tile };
            myBrush2.Freeze();
            return myBrush2;
        }
    }
}
