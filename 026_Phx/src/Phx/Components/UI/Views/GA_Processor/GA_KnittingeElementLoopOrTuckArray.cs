/*
 * A named List of loop, tuck or float elements that adds no members.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_KnittingeElementLoopOrTuckArray : List<GA_KnittingElementLoopTuckFloat>
    {

    }

}
