using JetBrains.Annotations;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Zwecks Trennung des Designzustands bzw. des Editierzustands vom Kalkulationszustand/Produktionszustand. 
/// </summary>
public interface IPatternElementCollectionInEditMode : IDataContractRef
{
    /// <summary>
    /// Raised with Added or Removed and the copied element.
    /// </summary>
    event EventHandler<EventArgs<PatternElementCollectionInEditModeChangeType, IPatternElementData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Erzeugt eine Kopie eines vorgegebenen Patternelement <paramref name="originalPatternElement"/>.
    /// Das Patternelement <paramref name="originalPatternElement"/> muss von diesem IPatternElementCollectionInEditMode als Parent
    /// enthalten sein.
    /// </summary>
    /// <param name="originalPatternElement"></param>
    /// <returns>Ist <paramref name="originalPatternElement"/> null oder nicht im IPatternElementCollectionInEditMode enthalten, so wird null zurückgeliefert</returns>
    [CanBeNull]
    IPatternElementData CreateCopyOfPatternElement([NotNull]IPatternElementData originalPatternElement);

    /// <summary>
    /// Erzeugt eine Kopie eines Patternelement anhand des PatternElementKeys <paramref name="originalPatternElementKey"/>.
    /// </summary>
    /// <param name="originalPatternElementKey"></param>
    /// <returns>Kein Patternelement mit dem Key <paramref name="originalPatternElementKey"/> gefunden, so wird null zurückgeliefert</returns>
    [CanBeNull]
    IPatternElementData CreateCopyOfPatternElement(Key16 originalPatternElementKey);

    /// <summary>
    /// Contains all pattern elements for data collection keys. Only thread savety for as long as the content is accessed.
    /// </summary>
    [NotNull]
    IReadOnlyList<Key16> PatternElementKeys { get; }

    /// <summary>
    /// Contains all pattern elements for data collection.
    /// </summary>
    [NotNull]
    IReadOnlyList<IPatternElementData> PatternElements { get; }

    /// <summary>
    /// Removes the edit-mode copy with this key.
    /// </summary>
    void RemovePatternElement(Key16 key);
    
    void RemovePatternElement([NotNull] IPatternElementData PatternElement);

    /// <summary>
    /// Compares the edit-mode state of the element with this key.
    /// </summary>
    IStateCompareResult CompareStateInEditMode(Key16 key); 
}
