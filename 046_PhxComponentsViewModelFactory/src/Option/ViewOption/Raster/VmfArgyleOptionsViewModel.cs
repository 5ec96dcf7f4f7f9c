using System;

using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode;

namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    /// <summary>
    /// Provides access to the current document's properties and settings.
    /// </summary>
    public class VmfArgyleOptionsViewModel : VmfRasterViewBaseOptionsViewModel, IVmfArgyleViewOptionsViewModel
    {
        #region public Members

        /// <inheritdoc cref="IVmfArgyleViewOptionsViewModel.Changed" />
        public event EventHandler<EventArgs<ArgyleViewOptionsProperties>> Changed
        {
            // Handlers go through UiWeakEvent rather than a plain delegate field.
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        #endregion public Members

        /// <summary>
        /// Identifies this option set as the argyle raster view type.
        /// </summary>
        internal override ViewOptionType ViewOptionType => ViewOptionType.ArgyleRasterView;

        #region Change Handling

        private readonly UiWeakEvent changedEvent = new UiWeakEvent();

        /// <summary>
        /// Converts the base property to the argyle enum by member name, so every
        /// RasterViewBaseOptionProperties name must also exist in ArgyleViewOptionsProperties;
        /// otherwise Enum.Parse throws from inside a property setter.
        /// </summary>
        protected override void FireChangedEvent(RasterViewBaseOptionProperties property)
        {
            FireChangedEvent((ArgyleViewOptionsProperties)Enum.Parse(typeof(ArgyleViewOptionsProperties), property.ToString()));
        }

        #endregion Change Handling

        #region Constructors

        /// <summary>
        /// Default Constructor of the <see cref="VmfArgyleOptionsViewModel" />.
        /// </summary>
        public VmfArgyleOptionsViewModel()
        {
        }

        #endregion Constructors

        #region Setup Methods

        /// <summary>
        /// Registers three fixed display-parameter entries: yarn colors on the layout main color,
        /// stitch length on hatching, and knitting element colors with a front-warp foreground and
        /// no background.
        /// </summary>
        protected override void SetDefaultDisplayParameter()
        {
            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.YarnColorsId,
                // Foreground = RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.LayoutMainColor (other version: no such background mode here)
            });
            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.StitchLengthId,
                // Foreground = RasterViewImageForegroundMode.None, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.LayoutHatching01 (other version: no such background mode here)
            });
            DisplayParameterOptionViewModel.AddEntry(new RasterViewDisplayParameterEntryViewModel
            {
                Id = SymbolViewDisplayParameterDefaultOption.KnittingElementColorsId,
                // Foreground = RasterViewImageForegroundMode.FrontWarp, (other version: no such foreground mode here)
                MiddleHorizontal = null,
                // Background = RasterImageBackgroundMode.None (other version: no such background mode here)
            });
        }

        #endregion Setup Methods

        #region Change Handling

        private void FireChangedEvent(ArgyleViewOptionsProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<ArgyleViewOptionsProperties>(property));
            // Each change raises the event first and then flags the options as modified.
            SetModified(true);
        }

        #endregion Change Handling
    }
}
