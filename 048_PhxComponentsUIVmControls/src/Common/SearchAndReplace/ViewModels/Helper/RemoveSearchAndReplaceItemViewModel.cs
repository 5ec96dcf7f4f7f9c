/*
 * Supplies the fixed entry that stands for removal in a search-and-replace list, plus a static
 * factory for empty control data objects. Most members return constants: the item has no key, no
 * value and no module or arrangement view models, shows a red "X" indicator, counts as used and is
 * always shown. The display label is looked up in the translation table on every read, so
 * ChangeLanguage only has to raise change notification for bindings to show the new text.
 * GetEmptyControlData maps a ControlDataKind to its writable interface, resolves an instance from
 * the dependency injection factory and marks most results as automatic. Equality and hashing use
 * SortIndex and Value, which this class leaves at 0 and null.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Globalization;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper
{
	/// <summary>
    ///     View model for item, that represent the remove control element (with icon and name).
	/// </summary>
	// ReSharper disable once UnusedMember.Global
	public class RemoveSearchAndReplaceItemViewModel : BindingBase, IStaticRepositoryItem<object>, IIndicatorWithIconResourceViewModel, IComparable, IEquatable<RemoveSearchAndReplaceItemViewModel>
	{
	    /// <summary>
	    ///     View model for item, that represent the remove control element (with icon and name).
	    /// </summary>
	    public RemoveSearchAndReplaceItemViewModel()
	    {
	    }

		/// <summary>
		///     Display name.
		/// </summary>
		public string DisplayText => Translation[nameof(Properties.MgPpMa10Tag.SearchAndReplace_Remove)].ToString();

		/// <summary>
		///     Always false.
		/// </summary>
		public bool HasAdditionalValue => false;

        /// <summary>
        ///     Parent view model.
        /// </summary>
        public ITableRefBaseViewModel? ParentViewModel { get; set; } = null;

        /// <summary>
        ///     Color of indicator is always red.
        /// </summary>
        public System.Windows.Media.Color IndicatorColor => Colors.Red;

		/// <summary>
		///     Always false.
		/// </summary>
		public bool IsFavorite => false;
		
		/// <summary>
		///     Always false.
		/// </summary>
		public bool IsInSetup => false;

        /// <summary>
        ///     Always false.
        /// </summary>
        public bool IsUsedInSintralFunction => false;

		/// <summary>
		///     Always empty string.
		/// </summary>
		public string IndicatorIconResource => string.Empty;

		/// <summary>
		///     Always empty string.
		/// </summary>
		public string IndicatorWhiteIconResource => string.Empty;

        /// <summary>
        ///     Sort index.
        /// </summary>
        public ushort SortIndex { get; }

		/// <summary>
		///     Always X.
		/// </summary>
		public string IndicatorText => @"X";

		/// <summary>
		///     Always empty.
		/// </summary>
		public Key16 Key => Key16.Empty;

		/// <summary>
		///     Always null.
		/// </summary>
		public object? Value => null;

		/// <summary>
		///     Always "is used".
		/// </summary>
		public bool IsUsed => true;
		
        /// <summary>
        ///     Always "is used in pp".
        /// </summary>
        public bool IsUsedInPattern => true;

		/// <summary>
		///     Only used in knitting element view models.
		/// </summary>
		public IModuleLocalViewModel? ModuleLocalViewModel => null;

		/// <summary>
		///     Only used in color element view models.
		/// </summary>
		public IColorArrangementLocalViewModel? ColorArrangementLocalViewModel => null;

		/// <summary>
		///     Only used in knitting arrange element view models.
		/// </summary>
		public IModuleArrangementLocalViewModel? ModuleArrangementLocalViewModel => null;

		/// <summary>
		///     Always visible.
		/// </summary>
		public bool ShowItem => true;

		/// <summary>
		///     Is incomparable, so we fix it on sortOrder = 2147483646.
		/// </summary>
		/// <param name="obj">Object for comparing.</param>
		/// <returns>Sort order for comparing controlDataViewModel to another one.</returns>
		public int CompareTo(object? obj)
		{
			// The argument is ignored, so the result is the same positive value for any object,
			// including null or another instance of this class. A sort that relies on CompareTo
			// therefore sees this item as greater than whatever it is compared with.
			return 2147483646;
		}

		/// <summary>
		///     Change language at depended visible texts.
		/// </summary>
		public void ChangeLanguage()
		{
			// DisplayText is expression-bodied and reads the translation on each get, so raising
			// notification for all properties is enough to refresh the label after a language
			// switch. The constant properties are also re-read, but their values do not change.
			OnAllPropertiesChanged();
		}

        /// <summary>
        ///     Generates an empty control data by kind.
        ///     Returns null if generation is not supported.
        /// </summary>
        /// <param name="controlDataKind">The control data kind to be generated.</param>
        /// <returns>An empty control data of base type.</returns>
        public static IControlDataBase GetEmptyControlData(ControlDataKind controlDataKind)
		{
			// Kept nullable because any kind without a case below leaves it unassigned, and the
			// null check after the switch depends on that.
			IControlDataBaseRw? controlData = null;

            // Each case resolves the read-write interface for one kind from the dependency
            // injection container. There is no default branch, so a kind not listed here falls
            // through with controlData still null.
            switch (controlDataKind)
            {
                case ControlDataKind.CarriageDirection:
                    // Every case follows this pattern, so a new kind needs its own case and a
                    // registered implementation of its Rw interface for the factory to return
                    // something.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCarriageDirectionRw>();
                    break;
                case ControlDataKind.KnittingSystem:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataKnittingSystemRw>();
                    break;
                case ControlDataKind.Stroke:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataStrokeRw>();
                    break;
                case ControlDataKind.KwLayer:
                    // This kind resolves the structure transfer sequence interface rather than one
                    // named after the kind. Callers that check the type of the returned object
                    // must expect that pairing.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataKwStructureTransferSequenceRw>();
                    break;
                case ControlDataKind.KnittingOut:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataKnittingOutRw>();
                    break;
                // other version: case ControlDataKind.Kwnb:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataKwNarrowingSequenceRw>();
                //     break;
                case ControlDataKind.KnittingInRacking:
                    // Each branch breaks right after its assignment, so exactly one GetInstance
                    // call runs for a listed kind.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataKnittingInRackingRw>();
                    break;
                // other version: case ControlDataKind.YarnIntarsiaBinding:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataIntarsiaBindingRw>();
                //     break;
                // other version: case ControlDataKind.Kwh:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataKwLayerRw>();
                //     break;
                case ControlDataKind.Ycs:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataYcsRw>();
                    break;
                case ControlDataKind.RackingCorrection:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingCorrectionRw>();
                    break;
                case ControlDataKind.MA:
                    // MA and CA below use the enum names exactly as written, and each maps to its
                    // own interface.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataMaRw>();
                    break;
                case ControlDataKind.MachineStop:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataMachineStopRw>();
                    break;
                case ControlDataKind.CA:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                    break;
                case ControlDataKind.TransferMultiSystem:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTransferMultiSystemRw>();
                    break;
                // other version: case ControlDataKind.PresserFootOutsideNeedles:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataPresserFootWRw>();
                //     break;
                // other version: case ControlDataKind.PresserFootCentre:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataPresserFootERw>();
                //     break;
                // other version: case ControlDataKind.PresserFootInsideNeedles:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataPresserFootSRw>();
                //     break;
                case ControlDataKind.Ylc:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataYlcRw>();
                    break;
                case ControlDataKind.CollectionChamberMonitoring:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCollectionChamberMonitoringRw>();
                    break;
                case ControlDataKind.CollectionClamp:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
                    break;
                case ControlDataKind.MachineSlow:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataMachineSlowRw>();
                    break;
                case ControlDataKind.SeparateKnitAndTransfer:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataSeparateKnitAndTransferRw>();
                    break;
                case ControlDataKind.LockBorderFixation:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataLockBorderFixationRw>();
                    break;
                case ControlDataKind.TransferCastingOffCombine:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTransferCastingOffCombineRw>();
                    break;
                case ControlDataKind.TransferSeparateKw:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTransferSeparateKwRw>();
                    break;
                case ControlDataKind.LockRearrangeRow:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataLockRearrangeRowRw>();
                    break;
                case ControlDataKind.HoldDownFront:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataHoldDownFrontRw>();
                    break;
                case ControlDataKind.HoldDownRear:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataHoldDownRearRw>();
                    break;
                case ControlDataKind.SystemFunction:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataSystemFunctionRw>();
                    break;
                case ControlDataKind.Comb:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCombRw>();
                    break;
                case ControlDataKind.TakeDownMainOpen:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainOpenRw>();
                    break;
                // other version: case ControlDataKind.TakeDownStitchSensor:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataTakeDownFabricSensorRw>();
                //     break;
                case ControlDataKind.TransferSurrounding:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTransferSurroundingRw>();
                    break;
                case ControlDataKind.StitchLengthFront:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthFrontRw>();
                    break;
                case ControlDataKind.StitchLengthRear:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthRearRw>();
                    break;
                case ControlDataKind.StitchLengthSecondFront:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondFrontRw>();
                    break;
                case ControlDataKind.StitchLengthSecondRear:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondRearRw>();
                    break;
                case ControlDataKind.CarriageSpeed:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCarriageSpeedRw>();
                    break;
                case ControlDataKind.TakeDownMain:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
                    break;
                case ControlDataKind.PresserFootCorrection:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataPresserFootCorrectionRw>();
                    break;
                case ControlDataKind.TakeDownAuxiliary:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataTakeDownAuxiliaryRw>();
                    break;
                case ControlDataKind.Yci:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataYciRw>();
                    break;
                case ControlDataKind.Ydi:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataYdiRw>();
                    break;
                case ControlDataKind.Ypi:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
                    break;
                case ControlDataKind.ReclaimingFront:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataReclaimingFrontRw>();
                    break;
                case ControlDataKind.ReclaimingRear:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataReclaimingRearRw>();
                    break;
                case ControlDataKind.SintralFunction:
                    // SintralFunction and SintralPrint further down are ordinary cases and, unlike
                    // RackingRearValue, receive the IsAuto flag after the switch.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataSintralFunctionRw>();
                    break;
                case ControlDataKind.RackingRearValue:
                    // This kind is the only one excluded from the IsAuto assignment after the
                    // switch, so its object stays as the container created it.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
                    break;
                case ControlDataKind.RackingRearType:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearTypeRw>();
                    break;
                case ControlDataKind.RackingAdditionalFrontValue:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalFrontValueRw>();
                    break;
                case ControlDataKind.RackingAdditionalRearValue:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalRearValueRw>();
                    break;
                case ControlDataKind.Cycles:
                    // Cycles is a normal case here and is set to automatic after the switch like
                    // the others.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataCyclesRw>();
                    break;
                // other version: case ControlDataKind.DivisionCycles:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataColumnCyclesRw>();
                //     break;
                case ControlDataKind.RowRangeMarks:
                    // RowRangeMarks and SintralPrint are the last mapped kinds; the switch ends
                    // after them, and any other kind leaves controlData null.
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataRowRangeMarksRw>();
                    break;
                case ControlDataKind.SintralPrint:
                    controlData = DependencyInjectionFactory.GetInstance<IControlDataSintralPrintRw>();
                    break;
                // other version: case ControlDataKind.PAttn:
                //     controlData = DependencyInjectionFactory.GetInstance<IControlDataYcPresetRw>();
                //     break;
            }

            // The null check skips both unmapped kinds and a null instance. Example: Stroke gets
            // IsAuto = true, RackingRearValue keeps whatever IsAuto the new object has, and an
            // unlisted kind skips this block.
            if (controlData != null && controlDataKind != ControlDataKind.RackingRearValue)
            {
                controlData.IsAuto = true;
            }

            // For an unmapped kind this cast of null yields null despite the non-nullable return
            // type, so callers must check the result before using it.
            return (IControlDataBase)controlData!;
		}
		
		#region IEquatable

		/// <inheritdoc />
		public bool Equals(RemoveSearchAndReplaceItemViewModel? other)
		{
			// A null argument is never equal, which keeps the comparison below from dereferencing
			// it.
			if (other is null)
			{
				return false;
			}

			// Short-circuits comparing an instance with itself before any property is read.
			if (ReferenceEquals(this, other))
			{
				return true;
			}

			// SortIndex has no setter and no assignment, so it is 0 on every instance, and Value
			// is always null. Two distinct instances therefore compare equal here, for example 0
			// == 0 and Equals(null, null) is true.
			return SortIndex == other.SortIndex && Equals(Value, other.Value);
		}

		/// <inheritdoc />
		public override bool Equals(object? obj)
		{
			// Matches the typed overload: null is never equal to this item.
			if (obj is null)
			{
				return false;
			}

			// Same instance means equal without any type or property check.
			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			// Exact type equality means an instance of a derived type never equals a base
			// instance, even with the same SortIndex and Value. Once the types match, the cast
			// cannot fail and the typed Equals decides.
			return obj.GetType() == this.GetType() && Equals((RemoveSearchAndReplaceItemViewModel)obj);
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Unchecked lets the multiplication wrap instead of throwing if the project compiles
			// with overflow checking. A ushort times 397 stays within int range here anyway, since
			// 65535 * 397 = 26,017,395.
			unchecked
			{
				// Uses the same two properties as Equals, so equal items always hash alike. With
				// SortIndex 0 and Value null, every instance hashes to (0 * 397) ^ 0 = 0.
				return (SortIndex.GetHashCode() * 397) ^ (Value != null ? Value.GetHashCode() : 0);
			}
		}

		#endregion
	}
}
