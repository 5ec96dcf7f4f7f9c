/*
 * A named linked list of GA_GridLine that adds no members.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    public class GA_GridLineList : LinkedList<GA_GridLine>
    {

    }

}
