/*
 * Assigns a color, given by its Key16, at an index either to a multi-system color table item or to
 * a plating color table item. Each method returns a bool.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Tables;

    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Interface mandatory for COM")]
    [Guid("615858f0-28a0-4b9d-b737-9ac46c9b5f0d")]
    public interface IColorAssignment
    {
        /// <summary>
        /// The table item is annotated not null. The index is a plain int, and no range is stated
        /// here.
        /// </summary>
        bool AssignMultiSystemColor([NotNull] ITableItemRefMultiSystemColor tableItemRefMultiSystemColor, Key16 toAssignedColorKey, int index);
        bool AssignPlatingColor([NotNull] ITableItemRefPlatingColor tableItemRefPlatingColor, Key16 toAssignedColorKey, int index);
    }
}
