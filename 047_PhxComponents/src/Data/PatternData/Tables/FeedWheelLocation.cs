/*
 * Feed wheel side: left is 1 and right is 2; zero names no member.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum FeedWheelLocation
{
    Left = 1,
    Right = 2,
}
