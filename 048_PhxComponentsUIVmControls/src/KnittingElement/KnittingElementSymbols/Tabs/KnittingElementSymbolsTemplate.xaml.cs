/*
 * Code-behind half of a template whose constructor does no setup.
 */
namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols.Tabs
{
    public partial class KnittingElementSymbolsTemplate
    {
        public KnittingElementSymbolsTemplate()
        {
        }
    }
}
