/*
 * Fixed placeholder entry standing for the default element in search-and-replace lists. It shows a
 * blue indicator with the text "D" and a translated name, and it always reports itself as used and
 * shown. Key is Key16.Empty, and the three local view model properties return null despite their
 * non-nullable types.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
    public class DefaultSearchAndReplaceItemViewModel : BindingBase, IStaticRepositoryItem<object>
    {
        public string? DisplayText => Translation["SearchAndReplace_DefaultElement_Name"].ToString();

        public bool HasAdditionalValue => false;
        public ITableRefBaseViewModel? ParentViewModel { get; set; }
        public Color IndicatorColor => Colors.Blue;

        public bool IsFavorite => false;

        public bool IsInSetup => false;

        public bool IsUsedInSintralFunction => false;

        public string? IndicatorIconResource => string.Empty;
        public string? IndicatorWhiteIconResource => string.Empty;

        public string? IndicatorText => "D";

        public ushort SortIndex { get; set; }

        public Key16 Key => Key16.Empty;
        /// <summary>
        /// Starts null despite the non-nullable type; it holds a value only after a caller assigns
        /// one.
        /// </summary>
        public object Value { get; set; } = null!;

        public bool IsUsed => true;

        public bool IsUsedInPattern => true;

        public IModuleLocalViewModel ModuleLocalViewModel => null!;

        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel => null!;

        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel => null!;
        public bool ShowItem => true;

        /// <summary>
        /// Returns int.MaxValue - 1 (2147483646) for any argument, including null, so a sort using
        /// this method places the item after whatever it is compared with.
        /// </summary>
        public int CompareTo(object obj) => int.MaxValue - 1;
        public void ChangeLanguage()
        {
            // Translation is raised before DisplayText because DisplayText reads its text from
            // Translation.
            OnPropertyChanged(nameof(Translation));
            OnPropertyChanged(nameof(DisplayText));

        }
    }
}
