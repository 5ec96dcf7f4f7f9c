/*
 * Builds the fixed list of form flag items, together with the list's own translated title and icon
 * names. The constructor creates one ShapeFlagItemViewModel per flag through CreateNewItem. It
 * then hands the finished collection to InternalItems in a single assignment. CreateNewItem is the
 * only place where the concrete item type is chosen, so the list holds interface references.
 */
using System.ComponentModel;

using Phx.Components.Data.PatternData;

using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag
{
    /// <summary>
    /// Defines the <see cref="ShapeFlagViewModel" />
    /// </summary>
    public class ShapeFlagViewModel : StaticRepository<IShapeFlagItemViewModel, Data.PatternData.FormFlags>, IShapeFlagViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFlagViewModel"/> class.
        /// </summary>
        public ShapeFlagViewModel()
        {
            // The initializer order is the display order. It holds twelve flags, with None first
            // and BasicSeparation after BasicGore rather than right after None as in the item's
            // switch. A flag left out here never appears in the list, even though the item class
            // can render it.
            AsyncObservableCollection<IShapeFlagItemViewModel> items = new AsyncObservableCollection<IShapeFlagItemViewModel>
                                                              {
                                                                  CreateNewItem(Data.PatternData.FormFlags.None),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicDockingLeft),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicDockingRight),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicSuspendUp),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicSuspendDown),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicGore),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicSeparation),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicKnitThroughNeckLeft),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BasicKnitThroughNeckRight),
                                                                  CreateNewItem(Data.PatternData.FormFlags.Fadeout),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BorderStitchLengthFront),
                                                                  CreateNewItem(Data.PatternData.FormFlags.BorderStitchLengthRear)
                                                              };
            // The collection is filled completely before it is assigned, so InternalItems never
            // holds a partly built list.
            InternalItems = items;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Gets the CreateNewItem
        /// </summary>
        /// <param name="value">The value<see cref="Data.PatternData.FormFlags"/></param>
        /// <returns>The <see cref="IShapeFlagItemViewModel"/></returns>
        internal sealed override IShapeFlagItemViewModel CreateNewItem(Data.PatternData.FormFlags value)
        {
            // Each call creates a fresh item, which translates its caption at the moment it is
            // built.
            return new ShapeFlagItemViewModel(value);
        }

        /// <summary>
        /// Gets the BaseInformation
        /// </summary>
        protected override void SetBaseInformation()
        {
            // Using nameof ties the key to the Translation member, so renaming that member renames
            // the key with it. The title text is read when this method runs.
            DisplayName = Translation[nameof(Translation.ShapeAttributeSymbols_ToolWindowTitle)].ToString();
            IconResource = "Shape16";
            // The white icon is derived by suffix, so "Shape16" becomes "Shape16_White".
            IconWhiteResource = IconResource + "_White";
        }

        #endregion
    }
}
