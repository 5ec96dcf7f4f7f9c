/*
 * A linked list of knitting elements, used for skyline cells and as the source of lower
 * neighbours.
 */
using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	public class CYCKnittingElementList : LinkedList<CYCKnittingElement>
	{
		public CYCKnittingElementList()
		{
		}
	}
}
