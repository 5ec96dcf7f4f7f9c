using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables;

/// <summary>
/// Interface for the YarnCarrierParameter table.
/// </summary>
public interface IYarnCarrierParameterRef :
    IDataContractRef
{
    /// <summary>
    /// Property Changed event handler.
    /// </summary>
    event EventHandler<EventArgs<YarnCarrierParameterRefProperties>> Changed;

    /// <summary>
    /// Copies all data to another reference.
    /// </summary>
    /// <param name="target">The reference for storing the data.</param>
    void CopyTo([NotNull] IYarnCarrierParameterRef target);

    /// <summary>
    /// Gets or sets the Swing property.
    /// </summary>
    SwingYc? Swing { get; set; }

    /// <summary>
    /// Get the Swing value.
    /// </summary>
    SwingYc GetSwing();
}
