using System.Windows;
using Phx.Components.Business;
using Phx.Components.UI.RasterViews.Common.Interfaces;

namespace Phx.Components.UI.RasterViews.Common.PureImplementations
{
	/// <summary>
	/// A pure implementation of <see cref="IMoveableItem" />.
	/// </summary>
	class MoveableItem : IMoveableItem
	{
		#region Implementation of IMoveableItem

		/// <summary>
		/// Intentionally performs no movement.
		/// </summary>
		public void MoveAbsoluteTo(Point newPosition)
		{
			
		}

		public FixedDirectionType MovingFixedDirectionType { get; set; }

		/// <summary>
		/// Counts as fixed only when both directions are locked; a single locked direction still
		/// allows movement.
		/// </summary>
		public bool IsMovingFixed => MovingFixedDirectionType == FixedDirectionType.Both;

		#endregion

		/// <summary>
		/// The rotation angle of the visual a move starts on; the GKS pointer tool turns the mouse
		/// delta by it before it keeps the allowed direction.
		/// </summary>
		public int RotationAngle { get; set; }
	}
}
