/*
 * Wraps a multi-copy drawing for a view. Every editable property except ExternalStartPosition
 * reads and writes straight through to the IDrawing2MultiCopy object, and it only notifies when
 * the value actually changes. Start positions are shown one-based while the drawing stores them
 * zero-based. The offset is exposed three ways, all backed by the single Drawing.Offset.
 * OnDrawingPropertyChanged turns drawing-side change kinds into notifications for the view
 * properties that read them. Save writes the values into a versioned XML element, and Load reads
 * them back through the same setters, so the one-based conversion applies in both directions.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Drawing
{
    public class DrawingNdAreaMultiCopyViewModel : DrawingNdAreaBaseViewModel<IDrawing2MultiCopy>, IDrawingNdAreaMultiCopyViewModel
    {
        /// <summary>
        /// Held only in this view model, not in the drawing, and never written by Save. Null means
        /// no external start position is set.
        /// </summary>
        Position<int>? externalStartPosition;

        public DrawingNdAreaMultiCopyViewModel(IDrawing2MultiCopy drawing) : base(drawing)
        {

        }

        /// <summary>
        /// Null is a valid value here. The equality check keeps a repeated assignment, including
        /// null over null, from raising a notification.
        /// </summary>
        [CanBeNull]
        public Position<int>? ExternalStartPosition
        {
            get => externalStartPosition;
            set
            {
                if (externalStartPosition == value) return;

                externalStartPosition = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Shares storage with OffsetX and with the Width of Offset. The setter rebuilds the
        /// dimension and keeps the current Height, so setting 12 on an offset of (3, 7) stores (12,
        /// 7).
        /// </summary>
        public int HorizontalOffset
        {
            get => Drawing.Offset.Width;
            set
            {
                if (HorizontalOffset == value) return;

                Drawing.Offset = new Dimension<int>(value, Drawing.Offset.Height);
                OnAutoPropertyChanged();
            }
        }

        public bool IsInsertOutsideFormLeft
        {
            get => Drawing.IsInsertOutsideFormLeft;
            set
            {
                if (Drawing.IsInsertOutsideFormLeft == value) return;

                Drawing.IsInsertOutsideFormLeft = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsInsertOutsideFormRight
        {
            get => Drawing.IsInsertOutsideFormRight;
            set
            {
                if (Drawing.IsInsertOutsideFormRight == value) return;

                Drawing.IsInsertOutsideFormRight = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsManualGrasperMoving
        {
            get => Drawing.IsManualGrasperMoving;
            set
            {
                if (Drawing.IsManualGrasperMoving == value) return;

                Drawing.IsManualGrasperMoving = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// No range check is applied here, so zero or negative values reach the drawing as given.
        /// </summary>
        public int NumberOfCopies
        {
            get => Drawing.NumberOfCopies;
            set
            {
                if (Drawing.NumberOfCopies == value) return;

                Drawing.NumberOfCopies = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// One-based view of the drawing's zero-based start position: a stored (0, 0) reads as (1,
        /// 1), and assigning (5, 3) stores (4, 2). The comparison uses the converted value, so
        /// assigning the position already shown does not notify.
        /// </summary>
        public Position<int> StartPosition
        {
            get => new Position<int>(Drawing.StartPosition.X + 1, Drawing.StartPosition.Y + 1);
            set
            {
                var data = new Position<int>(value.X - 1, value.Y - 1);

                if (Drawing.StartPosition == data) return;

                Drawing.StartPosition = data;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Changes only X and keeps the stored Y. The check compares against value - 1 because the
        /// drawing holds X zero-based, so setting 1 while the stored X is 0 does nothing.
        /// </summary>
        public int StartPositionX
        {
            get => Drawing.StartPosition.X + 1;
            set
            {
                if (Drawing.StartPosition.X == value - 1) return;

                Drawing.StartPosition = new Position<int>(value - 1, Drawing.StartPosition.Y);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Same conversion as StartPositionX, applied to Y only; the stored X is carried over
        /// unchanged.
        /// </summary>
        public int StartPositionY
        {
            get => Drawing.StartPosition.Y + 1;
            set
            {
                if (Drawing.StartPosition.Y == value - 1) return;

                Drawing.StartPosition = new Position<int>(Drawing.StartPosition.X, value - 1);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Counterpart of HorizontalOffset for the Height part. It writes the same Drawing.Offset
        /// that OffsetY and Offset write.
        /// </summary>
        public int VerticalOffset
        {
            get => Drawing.Offset.Height;
            set
            {
                if (VerticalOffset == value) return;

                Drawing.Offset = new Dimension<int>(Drawing.Offset.Width, value);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// ExternalStartPosition lives only in this view model's field, so it is cleared here
        /// before the base reset runs.
        /// </summary>
        public override void ResetOptions()
        {
            ExternalStartPosition = null;
            base.ResetOptions();
        }

        /// <summary>
        /// Clears the field for the same reason as ResetOptions, then defers to the base reset.
        /// </summary>
        public override void Reset()
        {
            ExternalStartPosition = null;
            base.Reset();
        }

        /// <summary>
        /// Does nothing for this drawing kind.
        /// </summary>
        public override void Cleanup()
        {
        }

        /// <summary>
        /// Does nothing: none of the properties here carry text.
        /// </summary>
        public override void ChangeLanguage()
        {
        }

        /// <summary>
        /// Maps a change reported by the drawing onto the view properties that read it. Kinds not
        /// listed go to the base handler, so base-level properties still get their notifications.
        /// </summary>
        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            switch (e)
            {
                case Drawing2PropertyKind.MultiCopy_IsInsertOutsideFormLeft:
                    OnPropertyChanged(() => IsInsertOutsideFormLeft);
                    return;
                case Drawing2PropertyKind.MultiCopy_IsInsertOutsideFormRight:
                    OnPropertyChanged(() => IsInsertOutsideFormRight);
                    return;
                case Drawing2PropertyKind.MultiCopy_IsManualGrasperMoving:
                    OnPropertyChanged(() => IsManualGrasperMoving);
                    return;
                case Drawing2PropertyKind.MultiCopy_NumberOfCopies:
                    OnPropertyChanged(() => NumberOfCopies);
                    return;
                // One offset change re-announces Offset and its horizontal and vertical parts
                // together, because each of them reads the same Drawing.Offset.
                case Drawing2PropertyKind.MultiCopy_Offset:
                    OnPropertyChanged(() => Offset);
                    OnPropertyChanged(() => HorizontalOffset);
                    OnPropertyChanged(() => VerticalOffset);
                    return;
                // The whole start position and its X and Y parts all read Drawing.StartPosition,
                // so all three are re-announced.
                case Drawing2PropertyKind.MultiCopy_StartPosition:
                    OnPropertyChanged(() => StartPosition);
                    OnPropertyChanged(() => StartPositionX);
                    OnPropertyChanged(() => StartPositionY);
                    return;
                default:
                    base.OnDrawingPropertyChanged(e);
                    return;
            }
        }

        /// <summary>
        /// Whole-offset view. OffsetX and OffsetY below write the same Drawing.Offset as
        /// HorizontalOffset and VerticalOffset.
        /// </summary>
        public Dimension<int> Offset
        {
            get => Drawing.Offset;
            set
            {
                if (Offset == value) return;

                Drawing.Offset = value;
                OnAutoPropertyChanged();
            }
        }

        public int OffsetX
        {
            get => Drawing.Offset.Width;
            set
            {
                if (Drawing.Offset.Width == value) return;

                Drawing.Offset = new Dimension<int>(value, Drawing.Offset.Height);
                OnAutoPropertyChanged();
            }
        }

        public int OffsetY
        {
            get => Drawing.Offset.Height;
            set
            {
                if (Drawing.Offset.Height == value) return;

                Drawing.Offset = new Dimension<int>(Drawing.Offset.Width, value);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Returns false without touching the drawing when the element name is wrong or the v
        /// attribute is missing or not an integer. For version 1, attributes are applied one by one
        /// through the public setters in a fixed order. The first missing or unparsable attribute
        /// ends loading with the result of AddError, and any attributes read before it stay
        /// applied. A v other than 1 is accepted and returns true with nothing applied.
        /// </summary>
        protected override bool Load(XElement node)
        {
            var expectedNodeName = "DrawingMultiCopyViewModel";

            if (node.Name != (XName)expectedNodeName)
            {
                return false;
            }

            var vAttribute = node.Attribute("v");

            if (vAttribute is null)
            {
                return false;
            }

            if (!int.TryParse(vAttribute.Value, out var v))
            {
                return false;
            }

            if (v == 1)
            {
                {
                    // Attribute names come from XAttributeNames via ToString, so they must match
                    // the literals written by Save. StartPositionX is one-based in the file: a
                    // value of 3 stores X = 2 in the drawing.
                    var name = XAttributeNames.StartPositionX;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        StartPositionX = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.StartPositionY;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        StartPositionY = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.HorizontalOffset;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        // Goes through the HorizontalOffset setter, so only the Width of the
                        // drawing's offset changes here; VerticalOffset below then sets the
                        // Height.
                        HorizontalOffset = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.VerticalOffset;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        VerticalOffset = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.NumberOfCopies;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!int.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        NumberOfCopies = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.IsManualGrasperMoving;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        // bool.TryParse ignores case, so it accepts the True/False text that Save
                        // produces.
                        if (!bool.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        IsManualGrasperMoving = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.IsInsertOutsideFormLeft;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!bool.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        IsInsertOutsideFormLeft = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
                {
                    var name = XAttributeNames.IsInsertOutsideFormRight;

                    var attr = node.Attribute(name.ToString()) ??
                               node.Attribute(name.ToString());

                    if (attr is not null)
                    {
                        if (!bool.TryParse(attr.Value, out var value))
                        {
                            return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                        }

                        IsInsertOutsideFormRight = value;
                    }
                    else
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.ValueMissing);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes version 1 with every attribute Load requires for that version. Integers use the
        /// invariant culture. The start position is written one-based because it is read through
        /// StartPositionX and StartPositionY, which matches Load passing it back through the same
        /// setters.
        /// </summary>
        protected override XElement Save(IStorageSchema schema)
        {
            var profile = new XElement("DrawingMultiCopyViewModel");

            profile.SetAttributeValue("v", 1.ToString(CultureInfo.InvariantCulture));

            profile.SetAttributeValue("StartPositionX", StartPositionX.ToString(CultureInfo.InvariantCulture));
            profile.SetAttributeValue("StartPositionY", StartPositionY.ToString(CultureInfo.InvariantCulture));
            profile.SetAttributeValue("HorizontalOffset", HorizontalOffset.ToString(CultureInfo.InvariantCulture));
            profile.SetAttributeValue("VerticalOffset", VerticalOffset.ToString(CultureInfo.InvariantCulture));

            profile.SetAttributeValue("NumberOfCopies", NumberOfCopies.ToString(CultureInfo.InvariantCulture));

            // bool.ToString yields True or False, which Load parses back.
            profile.SetAttributeValue("IsManualGrasperMoving", IsManualGrasperMoving.ToString());

            profile.SetAttributeValue("IsInsertOutsideFormLeft", IsInsertOutsideFormLeft.ToString());
            profile.SetAttributeValue("IsInsertOutsideFormRight", IsInsertOutsideFormRight.ToString());

            return profile;
        }

        /// <summary>
        /// Reads and writes the multi-copy option element through InterProcessData's V2 accessors.
        /// </summary>
        protected override XElement OptionSerialize
        {
            get => InterProcessData.GetDrawingMultiCopyOptionV2();
            set => InterProcessData.SetDrawingMultiCopyOptionV2(value);
        }

        /// <summary>
        /// Member names double as XML attribute names in Load. Renaming a member changes which
        /// attribute is read, and files written with Save's string literals would then fail to
        /// load.
        /// </summary>
        enum XAttributeNames
        {
            DrawingMultiCopyViewModel,

            v,

            StartPositionX,
            StartPositionY,
            HorizontalOffset,
            VerticalOffset,

            NumberOfCopies,

            IsManualGrasperMoving,

            IsInsertOutsideFormLeft,
            IsInsertOutsideFormRight,
        }
    }
}
