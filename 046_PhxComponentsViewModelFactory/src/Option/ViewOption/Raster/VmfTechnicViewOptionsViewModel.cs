/*
 * Adds technic-view toggles to the shared raster options and republishes every change as a
 * TechnicViewOptionProperties value on its own Changed event, marking the options modified.
 * Base-class changes arrive through the override of FireChangedEvent, which converts the enum by
 * member name. Load requires Version "1", reads this class's attributes, and then hands the same
 * node to the base Load. Save writes the version and its own attributes before the base ones. The
 * base constructor seeds four default display-parameter entries through
 * SetDefaultDisplayParameter.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.Layout;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;
using RasterViewImageForegroundMode = Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode.RasterViewImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster {
	public class VmfTechnicViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfTechnicViewOptionsViewModel {
		private bool showCollapsedState;
		private bool showRasterformSymbols;
		private bool showWarpNeedleBar;
		private bool showYarnCarrier;

		/// <summary>
		/// Changed handlers are kept in this UiWeakEvent through the custom add and remove
		/// accessors, not in a delegate field.
		/// </summary>
		private readonly UiWeakEvent changedEvent = new UiWeakEvent();
		
		public event EventHandler<EventArgs<TechnicViewOptionProperties>> Changed {
			add => changedEvent.Add(value);
			remove => changedEvent.Remove(value);
		}

		internal override ViewOptionType ViewOptionType => ViewOptionType.SinglePatternTechnicRasterView;

		public bool ShowCollapsedState {
			get => showCollapsedState;
			set {
				if (ShowCollapsedState == value)
					return;

				showCollapsedState = value;
				FireChangedEvent(TechnicViewOptionProperties.ShowCollapsedState);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowYarnCarrier {
			get => showYarnCarrier;
			set {
				if (ShowYarnCarrier == value)
					return;

				showYarnCarrier = value;
				FireChangedEvent(TechnicViewOptionProperties.ShowYarnCarrier);
				OnAutoPropertyChanged();
			}
		}

		public bool ShowRasterformSymbols {
			get => showRasterformSymbols;
			set {
				if (ShowRasterformSymbols == value)
					return;

				showRasterformSymbols = value;
				FireChangedEvent(TechnicViewOptionProperties.ShowRasterformSymbols);
				OnAutoPropertyChanged();
			}
		}

		/// <summary>
		/// Unlike the other three toggles here, this one is not written by Save, read by Load or
		/// copied by UseValues.
		/// </summary>
		public bool ShowWarpNeedleBar {
			get => showWarpNeedleBar;
			set {
				if (ShowWarpNeedleBar == value)
					return;

				showWarpNeedleBar = value;
				FireChangedEvent(TechnicViewOptionProperties.ShowWarpNeedleBar);
				OnAutoPropertyChanged();
			}
		}

		public override bool Load(XElement node) {
			var version = node.Attribute("Version");
			// The property pattern also covers a missing attribute, so a node without Version "1"
			// returns false before any base data is read.
			if (version is { Value: "1" }) {
				foreach (var attribute in node.Attributes()) {
					if (string.IsNullOrEmpty(attribute.Value))
						continue;

					// Base attribute names may also parse into this enum. They reach the default
					// case and are read later by base.Load.
					if (!Enum.TryParse(attribute.Name.LocalName, out TechnicViewOptionProperties property))
						continue;

					switch (property) {
					case TechnicViewOptionProperties.ShowYarnCarrier:
						showYarnCarrier = Convert.ToBoolean(attribute.Value);
						break;
					case TechnicViewOptionProperties.ShowRasterformSymbols:
						showRasterformSymbols = Convert.ToBoolean(attribute.Value);
						break;
					case TechnicViewOptionProperties.ShowCollapsedState:
						showCollapsedState = Convert.ToBoolean(attribute.Value);
						break;
					default:
						break;
					}
				}
			} else {
				return false;
			}

			return base.Load(node);
		}

		public override XElement Save(XElement targetElement) {
			// The integer 1 is written as "1", which is the exact string Load requires.
			targetElement.SetAttributeValue("Version", 1);
			targetElement.SetAttributeValue(nameof(ShowYarnCarrier), ShowYarnCarrier);
			targetElement.SetAttributeValue(nameof(ShowRasterformSymbols), ShowRasterformSymbols);
			targetElement.SetAttributeValue(nameof(ShowCollapsedState), ShowCollapsedState);
			return base.Save(targetElement);
		}

		/// <summary>
		/// Enum.Parse matches by member name, so every base property that fires needs a same-named
		/// TechnicViewOptionProperties member, or this throws ArgumentException.
		/// </summary>
		protected override void FireChangedEvent(RasterViewBaseOptionProperties property) =>
			FireChangedEvent((TechnicViewOptionProperties) Enum.Parse(typeof(TechnicViewOptionProperties), property.ToString()));

		/// <summary>
		/// Runs from the base constructor and adds four entries in this order: yarn colors, stitch
		/// length, knitting element colors and yarn carrier colors.
		/// </summary>
		protected override void SetDefaultDisplayParameter() {
			DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel {
				Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
				// Foreground = RasterViewImageForegroundMode.First, (other version: no such foreground mode here)
				MiddleHorizontal = null,
				// Background = RasterImageBackgroundMode.Second (other version: no such background mode here)
			});
			DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel {
				Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
				// Foreground = RasterViewImageForegroundMode.First, (other version: no such foreground mode here)
				MiddleHorizontal = null,
				// Background = RasterImageBackgroundMode.Fourth (other version: no such background mode here)
			});
			DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel {
				Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
				// Foreground = RasterViewImageForegroundMode.Second, (other version: no such foreground mode here)
				MiddleHorizontal = null,
				// Background = RasterImageBackgroundMode.First (other version: no such background mode here)
			});
			DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel {
				Id = SymbolViewDisplayParameterDefaultOption.YarnCarrierColorsId,
				// Foreground = RasterViewImageForegroundMode.First, (other version: no such foreground mode here)
				MiddleHorizontal = null,
				// Background = RasterImageBackgroundMode.Third (other version: no such background mode here)
			});
		}

		/// <summary>
		/// This overload is chosen only when the argument's static type is
		/// VmfTechnicViewOptionsViewModel. It copies three toggles through the setters, so each
		/// change fires Changed.
		/// </summary>
		internal void UseValues(VmfTechnicViewOptionsViewModel source) {
			ShowYarnCarrier = source.ShowYarnCarrier;
			ShowRasterformSymbols = source.ShowRasterformSymbols;
			ShowCollapsedState = source.ShowCollapsedState;
			base.UseValues(source);
		}

		/// <summary>
		/// Setters call this only after the value changed, so SetModified(true) follows real
		/// changes only.
		/// </summary>
		private void FireChangedEvent(TechnicViewOptionProperties property) {
			changedEvent.FireEvent(this, new EventArgs<TechnicViewOptionProperties>(property));
			SetModified(true);
		}
	}
}
