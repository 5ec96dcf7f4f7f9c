/*
 * A named linked list of loop, tuck or float elements that adds no members.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingElementLoopOrTuckList : LinkedList<GA_KnittingElementLoopTuckFloat>
    {

    }

}
