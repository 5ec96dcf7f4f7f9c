/*
 * Carriage speed table item built on carriage speed parameter nodes, with a main node; its
 * description and speed come from methods that take the single pattern data.
 */
namespace Phx.Components.Data.PatternData.Tables;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData.Pattern;

public interface ITableItemRefCarriageSpeed : ITableItemRefParameterBase<ITableItemRefNodeCarriageSpeed>
{
    #region Member
    event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> TableItemChanged;

    [NotNull]
    new ITableItemRefCarriageSpeed PhxClone();
    #endregion

	/// <summary>
	/// Both equality checks need the pattern data; this one leaves the description out of the node
	/// comparison.
	/// </summary>
	bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

	bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

	TableItemCarriageSpeedType ItemType { get; set; }

    ushort? MsecIndex { get; set; }

    ITableItemRefNodeCarriageSpeed MainNode { get; }

    string GetDescription([NotNull] ISinglePatternData singlePattern);

    ushort GetSpeed([NotNull] ISinglePatternData singlePattern);
}
