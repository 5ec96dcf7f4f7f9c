/*
 * Marks a color arrangement view model as an edit-mode item and adds nothing to the base behavior
 * except its own debugger label.
 */
using System.Diagnostics;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection
{
    [DebuggerDisplay("{" + nameof(DebuggerDisplay) + "}")]
    public class ColorArrangementLocalTemporaryViewModel : ColorArrangementLocalViewModel, IColorArrangementLocalTemporaryViewModel
    {
        public ColorArrangementLocalTemporaryViewModel(ColorArrangementCollectionViewModel parentViewModel, IColorArrangementData colorArrangeElementData)
            : base(parentViewModel, colorArrangeElementData)
        {
        }

        /// <summary>
        /// Shows the type name, the arrangement name, a tab, and then the raw key value.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(ColorArrangementLocalTemporaryViewModel)} {Name} \t {nameof(Key)} : {Key.Key}";
    }
}
