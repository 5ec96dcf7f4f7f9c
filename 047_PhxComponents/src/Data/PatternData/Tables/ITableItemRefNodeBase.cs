#nullable enable
using Phx.Components.Data.PatternData.Pattern;
using Phx;
using Phx.Components.Data;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for a local node item reference.
/// </summary>
public partial interface ITableItemRefNodeBase : IDataContractRef
{
    /// <summary>
    /// Gets or sets the description.
    /// We use an non empty description. In this case the term 'keyholder' will be used as default term.
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// Gets the identifier of the single pattern key object.
    /// </summary>
    Key16 SinglePatternKey { get; }

    /// <summary>
    /// Finds the single pattern.
    /// </summary>
    /// <returns></returns>
    ISinglePatternData? FindSinglePattern();

    /// <summary>
    /// Determines whether equal without description compared to the specified node nase.
    /// </summary>
    /// <param name="mainNodeBase">The main node base.</param>
    /// <returns>
    ///   <c>true</c>, when the item equals without description compared to the specified node base; otherwise, <c>false</c>.
    /// </returns>
    bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase);

    /// <summary>
    /// Determines whether the local object is equal to another instance.
    /// </summary>
    /// <returns>True, if the instances are equal.</returns>
    bool IsEqual(ITableItemRefNodeBase other);
}
