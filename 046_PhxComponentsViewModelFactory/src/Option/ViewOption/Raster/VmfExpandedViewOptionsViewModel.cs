/*
 * Holds three display flags for the expanded raster view on top of the shared raster options,
 * stores them as XML attributes, and reports changes through a Changed event typed by
 * ExpandedViewOptionProperties. A flag setter first stores the value, then raises Changed, then
 * marks the instance modified, and finally calls OnAutoPropertyChanged. Load writes the fields
 * directly, so reading XML raises none of these. Save and Load each handle their own attributes
 * first and then pass the same element to the base class, so base attributes sit beside these.
 * Changes raised by the base class are mapped by name into this class's enum and go out through
 * the same Changed event.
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
    public class VmfExpandedViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfExpandedViewOptionsViewModel
    {
        /// <summary>
        /// Holds the Changed subscribers; only the private FireChangedEvent raises it, both for
        /// this class's flags and for the base class's properties.
        /// </summary>
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        private bool showRasterformSymbols;

        private bool showWarpNeedleBar;

        private bool showCollapsedState;

        internal override ViewOptionType ViewOptionType => ViewOptionType.SinglePatternExpandedRasterView;

        public event EventHandler<EventArgs<ExpandedViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public bool ShowRasterformSymbols
        {
            get { return showRasterformSymbols; }
            set
            {
                // The equality check keeps a repeat assignment, such as UseValues copying an equal
                // value, from raising Changed or setting the modified flag.
                if (ShowRasterformSymbols != value)
                {
                    showRasterformSymbols = value;
                    FireChangedEvent(ExpandedViewOptionProperties.ShowRasterformSymbols);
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
                    FireChangedEvent(ExpandedViewOptionProperties.ShowCollapsedState);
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
                    FireChangedEvent(ExpandedViewOptionProperties.ShowWarpNeedleBar);
                    OnAutoPropertyChanged();
                }
            }
        }

        public override bool Load(XElement node)
        {
            // A missing Version attribute fails the load before any field or base state is
            // touched.
            XAttribute versionAttribute = node.Attribute("Version");
            if (versionAttribute != null)
            {
                switch (versionAttribute.Value)
                {
                    // Only format 1 is understood; any other value, for example "2", returns false
                    // with nothing read.
                    case "1":
                        foreach (XAttribute att in node.Attributes())
                        {
                            // Attributes with empty values are skipped, as are attributes whose
                            // local name does not parse case-sensitively as a member name of the
                            // enum, so unknown attributes on the same element are ignored.
                            if (!string.IsNullOrEmpty(att.Value) && Enum.TryParse(att.Name.LocalName, out ExpandedViewOptionProperties expandedViewOptionProperty))
                            {
                                // Enum members without a case here parse successfully but are
                                // ignored. Convert.ToBoolean accepts "true" or "false" in any
                                // letter case and throws FormatException on anything else, so a
                                // value like "1" ends the load with an exception rather than a
                                // false return.
                                switch (expandedViewOptionProperty)
                                {
                                    case ExpandedViewOptionProperties.ShowRasterformSymbols:
                                        showRasterformSymbols = Convert.ToBoolean(att.Value);
                                        break;
                                    case ExpandedViewOptionProperties.ShowWarpNeedleBar:
                                        showWarpNeedleBar = Convert.ToBoolean(att.Value);
                                        break;
                                    case ExpandedViewOptionProperties.ShowCollapsedState:
                                        showCollapsedState = Convert.ToBoolean(att.Value);
                                        break;
                                }
                            }
                        }
                        break;
                    default:
                        return false;
                }
                // Reached only for version 1; the base result becomes the result, and the flags
                // above stay assigned even if the base part fails.
                return base.Load(node);
            }
            return false;
        }

        public override XElement Save(XElement targetElement)
        {
            // Version 1 matches the only case Load accepts; XAttribute writes the bools as "true"
            // or "false", which Convert.ToBoolean reads back.
            targetElement.SetAttributeValue("Version", 1);
            targetElement.SetAttributeValue(nameof(ExpandedViewOptionProperties.ShowRasterformSymbols), ShowRasterformSymbols);
            targetElement.SetAttributeValue(nameof(ExpandedViewOptionProperties.ShowWarpNeedleBar), ShowWarpNeedleBar);
            targetElement.SetAttributeValue(nameof(ExpandedViewOptionProperties.ShowCollapsedState), ShowCollapsedState);
            return base.Save(targetElement);
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // Each base property is converted by its name, so ExpandedViewOptionProperties needs a
            // member with the same name as every base property raised, otherwise Enum.Parse throws
            // ArgumentException.
            FireChangedEvent((ExpandedViewOptionProperties)Enum.Parse(typeof(ExpandedViewOptionProperties), property.ToString()));
        }

        protected override void SetDefaultDisplayParameter()
        {
            // Registers the default entries in the order yarn colours, stitch length, knitting
            // element colours, each with MiddleHorizontal set to null.
            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Standard, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.YarnColor|RasterImageBackgroundMode.ColorBar (other version: no such background mode here)
            });

            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Standard, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.Pattern|RasterImageBackgroundMode.ColorSection (other version: no such background mode here)
            });

            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
                // Foreground = RasterImageForegroundMode.RasterViewImageForegroundMode.Inverted, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.ColorBar (other version: no such background mode here)
            });
        }

        internal void UseValues(VmfExpandedViewOptionsViewModel source)
        {
            // The setters are used, so Changed fires once for each flag that differs from source,
            // before the base values are copied.
            this.ShowRasterformSymbols = source.ShowRasterformSymbols;
            this.ShowCollapsedState = source.ShowCollapsedState;
            this.ShowWarpNeedleBar = source.ShowWarpNeedleBar;
            base.UseValues(source);
        }

        private void FireChangedEvent(ExpandedViewOptionProperties property)
        {
            // Handlers run before the instance is marked modified, and the calling setter's
            // OnAutoPropertyChanged runs after both.
            changedEvent.FireEvent(this, new EventArgs<ExpandedViewOptionProperties>(property));
            SetModified(true);
        }

    }
}
