/*
 * Choice for combining Yc: combine, do not combine, before or afterwards.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum CombineYc
{
    CombineYc,
    NotCombineYc,
    Before,
    Afterwards,
}
