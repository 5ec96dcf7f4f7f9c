using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using System;

namespace Phx.Components.Data.PatternData.Shape;

/// <summary>
/// Interface to interact with <see cref="SingleShapeMetaData"/>
/// </summary>
public interface ISingleShapeMetaData : IDataContractRef
{
    #region Events
    
    /// <summary>
    /// Occurs when one of the properties has been changed.
    /// </summary>
    event EventHandler<EventArgs<SingleShapeMetaDataProperties>> Changed;

    #endregion

    #region Methods

    /// <summary>
    /// Copies the values of this instance to target object.
    /// </summary>
    /// <param name="target">The target object.</param>
    void CopyTo([NotNull] ISingleShapeMetaData target);

    #endregion

    #region Properties

    /// <summary>
    /// Gets / sets the isChecked property.
    /// </summary>
    bool IsChecked { get; set; }

    /// <summary>
    /// Gets / sets the isValid property.
    /// </summary>
    bool IsValid { get; set; }

    /// <summary>
    /// Gets / sets the thumbnail image data property.
    /// </summary>
    [CanBeNull]
    byte[] ThumbnailData { get; set; }

    /// <summary>
    /// Gets / sets the grading view position property.
    /// </summary>
    Position<double> GradingViewPosition { get; set; }


    #endregion
}
