/*
 * Knitting element raster view options reported as the knitting-arrange view type, with their own
 * Changed event typed by MaViewOptionProperties. Because FireChangedEvent is overridden here, base
 * property changes go through this event and no longer through the inherited knitting element
 * Changed event.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public class VmfMaViewOptionsViewModel : VmfKnittingElementViewOptionsViewModel, IVmfMaViewOptionsViewModel
    {
        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        internal override ViewOptionType ViewOptionType => ViewOptionType.KnittingArrangeRasterView;

        public event EventHandler<EventArgs<MaViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // Each base property name must also be a member of MaViewOptionProperties, or
            // Enum.Parse throws ArgumentException.
            FireChangedEvent((MaViewOptionProperties)Enum.Parse(typeof(MaViewOptionProperties), property.ToString()));
        }

        private void FireChangedEvent(MaViewOptionProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<MaViewOptionProperties>(property));
            SetModified(true);
        }
    }
}
