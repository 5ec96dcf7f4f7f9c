/*
 * Raster view options that add a knitting element filter to the shared raster options. The filter
 * is a nested view model saved as a KnittingElementFilter child element, and the base options are
 * saved and loaded on the same element afterwards. Property changes raised by the base class are
 * mapped by name into KnittingElementViewOptionProperties and published through this class's
 * Changed event; changes inside the filter are not forwarded here.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public class VmfKnittingElementViewOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfKnittingElementViewOptionsViewModel
    {
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        internal override ViewOptionType ViewOptionType => ViewOptionType.KnittingElementRasterView;

        /// <summary>
        /// Created with the concrete filter type and given no setter, which is why the casts in
        /// Save, Load and UseValues succeed.
        /// </summary>
        public IVmfKnittingElementFilterOptionViewModel VmfKnittingElementFilterOptionViewModel { get; } = new VmfKnittingElementFilterOptionViewModel();

        public override XElement Save(XElement targetElement)
        {
            targetElement.SetAttributeValue("Version", 1);

            var vmfKnittingElementFilterOptionViewModelElement = new XElement("KnittingElementFilter");
            // Add appends a fresh KnittingElementFilter child on every call, while Load reads only
            // the first such child.
            targetElement.Add(((VmfKnittingElementFilterOptionViewModel)this.VmfKnittingElementFilterOptionViewModel).Save(vmfKnittingElementFilterOptionViewModelElement));

            return base.Save(targetElement);
        }

        public override bool Load(XElement node)
        {
            XAttribute versionAttribute = node.Attribute("Version");
            if (versionAttribute != null)
            {
                switch (versionAttribute.Value)
                {
                    case "1":
                        // The filter child is required: if it is missing, or if its own Load
                        // returns false, the whole load fails before the base options are read.
                        XElement knittingElementFilterElement = node.Element(XName.Get("KnittingElementFilter"));
                        if (knittingElementFilterElement != null)
                        {
                            if (!((VmfKnittingElementFilterOptionViewModel)this.VmfKnittingElementFilterOptionViewModel).Load(knittingElementFilterElement)) { return false; }
                        }
                        else { return false; }
                        break;
                    default:
                        return false;
                }
                return base.Load(node);
            }
            return false;
        }

        public event EventHandler<EventArgs<KnittingElementViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // Base property names must also exist in KnittingElementViewOptionProperties,
            // otherwise Enum.Parse throws ArgumentException. A derived class that overrides this
            // method stops this class's Changed from being raised.
            FireChangedEvent((KnittingElementViewOptionProperties)Enum.Parse(typeof(KnittingElementViewOptionProperties), property.ToString()));
        }

        protected override void SetDefaultDisplayParameter()
        {
            // Only two default entries are registered here, yarn colours and stitch length, each
            // with MiddleHorizontal set to null.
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
        }

        internal void UseValues(VmfKnittingElementViewOptionsViewModel source)
        {
            ((VmfKnittingElementFilterOptionViewModel)this.VmfKnittingElementFilterOptionViewModel).UseValues(source.VmfKnittingElementFilterOptionViewModel);
            base.UseValues(source);
        }

        private void FireChangedEvent(KnittingElementViewOptionProperties property)
        {
            // Subscribers are notified before the instance is marked modified.
            changedEvent.FireEvent(this, new EventArgs<KnittingElementViewOptionProperties>(property));
            SetModified(true);
        }
    }
}
