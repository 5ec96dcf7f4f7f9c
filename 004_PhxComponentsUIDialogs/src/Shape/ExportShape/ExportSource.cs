/*
 * Defines two export sources: LineShape is 0, GradingShape is 1.
 */
using System.Windows;

namespace Phx.Components.UI.Dialogs.Shape.ExportShape
{
    public enum ExportSource { LineShape, GradingShape }
}
