/*
 * Holds three flags for the Jacquard raster view on top of the shared raster options, stores them
 * as XML attributes beside the base ones, and announces changes through a Changed event typed by
 * JacquardViewOptionProperties. A setter stores the value, raises Changed, marks the instance
 * modified and then calls OnAutoPropertyChanged. Load assigns the fields directly, so restoring
 * from XML raises no events, and then defers to the base class, whose result decides success.
 * Property changes raised by the base class are converted into the Jacquard enum by name and sent
 * through the same Changed event.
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
    public class VmfJacquardOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfJacquardViewOptionsViewModel
    {
        /// <summary>
        /// Subscribers added through Changed; raised only from the private FireChangedEvent.
        /// </summary>
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        private bool showKnittingElementBorder;
        private bool showRasterformBorderColors;
        private bool showRasterformSymbols;

        internal override ViewOptionType ViewOptionType => ViewOptionType.JacquardRasterView;

        public bool ShowKnittingElementBorder
        {
            get { return showKnittingElementBorder; }
            set
            {
                // Unlike the other two setters there is no equality check, so assigning the
                // current value still raises Changed, sets modified and notifies.
                this.showKnittingElementBorder = value;
                FireChangedEvent(JacquardViewOptionProperties.ShowKnittingElementBorder);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// ShowKnittingElementBorder, ShowRasterformBorderColors and ShowRasterformSymbols are
        /// written here and read back by Load.
        /// </summary>
        public override XElement Save(XElement targetElement)
        {
            // Must stay 1, the only version Load accepts.
            targetElement.SetAttributeValue("Version", 1);
            targetElement.SetAttributeValue(nameof(JacquardViewOptionProperties.ShowKnittingElementBorder), ShowKnittingElementBorder);
            targetElement.SetAttributeValue(nameof(JacquardViewOptionProperties.ShowRasterformBorderColors), ShowRasterformBorderColors);
            targetElement.SetAttributeValue(nameof(JacquardViewOptionProperties.ShowRasterformSymbols), ShowRasterformSymbols);
            return base.Save(targetElement);
        }

        public override bool Load(XElement node)
        {
            // Without a Version attribute the load fails immediately and nothing is assigned.
            XAttribute versionAttribute = node.Attribute("Version");
            if (versionAttribute != null)
            {
                switch (versionAttribute.Value)
                {
                    case "1":
                        foreach (XAttribute att in node.Attributes())
                        {
                            // Names are matched case-sensitively against the enum's member names,
                            // and empty values or non-matching names are skipped. A match such as
                            // ShowRasterformSymbols="true" sets the field to true, while a value
                            // Convert.ToBoolean cannot read, like "yes", throws FormatException
                            // instead of returning false.
                            if (!string.IsNullOrEmpty(att.Value) && Enum.TryParse(att.Name.LocalName, out JacquardViewOptionProperties jacquardViewOptionProperty))
                            {
                                switch (jacquardViewOptionProperty)
                                {
                                    case JacquardViewOptionProperties.ShowKnittingElementBorder:
                                        showKnittingElementBorder = Convert.ToBoolean(att.Value);
                                        break;
                                    case JacquardViewOptionProperties.ShowRasterformBorderColors:
                                        showRasterformBorderColors = Convert.ToBoolean(att.Value);
                                        break;
                                    case JacquardViewOptionProperties.ShowRasterformSymbols:
                                        showRasterformSymbols = Convert.ToBoolean(att.Value);
                                        break;
                                }
                            }
                        }
                        break;
                    default:
                        // Any other version returns false before the base part is read.
                        return false;
                }
                // Only version 1 gets here; the flags stay assigned even when the base load then
                // returns false.
                return base.Load(node);
            }
            return false;
        }

        /// <summary>
        /// Carries the Jacquard property that changed, whether it is one of the three flags or a
        /// base property converted by FireChangedEvent.
        /// </summary>
        public event EventHandler<EventArgs<JacquardViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }



        public bool ShowRasterformBorderColors
        {
            get { return showRasterformBorderColors; }
            set
            {
                // Equal values are ignored, so they cause no event and no modified flag.
                if (ShowRasterformBorderColors != value)
                {
                    showRasterformBorderColors = value;
                    FireChangedEvent(JacquardViewOptionProperties.ShowRasterformBorderColors);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowRasterformSymbols
        {
            get { return showRasterformSymbols; }
            set
            {
                if (ShowRasterformSymbols != value)
                {
                    showRasterformSymbols = value;
                    FireChangedEvent(JacquardViewOptionProperties.ShowRasterformSymbols);
                    OnAutoPropertyChanged();
                }
            }
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // Conversion goes by member name, so every base property raised must exist by the same
            // name in JacquardViewOptionProperties, or Enum.Parse throws ArgumentException.
            FireChangedEvent((JacquardViewOptionProperties)Enum.Parse(typeof(JacquardViewOptionProperties), property.ToString()));
        }

        protected override void SetDefaultDisplayParameter()
        {
            // Default entries are added in the order yarn colours, stitch length, knitting element
            // colours, each with MiddleHorizontal set to null.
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

        /// <summary>
        /// All three flags are copied here, and because the ShowKnittingElementBorder setter always
        /// fires, this call always raises Changed and marks the instance modified.
        /// </summary>
        internal void UseValues(VmfJacquardOptionsViewModel source)
        {
            this.ShowKnittingElementBorder = source.ShowKnittingElementBorder;
            this.ShowRasterformBorderColors = source.ShowRasterformBorderColors;
            this.ShowRasterformSymbols = source.ShowRasterformSymbols;
            // Base values are copied only after the three flags, so handlers triggered by the flag
            // changes still see the old base values.
            base.UseValues(source);
        }

        private void FireChangedEvent(JacquardViewOptionProperties property)
        {
            // Subscribers are notified before SetModified(true) runs, and the calling setter's
            // OnAutoPropertyChanged comes after both.
            changedEvent.FireEvent(this, new EventArgs<JacquardViewOptionProperties>(property));
            SetModified(true);
        }
    }
}
