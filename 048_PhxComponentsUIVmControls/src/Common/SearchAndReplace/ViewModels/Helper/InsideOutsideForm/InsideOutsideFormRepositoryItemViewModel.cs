/*
 * Wraps one inside-or-outside form drawing attribute as a repository entry with a display text and
 * an icon. The constructor reads IsInsideForm once and from it picks the translated tooltip text
 * and the InsideForm16 or OutsideForm16 icon; both cases use a transparent indicator color. The
 * owning InsideOutsideFormRepositoryViewModel is kept as ParentViewModel.
 */
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Localization;
using Phx.Components.ViewModelFactory.Base;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm
{
    public class InsideOutsideFormRepositoryItemViewModel : BindingBase, IRepositoryItem
    {
        public InsideOutsideFormRepositoryItemViewModel(
                InsideOutsideFormRepositoryViewModel parentViewModel,
                IDrawingAttributeInsideOutsideForm drawingAttributeInsideOutside)
        {
            ParentViewModel = parentViewModel;
            DrawingAttributeInsideOutsideForm = drawingAttributeInsideOutside;

            // Texts are resolved here once, so DisplayText keeps the language that was active at
            // construction; IndicatorText is never assigned and stays null.
            if (DrawingAttributeInsideOutsideForm.IsInsideForm)
            {
                DisplayText = Translation["ShapeAttributeSymbolsControl_InsideFormTooltip"].ToString();
                IndicatorIconResource = "InsideForm16";
                IndicatorColor = Colors.Transparent;
            }
            else
            {
                DisplayText = Translation["ShapeAttributeSymbolsControl_OutsideFormTooltip"].ToString();
                IndicatorIconResource = "OutsideForm16";
                IndicatorColor = Colors.Transparent;
            }
        }

        public string DisplayText { get; set; }
        public Color IndicatorColor { get; set; }
        public string IndicatorIconResource { get; set; }
        public string IndicatorText { get; set; }
        public InsideOutsideFormRepositoryViewModel ParentViewModel { get; }
        public IDrawingAttributeInsideOutsideForm DrawingAttributeInsideOutsideForm { get; }

        public void ChangeLanguage()
        {
        }
    }
}
