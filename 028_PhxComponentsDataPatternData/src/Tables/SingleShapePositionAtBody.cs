/*
 * Where a single shape sits at the body: front, rear, or both.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    public enum SingleShapePositionAtBody
    {
        Front,
        Rear,
        FrontAndRear
    }
}
