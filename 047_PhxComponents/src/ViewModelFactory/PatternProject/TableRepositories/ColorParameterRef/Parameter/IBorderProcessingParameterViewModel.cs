using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Bordverarbeitung (<see cref="BorderProcessingParameterRef"/>)</b>.
    /// Das Interface wird  für <see cref="BorderProcessingParameterRef" /> verwendet.
    /// </summary>
    public interface IBorderProcessingParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets or sets the left correcting knitting element.
        /// </summary>
        /// <value>The left correcting knitting element.</value>
        UnionKeKeyOrId? LeftCorrectingKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the multi gauge knitting element.
        /// </summary>
        /// <value>The multi gauge knitting element.</value>
        UnionKeKeyOrId? MultiGaugeKnittingElement { get; set; }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        IBorderProcessingParameterRef ParameterData { get; }

        /// <summary>
        /// Occurs when [parameter changed].
        /// </summary>
        event EventHandler<EventArgs<BorderProcessingParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets or sets the right correcting knitting element.
        /// </summary>
        /// <value>The multi right correcting knitting element.</value>
        UnionKeKeyOrId? RightCorrectingKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the step left.
        /// </summary>
        /// <value>The step left.</value>
        byte? StepLeft { get; set; }

        /// <summary>
        /// Gets or sets the step multi gauge.
        /// </summary>
        /// <value>The step multi gauge.</value>
        byte? StepMultiGauge { get; set; }

        /// <summary>
        /// Gets or sets the step right.
        /// </summary>
        /// <value>The step right.</value>
        byte? StepRight { get; set; }

        /// <summary>
        /// Gets the left correcting knitting action ViewModel.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the multi gauge knitting action ViewModel.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel MultiGaugeKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the right correcting knitting action ViewModel.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel RightCorrectingKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the value range minimum step left.
        /// </summary>
        byte ValueRangeMinimumStepLeft { get; }

        /// <summary>
        /// Gets the Range maximum step left.
        /// </summary>
        byte ValueRangeMaximumStepLeft { get; }

        /// <summary>
        /// Gets the value range minimum step multi gauge.
        /// </summary>
        byte ValueRangeMinimumStepMultiGauge { get; }

        /// <summary>
        /// Gets the value range maximum step multi gauge.
        /// </summary>
        byte ValueRangeMaximumStepMultiGauge { get; }

        /// <summary>
        /// Gets the value range minimum step right.
        /// </summary>
        byte ValueRangeMinimumStepRight { get; }

        /// <summary>
        /// Gets the value range maximum step right.
        /// </summary>
        byte ValueRangeMaximumStepRight { get; }
    } // interface IBorderProcessingParameterViewModel
} // namespace
