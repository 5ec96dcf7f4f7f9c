/*
 * Adds yarn-carrier view toggles and a docking layout to the shared raster options, and reports
 * each change as a RasterViewYarnCarrierOptionProperties value on its own Changed event before
 * marking the options modified. Base-class changes are converted to that enum by member name. Load
 * requires Version "1" and reads the toggles from attributes. It accepts the layout either as an
 * attribute string or as a Layout child element, and the child element wins because it is read
 * second. Save writes the layout only as a child element, then lets the base class add the shared
 * data.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;
using RasterViewImageForegroundMode = Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode.RasterViewImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster {
	public class VmfYcViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfYcViewOptionsViewModel {
		private readonly UiWeakEvent changedEvent = new UiWeakEvent();
		private XmlDockSiteLayout layout;

		private bool showYarnCarrierColors;
		private bool showKnitOuts;
		private bool showCollapsedPatternRows;
		private bool showSymbols;
		/// <summary>
		/// Starts as true, so tooltips stay on unless Load finds a ShowToolTip attribute or a
		/// setter turns them off.
		/// </summary>
		private bool showToolTip = true;

		public event EventHandler<EventArgs<RasterViewYarnCarrierOptionProperties>> Changed {
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}
		internal override ViewOptionType ViewOptionType => ViewOptionType.YarnCarrierView;

		public bool ShowYarnCarrierColors {
			get => showYarnCarrierColors;
			set {
				if (ShowYarnCarrierColors.Equals(value))
					return;
				
				showYarnCarrierColors = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.ShowYarnCarrierColors);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowKnitOuts {
			get => showKnitOuts;
			set {
				if (ShowKnitOuts.Equals(value))
					return;

				showKnitOuts = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.ShowKnitOuts);
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// This toggle is not read by Load, written by Save or copied by UseValues, so it lasts
		/// only for the lifetime of the instance.
		/// </summary>
		public bool ShowCollapsedPatternRows {
			get => showCollapsedPatternRows;
			set {
				if (ShowCollapsedPatternRows.Equals(value))
					return;

				showCollapsedPatternRows = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.ShowCollapsedPatternRows);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowToolTip {
			get => showToolTip;
			set {
				if (ShowToolTip.Equals(value))
					return;

				showToolTip = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.ShowToolTip);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowSymbols {
			get => showSymbols;
			set {
				if (ShowSymbols.Equals(value))
					return;

				showSymbols = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.ShowSymbols);
				OnAutoPropertyChanged();
			}
		}

		public XmlDockSiteLayout Layout {
			get => layout;
			set {
				if (layout == value)
					return;

				layout = value;
				FireChangedEvent(RasterViewYarnCarrierOptionProperties.Layout);
				OnAutoPropertyChanged();
			}
		}

		public override bool Load(XElement node) {
			var version = node.Attribute("Version");
			// A missing Version fails here, and any value other than "1" fails in the else branch,
			// both before base.Load runs.
			if (version == null)
				return false;

			if (version.Value == "1") {
				foreach (var attribute in node.Attributes()) {
					if (string.IsNullOrEmpty(attribute.Value))
						continue;

					if (!Enum.TryParse(attribute.Name.LocalName, out RasterViewYarnCarrierOptionProperties property))
						continue;

					switch (property) {
					case RasterViewYarnCarrierOptionProperties.ShowYarnCarrierColors:
						showYarnCarrierColors = Convert.ToBoolean(attribute.Value);
						break;
					case RasterViewYarnCarrierOptionProperties.ShowKnitOuts:
						showKnitOuts = Convert.ToBoolean(attribute.Value);
						break;
					case RasterViewYarnCarrierOptionProperties.ShowSymbols:
						showSymbols = Convert.ToBoolean(attribute.Value);
						break;
					case RasterViewYarnCarrierOptionProperties.ShowToolTip:
						showToolTip = Convert.ToBoolean(attribute.Value);
						break;
					case RasterViewYarnCarrierOptionProperties.Layout:
						// Attribute form of the layout. It is replaced by a Layout child element
						// when one exists, because the element loop runs afterwards.
						string layoutString = Convert.ToString(attribute.Value);
						layout = DockSiteLayoutHelper.ConvertLayoutStringToXmlLayout(layoutString);
						break;
					default:
						break;
					}
				}

				foreach (var element in node.Elements()) {
					// Only children whose names parse into the enum are looked at. A Layout
					// element is converted and overwrites any layout taken from the attribute.
					if (!Enum.TryParse(element.Name.LocalName, out RasterViewYarnCarrierOptionProperties property))
						continue;
					if (property == RasterViewYarnCarrierOptionProperties.Layout)
						layout = DockSiteLayoutHelper.XElementToXmlDockSiteLayout(element);
				}

			} else {
				return false;
			}

			return base.Load(node);
		}

		public override XElement Save(XElement targetElement) {
			targetElement.SetAttributeValue("Version", 1);
			targetElement.SetAttributeValue(nameof(ShowYarnCarrierColors), ShowYarnCarrierColors);
			targetElement.SetAttributeValue(nameof(ShowKnitOuts), ShowKnitOuts);
			targetElement.SetAttributeValue(nameof(ShowSymbols), ShowSymbols);
			targetElement.SetAttributeValue(nameof(ShowToolTip), ShowToolTip);

			// A null layout writes no element, and a later Load then leaves the existing layout in
			// place.
			if (layout != null) {
				// The element name is the enum member's name, which is what the element loop in
				// Load parses back.
				var layoutNode = new XElement(RasterViewYarnCarrierOptionProperties.Layout.ToString());
				var layoutString = DockSiteLayoutHelper.XmlDockSiteLayoutToXElement(Layout);
				layoutNode.Add(layoutString);
				targetElement.Add(layoutNode);
			}

			return base.Save(targetElement);
		}

		/// <summary>
		/// Layout and ShowCollapsedPatternRows are not copied. The four toggles go through their
		/// setters, so each change fires Changed.
		/// </summary>
		internal void UseValues(VmfYcViewOptionsViewModel source) {
			ShowYarnCarrierColors = source.ShowYarnCarrierColors;
			ShowKnitOuts = source.ShowKnitOuts;
			ShowSymbols = source.ShowSymbols;
			ShowToolTip = source.ShowToolTip;
			base.UseValues(source);
		}

		/// <summary>
		/// Runs from the base constructor and adds one default entry, for yarn carrier colors.
		/// </summary>
		protected override void SetDefaultDisplayParameter() {
			DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel {
				Id = SymbolViewDisplayParameterDefaultOption.YarnCarrierColorsId,
				// Foreground = RasterViewImageForegroundMode.First, (other version: no such foreground mode here)
				MiddleHorizontal = null,
				// Background = RasterImageBackgroundMode.Third (other version: no such background mode here)
			});
		}

		protected override void FireChangedEvent(RasterViewBaseOptionProperties property) {
			// Enum.Parse matches by name and throws ArgumentException if a fired base property has
			// no same-named member in RasterViewYarnCarrierOptionProperties.
			FireChangedEvent((RasterViewYarnCarrierOptionProperties) Enum.Parse(typeof(RasterViewYarnCarrierOptionProperties), property.ToString()));
		} 
		
		private void FireChangedEvent(RasterViewYarnCarrierOptionProperties property)
		{
			changedEvent.FireEvent(this, new EventArgs<RasterViewYarnCarrierOptionProperties>(property));
			// Because the setters return early on equal values, the options are marked modified
			// only after a real change.
			SetModified(true);
		}
	}
}
