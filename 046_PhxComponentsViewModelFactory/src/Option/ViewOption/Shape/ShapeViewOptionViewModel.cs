/*
 * Keeps a shape view's display settings (zoom, scroll offset, floating-window state and a set of
 * visibility flags) and moves them to and from XML attributes. Each property setter follows the
 * same steps: compare with the current value, store it, call the abstract FireChangedEvent so that
 * the subclass can raise its own typed event, then raise the property-changed notification. Load
 * writes the backing fields directly, so restoring settings raises neither notification. UseValues
 * copies the flags through the setters and then calls the base class. Save and Load pair up by
 * attribute name, and Load picks up only the names that are ShapeViewOptionProperties members.
 */
using System;
using System.Windows;
using System.Xml.Linq;

using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Shape
{
    /// <summary>
    /// Provides access to the current document's properties.
    /// </summary>
    public abstract class ShapeViewOptionViewModel : ViewOptionBaseViewModel, IShapeViewOptionViewModel
    {
        #region private Members

        /// <summary>
        /// Written by Save with Position&lt;double&gt;.ToString and read back by Load with
        /// Position&lt;double&gt;.Parse, so those two formats must stay in step.
        /// </summary>
        private Position<double> scrollViewerOrNeedlePositionOffset;
        /// <summary>
        /// Starts as Size.Empty, whose width and height are negative infinity in WPF, so a view
        /// that was never given a size can be told apart from one sized 0 by 0.
        /// </summary>
        private Size initialFloatingSize = Size.Empty;
        private bool showControlDimension;
        private bool showKnittingRange;
        private bool showMainLinesInSubColors;
        private bool showMarkPointImages;
        private bool showReferenceImage;
        private bool showStitchRaster;
        private bool showSymmetryAxis;
        private bool showToolTip;
        private bool showViewInStitchUnit;
        private KnittingRangeShowMode knittingRangeShowMode;
        /// <summary>
        /// Has no initializer, so it stays 0 until the Zoom setter or Load assigns it.
        /// </summary>
        private double zoom;
        private bool openFloating;
        /// <summary>
        /// Null until set; Save then writes no attribute for it (see Save).
        /// </summary>
        private string lastDisplayContainer;

        #endregion private Members

        #region Constructors

        /// <summary>
        /// Standard Constructor of the <see cref="ShapeViewOptionViewModel" />.
        /// </summary>
        protected ShapeViewOptionViewModel()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Each concrete view option implements this to raise its own typed Changed event. Setters
        /// call it before OnAutoPropertyChanged, so Changed subscribers run before property-changed
        /// listeners do.
        /// </summary>
        protected abstract void FireChangedEvent(ShapeViewOptionProperties property);

        #region IShapeViewOptionViewModel Members

        /// <inheritdoc />
        public override Position<double> ScrollViewerOrNeedlePositionOffset
        {
            get => scrollViewerOrNeedlePositionOffset;
            set
            {
                if (ScrollViewerOrNeedlePositionOffset != value)
                {
                    scrollViewerOrNeedlePositionOffset = value;

                    FireChangedEvent(ShapeViewOptionProperties.ScrollViewerOrNeedlePositionOffset);
                    OnAutoPropertyChanged(nameof(ScrollViewerOrNeedlePositionOffset));
                }
            }
        }

        /// <inheritdoc />
        public override Size InitialFloatingSize
        {
            get => initialFloatingSize;
            set
            {
                if (InitialFloatingSize != value)
                {
                    initialFloatingSize = value;

                    FireChangedEvent(ShapeViewOptionProperties.InitialFloatingSize);
                    OnAutoPropertyChanged(nameof(InitialFloatingSize));
                }
            }
        }

        /// <inheritdoc />
        public override bool OpenFloating
        {
            get => openFloating;
            set
            {
                if (OpenFloating != value)
                {
                    openFloating = value;

                    FireChangedEvent(ShapeViewOptionProperties.OpenFloating);
                    OnAutoPropertyChanged(nameof(OpenFloating));
                }
            }
        }

        /// <inheritdoc />
        public override string LastDisplayContainer
        {
            get => lastDisplayContainer;
            set
            {
                // String inequality compares content, so null and an empty string count as
                // different values, and switching between them fires both notifications.
                if (LastDisplayContainer != value)
                {
                    lastDisplayContainer = value;

                    FireChangedEvent(ShapeViewOptionProperties.LastDisplayContainer);
                    OnAutoPropertyChanged(nameof(LastDisplayContainer));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowControlDimension" />
        public bool ShowControlDimension
        {
            get => showControlDimension;
            set
            {
                if (ShowControlDimension != value)
                {
                    showControlDimension = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowControlDimension);
                    OnAutoPropertyChanged(nameof(ShowControlDimension));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowKnittingRange" />
        public bool ShowKnittingRange
        {
            get => showKnittingRange;
            set
            {
                if (ShowKnittingRange != value)
                {
                    showKnittingRange = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowKnittingRange);
                    OnAutoPropertyChanged(nameof(ShowKnittingRange));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowMainLinesInSubColors" />
        public bool ShowMainLinesInSubColors
        {
            get => showMainLinesInSubColors;
            set
            {
                if (ShowMainLinesInSubColors != value)
                {
                    showMainLinesInSubColors = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowMainLinesInSubColors);
                    OnAutoPropertyChanged(nameof(ShowMainLinesInSubColors));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowMarkPointImages" />
        public bool ShowMarkPointImages
        {
            get => showMarkPointImages;
            set
            {
                if (ShowMarkPointImages != value)
                {
                    showMarkPointImages = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowMarkPointImages);
                    OnAutoPropertyChanged(nameof(ShowMarkPointImages));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowReferenceImage" />
        public bool ShowReferenceImage
        {
            get => showReferenceImage;
            set
            {
                if (ShowReferenceImage != value)
                {
                    showReferenceImage = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowReferenceImage);
                    OnAutoPropertyChanged(nameof(ShowReferenceImage));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowStitchRaster" />
        public bool ShowStitchRaster
        {
            get => showStitchRaster;
            set
            {
                if (ShowStitchRaster != value)
                {
                    showStitchRaster = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowStitchRaster);
                    OnAutoPropertyChanged(nameof(ShowStitchRaster));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowSymmetryAxis" />
        public bool ShowSymmetryAxis
        {
            get => showSymmetryAxis;
            set
            {
                if (ShowSymmetryAxis != value)
                {
                    showSymmetryAxis = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowSymmetryAxis);
                    OnAutoPropertyChanged(nameof(ShowSymmetryAxis));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowToolTip" />
        public bool ShowToolTip
        {
            get => showToolTip;
            set
            {
                if (ShowToolTip != value)
                {
                    showToolTip = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowToolTip);
                    OnAutoPropertyChanged(nameof(ShowToolTip));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.ShowViewInStitchUnit" />
        public bool ShowViewInStitchUnit
        {
            get => showViewInStitchUnit;
            set
            {
                if (ShowViewInStitchUnit != value)
                {
                    showViewInStitchUnit = value;

                    FireChangedEvent(ShapeViewOptionProperties.ShowViewInStitchUnit);
                    OnAutoPropertyChanged(nameof(ShowViewInStitchUnit));
                }
            }
        }

        /// <inheritdoc cref="IShapeViewOptionViewModel.KnittingRangeShowMode" />
        public KnittingRangeShowMode KnittingRangeShowMode
        {
            get => knittingRangeShowMode;
            set
            {
                if (KnittingRangeShowMode != value)
                {
                    knittingRangeShowMode = value;

                    FireChangedEvent(ShapeViewOptionProperties.KnittingRangeShowMode);
                    OnAutoPropertyChanged(nameof(KnittingRangeShowMode));
                }
            }
        }

        /// <inheritdoc />
        public override double Zoom
        {
            get => zoom;
            set
            {
                // Equals is used instead of != because NaN.Equals(NaN) is true. Setting NaN twice
                // therefore fires only once, where != would report a change every time.
                if (!Zoom.Equals(value))
                {
                    zoom = value;

                    FireChangedEvent(ShapeViewOptionProperties.Zoom);
                    OnAutoPropertyChanged(nameof(Zoom));
                }
            }
        }

        #endregion IShapeViewOptionViewModel Members

        public override XElement Save(XElement targetElement)
        {
            // Identity comes first; Load depends on the Id attribute being present and refuses a
            // node without it.
            targetElement.SetAttributeValue(nameof(Id), Id);
            targetElement.SetAttributeValue(nameof(SerializationId), SerializationId);

            #region Properties

            // XElement formats doubles and bools with XmlConvert, which does not depend on
            // culture, for example 1.5 and true. Load reads them back with the invariant culture
            // and with Convert.ToBoolean, which ignores letter case.
            targetElement.SetAttributeValue(nameof(Zoom), Zoom);
            targetElement.SetAttributeValue(nameof(ScrollViewerOrNeedlePositionOffset), ScrollViewerOrNeedlePositionOffset.ToString());
            targetElement.SetAttributeValue(nameof(InitialFloatingSize), InitialFloatingSize.ToString());
            targetElement.SetAttributeValue(nameof(OpenFloating), OpenFloating);
            // When LastDisplayContainer is null, SetAttributeValue removes the attribute instead
            // of writing an empty one. Load then leaves the field at whatever value it already
            // holds.
            targetElement.SetAttributeValue(nameof(LastDisplayContainer), LastDisplayContainer);
            targetElement.SetAttributeValue(nameof(ShowControlDimension), ShowControlDimension);
            targetElement.SetAttributeValue(nameof(ShowKnittingRange), ShowKnittingRange);
            targetElement.SetAttributeValue(nameof(ShowMainLinesInSubColors), ShowMainLinesInSubColors);
            targetElement.SetAttributeValue(nameof(ShowMarkPointImages), ShowMarkPointImages);
            targetElement.SetAttributeValue(nameof(ShowReferenceImage), ShowReferenceImage);
            targetElement.SetAttributeValue(nameof(ShowStitchRaster), ShowStitchRaster);
            targetElement.SetAttributeValue(nameof(ShowSymmetryAxis), ShowSymmetryAxis);
            targetElement.SetAttributeValue(nameof(ShowToolTip), ShowToolTip);
            targetElement.SetAttributeValue(nameof(ShowViewInStitchUnit), ShowViewInStitchUnit);
            // The enum is written by member name through ToString, which is the form that
            // Enum.TryParse in Load expects.
            targetElement.SetAttributeValue(nameof(KnittingRangeShowMode), KnittingRangeShowMode);

            #endregion Properties

            // Returns the element it was given so that a subclass Save can end by returning the
            // base result. Nothing further is chained from here.
            return targetElement;
        }

        /// <summary>
        /// Copies values through the public setters, so each flag that differs from the source
        /// raises FireChangedEvent and a property-changed notification. Zoom, the scroll offset,
        /// the floating state and LastDisplayContainer are not copied in this method.
        /// </summary>
        internal void UseValues(ShapeViewOptionViewModel source)
        {
            #region Properties

            ShowControlDimension = source.ShowControlDimension;
            ShowKnittingRange = source.ShowKnittingRange;
            ShowMainLinesInSubColors = source.ShowMainLinesInSubColors;
            ShowMarkPointImages = source.ShowMarkPointImages;
            ShowReferenceImage = source.ShowReferenceImage;
            ShowStitchRaster = source.ShowStitchRaster;
            ShowSymmetryAxis = source.ShowSymmetryAxis;
            ShowToolTip = source.ShowToolTip;
            ShowViewInStitchUnit = source.ShowViewInStitchUnit;
            KnittingRangeShowMode = source.KnittingRangeShowMode;

            #endregion Properties

            base.UseValues(source);
        }

        public override bool Load(XElement node)
        {
            var id = node.Attribute(nameof(Id));
            // A node without Id makes Load return false before any field is touched. An Id that is
            // present but malformed makes Guid.Parse throw FormatException.
            if (id == null) return false;

            Id = Guid.Parse(id.Value);

            // Empty values and attribute names that are not ShapeViewOptionProperties members are
            // skipped, so an absent or blank attribute keeps the field's current value.
            foreach (var attribute in node.Attributes())
            {
                if (String.IsNullOrEmpty(attribute.Value) ||
                    Enum.TryParse(attribute.Name.LocalName, out ShapeViewOptionProperties option) == false) continue;

                switch (option)
                {
                    case ShapeViewOptionProperties.Zoom:
                        // Uses invariant parsing with a sign, a decimal point and an exponent, and
                        // no thousands separators. If parsing fails, TryParse still writes 0 into
                        // zoom, so a bad value resets the zoom to 0 instead of keeping the old
                        // one.
                        double.TryParse(attribute.Value,
                                        System.Globalization.NumberStyles.AllowLeadingSign |
                                        System.Globalization.NumberStyles.AllowDecimalPoint |
                                        System.Globalization.NumberStyles.AllowExponent,
                                        System.Globalization.NumberFormatInfo.InvariantInfo,
                                        out zoom);
                        break;

                    case ShapeViewOptionProperties.ScrollViewerOrNeedlePositionOffset:
                        scrollViewerOrNeedlePositionOffset = Position<double>.Parse(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.InitialFloatingSize:
                        initialFloatingSize = attribute.Value.ParseToSize();
                        break;

                    case ShapeViewOptionProperties.ShowControlDimension:
                        // Convert.ToBoolean accepts true or false in any letter case and throws
                        // FormatException for other text, which ends the whole Load. The other
                        // flag cases below follow the same rule.
                        showControlDimension = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowKnittingRange:
                        showKnittingRange = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowMainLinesInSubColors:
                        showMainLinesInSubColors = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowMarkPointImages:
                        showMarkPointImages = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowReferenceImage:
                        showReferenceImage = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowStitchRaster:
                        showStitchRaster = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowSymmetryAxis:
                        showSymmetryAxis = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowToolTip:
                        showToolTip = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.ShowViewInStitchUnit:
                        showViewInStitchUnit = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.KnittingRangeShowMode:
                        // An unknown name keeps the current mode. Enum.TryParse also accepts
                        // numeric text, so "2" is taken even if no member has that value.
                        if (Enum.TryParse(attribute.Value, out KnittingRangeShowMode value) == false) break;
                        knittingRangeShowMode = value;
                        break;

                    case ShapeViewOptionProperties.SerializationId:
                        // Unlike the other cases, this goes through the SerializationId property
                        // rather than a field. A malformed GUID leaves the current value in place.
                        if (Guid.TryParse(attribute.Value, out Guid serializationId) == false) break;
                        SerializationId = serializationId;
                        break;

                    case ShapeViewOptionProperties.OpenFloating:
                        openFloating = Convert.ToBoolean(attribute.Value);
                        break;

                    case ShapeViewOptionProperties.LastDisplayContainer:
                        // Taken verbatim, with no trimming or checking.
                        lastDisplayContainer = attribute.Value;
                        break;
                }
            }

            // Once Id has been parsed, Load reports success even if some attributes were skipped
            // or left at their defaults. It does not call any base Load.
            return true;
        }
    }
}
