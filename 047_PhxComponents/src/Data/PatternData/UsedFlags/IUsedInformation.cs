using Phx.Components.Data.PatternData.Tables;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.UsedFlags
{
    /// <summary>
    /// Provide information for used flags and references.
    /// </summary>
    public interface IUsedInformation
    {
        /// <summary> Indication for used table </summary>
        event EventHandler<Phx.EventArgs<TableKind, Key16, bool>> TableChanged;

        /// <summary> Indication for used module instance </summary>
        event EventHandler<EventArgs<Key16, bool>> ModuleChanged;
        /// <summary> Indication for used colorArr instance </summary>
        event EventHandler<EventArgs<Key16, bool>> ColorArrangementChanged;

        /// <summary> Indication for used moduleArr instance </summary>
        event EventHandler<EventArgs<Key16, bool>> ModuleArrangementChanged;

        /// <summary> Indication for used pattern element instance </summary>
        event EventHandler<EventArgs<Key16, bool>> PatternElementChanged;

        /// <summary> Indicatio for used yarn element instance </summary>
        event EventHandler<EventArgs<Yarn.YarnKey, bool>> YarnElementChanged;

        /// <summary> Indication for used shape instance </summary>
        event EventHandler<EventArgs<Key16, bool>> SingleShapeChanged;

        /// <summary> Children </summary>
        IReadOnlyList<IUsedInformation> Children { get; }

        /// <summary> Node specific implementation of <see cref="IUsedInformationPresenter"/> </summary>
        IUsedInformationPresenter Presenter { get; }

        /// <summary> Checks if a given key of a certain table kind is currently used by any data contract </summary>
        /// <param name="kind">The table kind to tested for used references</param>
        /// <param name="key">The requested key</param>
        /// <returns>Returns true if the key is used; otherwise false.</returns>
        bool IsTableKeyUsed(TableKind kind, Key16 key);

        /// <summary> Requests an enumerable list of currently used data references of a certain table kind </summary>
        /// <param name="kind">The table kind to tested for used references</param>
        /// <param name="key">The requested key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> TableKeyUsedReferences(TableKind kind, Key16 key);

        /// <summary> Requests an enumerable list of currently used data references of a certain table kind </summary>
        /// <param name="kind">The table kind to tested for used references</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IReadOnlyCollection<Key16> GetUsedTableKeys(TableKind kind);

        /// <summary> Checks if a module instance is currently used by any data contract. </summary>
        /// <param name="key">The requested module instance key to test</param>
        /// <returns>Returns true if the requested moduleInstance is used; otherwise false.</returns>
        bool IsModuleUsed(Key16 key);

        /// <summary> Checks if a module instance is currently used by any data contract. </summary>
        /// <param name="key">The requested module instance key to test</param>
        /// <returns>Returns true if the requested moduleInstance is used; otherwise false.</returns>
        bool IsModuleUsed(KeKey16 key);

        /// <summary> Requests an enumerable list of currently used module instance references </summary>
        /// <param name="key">The requested module instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> ModuleUsedReferences(Key16 key);

        /// <summary> Requests an enumerable list of currently used module instance references </summary>
        /// <param name="key">The requested module instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> ModuleUsedReferences(KeKey16 key);

        /// <summary> Checks if a colorArr instance is currently used by any data contract. </summary>
        /// <param name="key">The requested colorArr instance key to test</param>
        /// <returns>Returns true if the requested colorArr instance is used; otherwise false.</returns>
        bool IsColorArrangementUsed(Key16 key);

        /// <summary> Requests an enumerable list of currently used module colorArr references </summary>
        /// <param name="key">The requested module instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> ColorArrangementUsedReferences(Key16 key);

        /// <summary> Checks if a moduleArr instance is currently used by any data contract. </summary>
        /// <param name="key">The requested moduleArr instance key to test</param>
        /// <returns>Returns true if the requested moduleArr instance is used; otherwise false.</returns>
        bool IsModuleArrangementUsed(Key16 key);

        /// <summary> Requests an enumerable list of currently used moduleArr instance references </summary>
        /// <param name="key">The requested moduleArr instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> ModuleArrangementUsedReferences(Key16 key);

        /// <summary> Checks if a pattern element instance is currently used by any data contract. </summary>
        /// <param name="key">The requested pattern element instance key to test</param>
        /// <returns>Returns true if the requested pattern element instance is used; otherwise false.</returns>
        bool IsPatternElementUsed(Key16 key);

        /// <summary> Checks if a YarnElement instance is currently used by any data contract. </summary>
        /// <param name="key">The requested YarnElement instance key to test</param>
        /// <returns>Returns true if the requested YarnElement instance is used; otherwise false.</returns>
        bool IsYarnElementUsed(Yarn.YarnKey key);

        /// <returns>Returns a list of all used yarn keys.</returns>
        IReadOnlyList<Yarn.YarnKey> GetAllUsedYarnKeys();

        /// <summary> Requests an enumerable list of currently used YarnElement instance references </summary>
        /// <param name="key">The requested YarnElement instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> YarnElementUsedReferences(Yarn.YarnKey key);

        /// <summary> Requests an enumerable list of currently used PatternElement instance references </summary>
        /// <param name="key">The requested PatternElement instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> PatternElementUsedReferences(Key16 key);

        /// <summary> Checks if a SingleShape instance is currently used by any data contract. </summary>
        /// <param name="key">The requested SingleShape instance key to test</param>
        /// <returns>Returns true if the requested SingleShape instance is used; otherwise false.</returns>
        bool IsSingleShapeUsed(Key16 key);

        /// <summary> Requests an enumerable list of currently used SingleShape instance references </summary>
        /// <param name="key">The requested SingleShape instance key</param>
        /// <returns>Returns an enumerable list of all data contracts referencing the requested key. If the key is unused the list is empty.</returns>
        [NotNull]
        IEnumerable<IDataContract> SingleShapeUsedReferences(Key16 key);

        /// <summary>
        /// Keys of knitting elements currently referenced by any data contract. Must not return
        /// null, so callers can enumerate the result without a check.
        /// </summary>
        [NotNull]
        IEnumerable<Key16> GetUsedKnittingElementKeys();

        /// <summary>
        /// Builds a report of every used item across the whole tree. It returns nothing, so any
        /// output is a side effect of the implementation.
        /// </summary>
        void CreateHtmlReportOfAllUsedItems();

        /// <summary>
        /// Same report as the one above, but grouped per node of the Children hierarchy rather than
        /// merged into one list.
        /// </summary>
        void CreateHtmlReportOfUsedItemsPerNode();
        /// <summary>
        /// Keys of colour arrangements in use. Unlike the other key queries this one carries no
        /// NotNull annotation, so callers should be ready for null.
        /// </summary>
        IEnumerable<Key16> GetUsedColorArrangementsKeys();
        /// <summary>
        /// Keys of module arrangements in use. Like the colour arrangement query, it carries no
        /// NotNull annotation, so callers should be ready for null.
        /// </summary>
        IEnumerable<Key16> GetUsedModuleArrangementsKeys();
    }
}
