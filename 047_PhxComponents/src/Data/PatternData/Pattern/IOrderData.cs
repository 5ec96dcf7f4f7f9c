using System.Threading;
using Newtonsoft.Json;


using GM = Phx.Components.Data.PatternData.Machine;
using CpuCommonTables = Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.Contracts;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Pattern {
    /// <summary>
    /// An order with its pattern, project, yarn carrier tables, recolor states and single patterns.
    /// </summary>
    public interface IOrderData: IDataContractRef, IUsedInformationPresenter, ITableYcAndTechnicPresenter {
        /// <summary>
        /// Carries an OrderDataProperties value naming the changed order property.
        /// </summary>
        event EventHandler<EventArgs<OrderDataProperties>> Changed;
        /// <summary>
        /// Carries the change kind together with the affected single pattern.
        /// </summary>
        event EventHandler<EventArgs<SinglePatternsChangeType, ISinglePatternData>> SinglePatternsCollectionChanged;

        /// <summary>Copy all data to destination.</summary>
        /// <param name="item">The destination item.</param>
        void CopyTo(IOrderData item);

        /// <summary>Get reference to one and only pattern.</summary>
        [NotNull]
        IPatternCollection PatternCollection { get; }

        /// <summary>Get reference to one and only project.</summary>
        [NotNull]
        IPatternProjectData PatternProject { get; }

        /// <summary>Order name in PDM program.</summary>
        [NotNull]
        string Name { get; set; }

        /// <summary>Order unique key in PDM program.</summary>
        Key16 Key { get; }

        /// <summary>Order description.</summary>
        [NotNull]
        string Description { get; set; }

        /// <summary>Get the order identification.</summary>
        Guid Id { get; set; }

        /// <summary>Order sortindex in PDM program.</summary>
        ushort SortIndex { get; set; }

        /// <summary>Do pattern recoloring by new method.</summary>
        bool IsRecolorSecureYarnInsertion { get; set; }

        /// <summary>New fancy needle mode, but not saved in KnitProgram.</summary>
        FancyStitchMode RecolorFancyMode { get; set; }

        /// <summary>
        /// Save and load take only a file name. Both methods act on RecolorSlimState.
        /// </summary>
        void SaveRecolorSlimStateForTest(string filename);
        void LoadRecolorSlimStateForTest(string filename);

        /// <summary>Get reference to yarn feeding table.</summary>
        [NotNull]
        ITableRefYarnFeeding TableYarnFeeding { get; }

        /// <summary>Get reference to plating yarn carrier table.</summary>
        [NotNull]
        ITableRefPlatingYarnCarrier TablePlatingYarnCarrier { get; }

        /// <summary>Get reference to multi system yarn carrier table.</summary>
        [NotNull]
        ITableRefMultiSystemYarnCarrier TableMultiSystemYarnCarrier { get; }

        /// <summary>Get reference to yarn carrier short table.</summary>
        [NotNull]
        ITableRefYcTrack TableYcTrack { get; }

        /// <summary>Get reference to yarn carrier group table.</summary>
        [NotNull]
        ITableRefFournisseurGroup TableFournisseurGroup { get; }

        /// <summary>Create RecolorState information.</summary>
        /// <returns>True if RecolorState objekt is new created.</returns>
        bool CreateRecolorSlimState(bool tryToKeepTables);

        /// <summary>RecolorState information.</summary>
        [CanBeNull]
        IRecolorSlimStateData RecolorSlimState { get; }

        /// <summary>Remove RecolorState information.</summary>
        void RemoveRecolorSlimState();

        /// <summary>Create RecolorState information.</summary>
        /// <returns>True if RecolorState objekt is new created.</returns>
        bool CreateRecolorDesignState();

        /// <summary>RecolorState information.</summary>
        [CanBeNull]
        IRecolorDesignStateData RecolorDesignState { get; }

        /// <summary>Remove RecolorState information.</summary>
        void RemoveRecolorDesignState();


        /// <summary>All single patterns in this order.</summary>
        IReadOnlyList<ISinglePatternData> SinglePatterns { get; }

        /// <summary>All single patterns in this order ordered by index.</summary>
        IReadOnlyList<ISinglePatternData> OrderedSinglePatterns { get; }

        /// <summary>Do the real creation of a single pattern and add the single pattern to order.</summary>
        /// <param name="nrOfNeedles">Needle count to create.</param>
        /// <param name="nrOfRows">Row count to create.</param>
        /// <returns>Created single pattern reference.</returns>
        [NotNull]
        ISinglePatternData CreateSinglePattern(int nrOfNeedles, int nrOfRows);

        /// <summary>Duplicate an existing single pattern and add the single pattern to order.</summary>
        /// <param name="sourceSinglePattern">Reference to single pattern that will be copied.</param>
        /// <returns>Reference of new created single pattern.</returns>
        [NotNull]
        ISinglePatternData DuplicateSinglePattern([NotNull] ISinglePatternData sourceSinglePattern);

        /// <summary>Remove the single pattern from an order and move this single pattern to another order.</summary>
        /// <param name="singlePattern">The single pattern that is removed.</param>
        /// <param name="newOrder">The new order reference that is the new parent.</param>
        void MoveSinglePattern([NotNull] ISinglePatternData singlePattern, [NotNull] IOrderData newOrder);

        /// <summary>Remove the single pattern from an order and do the real deletion of the single pattern.</summary>
        /// <param name="singlePattern">The single pattern that is removed.</param>
        void RemoveSinglePattern([NotNull] ISinglePatternData singlePattern);


        /// <summary>
        /// Carries the recolor slim state, which can be null after RemoveRecolorSlimState.
        /// </summary>
        event EventHandler<EventArgs<IRecolorSlimStateData>> RecolorSlimChanged;

        /// <summary>
        /// Shared lock, exposed so several components can coordinate. Every Enter must be paired
        /// with an Exit, best in finally. Unless created with recursion support, re-entering on the
        /// same thread throws LockRecursionException.
        /// </summary>
        ReaderWriterLockSlim LockForExpandedStates { get; }
    }
}
