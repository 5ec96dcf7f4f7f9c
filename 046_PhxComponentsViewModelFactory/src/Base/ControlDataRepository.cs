using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Translation;
using System.Collections.Generic;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.Base
{
    public abstract partial class ControlDataRepository<TItem, TControlData> : RepositoryBase, IControlDataRepository<TItem, TControlData> where TItem : IControlDataRepositoryItem<TControlData> where TControlData : IControlDataBaseRw
    {
        /// <summary>
        ///     The control data kind used for this repository.
        /// </summary>
        private ControlDataKind? controlDataKind;

        /// <summary>
        ///     The static repository item view model for the current control data kind.
        /// </summary>
        private IRasterImageControlDataKindItemViewModel rasterImageControlDataKindItemViewModel;

        #region IControlDataRepository<TItem,TControlData> Members

        /// <summary>
        ///     Creates a new item.
        /// </summary>
        /// <param name="cdItem">Control data item.</param>
        /// <returns>New item.</returns>
        public abstract TItem CreateNewItem(TControlData cdItem);

        /// <summary>
        ///     Creates a new list of newly created items.
        /// </summary>
        public abstract IEnumerable<TItem> CreateNewEditableItems();

        /// <summary>
        ///     Gets the control data kind of the repository's data type, taken once from a new data
        ///     instance of the container.
        /// </summary>
        public ControlDataKind ControlDataKind
        {
            get
            {
                if (controlDataKind == null)
                {
                    controlDataKind = ((TControlData)DependencyInjectionFactory.GetInstance(typeof(TControlData))).Kind;
                }

                return controlDataKind.Value;
            }
        }

        /// <summary>
        ///     Gets the raster image control data kind.
        /// </summary>
        /// <value>
        ///     The raster image control data kind.
        /// </value>
        public RasterImageControlDataKind RasterImageControlDataKind
        {
            // The kind is mapped to the raster image kind that selects colour, icons and display
            // text.
            get { return ControlDataKindHelper.ToRasterImageControlDataKind(ControlDataKind); }
        }

        /// <summary>
        ///     Gets the static repository item view model for the current control data kind.
        /// </summary>
        /// <value>
        ///     The static repository item view model for the current <see cref="ControlDataKind" />.
        /// </value>
        public IRasterImageControlDataKindItemViewModel RasterImageControlDataKindItemViewModel
        {
            get
            {
                // Looked up once and cached; Cleanup clears the cache so the next access resolves
                // it again.
                if (rasterImageControlDataKindItemViewModel == null)
                {
                    // Requires ControlDataKind to be valid at first access, since the cached item
                    // is never refreshed while set.
                    rasterImageControlDataKindItemViewModel = ViewModel.Factory.GetRasterImageControlDataKindViewModel().GetItem(RasterImageControlDataKind);
                }

                return rasterImageControlDataKindItemViewModel;
            }
        }

        #endregion

        /// <summary>
        ///     Sets the base information.
        /// </summary>
        protected sealed override void SetBaseInformation()
        {
            // Copies the colour, icons and display text of the kind item onto the repository;
            // ChangeLanguage calls it again so the name follows the language.
            BackgroundColor = RasterImageControlDataKindItemViewModel.IndicatorColor;

            IconResource = RasterImageControlDataKindItemViewModel.IndicatorIconResource;
            IconWhiteResource = RasterImageControlDataKindItemViewModel.IndicatorWhiteIconResource;

            DisplayName = RasterImageControlDataKindItemViewModel.DisplayText;
        }

        /// <summary>
        ///     Called when resources has to be cleaned up.
        /// </summary>
        public override void Cleanup()
        {
            // Only the cached kind item is dropped; items and other state are left untouched.
            rasterImageControlDataKindItemViewModel = null;
        }
    }
}
