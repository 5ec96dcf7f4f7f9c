/*
 * Row-end marker element: RowEnd type, with both base numeric arguments set to -1.
 */
using Phx.Components.UI.Views.GA_Processor;

namespace Phx.Components.UI.Views
{
    public class GA_KnittingElementRowEnd : GA_KnittingElement
    {
        public GA_KnittingElementRowEnd() : base(KnittingElementType.RowEnd, -1, -1)
        { }
    }
}
