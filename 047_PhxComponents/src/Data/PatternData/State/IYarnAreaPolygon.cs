/*
 * Represents one polygon of a yarn area, holding its points and a link back to its yarn area.
 */
using JetBrains.Annotations;
using System.Windows;

namespace Phx.Components.Data.PatternData.State;

public interface IYarnAreaPolygon
{
    [CanBeNull]
    // in display area coordinates
    Point[] Points { get; }

    [NotNull]
    IYarnAreaData YarnAreaData { get; }
}
