/*
 * A named linked list of GA_KnittingElementLoop that adds no members.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingElementLoopList : LinkedList<GA_KnittingElementLoop>
    {

    }

}
