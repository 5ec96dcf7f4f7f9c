/*
 * Holds the settings of the colour-arrange raster view by adding one flag, ShowWarpNeedleBar, to
 * what the knitting-element base class already keeps. Save writes a Version attribute of 1 and the
 * flag, then passes the same element to the base Save. Load accepts only that version, writes the
 * flag straight into its field so that no event fires, and then hands the node to the base Load.
 * Changes that the base class raises as RasterViewBaseOptionProperties are mapped by name onto
 * CaViewOptionProperties, sent out through a weak event, and mark the options as modified.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public class VmfCaViewOptionsViewModel : VmfKnittingElementViewOptionsViewModel, IVmfCaViewOptionsViewModel
    {
        #region public Members

        private bool showWarpNeedleBar;
        public override XElement Save(XElement targetElement)
        {
            targetElement.SetAttributeValue("Version", 1);
            targetElement.SetAttributeValue(nameof(ShowWarpNeedleBar), ShowWarpNeedleBar);
            return base.Save(targetElement);
        }
        internal override ViewOptionType ViewOptionType => ViewOptionType.ColorArrangeRasterView;
        /// <inheritdoc cref="IVmfCaViewOptionsViewModel.ShowWarpNeedleBar" />
        public bool ShowWarpNeedleBar
        {
            get => showWarpNeedleBar;
            set
            {
                // Only a real change raises Changed and the property-changed notification, so
                // assigning the current value again does not mark the options as modified.
                if (ShowWarpNeedleBar != value)
                {
                    showWarpNeedleBar = value;

                    FireChangedEvent(CaViewOptionProperties.ShowWarpNeedleBar);
                    OnAutoPropertyChanged(nameof(ShowWarpNeedleBar));
                }
            }
        }
        public override bool Load(XElement node)
        {
            var version = node.Attribute("Version");

            // A node without Version is rejected outright, and base.Load never runs for it.
            if (version == null) return false;

            if (version.Value == "1")
            {
                foreach (var attribute in node.Attributes())
                {
                    // Empty values are skipped, and so are attribute names that are not
                    // CaViewOptionProperties members. Convert.ToBoolean then accepts only true or
                    // false in any letter case and throws FormatException for other text.
                    if (String.IsNullOrEmpty(attribute.Value) ||
                        Enum.TryParse(attribute.Name.LocalName, out CaViewOptionProperties option) == false) continue;

                    switch (option)
                    {
                        case CaViewOptionProperties.ShowWarpNeedleBar:
                            showWarpNeedleBar = Convert.ToBoolean(attribute.Value);
                            break;
                    }
                }
            }
            else
            {
                return false;
            }

            return base.Load(node);
        }
        #endregion public Members

        #region Change Handling

        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        /// <inheritdoc cref="IVmfCaViewOptionsViewModel.Changed" />
        public event EventHandler<EventArgs<CaViewOptionProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            // Enum.Parse matches by member name, so each RasterViewBaseOptionProperties value
            // raised here needs a CaViewOptionProperties member with the same name, or an
            // ArgumentException is thrown.
            FireChangedEvent((CaViewOptionProperties)Enum.Parse(typeof(CaViewOptionProperties), property.ToString()));
        }

        private void FireChangedEvent(CaViewOptionProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<CaViewOptionProperties>(property));
            SetModified(true);
        }

        #endregion Change Handling

        #region Constructors

        /// <summary>
        /// Default Constructor of the <see cref="VmfCaViewOptionsViewModel" />.
        /// </summary>
        public VmfCaViewOptionsViewModel()
        {
        }

        #endregion Constructors
    }
}
