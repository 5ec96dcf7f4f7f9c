using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion
{
  /// <summary>
  /// Collection of complete distortion files. Each file has to be described by an
  /// <see cref="IPredefinedDistortionData" />. 
  /// After the complete file is described, the data has to added to this collection by calling
  /// <see cref="AddPredefinedDistortionData" />
  /// </summary>
  public interface IPredefinedDistortionCollection : IDataContract
  {
    /// <summary>
    /// Notifies every time a <see cref="IPredefinedDistortionData" /> is added
    /// or removed.
    /// </summary>
    event EventHandler<EventArgs<PredefinedDistortionCollectionChangeType, IPredefinedDistortionData>> CollectionChanged;

    /// <summary>
    /// Gets a distortion data list
    /// </summary>
    IEnumerable<IPredefinedDistortionData> PredefinedDistortions { get; }

    /// <summary>
    /// Method to add <see cref="IPredefinedDistortionData" /> to the collection
    /// </summary>
    /// <param name="data"></param>
    void AddPredefinedDistortionData(IPredefinedDistortionData data);

    /// <summary>
    /// Method to remove <see cref="IPredefinedDistortionData" /> from the collection.
    /// </summary>
    /// <param name="data"></param>
    void RemovePredefinedDistortionData(IPredefinedDistortionData data);

    /// <summary>
    /// Creates a new distortion data object. If a file is described there is
    /// no need to construct the needle bed information by user.
    /// </summary>
    /// <returns></returns>
    IPredefinedDistortionData CreateNewPredefinedDistortionData();

    /// <summary>
    /// Removes all distortion data
    /// </summary>
    void ClearData();
  }

  /// <summary>
  /// Defines the predefined distortion add/remove events
  /// </summary>
  public enum PredefinedDistortionCollectionChangeType
  {
    /// <summary>
    /// Predefined distortion data added
    /// </summary>
    Added,

    /// <summary>
    /// Predefined distortion data removed
    /// </summary>
    Removed
  }
}
