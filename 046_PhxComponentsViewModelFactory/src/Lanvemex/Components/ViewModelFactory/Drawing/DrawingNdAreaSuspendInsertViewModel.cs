/*
 * Wraps an IDrawing2SuspendInsert drawing as a bindable view model: most properties read and write
 * straight through to the drawing and raise a change notification only when the value differs,
 * while the suspend flag, external start position and window id live only in this object. Changes
 * that start in the drawing arrive as Drawing2PropertyKind values in OnDrawingPropertyChanged,
 * which raises notifications for every property built from that value, such as the X and Y parts
 * of a position or the computed row maximum. Load and Save persist four row settings in a
 * versioned XML element, and OptionSerialize passes option XML to and from InterProcessData.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

using JetBrains.Annotations;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    /// View model for the suspend-insert drawing mode; the drawing passed to the constructor is the
    /// single store for every property whose getter reads Drawing.
    /// </summary>
    public class DrawingNdAreaSuspendInsertViewModel : DrawingNdAreaBaseViewModel<IDrawing2SuspendInsert>, IDrawingNdAreaSuspendInsertViewModel
    {
        /// <summary>
        /// Stored here rather than in the drawing; null means no external start position is set,
        /// and ResetOptions returns it to null.
        /// </summary>
        [CanBeNull]
        private Position<int>? externalStartPosition;

        /// <summary>
        /// Stored only here; Save and Load do not write or read it, and ResetOptions sets it back
        /// to false.
        /// </summary>
        private bool isSuspendActive;

        /// <summary>
        /// Stored only here and not included in the XML written by Save.
        /// </summary>
        private Guid documentWindowSerializationId;

        public DrawingNdAreaSuspendInsertViewModel(IDrawing2SuspendInsert drawing)
            : base(drawing)
        {
        }

        public bool IsSuspendActive
        {
            get
            {
                return isSuspendActive;
            }

            set
            {
                // Returning early on an equal value keeps bindings from receiving a change
                // notification when nothing changed.
                if (isSuspendActive == value)
                {
                    return;
                }

                isSuspendActive = value;
                OnAutoPropertyChanged();
            }
        }

        public ushort KnitRowsCount
        {
            get
            {
                return Drawing.KnitRowsCount;
            }

            set
            {
                // The comparison goes through the getter, so it checks the value currently held by
                // the drawing, not a cached copy.
                if (KnitRowsCount == value)
                {
                    return;
                }

                // The value is written into the drawing first, so the notification that follows
                // reports the stored value.
                Drawing.KnitRowsCount = value;
                OnAutoPropertyChanged();
            }
        }

        public ushort SuspendingRowsCount
        {
            get
            {
                return Drawing.SuspendingRowsCount;
            }

            set
            {
                if (SuspendingRowsCount == value)
                {
                    return;
                }

                Drawing.SuspendingRowsCount = value;
                OnAutoPropertyChanged();
            }
        }

        public ushort AdditionalRowsCount
        {
            get
            {
                return Drawing.AdditionalRowsCount;
            }

            set
            {
                if (AdditionalRowsCount == value)
                {
                    return;
                }

                Drawing.AdditionalRowsCount = value;
                OnAutoPropertyChanged();
            }
        }

        public bool IsInsertToTop
        {
            get
            {
                return Drawing.IsInsertToTop;
            }

            set
            {
                if (IsInsertToTop == value)
                {
                    return;
                }

                Drawing.IsInsertToTop = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Derived and read-only, with no setter; OnDrawingPropertyChanged raises its notification
        /// whenever the knit or suspending row count changes.
        /// </summary>
        public ushort MaxPossibleAdditionalRows
        {
            get
            {
                // A zero KnitRowsCount would make the division below throw, so it returns 0 first;
                // a zero height or suspending count would produce 0 anyway.
                if (SizeOfDrawingElement.Height == 0 || KnitRowsCount == 0 || SuspendingRowsCount == 0)
                {
                    return 0;
                }

                // Integer division runs before the multiplication, so the result is rounded down:
                // height 100, knit 3 and suspending 2 give 100 / 3 = 33, then 33 * 2 = 66.
                return (ushort)(SizeOfDrawingElement.Height / KnitRowsCount * SuspendingRowsCount);
            }
        }

        public Guid DocumentWindowSerializationId
        {
            get
            {
                return documentWindowSerializationId;
            }

            set
            {
                if (documentWindowSerializationId == value)
                {
                    return;
                }

                documentWindowSerializationId = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The tooltip text is looked up in Translation by key each time the property is read.
        /// </summary>
        public override string TextDescription => Translation["MainWindowPattern_DrawingSuspendInsertCommand_Tooltip"].ToString();

        public ScaleFixPointKind ScaleFixPoint
        {
            get
            {
                return Drawing.ScaleFixPoint;
            }

            set
            {
                if (ScaleFixPoint != value)
                {
                    Drawing.ScaleFixPoint = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        [CanBeNull]
        public Position<int>? ExternalStartPosition
        {
            get
            {
                return externalStartPosition;
            }

            set
            {
                // Comparing the nullable values treats two nulls as equal, so setting null again
                // raises nothing.
                if (externalStartPosition == value)
                {
                    return;
                }

                externalStartPosition = value;
                OnAutoPropertyChanged();
            }
        }

        public int HeightOfDrawingElementWithSuspend
        {
            get
            {
                // Only the height part of the size stored in the drawing is returned.
                return Drawing.SizeOfDrawingElementWithSuspend.Height;
            }

            set
            {
                if (HeightOfDrawingElementWithSuspend != value)
                {
                    // Dimension<int> is rebuilt from the current width and the new height, so
                    // setting the height leaves the width unchanged.
                    Drawing.SizeOfDrawingElementWithSuspend = new Dimension<int>(SizeOfDrawingElementWithSuspend.Width, value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read-only here; changes come from the drawing and are announced together with the X and
        /// Y properties in OnDrawingPropertyChanged.
        /// </summary>
        public Position<int> PositionOfElementWithSuspend
        {
            get
            {
                return Drawing.PositionOfElementWithSuspend;
            }
        }

        public int PositionOfElementWithSuspendX
        {
            get
            {
                return Drawing.PositionOfElementWithSuspend.X;
            }
        }

        public int PositionOfElementWithSuspendY
        {
            get
            {
                return Drawing.PositionOfElementWithSuspend.Y;
            }
        }

        public Dimension<int> SizeOfDrawingElementWithSuspend
        {
            get
            {
                return Drawing.SizeOfDrawingElementWithSuspend;
            }

            set
            {
                // Comparing the whole dimension means that a change to either width or height is
                // written back to the drawing.
                if (SizeOfDrawingElementWithSuspend != value)
                {
                    Drawing.SizeOfDrawingElementWithSuspend = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public Position<int> SourcePosition
        {
            get
            {
                return Drawing.SourcePosition;
            }

            set
            {
                if (SourcePosition != value)
                {
                    Drawing.SourcePosition = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int SourcePositionX
        {
            get
            {
                return Drawing.SourcePosition.X;
            }

            set
            {
                if (SourcePositionX != value)
                {
                    // A new Position<int> is built from the current Y, so only X changes.
                    Drawing.SourcePosition = new Position<int>(value, Drawing.SourcePosition.Y);
                    OnAutoPropertyChanged();
                }
            }
        }

        public int SourcePositionY
        {
            get
            {
                return Drawing.SourcePosition.Y;
            }

            set
            {
                // Reads Y through SourcePosition, which comes from the same drawing value as
                // SourcePositionY.
                if (SourcePosition.Y != value)
                {
                    // A new Position<int> is built from the current X, so only Y changes.
                    Drawing.SourcePosition = new Position<int>(Drawing.SourcePosition.X, value);
                    OnAutoPropertyChanged();
                }
            }
        }

        public int WidthOfDrawingElementWithSuspend
        {
            get
            {
                return Drawing.SizeOfDrawingElementWithSuspend.Width;
            }

            set
            {
                if (WidthOfDrawingElementWithSuspend != value)
                {
                    // Mirrors the height setter: the current height is kept and only the width is
                    // replaced.
                    Drawing.SizeOfDrawingElementWithSuspend = new Dimension<int>(value, SizeOfDrawingElementWithSuspend.Height);
                    OnAutoPropertyChanged();
                }
            }
        }

        public override void ResetOptions()
        {
            // Both fields are cleared through their setters so that bound views are notified, and
            // only then does the base reset run.
            ExternalStartPosition = null;
            IsSuspendActive = false;
            base.ResetOptions();
        }

        public override void Cleanup()
        {
        }

        protected override void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            // Each drawing change kind is translated into notifications for every view-model
            // property that reads from it.
            switch (e)
            {
                // A height change alters no property of this class except the derived maximum, so
                // only that one is raised here.
                // case Drawing2PropertyKind.ElementHeight: (other version)
                    // {
                        // OnPropertyChanged(() => MaxPossibleAdditionalRows);
                        // break;
                    // }

                case Drawing2PropertyKind.SuspendInsert_KnitRowsCount:
                    {
                        OnPropertyChanged(() => KnitRowsCount);
                        // MaxPossibleAdditionalRows is calculated from KnitRowsCount, so it is
                        // raised as well or its displayed value would be stale.
                        OnPropertyChanged(() => MaxPossibleAdditionalRows);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_SuspendingRowsCount:
                    {
                        OnPropertyChanged(() => SuspendingRowsCount);
                        // The same applies here: the suspending row count is a factor in the
                        // computed maximum.
                        OnPropertyChanged(() => MaxPossibleAdditionalRows);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_AdditionalRowsCount:
                    {
                        // The additional row count is not used in the maximum, so only its own
                        // property is raised.
                        OnPropertyChanged(() => AdditionalRowsCount);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_IsInsertToTop:
                    {
                        OnPropertyChanged(() => IsInsertToTop);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_ScaleFixPoint:
                    {
                        OnPropertyChanged(() => ScaleFixPoint);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_PositionOfElementWithSuspend:
                    {
                        // The composite position and its two part properties are raised together,
                        // because a view may bind to any one of them.
                        OnPropertyChanged(() => PositionOfElementWithSuspend);
                        OnPropertyChanged(() => PositionOfElementWithSuspendX);
                        OnPropertyChanged(() => PositionOfElementWithSuspendY);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_SizeOfDrawingElementWithSuspend:
                    {
                        // Raised alongside the width and height properties, which are parts of
                        // this dimension.
                        OnPropertyChanged(() => SizeOfDrawingElementWithSuspend);
                        OnPropertyChanged(() => HeightOfDrawingElementWithSuspend);
                        OnPropertyChanged(() => WidthOfDrawingElementWithSuspend);
                        break;
                    }

                case Drawing2PropertyKind.SuspendInsert_SourcePosition:
                    {
                        OnPropertyChanged(() => SourcePosition);
                        OnPropertyChanged(() => SourcePositionX);
                        OnPropertyChanged(() => SourcePositionY);
                        break;
                    }

                default:
                    {
                        // Kinds this class does not handle go to the base implementation.
                        base.OnDrawingPropertyChanged(e);
                        break;
                    }
            }
        }

        protected override bool Load(XElement node)
        {
            // The element name is taken from the enum member through nameof, so it matches the
            // name that Save writes.
            const string ThisElementName = nameof(XAttributeNames.DrawingSuspendInsertViewModel);
            // A node with any other name is not handled here, and false is returned without
            // recording an error.
            if (node.Name != ThisElementName)
            {
                return false;
            }

            // The version attribute has to be present and parse as an integer, or the load returns
            // false.
            var attribute = node.Attribute(XAttributeNames.v.ToString());
            if (attribute == null)
            {
                return false;
            }

            if (!int.TryParse(attribute.Value, out var v))
            {
                return false;
            }

            // Only version 1 is read field by field; any other integer version skips the block and
            // returns true without changing any property.
            if (v == 1)
            {
                XAttributeNames name = XAttributeNames.SuspendingRowsCount;
                XAttribute attributeSuspendRows = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());
                if (attributeSuspendRows != null)
                {
                    if (!ushort.TryParse(attributeSuspendRows.Value, out var suspendRowsCount))
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                    }

                    // Values are assigned through the property setters, so they go into the
                    // drawing at once; if a later attribute then fails, the values set before it
                    // stay set.
                    SuspendingRowsCount = suspendRowsCount;
                }
                else
                {
                    // A missing attribute stops the load at this point, and the result of AddError
                    // is returned.
                    return AddError(name.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                name = XAttributeNames.KnitRowsCount;
                XAttribute knitRowsCount = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());
                if (knitRowsCount != null)
                {
                    if (!ushort.TryParse(knitRowsCount.Value, out var kRowsCount))
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                    }

                    // Assigning through the setter also raises its notification, and the
                    // notification for the computed maximum comes through
                    // OnDrawingPropertyChanged.
                    KnitRowsCount = kRowsCount;
                }
                else
                {
                    return AddError(name.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                name = XAttributeNames.AdditionalRowsCount;
                XAttribute additionalRows = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());
                if (additionalRows != null)
                {
                    if (!ushort.TryParse(additionalRows.Value, out var addRows))
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                    }

                    AdditionalRowsCount = addRows;
                }
                else
                {
                    return AddError(name.ToString(), FileReport.ErrorType.AttributeMissing);
                }

                name = XAttributeNames.IsInsertToTop;
                XAttribute isInsertToTopAttribute = node.Attribute(name.ToString()) ?? node.Attribute(name.ToString());
                if (isInsertToTopAttribute != null)
                {
                    // bool.TryParse ignores case, so it accepts the "True" or "False" text that
                    // Save writes.
                    if (!bool.TryParse(isInsertToTopAttribute.Value, out var isInsertToTop))
                    {
                        return AddError(name.ToString(), FileReport.ErrorType.InvalidValue);
                    }

                    IsInsertToTop = isInsertToTop;
                }
                else
                {
                    return AddError(name.ToString(), FileReport.ErrorType.AttributeMissing);
                }
            }

            // Reached after all four attributes load, and also for a recognised element whose
            // version is not 1.
            return true;
        }

        protected override XElement Save(IStorageSchema schema)
        {
            const string ThisElementName = nameof(XAttributeNames.DrawingSuspendInsertViewModel);

            // Rebuilt from scratch on each call, containing only the version and the four row
            // settings.
            XElement node = new XElement(ThisElementName);
            const int Version = 1;
            // The version is written with the invariant culture so that Load's int.TryParse reads
            // it as 1.
            node.SetAttributeValue(XAttributeNames.v.ToString(), Version.ToString(CultureInfo.InvariantCulture));

            {
                XAttributeNames name;

                // Attributes are written in the same order that Load reads them.
                name = XAttributeNames.SuspendingRowsCount;
                node.SetAttributeValue(name.ToString(), SuspendingRowsCount.ToString(CultureInfo.InvariantCulture));

                name = XAttributeNames.KnitRowsCount;
                node.SetAttributeValue(name.ToString(), KnitRowsCount.ToString(CultureInfo.InvariantCulture));

                name = XAttributeNames.AdditionalRowsCount;
                node.SetAttributeValue(name.ToString(), AdditionalRowsCount.ToString());

                name = XAttributeNames.IsInsertToTop;
                // bool.ToString writes "True" or "False".
                node.SetAttributeValue(name.ToString(), IsInsertToTop.ToString());
            }

            return node;
        }

        /// <summary>
        /// Option XML is not kept in this object; the getter and setter pass it to and from
        /// InterProcessData.
        /// </summary>
        protected override XElement OptionSerialize
        {
            get
            {
                return InterProcessData.GetDrawingSuspendInsertOption();
            }

            set
            {
                InterProcessData.SetDrawingSuspendInsertOption(value);
            }
        }

        /// <summary>
        /// The member names are used both as the XML element name and as attribute names through
        /// ToString or nameof, so renaming a member changes the stored format.
        /// </summary>
        private enum XAttributeNames
        {
            DrawingSuspendInsertViewModel,

            v,

            SuspendingRowsCount,

            KnitRowsCount,

            AdditionalRowsCount,

            IsInsertToTop,
        }
    }
}
