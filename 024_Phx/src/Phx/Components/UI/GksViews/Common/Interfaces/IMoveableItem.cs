/*
 * An item that can be moved to an absolute point and may be fixed to a direction.
 */
using Phx.Components.Business;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Interfaces;

internal interface IMoveableItem
{
    bool IsMovingFixed { get; }

    FixedDirectionType MovingFixedDirectionType { get; set; }

    void MoveAbsoluteTo(Point newPosition);
}
