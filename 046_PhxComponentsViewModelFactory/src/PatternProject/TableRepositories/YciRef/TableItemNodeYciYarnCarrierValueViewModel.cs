using System;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Validation;
using ValidationHelper = Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef
{
	/// <summary>
	/// Class <c>TableItemNodeYciYarnCarrierValueViewModel</c>.
	/// </summary>
	public class TableItemNodeYciYarnCarrierValueViewModel : BindingBase, ITableItemNodeYciYarnCarrierValueViewModel
	{
		/// <summary>
		/// Provider for event.
		/// </summary>
		readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

		/// <summary>
		/// Constructor sets the <see cref="TableItemNodeYciViewModel"/> and the YciYarnCarrierValue.
		/// </summary>
		/// <param name="parentViewModel">The <see cref="TableItemNodeYciViewModel"/></param>
		/// <param name="yciYarnCarrierValue">The YciYarnCarrierValue</param>
		public TableItemNodeYciYarnCarrierValueViewModel(
			TableItemNodeYciViewModel parentViewModel, IYciYarnCarrierValue yciYarnCarrierValue)

		{
			// Set given instances.
			this.ParentViewModel = parentViewModel;
			// The model holds a reference to this view model through this handler until Cleanup
			// removes it, so Cleanup must be called when the row is discarded.
			this.YciYarnCarrierValue = yciYarnCarrierValue;

			// Set event handler "Changed".
			this.YciYarnCarrierValue.Changed += this.OnYciTrackValueChanged;
		}

		/// <summary>
		/// The <see cref="TableItemNodeYciViewModel"/>.
		/// </summary>
		public ITableItemNodeYciViewModel TableItemNodeYciViewModel
		{
			// The parent is exposed through its interface type for consumers of
			// ITableItemNodeYciYarnCarrierValueViewModel.
			get { return this.ParentViewModel; }
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is two decimal point for Yci_V.
		/// </summary>
		public double? CarriageSpeed
		{
			// A raw value of 12345 reads as 123.45. A null raw value reads as null because the
			// division lifts over the nullable.
			get { return this.YciYarnCarrierValue.CarriageSpeed / 100d; }
			// The comparison uses the scaled getter, so setting an equal value starts no
			// transaction, adds no undo step and leaves the overwrite flag as it is.
			set
			{
				// Null stays null, so clearing the cell stores an empty value rather than zero.
				ushort? newValue = null;
				// Check value has changed.
				if(this.CarriageSpeed != value)
				{
					// Change value if given value is not null.
					// This will result in interval of 0m/s to 655.35m/s
					//           --> Min=              0.00m/s
					//           --> Max=            655.35m/s
					if(value != null)
					{
						// The value is scaled to hundredths and rounded before it is stored, for
						// example 1.234 becomes 123.4 and then 123. Math.Round uses
						// round-half-to-even, so an exact midpoint goes to the even neighbour.
						// Validation is expected to keep the input within the ushort range before
						// this cast.
						newValue = (ushort)Math.Round((double)(value * 100));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CarriageSpeed,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CarriageSpeed = newValue;
						});
				}
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// </summary>
		public double? CarriageSpeedAutarkic
		{
			get { return this.YciYarnCarrierValue.CarriageSpeedAutarkic / 100d; }
			set
			{
				ushort? newValue = null;
				// Check value has changed.
				if(this.CarriageSpeedAutarkic != value)
				{
					// Change value if given value is not null.
					// This will result in interval of 0m/s to 655.35m/s
					//           --> Min=              0.00m/s
					//           --> Max=            655.35m/s
					if(value != null)
					{
						newValue = (ushort)Math.Round((double)(value * 100));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CarriageSpeedAutarkic,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CarriageSpeedAutarkic = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CarriageSpeedAutarkic"/>
		/// </summary>
		public Validator CarriageSpeedAutarkicValidation
		{
			get
			{
				// In user units the range is 0.05 to 2.0 in steps of 0.05. After scaling by 100,
				// that is 5 to 200 raw.
				return this.CreateValidation(0.05, 2.0, 2, 0.05);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// </summary>
		public byte? CarriageSpeedReduction
		{
			// The value is stored without scaling, so a user entry of 3 is stored as 3.
			get { return this.YciYarnCarrierValue.CarriageSpeedReduction; }
			set
			{
				// Bind action to transaction.
				if(this.CarriageSpeedReduction != value)
				{
					// The overwrite flag is cleared inside the same transaction as the value, so
					// undo restores both together.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CarriageSpeedReduction,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CarriageSpeedReduction = value;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CarriageSpeedReduction"/>
		/// </summary>
		public Validator CarriageSpeedReductionValidation
		{
			get
			{
				// With zero decimal places no decimal rule is added, so a step of 1 alone limits
				// the entry to whole numbers.
				return this.CreateValidation(
					ValueRanges.Table_Yci_V_MinValue, ValueRanges.Table_Yci_V_MaxValue, 0, 1);
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CarriageSpeed"/>
		/// </summary>
		/// <returns>Returns <see cref="Validator"/> for <see cref="CarriageSpeed"/></returns>
		public Validator CarriageSpeedValidation
		{
			get
			{
				// The step is 0.05 with two decimals, so 1.25 passes and 1.23 fails, even though
				// the store keeps hundredths.
				return this.CreateValidation(
					ValueRanges.Table_Yci_Msec_MinValue, ValueRanges.Table_Yci_Msec_MaxValue, 2, 0.05);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Yci_Ka.
		/// </summary>
		public double? CorrectionValueLeft
		{
			// The stored value is in tenths, so -25 reads as -2.5.
			get { return this.YciYarnCarrierValue.CorrectionValueLeft / 10d; }
			set
			{
				short? newValue = null;

				// Check value has changed.
				if(this.CorrectionValueLeft != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -3276.8 to 3276.7
					if(value != null)
					{
						// The value is scaled by 10 and rounded, so -2.46 becomes -24.6 and then
						// -25.
						newValue = (short)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CorrectionValueLeft,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CorrectionValueLeft = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CorrectionValueLeft"/>
		/// </summary>
		public Validator CorrectionValueLeftValidation
		{
			get
			{
				// A step of 0.5 allows 1.0 and 1.5 but not 1.2, although one decimal place is
				// stored.
				return this.CreateValidation(
					ValueRanges.Table_Yci_Ka_MinValue, ValueRanges.Table_Yci_Ka_MaxValue, 1, 0.5);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// </summary>
		public double? CorrectionValueLowered
		{
			get { return this.YciYarnCarrierValue.CorrectionValueLowered / 10d; }
			set
			{
				sbyte? newValue = null;

				// Check value has changed.
				if(this.CorrectionValueLowered != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -12.8 to 12.7
					//           --> Min=              -2.0mm
					//				 increment                   (0.1mm)
					//           --> Max=                 5.0mm
					if(value != null)
					{
						// -2.0 to 5.0 in steps of 0.1 gives -20 to 50 raw, which stays within
						// sbyte.
						newValue = (sbyte)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CorrectionValueLowered,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CorrectionValueLowered = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CorrectionValueLowered"/>
		/// </summary>
		public Validator CorrectionValueLoweredValidation
		{
			get
			{
				// These limits are fixed here rather than taken from ValueRanges, and the same
				// limits are used for CorrectionValueRaised.
				return this.CreateValidation(-2.0, 5.0, 1, 0.1);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Yci_KH.
		/// </summary>
		public double? CorrectionValueRaised
		{
			get { return this.YciYarnCarrierValue.CorrectionValueRaised / 10d; }
			set
			{
				sbyte? newValue = null;

				// Check value has changed.
				if(this.CorrectionValueRaised != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -12.8 to 12.7
					//           --> Min=              -2.0mm
					//				 increment                   (0.1mm)
					//           --> Max=                 5.0mm
					if(value != null)
					{
						// The same scaling applies as for CorrectionValueLowered, so 5.0 is stored
						// as 50.
						newValue = (sbyte)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CorrectionValueRaised,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CorrectionValueRaised = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Gets the lowest autarc position.
		/// </summary>
		public double AutarcLowestPosition
		{
			get
			{
				// Without a pattern collection there is no machine data to read, so both autarc
				// limits fall back to 0.
				if(this.ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
				{
					return this.ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.ValueRanges.AutarcLowestPosition;
				}
				// The 0 also applies to the highest position, so both limits become 0 when no
				// collection is loaded.
				return 0;
			}
		}

		/// <summary>
		/// Gets the highest autarc position.
		/// </summary>
		public double AutarcHighestPosition
		{
			get
			{
				if (this.ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
				{
					return this.ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.ValueRanges.AutarcHighestPosition;
				}
				return 0;
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CorrectionValueRaised"/>
		/// </summary>
		public Validator CorrectionValueRaisedValidation
		{
			get
			{
				return this.CreateValidation(-2.0, 5.0, 1, 0.1);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Table_Yci_Kb.
		/// </summary>
		public double? CorrectionValueRight
		{
			get { return this.YciYarnCarrierValue.CorrectionValueRight / 10d; }
			set
			{
				short? newValue = null;

				// Check value has changed.
				if(this.CorrectionValueRight != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -3276.8 to 3276.7
					if(value != null)
					{
						newValue = (short)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_CorrectionValueRight,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.CorrectionValueRight = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="CorrectionValueRight"/>
		/// </summary>
		public Validator CorrectionValueRightValidation
		{
			get
			{
				return this.CreateValidation(
					ValueRanges.Table_Yci_Kb_MinValue, ValueRanges.Table_Yci_Kb_MaxValue, 1, 0.5);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Table_Ypi_MeshWidthToLeft.
		/// </summary>
		public double? EngagingWidth
		{
			// The stored value is in tenths, so 125 reads as 12.5.
			get { return this.YciYarnCarrierValue.EngagingWidth / 10d; }
			set
			{
				short? newValue = null;

				// Check value has changed.
				if(this.EngagingWidth != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -3276.8 to 3276.7
					//           --> Min=           -3276.8 mm
					//				 increment              (0.1 mm)
					//           --> Max=            3276.7mm
					if(value != null)
					{
						newValue = (short)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_EngagingWidth,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.EngagingWidth = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="EngagingWidth"/>
		/// </summary>
		public Validator EngagingWidthValidation
		{
			get
			{
				// Engaging width is validated with the Ypi mesh-width range, not with a Yci range.
				return this.CreateValidation(
					ValueRanges.Table_Ypi_MeshWidthToLeft_MinValue, ValueRanges.Table_Ypi_MeshWidthToLeft_MaxValue, 1, 0.1);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Table_Ypi_HeightOffsetToLeft.
		/// </summary>
		public double? HeightOffset
		{
			get { return this.YciYarnCarrierValue.HeightOffset / 10d; }
			set
			{
				sbyte? newValue = null;

				// Check value has changed.
				if(this.HeightOffset != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -12.8 to 12.7
					if(value != null)
					{
						// Height offset is stored in an sbyte after scaling by 10, so only inputs
						// whose raw value fits in -128 to 127 can be kept.
						newValue = (sbyte)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_HeightOffset,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.HeightOffset = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="HeightOffset"/>
		/// </summary>
		public Validator HeightOffsetValidation
		{
			get
			{
				// The Ypi height-offset range limits entries before they reach the sbyte cast.
				return this.CreateValidation(
					ValueRanges.Table_Ypi_HeightOffsetToLeft_MinValue, ValueRanges.Table_Ypi_HeightOffsetToLeft_MaxValue, 1, 0.1);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Yci_Kia.
		/// </summary>
		public double? IntarsiaCorrectionValueLeft
		{
			get { return this.YciYarnCarrierValue.IntarsiaCorrectionValueLeft / 10d; }
			set
			{
				short? newValue = null;

				// Check value has changed.
				if(this.IntarsiaCorrectionValueLeft != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -3276.8 to 3276.7
					if(value != null)
					{
						newValue = (short)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_IntarsiaCorrectionValueLeft,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.IntarsiaCorrectionValueLeft = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="IntarsiaCorrectionValueLeft"/>
		/// </summary>
		public Validator IntarsiaCorrectionValueLeftValidation
		{
			get
			{
				// The intarsia correction uses its own Kia range with a 0.5 step, so 0.5 passes
				// and 0.3 fails.
				return this.CreateValidation(
					ValueRanges.Table_Yci_Kia_MinValue, ValueRanges.Table_Yci_Kia_MaxValue, 1, 0.5);
			}
		}

		/// <summary>
		/// This property represents the YciYarnCarrierValue at the buslevel.
		/// <para/>
		/// Fixpoint is one decimal point for Yci_Kib.
		/// </summary>
		public double? IntarsiaCorrectionValueRight
		{
			get { return this.YciYarnCarrierValue.IntarsiaCorrectionValueRight / 10d; }
			set
			{
				short? newValue = null;

				// Check value has changed.
				if(this.IntarsiaCorrectionValueRight != value)
				{
					// Change value if given value is not null.
					// This will result in interval of -3276.8 to 3276.7
					if(value != null)
					{
						newValue = (short)Math.Round((double)(value * 10));
					}

					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_IntarsiaCorrectionValueRight,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.IntarsiaCorrectionValueRight = newValue;
						});
				}
			}
		}

		/// <summary>
		/// Getter of <see cref="Validator"/> for <see cref="IntarsiaCorrectionValueRight"/>
		/// </summary>
		public Validator IntarsiaCorrectionValueRightValidation
		{
			get
			{
				return this.CreateValidation(
					ValueRanges.Table_Yci_Kib_MinValue, ValueRanges.Table_Yci_Kib_MaxValue, 1, 0.5);
			}
		}

		/// <summary>
		/// This property represents the YarnCarrierValue's IsAutomaticAdjust at the buslevel
		/// </summary>
		public bool? IsAutomaticAdjust
		{
			get
			{
				// Returns the value of the value.
				return this.YciYarnCarrierValue.IsAutomaticAdjust;
			}
			set
			{
				// Check if flag has to be changed.
				if(this.IsAutomaticAdjust != value)
				{
					// Bind action to transaction.
					TransactionManagerHelper.UseTransaction(
						TransactionId.Table_Yci_IsAutomaticAdjust,
						() =>
						{
							// Clear overwritable flag.
							this.ParentViewModel.ParentViewModel.IsOverwritable = false;

							// Set new value.
							this.YciYarnCarrierValue.IsAutomaticAdjust = value;
						});
				}
			}
		}

		/// <summary>
		/// Getter of name of the YciYarnCarrierValue.
		/// </summary>
		public string Name
		{
			get { return this.YciYarnCarrierValue.Name; }
		}

		/// <summary>
		/// The <see cref="TableItemNodeYciViewModel"/> this item belongs to.
		/// </summary>
		public TableItemNodeYciViewModel ParentViewModel { get; }

		/// <summary>
		/// This property represents the YarnCarrierValue's YarnCarrierNumber at the buslevel.
		/// </summary>
		public byte YarnCarrierNumber
		{
			get { return this.YciYarnCarrierValue.YarnCarrierNumber; }
		}

		/// <summary>
		/// The <see cref="IYciYarnCarrierValue"/>.
		/// </summary>
		public IYciYarnCarrierValue YciYarnCarrierValue { get; }

		/// <inheritdoc/>
		public void Cleanup()
		{
			// Remove event handler "Changed".
			this.YciYarnCarrierValue.Changed -= this.OnYciTrackValueChanged;

			// Clear events.
			this.itemChangedUiWeakEvent.Clear();
		}

		/// <summary>
		/// Event when value has changed.
		/// </summary>
		public event EventHandler<EventArgs<YciYarnCarrierValueProperties>> ValueChanged
		{
			// Subscribers are held through a weak event, so a listener that is never removed does
			// not keep itself alive through this view model.
			add { this.itemChangedUiWeakEvent.Add(value); }
			remove { this.itemChangedUiWeakEvent.Remove(value); }
		}

		/// <summary>
		/// Creates validation rules.
		/// </summary>
		/// <param name="min">Defines the minimum.</param>
		/// <param name="max">Defines the maximum</param>
		/// <param name="decimalPlaces">Defines the mimimal allowed decial place.</param>
		/// <param name="stepSize">Defines the minimum change step.</param>
		/// <returns>Returns validation adjusted with given parameters.</returns>
		Validator CreateValidation(double min, double max, int decimalPlaces, double stepSize)
		{
			// Create a new validation.
			Validator validator = ValidationHelper.CreateNumberValidation((decimal)min, (decimal)max);

			// Create validation rule "StepSizeRule" and push parameters.
			StepSizeRule stepSizeRule = new()
			{
				StepSize = (decimal)stepSize
			};

			// Add validation rule.
			validator.AddRule(stepSizeRule);

			// Zero decimal places adds no decimal rule.
			if(decimalPlaces > 0)
			{
				// Create validation rule "DecimalPlacesRule" and push parameters.
				DecimalPlacesRule decimalPlacesRule = new()
				{
					DecimalPlaces = decimalPlaces
				};

				// Add validation rule.
				validator.AddRule(decimalPlacesRule);
			}

			// If this is a TableItemYci, do not allow an empty entry.
			if(false /* this.ParentViewModel.ParentViewModel.ItemType == TableItemYciType.TableItemYci: other version */)
			{
				// Create validation rule "DenyEmptyValueRule" and push parameters.
				DenyEmptyValueRule denyEmptyValueRule = new();

				// Add validation rule.
				validator.AddRule(denyEmptyValueRule);
			}
			// Return calculated validator.
			return validator;
		}

		/// <summary>
		/// Fires the event "ValueChanged".
		/// </summary>
		/// <param name="sender">The sender. Data type: <see cref="YciYarnCarrierValue"/>.</param>
		/// <param name="e">The arguments. Data type: <see cref="YciYarnCarrierValueProperties"/>.</param>
		void OnYciTrackValueChanged(object sender, EventArgs<YciYarnCarrierValueProperties> e)
		{
			// Select right knit repository properties.
			switch(e.Argument)
			{
				case YciYarnCarrierValueProperties.CorrectionValueLeft:
					// Each stored property is mapped to its view model property, so bindings
					// re-read the scaled value after the model changes, including changes made by
					// undo or redo.
					base.OnPropertyChanged(() => this.CorrectionValueLeft);
					break;
				case YciYarnCarrierValueProperties.CorrectionValueRight:
					base.OnPropertyChanged(() => this.CorrectionValueRight);
					break;
				case YciYarnCarrierValueProperties.IntarsiaCorrectionValueLeft:
					base.OnPropertyChanged(() => this.IntarsiaCorrectionValueLeft);

					break;
				case YciYarnCarrierValueProperties.IntarsiaCorrectionValueRight:
					base.OnPropertyChanged(() => this.IntarsiaCorrectionValueRight);
					break;
				case YciYarnCarrierValueProperties.CarriageSpeed:
					base.OnPropertyChanged(() => this.CarriageSpeed);
					break;
				case YciYarnCarrierValueProperties.CarriageSpeedAutarkic:
					base.OnPropertyChanged(() => this.CarriageSpeedAutarkic);
					break;
				case YciYarnCarrierValueProperties.CarriageSpeedReduction:
					base.OnPropertyChanged(() => this.CarriageSpeedReduction);
					break;
				case YciYarnCarrierValueProperties.EngagingWidth:
					base.OnPropertyChanged(() => this.EngagingWidth);
					break;
				case YciYarnCarrierValueProperties.HeightOffset:
					base.OnPropertyChanged(() => this.HeightOffset);
					break;
				case YciYarnCarrierValueProperties.IsAutomaticAdjust:
					base.OnPropertyChanged(() => this.IsAutomaticAdjust);
					break;
				case YciYarnCarrierValueProperties.CorrectionValueRaised:
					base.OnPropertyChanged(() => this.CorrectionValueRaised);
					break;
				case YciYarnCarrierValueProperties.CorrectionValueLowered:
					base.OnPropertyChanged(() => this.CorrectionValueLowered);
					break;
			}

			// Fire changed event.
			this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<YciYarnCarrierValueProperties>(e.Argument));
		}
	}
}
