using System.Collections.Generic;

namespace Phx.Components.UI.Views.GA_Processor
{
    /// <summary>
    /// A named linked list of grid points. It adds no members.
    /// </summary>
    public class GA_GridPointList : LinkedList<GA_GridPoint>
    {

    }

}
