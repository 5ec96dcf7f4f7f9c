/*
 * Reports whether a table item reference is marked as firmware. It switches on the item's Kind and
 * reads IsFirmware through the interface used for that kind; kinds not listed give false.
 */
namespace Phx.Components.UI.BasicControls.Extensions;

using Phx.Components.Data.PatternData.Tables;

public static class TableItemExtensions
{
    /// <summary>
    /// Determines whether the specified item is firmware.
    /// </summary>
    /// <param name="tableItemRefBase">Table to be checked.</param>
    /// <returns>
    /// <c>true</c> if the specified item is firmware; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsFirmware(this ITableItemRefBase tableItemRefBase)
    {
        // Each case casts without checking, so an item whose Kind does not match the interface
        // used for it throws InvalidCastException. A null item throws as soon as Kind is read.
        switch (tableItemRefBase.Kind)
        {
            case TableKind.CarriageSpeed:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.Cycle:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.RackingCorrection:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.Reclaiming:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.StitchLength:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.StitchLengthSecond:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.TakeDownAuxiliary:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.TakeDownMain:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            case TableKind.Ypi:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            // SintralPrint and RowSintralFunctionCall read the flag through their own interfaces.
            // Every other listed kind, including PresserFootCorrection, goes through
            // ITableItemRefParameterBase.
            case TableKind.SintralPrint:
                return ((ITableItemRefSintralPrint)tableItemRefBase).IsFirmware;

            case TableKind.RowSintralFunctionCall:
                return ((ITableItemRefRowSintralFunctionCall)tableItemRefBase).IsFirmware;

            case TableKind.PresserFootCorrection:
                return ((ITableItemRefParameterBase)tableItemRefBase).IsFirmware;

            // Any other kind counts as not firmware.
            default:
                return false;
        }
    }
}
