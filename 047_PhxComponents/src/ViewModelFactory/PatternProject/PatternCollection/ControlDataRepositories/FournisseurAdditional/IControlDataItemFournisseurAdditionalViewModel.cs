using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional
{
    /// <summary>
    /// Repository item interface to be used for <see cref="IControlDataItemFournisseurAdditionalViewModel"/>.
    /// </summary>
    public interface IControlDataItemFournisseurAdditionalViewModel : IControlDataRepositoryItem<IControlDataFournisseurRw>
    {
        /// <summary>
        /// Gets the cal fournisseur group.
        /// </summary>
        /// <value>
        /// The cal fournisseur group.
        /// </value>
        byte? CalFournisseurGroup { get; }

        /// <summary>
        /// Gets the cal fournisseur type.
        /// </summary>
        /// <value>
        /// The cal fournisseur type.
        /// </value>
        FournisseurTypeKind? CalFournisseurType { get; }

        /// <summary>
        /// Gets the fournisseur group range all minimum.
        /// </summary>
        /// <value>
        /// The fournisseur group range all minimum.
        /// </value>
        byte FournisseurGroupRangeAllMinimum { get; }

        /// <summary>
        /// Gets the fournisseur group range can maximum.
        /// </summary>
        /// <value>
        /// The fournisseur group range can maximum.
        /// </value>
        byte FournisseurGroupRangeCANMaximum { get; }

        /// <summary>
        /// Gets the fournisseur group range serial maximum.
        /// </summary>
        /// <value>
        /// The fournisseur group range serial maximum.
        /// </value>
        byte FournisseurGroupRangeSerialMaximum { get; }

        /// <summary>
        /// Gets the instruction.
        /// </summary>
        /// <value>
        /// The instruction.
        /// </value>
        FournisseurInstructionKind? Instruction { get; }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>
        /// The key.
        /// </value>
        [CanBeNull]
        Key16? Key { get; }

        /// <summary>
        /// Gets the possible fournisseur group values.
        /// </summary>
        /// <value>
        /// The possible fournisseur group values.
        /// </value>
        IEnumerable<byte> PossibleFournisseurGroupCANValues { get; }

        /// <summary>
        /// Gets the possible fournisseur group values.
        /// </summary>
        /// <value>
        /// The possible fournisseur group values.
        /// </value>
        IEnumerable<byte> PossibleFournisseurGroupSerialValues { get; }

        /// <summary>
        /// Gets the possible fournisseur type kinds.
        /// </summary>
        /// <value>
        /// The possible fournisseur type kinds.
        /// </value>
        IEnumerable<FournisseurTypeKind> PossibleFournisseurTypeKinds { get; }

        /// <summary>
        /// Gets or sets the selected fournisseur type kind.
        /// </summary>
        /// <value>
        /// The selected fournisseur type kind.
        /// </value>
        FournisseurTypeKind SelectedFournisseurTypeKind { get; set; }

        /// <summary>
        /// Gets or sets the selected fournisseur group value.
        /// </summary>
        /// <value>
        /// The selected fournisseur group value.
        /// </value>
        byte SelectedFournisseurGroupValue { get; set; }

        /// <summary>
        /// Gets or sets the current possible fournisseur group values.
        /// </summary>
        /// <value>
        /// The current possible fournisseur group values.
        /// </value>
        IEnumerable<byte> CurrentPossibleFournisseurGroupValues { get; set; }

        /// <summary>
        /// Initializes the view model.
        /// </summary>
        /// <param name="feedWheelType">Type of the feed wheel.</param>
        void Init(FeedWheelType feedWheelType);

        /// <summary>
        /// Sets the cal.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="group">The group.</param>
        void SetCal(FournisseurTypeKind type, byte @group);

        /// <summary>
        /// Sets the <see cref="Key16"/>.
        /// </summary>
        /// <param name="newKey">The new key.</param>
        void SetKey(Key16 newKey);
    }
}
