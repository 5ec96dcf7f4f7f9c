/*
 * Turns one shape-table line into a positioned stroke and, when rasterizing, writes it onto the
 * cell edges of a raster matrix. The stepping comes from the table line unless an instance
 * override is set. SteppingX doubles it for 1x1 technic and flips its sign by half and direction,
 * and EndPosition adds that stepping to StartPosition. DoRasterize splits the stepping into axis
 * moves, records them in RasterSteppings and, unless the matrix is disabled, moves a cursor held
 * in the shared RasterFormShapeElementInfo. That cursor state (position, border, last directions)
 * carries from one line to the next, so lines must be rasterized in order. FormShapeLines must be
 * assigned before SteppingX or DoRasterize is used.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using System.Diagnostics;

namespace Phx.Components.Business
{
    /// <summary>
    /// The debugger shows the table key and both endpoints, so the geometry of a line can be read
    /// without expanding the object.
    /// </summary>
    [DebuggerDisplay("Key={Key}, SP={StartPosition}, EP={EndPosition}")]
    internal class FormShapeLine
    {
        /// <summary>
        /// Builds a line straight from a table entry. FormShapeLines is not set here, so the owner
        /// must assign it before SteppingX, Rotation or DoRasterize is read. Otherwise ShapeElement
        /// yields null and the access throws.
        /// </summary>
        internal FormShapeLine(DataReferences references, ITableItemRefShapeLine shapeLine, Key16 mainLineKey)
        {
            this.dataReferences = references;
            this.shapeLine = shapeLine;
            this.mainLineKey = mainLineKey;

            // Starts as an ordinary line; the owner marks the first line afterwards through the
            // setter.
            IsFirstLine = false;

            if (true /* other version: references.CurrentSingleShape.ShapeInputType != ElementInputType.RowElementType */)
            {
                // HasRest is true when the table line keeps a remaining X or Y stepping. For
                // example, remaining X 1 and Y 0 gives true, while 0 and 0 gives false. Such a
                // line can later be copied with isRest to produce the remainder line.
                this.HasRest = shapeLine.LineSteppingRemainingXInStitches != 0 || shapeLine.LineSteppingRemainingYInStitches != 0;
            }

            // The backing field is set directly, so the IsGroupRepeatExpanded setter does not run
            // and GroupFactorId and GroupFactor keep their table values.
            this.isGroupRepeatExpanded = false;
            this.IsLineRepeatExpanded = false;
            this.IsLastRepeatedLine = false;
            // In the working mode that only calculates rasterize information, DoRasterize still
            // records the axis steppings but writes nothing to the matrix and leaves the cursor
            // unchanged.
            this.isMatrixDisabled = dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForCalculationRasterizeInformations;
        }

        /// <summary>
        /// Copies a line into another FormShapeLines collection. With isRest the copy becomes the
        /// remainder line built from the table's remaining stepping. The rest flag is not copied.
        /// It does not copy IsDummyLine, HasRest, the mark positions, the end position or the
        /// recorded raster steppings, and it starts with an empty stepping list.
        /// </summary>
        internal FormShapeLine(FormShapeLine line, FormShapeLines formShapeLines, Boolean isRest = false)
        {
            this.shapeLine = line.shapeLine;
            this.dataReferences = line.dataReferences;
            this.FormShapeLines = formShapeLines;
            this.mainLineKey = line.mainLineKey;
            this.isMatrixDisabled = line.isMatrixDisabled;

            // The group overrides are copied as they are, null or not, so a copy falls back to the
            // table in the same way as its source.
            this.groupFactorId = line.groupFactorId;
            this.groupFactor = line.groupFactor;

            if (isRest)
            {
                // These overrides take the remaining stitches as raw values. SteppingX returns an
                // override directly, so the remainder gets no 1x1 doubling and no sign flip for
                // the half or direction.
                this.steppingX = line.ShapeLine.LineSteppingRemainingXInStitches;
                this.steppingY = line.ShapeLine.LineSteppingRemainingYInStitches;
                this.IsFirstLine = false;
                // The backing field is written instead of the property, so the group overrides
                // copied just above are not reset to 0 and 1.
                this.isGroupRepeatExpanded = true;
                this.IsLineRepeatExpanded = true;
                this.IsLastRepeatedLine = true;
            }
            else
            {
                // A normal copy keeps the source's flags and start position, but not its stepping
                // overrides. Its stepping is therefore computed again from the table entry.
                this.IsFirstLine = line.IsFirstLine;
                this.isGroupRepeatExpanded = line.isGroupRepeatExpanded;
                this.IsLineRepeatExpanded = line.IsLineRepeatExpanded;
                this.IsLastRepeatedLine = line.IsLastRepeatedLine;
                // In the rest branch startPosition is not copied and stays at its default, so the
                // caller has to place the remainder line.
                this.startPosition = line.startPosition;
            }
        }

        /// <summary>
        /// The form shape lines
        /// </summary>
        internal FormShapeLines FormShapeLines { get; set; }

        /// <summary>
        /// Gets the shape element.
        /// </summary>
        /// <value>
        /// The shape element.
        /// </value>
        public IShapeElementData ShapeElement { get { return this.FormShapeLines?.FormShapeElement.ShapeElement; } }

        /// <summary>
        /// Gets the main line key.
        /// </summary>
        /// <value>
        /// The main line key.
        /// </value>
        public Key16 MainLineKey { get { return this.mainLineKey; } }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        public Key16 Key { get { return this.shapeLine.Key; } }

        /// <summary>
        /// Gets the table item shape line.
        /// </summary>
        /// <value>
        /// The table item shape line.
        /// </value>
        public ITableItemRefShapeLine TableItemShapeLine { get { return this.shapeLine; } }

        /// <summary>
        /// Gets the rotation.
        /// </summary>
        /// <value>
        /// The rotation.
        /// </value>
        public RotationType Rotation { get { return this.FormShapeLines.RotationType; } }

        /// <summary>
        /// Gets the main table item shape line.
        /// </summary>
        /// <value>
        /// The main table item shape line.
        /// </value>
        public ITableItemRefShapeLine TableItemShapeLineMain { get { return this.dataReferences.CurrentSingleShape.TableShapeLine[this.mainLineKey]; } }

        /// <summary>
        /// <c>true</c> if this instance is first line; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsFirstLine { get; set; }

        /// <summary>
        /// <c>true</c> if this instance is dummy line; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsDummyLine { get; set; }

        /// <summary>
        /// true if this instance has rest; otherwise, false
        /// </summary>
        public Boolean HasRest { get; set; }

        /// <summary>
        /// <c>true</c> if this instance is left half; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsLeftHalf { get { return this.shapeLine.LineLocationForMainLine == LineLocation.LeftHalf; } }

        /// <summary>
        /// <c>true</c> if this instance is right half; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsRightHalf { get { return this.shapeLine.LineLocationForMainLine == LineLocation.RightHalf; } }

        /// <summary>
        /// Gets the group factor identifier.
        /// </summary>
        /// <value>
        /// The group factor identifier.
        /// </value>
        public ushort GroupFactorId { get { return groupFactorId.HasValue ? (ushort)groupFactorId : this.shapeLine.GroupFactorId; } set { groupFactorId = value; } }

        /// <summary>
        /// Gets the line location for main line.
        /// </summary>
        /// <value>
        /// The line location for main line.
        /// </value>
        public LineLocation LineLocationForMainLine { get { return this.shapeLine.LineLocationForMainLine; } }

        /// <summary>
        /// Gets the form shape element.
        /// </summary>
        /// <value>
        /// The form shape element.
        /// </value>
        public FormShapeElement FormShapeElement { get { return this.FormShapeLines?.FormShapeElement; } }

        /// <summary>
        /// Gets the narrowing look.
        /// </summary>
        /// <value>
        /// The narrowing look.
        /// </value>
        public ShapeNarrowingLook? ShapeNarrowingLook { get { return this.shapeLine.Narrowing.ShapeNarrowingLook; } }

        /// <summary>
        /// Gets the group factor.
        /// </summary>
        /// <value>
        /// The group factor.
        /// </value>
        public UInt16 GroupFactor { get { return this.groupFactor ?? this.shapeLine.GroupFactor; } set { this.groupFactor = value; } }

        /// <summary>
        /// <c>true</c> if this instance is group repeat expanded; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsGroupRepeatExpanded
        {
            // Returns only the flag. The effect of expanding lies in what the setter does to the
            // group values.
            get { return this.isGroupRepeatExpanded; }
            set
            {
                this.isGroupRepeatExpanded = value;
                // Turning the flag on replaces the group overrides with id 0 and factor 1, so the
                // line counts as ungrouped. Turning it off leaves the current overrides in place
                // instead of returning to the table values.
                if (value)
                {
                    this.GroupFactorId = 0;
                    this.GroupFactor = 1;
                }
            }
        }

        /// <summary>
        /// Gets the stepping factor.
        /// </summary>
        /// <value>
        /// The stepping factor.
        /// </value>
        public UInt16 SteppingFactor { get { return this.IsLineRepeatExpanded ? (UInt16)1 : this.shapeLine.SteppingFactor; } }

        /// <summary>
        /// <c>true</c> if this instance is line repeat expanded; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsLineRepeatExpanded { get; set; }

        /// <summary>
        /// <c>true</c> if this instance is last repeated line; otherwise, <c>false</c>.
        /// </summary>
        public Boolean IsLastRepeatedLine { get; set; }

        /// <summary>
        /// Gets the stepping x.
        /// </summary>
        /// <value>
        /// The stepping x.
        /// </value>
        public Int32 SteppingX
        {
            get
            {
                // An explicit value, set through the property or by the rest copy, wins over the
                // computed stepping without any scaling or sign change.
                if (this.steppingX.HasValue)
                {
                    return this.steppingX.Value;
                }

                // In 1x1 technic each table stitch covers two positions, so the table value is
                // doubled.
                Int32 steps = this.dataReferences.Is1x1Technic ? 2 : 1;
                Int32 returnvalue = this.shapeLine.LineSteppingXInStitches * steps;

                // The sign depends on the element direction and the half. For example, a table
                // value of 3 in 1x1 technic gives 6. On an increasing element a left-half line
                // returns -6, and on a decreasing element a right-half line returns -6. Any other
                // location keeps +6.
                if (!this.ShapeElement.IsIncreasing)
                {
                    if (this.shapeLine.LineLocationForMainLine == LineLocation.RightHalf)
                    {
                        returnvalue *= -1;
                    }
                }
                else
                {
                    if (this.shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                    {
                        returnvalue *= -1;
                    }
                }

                return returnvalue;
            }
            set
            {
                this.steppingX = value;
            }
        }

        /// <summary>
        /// Gets the stepping y.
        /// </summary>
        /// <value>
        /// The stepping y.
        /// </value>
        public Int32 SteppingY
        {
            get
            {
                // As with X, a stored override wins. Otherwise Y is the table value with no
                // doubling or sign rule.
                if (this.steppingY.HasValue)
                {
                    return this.steppingY.Value;
                }

                return this.shapeLine.LineSteppingYInStitches;
            }
            set
            {
                this.steppingY = value;
            }
        }

        /// <summary>
        /// Gets the stepping.
        /// </summary>
        /// <value>
        /// The stepping.
        /// </value>
        public Position<Int32> Stepping { get { return new Position<int>(this.SteppingX, this.SteppingY); } }

        /// <summary>
        /// Gets or sets the start position for mark.
        /// </summary>
        /// <value>
        /// The start position for mark.
        /// </value>
        public Position<Int32>? StartPositionForMark { get; set; }

        /// <summary>
        /// Gets or sets the end position for mark.
        /// </summary>
        /// <value>
        /// The end position for mark.
        /// </value>
        public Position<Int32>? EndPositionForMark { get; set; }

        /// <summary>
        /// Gets the start position.
        /// </summary>
        /// <value>
        /// The start position.
        /// </value>
        public Position<Int32> StartPosition { get { return this.startPosition; } set { this.startPosition = value; } }

        /// <summary>
        /// Gets the end position.
        /// </summary>
        /// <value>
        /// The end position.
        /// </value>
        public Position<Int32> EndPosition
        {
            get
            {
                // An end position set explicitly is returned as it is and no longer follows
                // StartPosition or stepping changes.
                if (this.endPosition.HasValue)
                {
                    return (Position<int>)this.endPosition;
                }

                // Otherwise the end is start plus stepping. For example, start (10,5) with
                // stepping (-6,2) gives (4,7).
                Position<int> steppingPosition = this.Stepping;
                return new Position<int>(this.startPosition.X + steppingPosition.X, this.startPosition.Y + steppingPosition.Y);
            }
            set { this.endPosition = value; }
        }

        /// <summary>
        /// Gets the shape line.
        /// </summary>
        /// <value>The shape line.</value>
        public ITableItemRefShapeLine ShapeLine { get { return this.shapeLine; } }

        /// <summary>
        /// Gets the raster stepping.
        /// </summary>
        /// <value>
        /// The raster stepping.
        /// </value>
        public System.Collections.Generic.IEnumerable<Data.Position<Int32>> RasterSteppings { get { return this.rasterSteppings; } }

        /// <summary>
        /// Traces the data.
        /// </summary>
        public void TraceData()
        {
            UInt16 steppingFactor = this.SteppingFactor;
            UInt16 groupFactor = this.GroupFactor;
        }

        /// <summary>
        /// The fields marked readonly are fixed at construction. The nullable fields below are
        /// overrides, and null means the table line or the computed value is used.
        /// </summary>
        private readonly DataReferences dataReferences;
        private readonly ITableItemRefShapeLine shapeLine;
        private readonly Key16 mainLineKey;
        private readonly Boolean isMatrixDisabled;

        /// <summary>
        /// When these two are null, GroupFactorId and GroupFactor read from the table line.
        /// </summary>
        private System.Nullable<UInt16> groupFactorId;
        private System.Nullable<UInt16> groupFactor;
        private Boolean isGroupRepeatExpanded;
        /// <summary>
        /// When these two are null, SteppingX and SteppingY are computed from the table line.
        /// </summary>
        private System.Nullable<Int32> steppingY;
        private System.Nullable<Int32> steppingX;
        private Position<Int32> startPosition;
        /// <summary>
        /// Null means EndPosition is derived from startPosition plus the stepping.
        /// </summary>
        private System.Nullable<Position<Int32>> endPosition;

        /// <summary>
        /// Each DoRasterize call appends to this list and nothing clears it, so calling DoRasterize
        /// twice records the steppings twice.
        /// </summary>
        private readonly System.Collections.Generic.List<Data.Position<Int32>> rasterSteppings = [];

        internal void DoRasterize(
            RasterFormShapeElementInfo rasterFormShapeElementInfo,
            TemporaryRasterMatrix tempRasterMatrix,
            ref Boolean isFirstLine)
        {
            // Both values come from the overrides or the table with the 1x1 and sign rules
            // applied, so the matrix walk uses the same stepping as EndPosition.
            int stepX = this.SteppingX;
            int stepY = this.SteppingY;
            // This is the key written into cell edges. The matrix checks below treat 0 as an empty
            // edge.
            ushort key = this.Key.Key;

            // The stepping is split into axis moves. A downward line goes horizontal first and
            // then vertical, and any other line goes vertical first and then horizontal. For
            // example, (3,-2) becomes (3,0),(0,-2), and (3,2) becomes (0,2),(3,0).
            var steppings = new System.Collections.Generic.List<Position<int>>();

            if (stepY < 0 && stepX != 0)
            {
                steppings.Add(new Position<int>(stepX, 0));
            }

            if (stepY != 0)
            {
                steppings.Add(new Position<int>(0, stepY));
            }

            if (stepY >= 0 && stepX != 0)
            {
                steppings.Add(new Position<int>(stepX, 0));
            }

            // A zero stepping still records one (0,0) entry, so every call adds at least one
            // stepping.
            if (stepY == 0 && stepX == 0)
            {
                steppings.Add(new Position<int>(0, 0));
            }

            // The collection expression makes an array from the temporary list and its entries are
            // appended to the line's list.
            this.rasterSteppings.AddRange([.. steppings]);

            if (!this.isMatrixDisabled)
            {
                // The cursor starts where the previous line left it, because the shared info
                // object carries the position from line to line.
                int positionX = rasterFormShapeElementInfo.PositionX;
                int positionY = rasterFormShapeElementInfo.PositionY;

                // A zero step counts as positive. This matters only for stepDirY when stepY is 0,
                // which can reach the horizontal blocks but not the vertical loop.
                int stepDirX = stepX < 0 ? -1 : +1;
                int stepDirY = stepY < 0 ? -1 : +1;

                // This is the horizontal part of a downward line. It runs before the vertical
                // part, so it uses the border and directions left by the previous line.
                if (stepY < 0 && stepX != 0)
                {
                    // When the element has no border yet, the side comes from the first Y stepping
                    // of the whole line collection. A positive value gives the bottom edge, and
                    // anything else gives the top edge one row lower. A rightward move also starts
                    // one column to the right.
                    if (rasterFormShapeElementInfo.Border == RasterBorderType.None)
                    {
                        if (this.FormShapeLines.FirstYStepping > 0)
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                            rasterFormShapeElementInfo.LastDirectionY = DirectionKind.ToBottom;
                            if (stepX > 0)
                            {
                                positionX++;
                            }
                        }
                        else
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                            rasterFormShapeElementInfo.LastDirectionY = DirectionKind.ToTop;
                            if (stepX > 0)
                            {
                                positionX++;
                            }
                            positionY--;
                        }
                    }


                    // One cell is marked for each stitch of |stepX|. For example, stepX -3 marks
                    // three cells, moving left by one after the first.
                    int r = Math.Abs(stepX);
                    for (int i = 0; i < r; i++)
                    {
                        //DoFillMatrix

                        if (i > 0)
                        {
                            positionX += stepDirX;
                        }

                        // The last vertical direction decides which horizontal edge is written:
                        // the top edge after moving up, the bottom edge after moving down.
                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToTop)
                        {
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            case RasterBorderType.TopBorder:
                                {
                                    // If the first cell's top edge already carries a key and the
                                    // move continues in the same X direction as before, the cursor
                                    // moves one cell further so the earlier key is not
                                    // overwritten.
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).topKey != 0)
                                    {
                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToRight && stepDirX > 0)
                                        {
                                            positionX += stepDirX;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToLeft && stepDirX < 0)
                                        {
                                            positionX += stepDirX;
                                        }
                                    }

                                    // The cell is read, changed and written back as a whole,
                                    // because Get returns a copy of the cell that has to be stored
                                    // again with Set.
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;

                            // Coming off a vertical left border, a leftward move first steps one
                            // column left. The border then becomes top, so later cells of this
                            // move take the TopBorder case.
                            case RasterBorderType.LeftBorder:
                                {
                                    if (stepX < 0)
                                    {
                                        positionX--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                                }
                                break;

                            // Coming off a vertical right border, a rightward move first steps one
                            // column right before it turns into a top border.
                            case RasterBorderType.RightBorder:
                                {
                                    if (stepX > 0)
                                    {
                                        positionX++;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                                }
                                break;

                            default:
                                break;
                            }
                        }
                        else
                        {
                            // After a downward move the bottom edge is written. These cases mirror
                            // the top-edge cases above, with bottomKey used in place of topKey.
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            case RasterBorderType.BottomBorder:
                                {
                                    // As on the top edge, a first cell that already has a bottom
                                    // key is skipped when the X direction continues unchanged.
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).bottomKey != 0)
                                    {
                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToRight && stepDirX > 0)
                                        {
                                            positionX += stepDirX;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToLeft && stepDirX < 0)
                                        {
                                            positionX += stepDirX;
                                        }
                                    }
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;

                            case RasterBorderType.LeftBorder:
                                {
                                    if (stepX < 0)
                                    {
                                        positionX--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    // The switch happens on the first cell, so the remaining cells
                                    // of this move go through the BottomBorder case.
                                    rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                                }
                                break;

                            case RasterBorderType.RightBorder:
                                {
                                    if (stepX > 0)
                                    {
                                        positionX++;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                                }
                                break;
                            }
                        }
                    }

                    // The X direction is recorded so the next vertical move picks the left or
                    // right edge, and the next horizontal move can test whether it continues the
                    // same way.
                    rasterFormShapeElementInfo.LastDirectionX = stepDirX < 0 ? DirectionKind.ToLeft : DirectionKind.ToRight;
                }

                // This is the vertical part. It runs for any nonzero stepY and sits between the
                // two horizontal blocks, which gives the axis order described for the steppings
                // above.
                if (stepY != 0)
                {
                    // Border liegt links -> +1 Pixel X Position erhoehen (Border liegt rechts)
                    // Border liegt rechts -> Position nicht veraendern
                    if (rasterFormShapeElementInfo.Border == RasterBorderType.None)
                    {
                        // If the collection's first Y stepping is negative, the vertical run
                        // starts one row lower.
                        if (this.FormShapeLines.FirstYStepping < 0)
                        {
                            positionY--;
                        }

                        // The starting side comes from the collection's first X stepping. A
                        // positive value gives a left border one column to the right, and a
                        // negative value gives a right border. When it is zero, clockwise rotation
                        // gives the left border and other rotations give the right border.
                        if (this.FormShapeLines.FirstXStepping > 0)
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.LeftBorder;
                            rasterFormShapeElementInfo.LastDirectionX = DirectionKind.ToLeft;
                            positionX++;
                        }
                        else if (this.FormShapeLines.FirstXStepping < 0)
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.RightBorder;
                            rasterFormShapeElementInfo.LastDirectionX = DirectionKind.ToRight;
                        }
                        else if (this.FormShapeLines.RotationType == RotationType.Clockwise)
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.LeftBorder;
                            rasterFormShapeElementInfo.LastDirectionX = DirectionKind.ToLeft;
                            positionX++;
                        }
                        else
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.RightBorder;
                            rasterFormShapeElementInfo.LastDirectionX = DirectionKind.ToRight;
                        }
                    }


                    // One cell is marked for each stitch of |stepY|, moving by stepDirY after the
                    // first.
                    int r = Math.Abs(stepY);
                    for (int i = 0; i < r; i++)  // DoFillMatrix
                    {
                        if (i > 0)
                        {
                            positionY += stepDirY;
                        }

                        // The last horizontal direction decides which vertical edge holds the key:
                        // the left edge after moving left, otherwise the right edge.
                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToLeft)
                        {
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            case RasterBorderType.LeftBorder:
                                {
                                    // This collision check applies only to the first cell, when
                                    // its left edge is already taken.
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).leftKey != 0)
                                    {
                                        // Continuing upward after an upward move skips the taken
                                        // cell, except on the first line. There the first cell is
                                        // written even when taken.
                                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToTop && stepDirY > 0 && !isFirstLine)
                                        {
                                            positionY += stepDirY;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToBottom && stepDirY < 0)
                                        {
                                            var currentCell = tempRasterMatrix.Get(positionY, positionX);
                                            if (currentCell.leftKey != 0 && currentCell.leftKey != key)
                                            {
                                                positionY += stepDirY;
                                            }
                                            else
                                            {
                                                positionY += stepDirY;
                                            }
                                        }
                                    }

                                    // If another line's key sits on this left edge, it is moved to
                                    // the right edge of the cell at positionX - 1 before this
                                    // line's key replaces it, so the other line's border is kept
                                    // on the neighbour.
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    if (cell.leftKey != 0 && cell.leftKey != key)
                                    {
                                        var leftCell = tempRasterMatrix.Get(positionY, positionX - 1);

                                        leftCell.rightKey = cell.leftKey;
                                        tempRasterMatrix.Set(positionY, positionX - 1, leftCell);
                                    }

                                    cell.leftKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;

                            // Turning from a bottom border onto a left edge while moving down
                            // first steps one row down, and the border becomes left for the rest
                            // of the run.
                            case RasterBorderType.BottomBorder:
                                {
                                    if (stepY < 0)
                                    {
                                        positionY--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.leftKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.LeftBorder;
                                }
                                break;

                            // Turning from a top border while moving up first steps one row up. It
                            // then keeps any other line's key on the left neighbour, as in the
                            // LeftBorder case.
                            case RasterBorderType.TopBorder:
                                {
                                    if (stepY > 0)
                                    {
                                        positionY++;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);

                                    if (cell.leftKey != 0 && cell.leftKey != key)
                                    {
                                        var leftCell = tempRasterMatrix.Get(positionY, positionX - 1);

                                        leftCell.rightKey = cell.leftKey;
                                        tempRasterMatrix.Set(positionY, positionX - 1, leftCell);
                                    }

                                    cell.leftKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);

                                    rasterFormShapeElementInfo.Border = RasterBorderType.LeftBorder;
                                }
                                break;
                            }
                        }
                        else
                        {
                            // The right-edge cases mirror the left-edge ones. Displaced keys go to
                            // the left edge of the cell at positionX + 1.
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            // Turning from a bottom border while moving down steps one row down
                            // and then marks the right edge.
                            case RasterBorderType.BottomBorder:
                                {
                                    if (stepY < 0)
                                    {
                                        positionY--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.rightKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.RightBorder;
                                }
                                break;

                            // Turning from a top border while moving up steps one row up and then
                            // marks the right edge.
                            case RasterBorderType.TopBorder:
                                {
                                    if (stepY > 0)
                                    {
                                        positionY++;
                                    }
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.rightKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.RightBorder;
                                }
                                break;

                            // This is the right-edge counterpart of the LeftBorder case. The same
                            // first-cell skip applies, including the exception for the first line.
                            case RasterBorderType.RightBorder:
                                {
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).rightKey != 0)
                                    {
                                        // isFirstLine is only read in this method. It stops the
                                        // upward skip on the very first line.
                                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToTop && stepDirY > 0 && !isFirstLine)
                                        {
                                            positionY += stepDirY;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToBottom && stepDirY < 0)
                                        {
                                            var currentCell = tempRasterMatrix.Get(positionY, positionX);
                                            if (currentCell.rightKey != 0 && currentCell.rightKey != key)
                                            {
                                                positionY += stepDirY;
                                            }
                                            else
                                            {
                                                positionY += stepDirY;
                                            }
                                        }
                                    }

                                    // Another line's right-edge key is moved to the left edge of
                                    // the next cell to the right before this key overwrites it.
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    if (cell.rightKey != 0 && cell.rightKey != key)
                                    {
                                        var rightCell = tempRasterMatrix.Get(positionY, positionX + 1);

                                        rightCell.leftKey = cell.rightKey;
                                        tempRasterMatrix.Set(positionY, positionX + 1, rightCell);
                                    }

                                    cell.rightKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;
                            }
                        }
                    }

                    // A negative stepY is recorded as ToBottom and a positive one as ToTop. The
                    // next horizontal move then writes the bottom or top edge to match.
                    rasterFormShapeElementInfo.LastDirectionY = stepDirY < 0 ? DirectionKind.ToBottom : DirectionKind.ToTop;
                }


                // This is the horizontal part for flat or upward lines. It runs after the vertical
                // part, so the border and directions it sees are the ones that part has just set.
                if (stepY >= 0 && stepX != 0)
                {
                    // Border liegt unten -> +1 Pixel X Position erhoehen (Border liegt oben rechts)
                    // Border liegt oben -> +1 Pixel X und eine Zeile oben
                    if (rasterFormShapeElementInfo.Border == RasterBorderType.None)
                    {
                        // This block does the same as the horizontal block for downward lines.
                        // With no border yet, a positive first Y stepping starts on the bottom
                        // edge, and anything else starts on the top edge one row lower, with one
                        // extra column for rightward moves.
                        if (this.FormShapeLines.FirstYStepping > 0)
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                            rasterFormShapeElementInfo.LastDirectionY = DirectionKind.ToBottom;
                            if (stepX > 0)
                            {
                                positionX++;
                            }
                        }
                        else
                        {
                            rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                            rasterFormShapeElementInfo.LastDirectionY = DirectionKind.ToTop;
                            if (stepX > 0)
                            {
                                positionX++;
                            }
                            positionY--;
                        }
                    }


                    // One cell is marked for each stitch of |stepX|, with the same edge rules as
                    // the downward-line horizontal loop.
                    int r = Math.Abs(stepX);
                    for (int i = 0; i < r; i++)
                    {
                        if (i > 0)
                        {
                            positionX += stepDirX;
                        }

                        // The edge written depends on the last vertical direction: the top edge
                        // after moving up, the bottom edge after moving down.
                        if (rasterFormShapeElementInfo.LastDirectionY == DirectionKind.ToTop)
                        {
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            // As before, a taken first top edge is skipped only when the X
                            // direction continues unchanged.
                            case RasterBorderType.TopBorder:
                                {
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).topKey != 0)
                                    {
                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToRight && stepDirX > 0)
                                        {
                                            positionX += stepDirX;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToLeft && stepDirX < 0)
                                        {
                                            positionX += stepDirX;
                                        }
                                    }
                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;

                            case RasterBorderType.LeftBorder:
                                {
                                    if (stepX < 0)
                                    {
                                        positionX--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                                }
                                break;

                            case RasterBorderType.RightBorder:
                                {
                                    if (stepX > 0)
                                    {
                                        positionX++;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.topKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.TopBorder;
                                }
                                break;
                            }
                        }
                        else
                        {
                            switch (rasterFormShapeElementInfo.Border)
                            {
                            // If the first cell's bottom edge already holds a key and the X
                            // direction is unchanged, the cursor advances one more cell so that
                            // key is kept.
                            case RasterBorderType.BottomBorder:
                                {
                                    if (i == 0 && tempRasterMatrix.Get(positionY, positionX).bottomKey != 0)
                                    {
                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToRight && stepDirX > 0)
                                        {
                                            positionX += stepDirX;
                                        }

                                        if (rasterFormShapeElementInfo.LastDirectionX == DirectionKind.ToLeft && stepDirX < 0)
                                        {
                                            positionX += stepDirX;
                                        }
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                }
                                break;

                            case RasterBorderType.LeftBorder:
                                {
                                    if (stepX < 0)
                                    {
                                        positionX--;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                                }
                                break;

                            case RasterBorderType.RightBorder:
                                {
                                    if (stepX > 0)
                                    {
                                        positionX++;
                                    }

                                    var cell = tempRasterMatrix.Get(positionY, positionX);
                                    cell.bottomKey = key;
                                    tempRasterMatrix.Set(positionY, positionX, cell);
                                    rasterFormShapeElementInfo.Border = RasterBorderType.BottomBorder;
                                }
                                break;
                            }
                        }
                    }

                    // The last X direction is stored for the next line's vertical run and
                    // collision checks.
                    rasterFormShapeElementInfo.LastDirectionX = stepDirX < 0 ? DirectionKind.ToLeft : DirectionKind.ToRight;
                }

                // The cursor is written back so the next line continues from the cell where this
                // one ended.
                rasterFormShapeElementInfo.PositionX = positionX;
                rasterFormShapeElementInfo.PositionY = positionY;
            }
        }

    }
}
