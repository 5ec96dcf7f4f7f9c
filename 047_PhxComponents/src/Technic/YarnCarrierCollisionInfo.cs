/*
 * Collision between a moved and a blocking yarn carrier, with an extra distance and passing and
 * ADF flags.
 */
using Phx.Components.Data;

namespace Phx.Components.Technic
{
	public struct YarnCarrierCollisionInfo
	{
		public Key16 movedYc;
		public Key16 blockingYc;
		public int additionalDistance;
		public bool passing;
		public bool adfMoveBackCollision;
	}
}
