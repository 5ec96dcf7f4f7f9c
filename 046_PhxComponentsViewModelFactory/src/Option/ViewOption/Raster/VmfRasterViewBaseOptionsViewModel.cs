/*
 * Holds the view options shared by raster views: zoom, scroll offset, floating-window settings, a
 * layout string, several display toggles, and nested grid and display-parameter option view
 * models. Each setter returns early on an unchanged value; otherwise it reports the change through
 * the abstract FireChangedEvent, which subclasses map onto their own property enum, and then
 * raises OnAutoPropertyChanged. Load matches attribute names to RasterViewBaseOptionProperties and
 * writes backing fields directly, so it raises no change events. It then requires the GridOption
 * and DisplayParameter child elements. Save writes the same data back, and UseValues copies part
 * of another instance through the setters.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Symbol.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster {
	public abstract class VmfRasterViewBaseOptionsViewModel : ViewOptionBaseViewModel {
		private string controlDataLayout;
		private Position<double> scrollViewerOffset;
		private bool showBigShapeSymbol;
		private bool showNeedleAllocation;
		private bool showRacking;
		private bool showSecondStitchLength;
		private bool showStitchDensityScaling;
		private bool showStructureShadow;
		private double zoom;
		private bool openFloating;
		private string lastDisplayContainer;
		/// <summary>
		/// The field initializer runs before the constructor, so a Load without an
		/// InitialFloatingSize attribute keeps 1200 x 900.
		/// </summary>
		private Size initialFloatingSize = DefaultInitialFloatingSize;
		/// <summary>
		/// Starts as true, so a Load whose XML lacks this attribute leaves the distance control
		/// shown.
		/// </summary>
		private bool showDrawingToolDistanceInformationControl = true;
		
		/// <summary>
		/// Static fields are initialized before any instance exists, so the instance initializer of
		/// initialFloatingSize can read this value.
		/// </summary>
		private static readonly Size DefaultInitialFloatingSize = new Size(1200, 900);

		/// <summary>
		/// Property initializers of this class run before this body, so
		/// DisplayParameterOptionViewModel already exists when the subclass override adds its
		/// entries. The subclass constructor body has not run yet at that point.
		/// </summary>
		protected VmfRasterViewBaseOptionsViewModel() =>
			SetDefaultDisplayParameter();

		public string ControlDataLayout {
			get => controlDataLayout;
			set {
				// The early return for an equal value keeps both shown subclasses from firing
				// Changed or calling SetModified when a value is reassigned unchanged.
				if (ControlDataLayout == value)
					return;
				
				controlDataLayout = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ControlDataLayout);
				OnAutoPropertyChanged();
			}
		} 
		
		public override Size InitialFloatingSize {
			get => initialFloatingSize;
			set {
				if (InitialFloatingSize == value)
					return;

				initialFloatingSize = value;
				FireChangedEvent(RasterViewBaseOptionProperties.InitialFloatingSize);
				OnAutoPropertyChanged();
			}
		}

		public override bool OpenFloating {
			get => openFloating;
			set {
				if (OpenFloating == value)
					return;

				openFloating = value;
				FireChangedEvent(RasterViewBaseOptionProperties.OpenFloating);
				OnAutoPropertyChanged();
			}
		}

		public override string LastDisplayContainer {
			get => lastDisplayContainer;
			set {
				if (LastDisplayContainer == value)
					return;

				lastDisplayContainer = value;
				FireChangedEvent(RasterViewBaseOptionProperties.LastDisplayContainer);
				OnAutoPropertyChanged();
			}
		}

		public override Position<double> ScrollViewerOrNeedlePositionOffset {
			get => scrollViewerOffset;
			set {
				if (ScrollViewerOrNeedlePositionOffset == value)
					return;

				scrollViewerOffset = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ScrollViewerOrNeedlePositionOffset);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowBigShapeSymbol {
			get => showBigShapeSymbol;
			set {
				if (ShowBigShapeSymbol == value)
					return;

				showBigShapeSymbol = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ShowBigShapeSymbol);
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// ShowNeedleAllocation and ShowStitchDensityScaling exclude each other. For example,
		/// setting this to true while density scaling is on fires ShowNeedleAllocation, then sets
		/// ShowStitchDensityScaling to false, which fires once and stops, because its own check
		/// then sees false.
		/// </summary>
		public bool ShowNeedleAllocation {
			get => showNeedleAllocation;
			set {
				if (ShowNeedleAllocation != value) {
					showNeedleAllocation = value;
					FireChangedEvent(RasterViewBaseOptionProperties.ShowNeedleAllocation);
					OnAutoPropertyChanged();
				}

				// This runs even when the value did not change, so assigning true again still
				// clears ShowStitchDensityScaling.
				if (ShowNeedleAllocation)
					ShowStitchDensityScaling = false;
			}
		}

		public bool ShowRacking {
			get => showRacking;
			set {
				if (ShowRacking != value) {
					showRacking = value;
					FireChangedEvent(RasterViewBaseOptionProperties.ShowRacking);
					OnAutoPropertyChanged();
				}

				if (ShowRacking)
					ShowStitchDensityScaling = false;
			}
		}
		
		public bool ShowSecondStitchLength {
			get => showSecondStitchLength;
			set {
				if (ShowSecondStitchLength == value)
					return;

				showSecondStitchLength = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ShowSecondStitchLength);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowDrawingToolDistanceInformationControl {
			get => showDrawingToolDistanceInformationControl;
			set {
				if (showDrawingToolDistanceInformationControl == value)
					return;

				showDrawingToolDistanceInformationControl = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ShowDrawingToolDistanceInformationControl);
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Turning this on clears both ShowNeedleAllocation and ShowRacking. Their setters receive
		/// false, so they do not set this property back and the calls do not recurse.
		/// </summary>
		public bool ShowStitchDensityScaling {
			get => showStitchDensityScaling;
			set {
				if (ShowStitchDensityScaling != value) {
					showStitchDensityScaling = value;
					FireChangedEvent(RasterViewBaseOptionProperties.ShowStitchDensityScaling);
					OnAutoPropertyChanged();
				}

				if (ShowStitchDensityScaling) {
					ShowNeedleAllocation = false;
					ShowRacking = false;
				}
			}
		}

		public bool ShowStructureShadow {
			get => showStructureShadow;
			set {
				if (ShowStructureShadow == value)
					return;

				showStructureShadow = value;
				FireChangedEvent(RasterViewBaseOptionProperties.ShowStructureShadow);
				OnAutoPropertyChanged();
			}
		}

		public override double Zoom {
			get => zoom;
			set {
				// double.Equals treats NaN as equal to NaN, unlike ==, so assigning NaN twice
				// fires only once.
				if (Zoom.Equals(value))
					return;

				zoom = value;
				FireChangedEvent(RasterViewBaseOptionProperties.Zoom);
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Load, Save and UseValues cast both of these to their concrete classes, so replacing
		/// either implementation with another type would throw InvalidCastException there.
		/// </summary>
		public IRasterViewDisplayParameterOptionViewModel DisplayParameterOptionViewModel { get; } = new RasterViewDisplayParameterOptionViewModel();
		public IGridOptionViewModel GridOptionViewModel { get; } = new GridOptionViewModel();

		protected abstract void FireChangedEvent(RasterViewBaseOptionProperties property);
		protected abstract void SetDefaultDisplayParameter();

		public void InitStateColorsAndSettings(IColorsAndSettingsForRasterViewsData colorsAndSettingsForRasterViewsData) {
			// A null argument falls back to the instance from the dependency-injection container.
			// Only the grid options are initialized from the data.
			colorsAndSettingsForRasterViewsData ??= DependencyInjectionFactory.GetInstance<IColorsAndSettingsForRasterViewsData>();
			((GridOptionViewModel) GridOptionViewModel).Init(colorsAndSettingsForRasterViewsData);
		}

		public override bool Load(XElement node) {
			// A missing Id rejects the node before anything is read. A malformed Id makes
			// Guid.Parse throw rather than return false.
			var idAttribute = node.Attribute("Id");
			if (idAttribute == null)
				return false;
			Id = Guid.Parse(idAttribute.Value);

			foreach (var attribute in node.Attributes()) {
				// Empty attributes are skipped, so the field keeps the value it had before Load.
				if (string.IsNullOrEmpty(attribute.Value))
					continue;

				// Attribute names are matched to enum member names, so renaming a property or an
				// enum member breaks loading of saved XML.
				if (!Enum.TryParse(attribute.Name.LocalName, out RasterViewBaseOptionProperties property))
					continue;

				switch (property) {
				case RasterViewBaseOptionProperties.Zoom:
					// On failure TryParse writes 0 into zoom. The allowed styles exclude
					// whitespace and group separators, so "1.5" and "2E-1" parse, but " 1.5" and
					// "1,000" give a zoom of 0.
					double.TryParse(attribute.Value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, NumberFormatInfo.InvariantInfo, out zoom);
					break;

				case RasterViewBaseOptionProperties.ScrollViewerOrNeedlePositionOffset:
					scrollViewerOffset = Position<double>.Parse(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.InitialFloatingSize:
					initialFloatingSize = attribute.Value.ParseToSize();
					break;

				case RasterViewBaseOptionProperties.ShowNeedleAllocation:
					// Convert.ToBoolean accepts only "true" or "false", ignoring case, and throws
					// FormatException otherwise. Fields are set directly here, so the exclusion
					// between needle allocation, racking and density scaling is not enforced on
					// load.
					showNeedleAllocation = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ShowBigShapeSymbol:
					showBigShapeSymbol = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ShowRacking:
					showRacking = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ShowStructureShadow:
					showStructureShadow = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ControlDataLayout:
					controlDataLayout = attribute.Value;
					break;
					
				case RasterViewBaseOptionProperties.ShowStitchDensityScaling:
					showStitchDensityScaling = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ShowSecondStitchLength:
					showSecondStitchLength = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.ShowDrawingToolDistanceInformationControl:
					showDrawingToolDistanceInformationControl = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.IsModified:
					SetModified(Convert.ToBoolean(attribute.Value));
					break;

				case RasterViewBaseOptionProperties.SerializationId:
					// The continue moves on to the next attribute and leaves SerializationId
					// unchanged when the value is not a GUID.
					if (!Guid.TryParse(attribute.Value, out var serializationId))
						continue;
					SerializationId = serializationId;
					break;

				case RasterViewBaseOptionProperties.OpenFloating:
					openFloating = Convert.ToBoolean(attribute.Value);
					break;

				case RasterViewBaseOptionProperties.LastDisplayContainer:
					lastDisplayContainer = attribute.Value;
					break;
				default:
					break;
				}
			}

			// The attributes are already applied when either child element is missing or fails to
			// load, so a false result can leave this object partly loaded.
			var gridOptionElement = node.Element(XName.Get("GridOption"));
			if (gridOptionElement != null) {
				if (((GridOptionViewModel) GridOptionViewModel).Load(gridOptionElement) == false)
					return false;
			} else {
				return false;
			}

			var displayParameterElement = node.Element(XName.Get("DisplayParameter"));
			if (displayParameterElement != null) {
				if (((RasterViewDisplayParameterOptionViewModel) DisplayParameterOptionViewModel).Load(displayParameterElement) == false)
					return false;
			} else {
				return false;
			}

			return true;
		}

		public override XElement Save(XElement targetElement) {
			// SetAttributeValue removes an attribute when its value is null, so a null
			// ControlDataLayout or LastDisplayContainer is not written. Load then keeps the
			// field's current value.
			targetElement.SetAttributeValue(nameof(Id), Id);
			targetElement.SetAttributeValue(nameof(SerializationId), SerializationId);
			// XAttribute formats double and bool invariantly, as in "0.5" and "true", which
			// matches the invariant parse and Convert.ToBoolean in Load.
			targetElement.SetAttributeValue(nameof(Zoom), Zoom);
			targetElement.SetAttributeValue(nameof(IsModified), IsModified);
			targetElement.SetAttributeValue(nameof(ScrollViewerOrNeedlePositionOffset), ScrollViewerOrNeedlePositionOffset.ToString());
			targetElement.SetAttributeValue(nameof(InitialFloatingSize), InitialFloatingSize.ToString());
			targetElement.SetAttributeValue(nameof(ControlDataLayout), ControlDataLayout);
			targetElement.SetAttributeValue(nameof(OpenFloating), OpenFloating);
			targetElement.SetAttributeValue(nameof(LastDisplayContainer), LastDisplayContainer);
			targetElement.SetAttributeValue(nameof(ShowBigShapeSymbol), ShowBigShapeSymbol);
			targetElement.SetAttributeValue(nameof(ShowNeedleAllocation), ShowNeedleAllocation);
			targetElement.SetAttributeValue(nameof(ShowRacking), ShowRacking);
			targetElement.SetAttributeValue(nameof(ShowStructureShadow), ShowStructureShadow);
			targetElement.SetAttributeValue(nameof(ShowStitchDensityScaling), ShowStitchDensityScaling);
			targetElement.SetAttributeValue(nameof(ShowSecondStitchLength), ShowSecondStitchLength);
			targetElement.SetAttributeValue(nameof(ShowDrawingToolDistanceInformationControl), ShowDrawingToolDistanceInformationControl);
			// The child elements are appended, not replaced. Saving twice into the same element
			// adds second copies, and Load's Element call reads only the first of each.
			targetElement.Add(((GridOptionViewModel) GridOptionViewModel).Save(new XElement("GridOption")));
			targetElement.Add(((RasterViewDisplayParameterOptionViewModel) DisplayParameterOptionViewModel).Save(new XElement("DisplayParameter")));

			return targetElement;
		}

		/// <summary>
		/// Values are assigned through the setters, so each change fires Changed and marks this
		/// object modified. Zoom, ShowStitchDensityScaling and ShowSecondStitchLength are not
		/// assigned here.
		/// </summary>
		internal void UseValues(IVmfRasterViewBaseOptionsViewModel source) {
			ControlDataLayout = source.ControlDataLayout;
			ShowBigShapeSymbol = source.ShowBigShapeSymbol;
			ShowNeedleAllocation = source.ShowNeedleAllocation;
			ShowRacking = source.ShowRacking;
			ShowStructureShadow = source.ShowStructureShadow;
			((GridOptionViewModel) GridOptionViewModel).UseValues(source.GridOptionViewModel);
			((RasterViewDisplayParameterOptionViewModel) DisplayParameterOptionViewModel).UseValues(source.DisplayParameterOptionViewModel);
			base.UseValues(source);
		}
	}
}
