/*
 * Provides the raster-image foreground modes as a fixed list of selectable items, each with a
 * translated caption and a pair of icon resource names. The repository's constructor walks every
 * enum member, calls CreateNewItem for each and collects the results in an observable collection.
 * Each item's constructor assigns Value first, then fills the caption and then the icons, because
 * both setters read Value. Nothing is added or removed after construction in the code shown here.
 */
using System;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageForegroundMode
{
    /// <summary>
    /// Enum.GetValues returns members ordered by underlying value, so this declaration order
    /// (implicitly 0 to 5) is also the order of the repository's items.
    /// </summary>
    public enum RasterViewImageForegroundMode
    {
        CorrespondingNeedleActionStitch,
        YarnColor,
        YarnColorBase,
        YarnCarrierColor,
        KnittingElement,
        InactiveISP
    }

    public class RasterViewImageForegroundModeItemViewModel : Base.StaticRepositoryItem<RasterViewImageForegroundMode>, IRasterViewImageForegroundModeItemViewModel
    {
        #region Constructors

        public RasterViewImageForegroundModeItemViewModel(RasterViewImageForegroundMode rasterViewImageForegroundMode)
        {
            // Must come before the two setter calls, since both of them switch on or read Value.
            Value = rasterViewImageForegroundMode;

            SetLanguageDependentProperties();
            SetFixedProperties();
        }

        #endregion Constructors

        #region Protected Methods

        protected override sealed void SetLanguageDependentProperties()
        {
            // The key is the prefix plus the member name, for example YarnColorBase gives
            // "RasterImageForegroundMode_YarnColorBase", so renaming a member also changes its
            // translation key.
            DisplayText = Translation["RasterImageForegroundMode_" + Value].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
            switch (Value)
            {
                case RasterViewImageForegroundMode.CorrespondingNeedleActionStitch:
                    IndicatorIconResource = "NeedleActionStitch";
                    // The white icon name is always the normal name plus "_White", for example
                    // "NeedleActionStitch_White".
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
               
                case RasterViewImageForegroundMode.YarnColor:
                // YarnColor and YarnColorBase share one icon, "YarnColor16", and differ only in
                // their caption.
                case RasterViewImageForegroundMode.YarnColorBase:
                    IndicatorIconResource = "YarnColor16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case RasterViewImageForegroundMode.YarnCarrierColor:
                    IndicatorIconResource = "YarnCarrierColorBase16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case RasterViewImageForegroundMode.KnittingElement:
                    IndicatorIconResource = "KnittingElement16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
   
                case RasterViewImageForegroundMode.InactiveISP:
                    IndicatorIconResource = "PUInactive16";
                    IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
            }
        }

        #endregion Protected Methods

    }

    public class RasterViewImageForegroundModeViewModel : Base.StaticRepository<IRasterViewImageForegroundModeItemViewModel, RasterViewImageForegroundMode>, IRasterViewImageForegroundModeViewModel
    {
        #region Constructors

        public RasterViewImageForegroundModeViewModel()
        {
            // The collection is created before the loop fills it, one item per member in enum
            // order.
            InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<IRasterViewImageForegroundModeItemViewModel>();

            foreach (var val in Enum.GetValues(typeof(RasterViewImageForegroundMode)))
            {
                InternalItems.Add(CreateNewItem((RasterViewImageForegroundMode)val));
            }
        }

        #endregion

        #region Methods

        internal sealed override IRasterViewImageForegroundModeItemViewModel CreateNewItem(RasterViewImageForegroundMode value)
        {
            return new RasterViewImageForegroundModeItemViewModel(value);
        }

        /// <summary>
        /// Left empty, so unlike ShapeElementTypeViewModel this repository does not set
        /// DisplayName.
        /// </summary>
        protected override void SetBaseInformation()
        {
        }

        #endregion Methods
    }
}
