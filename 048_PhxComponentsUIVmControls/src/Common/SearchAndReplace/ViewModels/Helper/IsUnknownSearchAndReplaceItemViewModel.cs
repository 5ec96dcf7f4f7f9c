/*
 * Fixed placeholder entry for a racking rear value that should be kept unchanged. It shows a white
 * indicator with the text "?" and a translated keep-value label. Like the default entry, it
 * reports itself as used, has an empty key, and returns null for the arrangement and module view
 * models.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
    public class IsUnknownSearchAndReplaceItemViewModel : BindingBase, IStaticRepositoryItem<object>
    {
        public string? DisplayText => Translation["View_ContextMenu_MenuItemRackingRearValueKeepValue"].ToString();

        public bool HasAdditionalValue => false;
        public Color IndicatorColor => Colors.White;

        public string? IndicatorIconResource => string.Empty;
        public string? IndicatorWhiteIconResource => string.Empty;

        public string? IndicatorText => "?";

        public ushort SortIndex { get; set; }

        public Key16 Key => Key16.Empty;
        /// <summary>
        /// Null until a caller assigns it, although the type is non-nullable.
        /// </summary>
        public object Value { get; set; } = null!;

        public bool IsUsed => true;

        public bool IsUsedInPattern => true;

        public IModuleLocalViewModel ModuleLocalViewModel => null!;

        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel => null!;

        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel => null!;

        /// <summary>
        /// Any argument yields 2147483646, a large positive result, so the item sorts after
        /// whatever it is compared with.
        /// </summary>
        public int CompareTo(object obj) => int.MaxValue - 1;
        public void ChangeLanguage()
        {
            // DisplayText reads from Translation, so Translation is announced first and
            // DisplayText then re-reads the new language.
            OnPropertyChanged(nameof(Translation));
            OnPropertyChanged(nameof(DisplayText));
        }
    }
}
