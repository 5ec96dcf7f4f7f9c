/*
 * Pairs a rasterized sub-line position with the key of its table item shape line.
 */
using System.Windows;
using Phx.Components.Data;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

internal class SubLineRasterizedInfo
{
    public Point Position { get; set; }

    public Key16 TableItemShapeLineKey { get; set; }
}
