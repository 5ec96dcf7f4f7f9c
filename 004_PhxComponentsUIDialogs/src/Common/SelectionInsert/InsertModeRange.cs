/*
 * Defines insert ranges, with None as zero and thus the default.
 */
using System.Windows;

namespace Phx.Components.UI.Dialogs.Common.SelectionInsert
{
    public enum InsertModeRange
    {
        None,
        Row,
        Column,
        NeedleArea
    }
}
