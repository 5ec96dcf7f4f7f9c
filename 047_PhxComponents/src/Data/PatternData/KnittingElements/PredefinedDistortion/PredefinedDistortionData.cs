/*
 * Keeps one predefined distortion: an Id, matrix size, original point, translation offset, region
 * kind, default flag, an optional thumbnail, and six parallel jagged arrays indexed [y][x]. Those
 * arrays hold needle actions, X/Y/Z distortion, lightness and native needle actions. Guarded
 * scalar setters mark the owning PredefinedDistortionCollection as modified and raise Changed
 * through a WeakEvent; the array properties are plain auto-properties that do neither. Save writes
 * storage version 1 as attributes plus one k0 child per cell. Load sizes the arrays from the
 * stored height and width, then places each k0 cell at its own stored y and x.
 */
using System;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion
{
    /// <summary>
    ///     Holds the data of one predefined distortion.
    /// </summary>
    public class PredefinedDistortionData : IPredefinedDistortionData
    {
        /// <summary>
        /// The subscriber store behind Changed; FireChangedEvent is the only place it is raised.
        /// </summary>
        private readonly Phx.Components.Infrastructure.WeakEvent changedEvent = new Phx.Components.Infrastructure.WeakEvent();
        /// <summary>
        /// Each new instance gets a fresh Guid, so two new instances never share an Id until the Id
        /// setter, CopyTo or Load replaces it.
        /// </summary>
        private Guid id = Guid.NewGuid();

        private Phx.Components.Data.Dimension<int> matrixSize;
        private Phx.Components.Data.Position<int> originalPoint;
        private Phx.Components.Data.Position<int> translationOffset;

        /// <summary>
        /// Null means there is no thumbnail; Save then omits attribute a6.
        /// </summary>
        [CanBeNull] private byte[] thumbnail;

        private ModuleRegionKind regionKind;
        private bool isDefault;
        /// <summary>
        /// The collection notified by SetModified. The parameterless constructor leaves it null, so
        /// modifications go unreported until Relocate supplies a collection.
        /// </summary>
        private PredefinedDistortionCollection modifyParent;

        public PredefinedDistortionData()
        {
        }

        public PredefinedDistortionData(PredefinedDistortionCollection modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        #region Events

        /// <summary>
        /// Add and remove are forwarded straight to changedEvent. FireChangedEvent raises it with
        /// the changed property as the argument.
        /// </summary>
        public event EventHandler<EventArgs<PredefinedDistortionDataProperties>> Changed
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        #endregion


        #region ICloneable Members

        /// <summary>
        /// Compares step by step and returns false at the first difference: first the Id, then the
        /// matrix size, original point, translation offset and default flag, then each jagged array
        /// and finally the thumbnail. Because the Id comes first, two distortions with identical
        /// contents but different Ids are unequal. CopyTo copies the Id, so a copy passes this
        /// first step.
        /// </summary>
        public bool Equals(PredefinedDistortionData other)
        {
            // Ids are created individual and are never the equal unless they represent the same item
            if (!this.Id.Equals(other.Id))
            {
                return false;
            }

            if (!this.MatrixSize.Equals(other.MatrixSize))
            {
                return false;
            }

            if (!this.OriginalPoint.Equals(other.OriginalPoint))
            {
                return false;
            }

            if (!this.TranslationOffset.Equals(other.TranslationOffset))
            {
                return false;
            }

            if (!this.IsDefault.Equals(other.IsDefault))
            {
                return false;
            }

            // The outer lengths are checked first, and each row length is checked before its
            // cells, so indexing other's [y][x] stays within that row. For example, rows of length
            // 4 and 5 return false before any cell is read.
            if (!this.NeedleActions.Length.Equals(other.NeedleActions.Length))
            {
                return false;
            }

            for (int y = 0; y < this.NeedleActions.Length; y++)
            {
                if (!this.NeedleActions[y].Length.Equals(other.NeedleActions[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.NeedleActions[y].Length; x++)
                {
                    if (!this.NeedleActions[y][x].Equals(other.NeedleActions[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            if (!this.DistortionX.Length.Equals(other.DistortionX.Length))
            {
                return false;
            }

            for (int y = 0; y < this.DistortionX.Length; y++)
            {
                if (!this.DistortionX[y].Length.Equals(other.DistortionX[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.DistortionX[y].Length; x++)
                {
                    if (!this.DistortionX[y][x].Equals(other.DistortionX[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            if (!this.DistortionY.Length.Equals(other.DistortionY.Length))
            {
                return false;
            }

            for (int y = 0; y < this.DistortionY.Length; y++)
            {
                if (!this.DistortionY[y].Length.Equals(other.DistortionY[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.DistortionY[y].Length; x++)
                {
                    if (!this.DistortionY[y][x].Equals(other.DistortionY[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            if (!this.DistortionZ.Length.Equals(other.DistortionY.Length))
            {
                return false;
            }

            for (int y = 0; y < this.DistortionZ.Length; y++)
            {
                if (!this.DistortionZ[y].Length.Equals(other.DistortionZ[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.DistortionZ[y].Length; x++)
                {
                    if (!this.DistortionZ[y][x].Equals(other.DistortionZ[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            if (!this.Lightness.Length.Equals(other.Lightness.Length))
            {
                return false;
            }

            for (int y = 0; y < this.Lightness.Length; y++)
            {
                if (!this.Lightness[y].Length.Equals(other.Lightness[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.Lightness[y].Length; x++)
                {
                    if (!this.Lightness[y][x].Equals(other.Lightness[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            if (!this.NativeNeedleActions.Length.Equals(other.NativeNeedleActions.Length))
            {
                return false;
            }

            for (int y = 0; y < this.NativeNeedleActions.Length; y++)
            {
                if (!this.NativeNeedleActions[y].Length.Equals(other.NativeNeedleActions[y].Length))
                {
                    return false;
                }

                for (int x = 0; x < this.NativeNeedleActions[y].Length; x++)
                {
                    if (!this.NativeNeedleActions[y][x].Equals(other.NativeNeedleActions[y][x]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            // The thumbnail bytes are compared only when both sides have a thumbnail. If either
            // side is null, this step adds no difference and the result rests on the earlier
            // checks.
            if (Thumbnail != null && other.Thumbnail != null)
            {
                if (!this.Thumbnail.Length.Equals(other.Thumbnail.Length))
                {
                    return false;
                }

                for (int i = 0; i < this.Thumbnail.Length; i++)
                {
                    if (!this.Thumbnail[i].Equals(other.Thumbnail[i]))
                    {
                        // Already one value does not match, no need to check further
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// There is no equality guard here: every assignment marks the collection modified and
        /// raises Changed, even when the value is the same.
        /// </summary>
        public ModuleRegionKind RegionKind
        {
            get { return this.regionKind; }
            set
            {
                this.regionKind = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.RegionKind);
            }
        }

        /// <summary>
        /// Only swaps the collection that receives modification notices; it neither marks anything
        /// modified nor raises Changed.
        /// </summary>
        public void Relocate(PredefinedDistortionCollection newModifyParent)
        {
            this.modifyParent = newModifyParent;
        }

        /// <summary>
        /// Forwards to the owning collection. It does nothing while there is no owner.
        /// </summary>
        public void SetModified()
        {
            this.modifyParent?.SetModified();
        }

        public Guid Id
        {
            get { return this.id; }
            // Unlike the other guarded setters, a new Id only marks the collection modified and
            // raises no Changed event.
            set
            {
                if (this.id.Equals(value))
                {
                    return;
                }

                this.id = value;
                this.SetModified();
            }
        }

        /// <summary>
        /// Gets or sets the size of the matrix.
        /// </summary>
        public Dimension<int> MatrixSize
        {
            get { return this.matrixSize; }
            set
            {
                // The guard means that assigning an equal size neither marks the collection
                // modified nor raises Changed. The same pattern is used by OriginalPoint,
                // TranslationOffset and IsDefault.
                if (this.matrixSize.Equals(value))
                {
                    return;
                }

                this.matrixSize = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.MatrixSize);
            }
        }

        /// <summary>
        /// Gets or sets the original point.
        /// </summary>
        public Position<int> OriginalPoint
        {
            get { return this.originalPoint; }
            set
            {
                if (this.originalPoint.Equals(value))
                {
                    return;
                }

                this.originalPoint = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.OriginalPoint);
            }
        }

        /// <summary>
        /// Gets or sets the start point of the distortion matrix withing the start knitting element.
        /// </summary>
        public Position<int> TranslationOffset
        {
            get { return this.translationOffset; }
            set
            {
                if (this.translationOffset.Equals(value))
                {
                    return;
                }

                this.translationOffset = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.TranslationOffset);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the distortion is the default distortion.
        /// </summary>
        public bool IsDefault
        {
            get { return this.isDefault; }
            set
            {
                if (this.isDefault.Equals(value))
                {
                    return;
                }

                this.isDefault = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.IsDefault);
            }
        }

        /// <summary>
        /// Gets or sets the needle actions.
        /// </summary>
        public NeedleActionIds[][] NeedleActions { get; set; }

        /// <summary>
        /// Like the other array properties, this is a plain auto-property: replacing the array
        /// neither marks anything modified nor raises Changed. Save, Load, Equals and CopyTo all
        /// index it with the same [y][x] shape as NeedleActions.
        /// </summary>
        public FrontRearFloat[][] DistortionX { get; set; }

        /// <summary>
        /// Gets or sets the y distortion. The order is front/rear, y, x therefore.
        /// </summary>
        public FrontRearFloat[][] DistortionY { get; set; }

        public FrontRearFloat[][] DistortionZ { get; set; }

        public FrontRearFloat[][] Lightness { get; set; }

        /// <summary>
        /// Each side is written by Save as an int and read back by Load with Byte.TryParse. A
        /// stored value above 255 is therefore reported as invalid and loads as 0.
        /// </summary>
        public FrontRearByte[][] NativeNeedleActions { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail which represents the distortion.
        /// </summary>
        [CanBeNull]
        public byte[] Thumbnail
        {
            get
            {
                return this.thumbnail;
            }
            // There is no equality guard, and the array reference is stored as is. Later changes
            // to the caller's array show up here without any Changed event.
            set
            {
                this.thumbnail = value;
                this.SetModified();
                this.FireChangedEvent(PredefinedDistortionDataProperties.Thumbnail);
            }
        }

        /// <summary>
        /// Resizes the arrays.
        /// </summary>
        public void ResizeArrays()
        {
            // Width gives the number of columns and Height the number of rows. For example, Width
            // 4 and Height 2 give two rows of four cells. All current cell contents are discarded.
            this.ResizeArrays(this.MatrixSize.Width, this.MatrixSize.Height);
        }

        #region IDataContract Members


        /// <summary>
        /// Saves the specified target node.
        /// </summary>
        /// <param name="schema">The schema.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>The XElement with the data; Null if there is no data.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema maps this data set to a storage version. A value of -1 means the data is
            // not stored at all, so the method returns null without touching targetNode.
            var storageVersion = schema[StorageDataIdentifier.dataset367];

            if (storageVersion == -1)
            {
                return null;
            }

            switch (storageVersion)
            {
                case 1:
                    targetNode.SetAttributeValue("a0", this.Id);
                    targetNode.SetAttributeValue("a1", this.MatrixSize);
                    targetNode.SetAttributeValue("a2", this.OriginalPoint);
                    targetNode.SetAttributeValue("a3", this.TranslationOffset);

                    // Height and width come from the array shape, not from MatrixSize; width is
                    // read from row 0, so every row is taken to be as long as the first; with no
                    // rows both are 0.
                    var height = this.NeedleActions?.Length ?? 0;
                    var width = height > 0 ? this.NeedleActions[0].Length : 0;

                    targetNode.SetAttributeValue("a4", height);
                    targetNode.SetAttributeValue("a5", width);

                    // Without a thumbnail, a6 is left out. On Load, the thumbnail field then keeps
                    // whatever value it already had.
                    if (this.Thumbnail != null)
                    {
                        targetNode.SetAttributeValue("a6", Convert.ToBase64String(this.Thumbnail));
                    }

                    targetNode.SetAttributeValue("a7", this.RegionKind);
                    targetNode.SetAttributeValue("a8", this.IsDefault);

                    // One k0 node is written per cell, row by row. All six arrays are indexed with
                    // NeedleActions' height and width, so they must share its shape, which
                    // ResizeArrays keeps. A 3-row, 2-column matrix yields 6 k0 nodes. Each node
                    // carries its own y and x, so Load does not depend on their order.
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            var elementNode = new YElement("k0");
                            // Each cell node carries the version as well; Load's cell loop skips
                            // that attribute.
                            elementNode.SetVersionAttributeValue(storageVersion);
                            elementNode.SetAttributeValue("a0", y);
                            elementNode.SetAttributeValue("a1", x);

                            elementNode.SetAttributeValue("a2", this.NeedleActions[y][x].Front);
                            elementNode.SetAttributeValue("a3", this.NeedleActions[y][x].Rear);
                            elementNode.SetAttributeValue("a4", this.DistortionX[y][x].Front);
                            elementNode.SetAttributeValue("a5", this.DistortionX[y][x].Rear);
                            elementNode.SetAttributeValue("a6", this.DistortionY[y][x].Front);
                            elementNode.SetAttributeValue("a7", this.DistortionY[y][x].Rear);
                            elementNode.SetAttributeValue("a8", this.DistortionZ[y][x].Front);
                            elementNode.SetAttributeValue("a9", this.DistortionZ[y][x].Rear);
                            elementNode.SetAttributeValue("b0", this.Lightness[y][x].Front);
                            elementNode.SetAttributeValue("b1", this.Lightness[y][x].Rear);
                            // The cast writes the number rather than a type name, which Load reads
                            // back with Byte.TryParse.
                            elementNode.SetAttributeValue("b2", (int)this.NativeNeedleActions[y][x].Front);
                            elementNode.SetAttributeValue("b3", (int)this.NativeNeedleActions[y][x].Rear);

                            targetNode.Add(elementNode);
                        }
                    }

                    // Add node with version number only if there was actual data written
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", storageVersion);
                    }

                    break;

                default:
                    // Nothing has been written to targetNode yet when an unknown version throws.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + storageVersion);
            }

            // Matches the documented contract: a node that ended up with no attributes is reported
            // as no data.
            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Loads the specified source node.
        /// </summary>
        /// <param name="node">The source node.</param>
        /// <returns>
        /// <c>true</c> if a valid node is the input. <c>False</c> indicates that the input has wrong settings and was not read. You may ignore this information.
        /// </returns>
        public bool Load(YElement node)
        {
            // Both start at 0. If a4 or a5 is missing, that dimension is empty, and every k0 cell
            // then fails the position check further down.
            var width = 0;
            var height = 0;

            // -1 is the only case that returns false. An unsupported version is only reported: the
            // method still returns true and leaves every field unchanged.
            var loadVersion = node.VersionAttribute();

            switch (loadVersion)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Attributes may come in any order. Parsed values go straight into the backing
                    // fields through out parameters, bypassing the setters. Loading therefore
                    // neither marks the collection modified nor raises Changed.
                    for (var attr = node.AttribIteratorXmlKindFirst(); attr != XmlKind.None; attr = node.AttribIteratorXmlKindNext())
                    {
                        switch (attr)
                        {
                            case XmlKind.v:
                                break;

                            case XmlKind.a0:
                                if (!node.AttribIteratorValue(out var idString) || !Guid.TryParse(idString, out this.id))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a1:
                                if (!node.AttribIteratorValue(out var matrixSizeString) ||
                                    !Dimension<int>.TryParse(matrixSizeString, out this.matrixSize))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a2:
                                if (!node.AttribIteratorValue(out var originalPointString) ||
                                    !Position<int>.TryParse(originalPointString, out this.originalPoint))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a3:
                                if (!node.AttribIteratorValue(out var translationOffsetString) ||
                                    !Position<int>.TryParse(translationOffsetString, out this.translationOffset))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a4:
                                // Int32.TryParse sets height to 0 when parsing fails, so a bad a4
                                // behaves like a missing one.
                                if (!node.AttribIteratorValue(out var heightString) || !Int32.TryParse(heightString, out height))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a5:
                                if (!node.AttribIteratorValue(out var widthString) || !Int32.TryParse(widthString, out width))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a6:
                                if (!node.AttribIteratorValue(out var thumbnailString))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // The base64 text is decoded into a new byte array, which
                                    // replaces any previous thumbnail.
                                    this.thumbnail = Convert.FromBase64String(thumbnailString);
                                }

                                break;

                            case XmlKind.a7:
                                if (!node.AttribIteratorValue(out var regionKindString) || !System.Enum.TryParse(regionKindString, out this.regionKind))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.a8:
                                if (!node.AttribIteratorValue(out var defaultString) || !Boolean.TryParse(defaultString, out this.isDefault))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            // Unknown attributes only produce a warning and do not stop the load.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attr, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Bounds the allocation by the number of cells actually present. The
                    // multiplication is done in long so that large values cannot overflow int; for
                    // example, 70000 × 70000 = 4,900,000,000. With a4 = 3, a5 = 2 and 6 k0 nodes,
                    // 6 > 6 is false and loading goes on. With a4 = 1000, a5 = 1000 and 6 nodes,
                    // 1,000,000 > 6 resets both to 0. Negative sizes are rejected as well.
                    if (width < 0 || height < 0 || (long)width * height > CountCellNodes(node))
                    {
                        FileReportWriter.AddError(node.Name.LocalName, XmlKind.a4, FileReport.ErrorType.InvalidValue);
                        // Zeroing both makes ResizeArrays allocate empty arrays. Every k0 node
                        // then fails the position check below and is reported, instead of being
                        // written.
                        width = 0;
                        height = 0;
                    }

                    // The arrays are sized from a4 and a5, not from the MatrixSize read from a1,
                    // so after a load the two can differ.
                    this.ResizeArrays(width, height);
                    for (var kind = node.ElementIteratorXmlKindFirst(out var subNode); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(subNode))
                    {
                        switch (kind)
                        {
                            case XmlKind.k0:
                                // Every cell value starts at zero or default, so an attribute
                                // missing from a k0 node leaves that part of the cell at its
                                // default.
                                var position = new Position<int>();
                                NeedleActionId frontNeedleActionId = 0;
                                NeedleActionId rearNeedleActionId = 0;
                                FrontRearFloat distortionX = new FrontRearFloat();
                                FrontRearFloat distortionY = new FrontRearFloat();
                                FrontRearFloat distortionZ = new FrontRearFloat();
                                FrontRearFloat lightness = new FrontRearFloat();
                                FrontRearByte nativeNeedleActions = new FrontRearByte();

                                for (var tagAttr = subNode.AttribIteratorXmlKindFirst(); tagAttr != XmlKind.None; tagAttr = subNode.AttribIteratorXmlKindNext())
                                {
                                    switch (tagAttr)
                                    {
                                        case XmlKind.v:
                                            break;

                                        case XmlKind.a0:
                                            var y = 0;
                                            // Whether the value is unreadable or unparsable, y
                                            // ends up 0. After the error is reported, the cell
                                            // therefore lands in row 0.
                                            if (!subNode.AttribIteratorValue(out var yString) || !Int32.TryParse(yString, out y))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            position.Y = y;
                                            break;

                                        case XmlKind.a1:
                                            var x = 0;
                                            if (!subNode.AttribIteratorValue(out var xString) || !Int32.TryParse(xString, out x))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            position.X = x;
                                            break;

                                        case XmlKind.a2:
                                            // Enum.TryParse accepts either a member name or a
                                            // numeric value for the needle action id.
                                            if (!subNode.AttribIteratorValue(out var actionFrontString) ||
                                                !System.Enum.TryParse(actionFrontString, out frontNeedleActionId))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            break;

                                        case XmlKind.a3:
                                            if (!subNode.AttribIteratorValue(out var actionRearString) ||
                                                !System.Enum.TryParse(actionRearString, out rearNeedleActionId))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            break;

                                        case XmlKind.a4:
                                            // The same fallback as for y applies: a failed parse
                                            // leaves the component at 0.0 after the error is
                                            // reported.
                                            var distortionFX = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionFXString) ||
                                                !Single.TryParse(distortionFXString, out distortionFX))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionX.Front = distortionFX;
                                            break;

                                        case XmlKind.a5:
                                            var distortionRX = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionRXString) ||
                                                !Single.TryParse(distortionRXString, out distortionRX))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionX.Rear = distortionRX;
                                            break;

                                        case XmlKind.a6:
                                            var distortionFY = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionFYString) ||
                                                !Single.TryParse(distortionFYString, out distortionFY))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionY.Front = distortionFY;
                                            break;

                                        case XmlKind.a7:
                                            var distortionRY = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionRYString) ||
                                                !Single.TryParse(distortionRYString, out distortionRY))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionY.Rear = distortionRY;
                                            break;

                                        case XmlKind.a8:
                                            var distortionFZ = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionFZString) ||
                                                !Single.TryParse(distortionFZString, out distortionFZ))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionZ.Front = distortionFZ;
                                            break;

                                        case XmlKind.a9:
                                            var distortionRZ = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var distortionRZString) ||
                                                !Single.TryParse(distortionRZString, out distortionRZ))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            distortionZ.Rear = distortionRZ;
                                            break;

                                        case XmlKind.b0:
                                            var lightnessF = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var lightnessFString) || !Single.TryParse(lightnessFString, out lightnessF))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            lightness.Front = lightnessF;
                                            break;

                                        case XmlKind.b1:
                                            var lightnessR = 0.0f;
                                            if (!subNode.AttribIteratorValue(out var lightnessRString) || !Single.TryParse(lightnessRString, out lightnessR))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            lightness.Rear = lightnessR;
                                            break;

                                        case XmlKind.b2:
                                            // Byte.TryParse rejects anything outside 0 to 255, so
                                            // such a value is reported and stored as 0.
                                            byte nativeNeedleActionF = 0;
                                            if (!subNode.AttribIteratorValue(out var nativeNeedleActionFString) ||
                                                !Byte.TryParse(nativeNeedleActionFString, out nativeNeedleActionF))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            nativeNeedleActions.Front = nativeNeedleActionF;
                                            break;

                                        case XmlKind.b3:
                                            byte nativeNeedleActionR = 0;
                                            if (!subNode.AttribIteratorValue(out var nativeNeedleActionRString) ||
                                                !Byte.TryParse(nativeNeedleActionRString, out nativeNeedleActionR))
                                            {
                                                FileReportWriter.AddError(subNode.Name.LocalName, tagAttr, FileReport.ErrorType.InvalidValue);
                                            }

                                            nativeNeedleActions.Rear = nativeNeedleActionR;
                                            break;

                                        default:
                                            FileReportWriter.AddWarning(subNode.Name.LocalName, tagAttr, FileReport.WarningType.ValueIgnored);
                                            break;
                                    }
                                }

                                // Cells outside the sized arrays are reported and skipped. The
                                // break leaves only this case, so the remaining k0 nodes are still
                                // read. For example, with height 3 and width 2, a node with y = 3
                                // or x = 2 is rejected.
                                if (position.Y < 0 || position.Y >= height || position.X < 0 || position.X >= width)
                                {
                                    FileReportWriter.AddError(subNode.Name.LocalName, XmlKind.a0, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                // If two nodes carry the same y and x, the later one overwrites
                                // the earlier, because each of the six arrays is simply assigned
                                // at that position.
                                this.NeedleActions[position.Y][position.X] = new NeedleActionIds(frontNeedleActionId, rearNeedleActionId);
                                this.DistortionX[position.Y][position.X] = distortionX;
                                this.DistortionY[position.Y][position.X] = distortionY;
                                this.DistortionZ[position.Y][position.X] = distortionZ;
                                this.Lightness[position.Y][position.X] = lightness;
                                this.NativeNeedleActions[position.Y][position.X] = nativeNeedleActions;
                                break;
                            // Child elements other than k0 are only warned about.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }

            // Individual attribute or cell errors are reported to FileReportWriter and do not
            // change the result.
            return true;
        }

        #endregion

        #region ICloneable Members

        public bool Equals(IPredefinedDistortionData other)
        {
            // A null argument returns false; any other value is cast and handed to the
            // field-by-field comparison.
            if (other == null)
            {
                return false;
            }

            return this.Equals((PredefinedDistortionData)other);
        }

        /// <summary>
        /// The scalars are copied through the target's setters, so the target marks its own
        /// collection modified and raises Changed for each value that differs. Its arrays are then
        /// rebuilt and filled cell by cell.
        /// </summary>
        public void CopyTo(PredefinedDistortionData other)
        {
            other.Id = this.Id;
            other.MatrixSize = this.MatrixSize;
            other.OriginalPoint = this.OriginalPoint;
            other.TranslationOffset = this.TranslationOffset;
            other.IsDefault = this.IsDefault;
            // Sizes the target from the MatrixSize just copied; for example, Width 4 and Height 2
            // give two rows of four. The loop below walks this instance's NeedleActions shape, so
            // that shape must fit within MatrixSize.
            other.ResizeArrays();

            for (int y = 0; y < this.NeedleActions.Length; y++)
            {
                for (int x = 0; x < this.NeedleActions[y].Length; x++)
                {
                    other.NeedleActions[y][x] = this.NeedleActions[y][x];
                    other.DistortionX[y][x] = this.DistortionX[y][x];
                    other.DistortionY[y][x] = this.DistortionY[y][x];
                    other.DistortionZ[y][x] = this.DistortionZ[y][x];
                    other.Lightness[y][x] = this.Lightness[y][x];
                    other.NativeNeedleActions[y][x] = this.NativeNeedleActions[y][x];
                }
            }

            // The same byte array instance is now shared, so later edits to its bytes show in both
            // objects.
            other.Thumbnail = this.Thumbnail;
        }

        #endregion


        /// <summary>
        /// Replaces all six arrays with fresh [height][width] arrays, discarding their contents.
        /// Only the NeedleActions cells are filled explicitly with new NeedleActionIds(); the other
        /// arrays keep their element type's default value. Load clamps negative sizes to 0 before
        /// calling this.
        /// </summary>
        private void ResizeArrays(int width, int height)
        {
            this.NeedleActions = new NeedleActionIds[height][];
            this.DistortionX = new FrontRearFloat[height][];
            this.DistortionY = new FrontRearFloat[height][];
            this.DistortionZ = new FrontRearFloat[height][];
            this.Lightness = new FrontRearFloat[height][];
            this.NativeNeedleActions = new FrontRearByte[height][];

            for (int y = 0; y < height; y++)
            {
                this.NeedleActions[y] = new NeedleActionIds[width];
                this.DistortionX[y] = new FrontRearFloat[width];
                this.DistortionY[y] = new FrontRearFloat[width];
                this.DistortionZ[y] = new FrontRearFloat[width];
                this.Lightness[y] = new FrontRearFloat[width];
                this.NativeNeedleActions[y] = new FrontRearByte[width];

                for (int x = 0; x < width; x++)
                {
                    this.NeedleActions[y][x] = new NeedleActionIds();
                }
            }
        }

        /// <summary>
        /// One full pass over the child elements, counting only k0 nodes. Load uses the count
        /// solely to bound width × height before allocating.
        /// </summary>
        private static int CountCellNodes(YElement node)
        {
            var count = 0;
            for (var kind = node.ElementIteratorXmlKindFirst(out var subNode); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(subNode))
            {
                if (kind == XmlKind.k0)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Wraps the property in EventArgs and raises Changed with this instance as the sender.
        /// </summary>
        private void FireChangedEvent(PredefinedDistortionDataProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<PredefinedDistortionDataProperties>(property));
        }
    }
}
