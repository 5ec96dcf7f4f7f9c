using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements.MCJacquard;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Contains all pattern elements of an IPatternProjectData object.
/// </summary>
public interface IPatternElementCollection : IDataContractRef
{
    /// <summary>
    /// Raised with Added, Removed or Exchanged and the element involved.
    /// </summary>
    event EventHandler<EventArgs<PatternElementsCollectionChangeType, IPatternElementData>> CollectionChanged;

    [NotNull]
    IPatternProjectData PatternProject { get; }

    /// <summary>
    /// Creates a pattern element. If type is null, cJacquard is used as default type. If id is not given, a new one is created.
    /// </summary>
    /// <returns></returns>
    [NotNull]
    IPatternElementData CreatePatternElement();

    /// <summary>
    /// Creates an element of the McJacquard subtype.
    /// </summary>
    IMcJacquardPatternElementData CreateMcJacquardPatternElement();

    /// <summary>
    /// Contains all pattern elements for data collection. Only thread savety for as long as the content is accessed.
    /// </summary>
    [ThreadSafe]
    [NotNull]
    IReadOnlyList<IPatternElementData> PatternElements { get; }

    /// <summary>
    /// Contains all pattern elements for data collection keys. Only thread savety for as long as the content is accessed.
    /// </summary>
    [ThreadSafe]
    [NotNull]
    Key16[] PatternElementKeys { get; }
    
    /// <summary>
    /// The bool result reports whether the element was added.
    /// </summary>
    [ThreadSafe]
    bool AddPatternElement([NotNull] IPatternElementData element);
    
    [ThreadSafe]
    void AttachPatternElement(IPatternElementData patternElement);

    /// <summary>
    /// isUpdate is passed to the implementation; the bool reports whether a replacement happened.
    /// </summary>
    [ThreadSafe]
    bool ReplacePatternElement([NotNull] IPatternElementData patternElement, bool isUpdate);

    /// <summary>
    /// Returns null when no element has the key.
    /// </summary>
    [ThreadSafe]
    [CanBeNull]
    IPatternElementData GetPatternElement(Key16 key);

    /// <summary>
    /// Removes a pattern element from the collection.
    /// </summary>
    /// <param name="element"></param>
    [ThreadSafe]
    void RemovePatternElement([NotNull] IPatternElementData element);
    
    /// <summary>
    /// Removes by key; the overload above removes by instance.
    /// </summary>
    [ThreadSafe]
    void RemovePatternElement(Key16 key);

    /// <summary>
    /// Finds the key stored for the given element.
    /// </summary>
    [ThreadSafe]
    [Pure]
    Key16 FindPatternElement([NotNull] IPatternElementData patternElement);

    /// <summary>
    /// Provides a highest free key for the pattern element data collection.
    /// </summary>
    /// <returns></returns>
    [Pure]
    Key16 GetNextFreeKey();
}
