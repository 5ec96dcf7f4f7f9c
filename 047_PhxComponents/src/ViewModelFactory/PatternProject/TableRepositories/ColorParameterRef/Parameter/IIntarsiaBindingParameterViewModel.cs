using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using System;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Intarsienbindung (<see cref="IntarsiaBindingParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="IIntarsiaBindingParameterViewModel" /> verwendet.
    /// </summary>
    public interface IIntarsiaBindingParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Tritt auf, wenn <b>Intarsienbindung (<see cref="IntarsiaBindingParameterRef"/>)</b> [geändert].
        /// </summary>
        event EventHandler<EventArgs<IntarsiaBindingParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets or sets the type of the left binding.
        /// </summary>
        /// <value>The type of the left binding.</value>
        BindingType? LeftBindingType { get; set; }

        /// <summary>
        /// Gets or sets the type of the right binding.
        /// </summary>
        /// <value>The type of the right binding.</value>
        BindingType? RightBindingType { get; set; }

        /// <summary>
        /// Gets or sets the left binding direction.
        /// </summary>
        /// <value>The left binding direction.</value>
        BindingDirection? LeftBindingDirection { get; set; }

        /// <summary>
        /// Gets or sets the right binding direction.
        /// </summary>
        /// <value>The right binding direction.</value>
        BindingDirection? RightBindingDirection { get; set; }

        /// <summary>
        /// Gets or sets the left binding knitting element.
        /// </summary>
        /// <value>The left binding knitting element.</value>
        UnionKeKeyOrId? LeftBindingKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the left binding knitting action identifier with inheritance.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel LeftBindingKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets or sets the right binding knitting element.
        /// </summary>
        /// <value>The right binding knitting element.</value>
        UnionKeKeyOrId? RightBindingKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the right binding knitting action identifier with inheritance.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceViewModel RightBindingKnittingActionIdentifierWithInheritanceViewModel { get; }

        /// <summary>
        /// Gets the parameter data.
        /// </summary>
        IIntarsiaBindingParameterRef ParameterData { get; }
    } // interface IIntarsiaBindingParameterViewModel
} // namespace
