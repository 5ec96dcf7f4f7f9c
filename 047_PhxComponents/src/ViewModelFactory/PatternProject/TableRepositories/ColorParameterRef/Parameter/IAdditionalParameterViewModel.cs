using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>
    /// bezogen auf den Parameter <b> für Zusätzliche Parameter (<see cref="AdditionalParameterRef"/>)</b>.
    /// Das Interface wird für <see cref="AdditionalParameterRef" /> verwendet.
    /// </summary>
    public interface IAdditionalParameterViewModel : IRepositoryBindingBase
    {
        /// <summary>
        /// Liefert das zugehörige Parent-Color-Item.
        /// </summary>
        ITableItemColorParameterViewModel ParentViewModel { get; }

        /// <summary>
        /// Instruction of y-carrier to calculate the y-boarder position.
        /// </summary>
        YcBorderPosInstruction? YcBorderPosInstruction { get; set; }

        /// <summary>
        /// Needle offset to calculate the y-boarder position.
        /// </summary>
        short? YcBorderPosNeedleOffset { get; set; }

        /// <summary>
        /// Y-carrier assigned to a system.
        /// </summary>
        YcInSystem? YcInSystem { get; set; }

        /// <summary>
        /// Gets the parameter data.
        /// </summary>
        IAdditionalParameterRef ParameterData { get; }

        /// <summary>
        /// Occurs when [parameter changed].
        /// </summary>
        event EventHandler<EventArgs<AdditionalParameterRefProperties>> ParameterChanged;

        /// <summary>
        /// Gets the value range minimum Y carrier border position needle offset.
        /// </summary>
        short ValueRangeMinimumYcBorderPosNeedleOffset { get; }

        /// <summary>
        /// Gets the value range maximum Y carrier border position needle offset.
        /// </summary>
        short ValueRangeMaximumYcBorderPosNeedleOffset { get; }
    } // interface IAdditionalParameterViewModel
} // namespace
