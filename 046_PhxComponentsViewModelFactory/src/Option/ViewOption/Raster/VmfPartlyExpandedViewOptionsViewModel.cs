/*
 * Keeps the three display flags of the partly expanded raster view next to the shared raster
 * options and writes them as attributes on the same XML element as the base options. Changes are
 * published through a Changed event typed by PartlyExpandedViewOptionProperties. A changed flag is
 * stored, Changed is raised, the instance is marked modified, and OnAutoPropertyChanged follows.
 * Reading XML writes the fields directly and raises nothing. Base property changes are translated
 * by name into this class's enum before they reach the same event.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public class VmfPartlyExpandedViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfPartlyExpandedViewOptionsViewModel
    {
        /// <summary>
        /// Holds the Changed subscribers; the private FireChangedEvent is the only place it is
        /// raised.
        /// </summary>
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        private bool showRasterformSymbols;

        private bool showWarpNeedleBar;

        private bool showCollapsedState;

        internal override ViewOptionType ViewOptionType => ViewOptionType.SinglePatternExpandedRasterView;

        public event EventHandler<EventArgs<PartlyExpandedViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public bool ShowRasterformSymbols
        {
            get { return showRasterformSymbols; }
            set
            {
                // A repeat of the current value returns early, so copying equal values raises no
                // Changed and leaves the modified flag alone.
                if (ShowRasterformSymbols != value)
                {
                    showRasterformSymbols = value;
                    FireChangedEvent(PartlyExpandedViewOptionProperties.ShowRasterformSymbols);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowCollapsedState
        {
            get { return showCollapsedState; }
            set
            {
                if (ShowCollapsedState != value)
                {
                    showCollapsedState = value;
                    FireChangedEvent(PartlyExpandedViewOptionProperties.ShowCollapsedState);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowWarpNeedleBar
        {
            get { return showWarpNeedleBar; }
            set
            {
                if (ShowWarpNeedleBar != value)
                {
                    showWarpNeedleBar = value;
                    FireChangedEvent(PartlyExpandedViewOptionProperties.ShowWarpNeedleBar);
                    OnAutoPropertyChanged();
                }
            }
        }

        public override bool Load(XElement node)
        {
            // No Version attribute means false, with neither these flags nor the base options
            // read.
            XAttribute versionAttribute = node.Attribute("Version");
            if (versionAttribute != null)
            {
                switch (versionAttribute.Value)
                {
                    case "1":
                        foreach (XAttribute att in node.Attributes())
                        {
                            // Only attributes whose local name is exactly a member name of the
                            // enum and whose value is not empty are considered; all other names
                            // are passed over.
                            if (!string.IsNullOrEmpty(att.Value) && Enum.TryParse(att.Name.LocalName, out PartlyExpandedViewOptionProperties partlyExpandedViewOptionProperty))
                            {
                                switch (partlyExpandedViewOptionProperty)
                                {
                                    case PartlyExpandedViewOptionProperties.ShowRasterformSymbols:
                                        // Convert.ToBoolean trims whitespace and ignores case, so
                                        // " TRUE " yields true, but a value such as "1" throws
                                        // FormatException rather than making Load return false.
                                        showRasterformSymbols = Convert.ToBoolean(att.Value);
                                        break;
                                    case PartlyExpandedViewOptionProperties.ShowWarpNeedleBar:
                                        showWarpNeedleBar = Convert.ToBoolean(att.Value);
                                        break;
                                    case PartlyExpandedViewOptionProperties.ShowCollapsedState:
                                        showCollapsedState = Convert.ToBoolean(att.Value);
                                        break;
                                }
                            }
                        }
                        break;
                    default:
                        // Versions other than "1" are rejected before the base part is touched.
                        return false;
                }
                // The base result becomes the overall result; the flags assigned above are kept
                // even if it is false.
                return base.Load(node);
            }
            return false;
        }

        /// <summary>
        /// ShowWarpNeedleBar is written here as well, matching what Load reads and UseValues copies.
        /// </summary>
        public override XElement Save(XElement targetElement)
        {
            // Written as the number 1, which XAttribute stores as the string "1" that Load
            // compares against.
            targetElement.SetAttributeValue("Version", 1);
            targetElement.SetAttributeValue(nameof(PartlyExpandedViewOptionProperties.ShowRasterformSymbols), ShowRasterformSymbols);
            targetElement.SetAttributeValue(nameof(PartlyExpandedViewOptionProperties.ShowWarpNeedleBar), ShowWarpNeedleBar);
            targetElement.SetAttributeValue(nameof(PartlyExpandedViewOptionProperties.ShowCollapsedState), ShowCollapsedState);
            return base.Save(targetElement);
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // The conversion relies on matching names: a base property with no same-named member
            // in PartlyExpandedViewOptionProperties makes Enum.Parse throw ArgumentException.
            FireChangedEvent((PartlyExpandedViewOptionProperties)Enum.Parse(typeof(PartlyExpandedViewOptionProperties), property.ToString()));
        }

        protected override void SetDefaultDisplayParameter()
        {
            // Three default entries are added, yarn colours, stitch length and knitting element
            // colours in that order, all with MiddleHorizontal set to null.
            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Standard, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.YarnColor | RasterImageBackgroundMode.ColorBar (other version: no such background mode here)
            });

            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Standard, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.Pattern | RasterImageBackgroundMode.ColorSection (other version: no such background mode here)
            });

            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Inverted, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.ColorBar (other version: no such background mode here)
            });
        }

        internal void UseValues(VmfPartlyExpandedViewOptionsViewModel source)
        {
            // The setters are used, so each flag that differs raises its own Changed before
            // base.UseValues copies the shared options.
            this.ShowRasterformSymbols = source.ShowRasterformSymbols;
            this.ShowCollapsedState = source.ShowCollapsedState;
            this.ShowWarpNeedleBar = source.ShowWarpNeedleBar;
            base.UseValues(source);
        }

        private void FireChangedEvent(PartlyExpandedViewOptionProperties property)
        {
            // Handlers see the event before SetModified(true), and the setter's
            // OnAutoPropertyChanged runs last.
            changedEvent.FireEvent(this, new EventArgs<PartlyExpandedViewOptionProperties>(property));
            SetModified(true);
        }

    }
}
