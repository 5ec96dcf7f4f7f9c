/*
 * Gives typed access to a set of keyed settings held in the shared interprocess store, one region
 * per InterProcessDataKey value. Each region follows one pattern: a getter and a setter that
 * forward to GetValue and SetValue, a reset that writes the region's default through SetValue, and
 * register and unregister methods that attach or detach a callback receiving the key. Registering
 * first seeds a missing value with the default, so any watched key has an entry in the store.
 * Values are strings, booleans, one integer or XElement trees, and every store call here passes
 * false as its second argument.
 */
namespace Phx.Components.Data
{
	public partial class InterprocessData : IInterProcessData
	{
		#region NewSinglePatternDialogPosition

		/// <summary>
		/// Reads the stored position string. The third argument, string.Empty, is the same value
		/// ResetToDefaultNewSinglePatternDialogPosition writes, so if the default ever changes,
		/// both places must change together.
		/// </summary>
		public string GetNewSinglePatternDialogPosition()
		{
			return GetValue(InterProcessDataKey.NewSinglePatternDialogPosition, false, string.Empty);
		}

		/// <summary>
		/// Writes under the same key, and with the same false flag, that the getter reads with. The
		/// string is passed on unchanged, with no null or format check here.
		/// </summary>
		public void SetNewSinglePatternDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.NewSinglePatternDialogPosition, value, false);
		}

		/// <summary>
		/// Restores the default by writing string.Empty instead of deleting the entry. It is an
		/// ordinary SetValue call, so it takes the same path as any other write.
		/// </summary>
		public void ResetToDefaultNewSinglePatternDialogPosition()
		{
			SetValue(InterProcessDataKey.NewSinglePatternDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Attaches a change callback for this key. The callback receives the InterProcessDataKey,
		/// so one handler can serve several keys and tell them apart.
		/// </summary>
		public void RegisterNotifyNewSinglePatternDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Seeding step: when no value is stored yet, the default is written before the
			// callback is attached. That write therefore happens while this callback is not yet
			// registered.
			if(!ExistsValue(InterProcessDataKey.NewSinglePatternDialogPosition, false))
			{
				ResetToDefaultNewSinglePatternDialogPosition();
			}
			// Register runs after the seeding check in both branches. Passing the same delegate
			// instance to the matching Unregister method later detaches it.
			Register(InterProcessDataKey.NewSinglePatternDialogPosition, callback);
		}

		/// <summary>
		/// Detaches a callback that was added through RegisterNotifyNewSinglePatternDialogPosition.
		/// It leaves the stored value untouched.
		/// </summary>
		public void UnregisterNotifyNewSinglePatternDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.NewSinglePatternDialogPosition, callback);
		}

		#endregion

		#region NewSingleKwPatternDialogPosition

		/// <summary>
		/// Same string accessor shape as the previous region, bound to
		/// NewSingleKwPatternDialogPosition. Its default is also string.Empty, which is shared with
		/// the reset below.
		/// </summary>
		public string GetNewSingleKwPatternDialogPosition()
		{
			return GetValue(InterProcessDataKey.NewSingleKwPatternDialogPosition, false, string.Empty);
		}

		public void SetNewSingleKwPatternDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.NewSingleKwPatternDialogPosition, value, false);
		}

		/// <summary>
		/// The default written here must stay equal to the third argument of the getter above, or a
		/// reset entry and a missing entry would differ.
		/// </summary>
		public void ResetToDefaultNewSingleKwPatternDialogPosition()
		{
			SetValue(InterProcessDataKey.NewSingleKwPatternDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyNewSingleKwPatternDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Only an absent entry is seeded. An existing value, even an empty string, is kept as
			// is.
			if(!ExistsValue(InterProcessDataKey.NewSingleKwPatternDialogPosition, false))
			{
				ResetToDefaultNewSingleKwPatternDialogPosition();
			}
			Register(InterProcessDataKey.NewSingleKwPatternDialogPosition, callback);
		}

		/// <summary>
		/// Uses the same key as the register method; a callback attached under a different key is
		/// not affected.
		/// </summary>
		public void UnregisterNotifyNewSingleKwPatternDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.NewSingleKwPatternDialogPosition, callback);
		}

		#endregion

		#region OptionsDialogPosition

		/// <summary>
		/// Reads the options dialog position string. The getter's third argument and the reset
		/// value are both string.Empty.
		/// </summary>
		public string GetOptionsDialogPosition()
		{
			return GetValue(InterProcessDataKey.OptionsDialogPosition, false, string.Empty);
		}

		public void SetOptionsDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.OptionsDialogPosition, value, false);
		}

		/// <summary>
		/// Writing string.Empty through SetValue makes a reset look to the store like any other
		/// write of that value.
		/// </summary>
		public void ResetToDefaultOptionsDialogPosition()
		{
			SetValue(InterProcessDataKey.OptionsDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyOptionsDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// The existence check and the seeding write both use the false flag, matching the
			// getter and setter, so they address the same entry.
			if(!ExistsValue(InterProcessDataKey.OptionsDialogPosition, false))
			{
				ResetToDefaultOptionsDialogPosition();
			}
			Register(InterProcessDataKey.OptionsDialogPosition, callback);
		}

		public void UnregisterNotifyOptionsDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Removes the callback for OptionsDialogPosition; other keys' callbacks stay
			// registered.
			Unregister(InterProcessDataKey.OptionsDialogPosition, callback);
		}

		#endregion

		#region OrderPropertiesDialogPosition

		/// <summary>
		/// Order properties dialog position, stored as a string with the shared string.Empty
		/// default.
		/// </summary>
		public string GetOrderPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.OrderPropertiesDialogPosition, false, string.Empty);
		}

		public void SetOrderPropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.OrderPropertiesDialogPosition, value, false);
		}

		/// <summary>
		/// Resets by writing string.Empty; callers that treat an empty string as "no saved
		/// position" see the same result after a reset.
		/// </summary>
		public void ResetToDefaultOrderPropertiesDialogPosition()
		{
			SetValue(InterProcessDataKey.OrderPropertiesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyOrderPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Seeds the default only if no value exists, then registers, so the first read after
			// registering returns either the stored string or string.Empty.
			if(!ExistsValue(InterProcessDataKey.OrderPropertiesDialogPosition, false))
			{
				ResetToDefaultOrderPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.OrderPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifyOrderPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the callback from OrderPropertiesDialogPosition only.
			Unregister(InterProcessDataKey.OrderPropertiesDialogPosition, callback);
		}

		#endregion

		#region PatternElementPropertiesDialogPosition

		/// <summary>
		/// Pattern element properties dialog position, read as a string; string.Empty is both the
		/// getter's third argument and the reset value.
		/// </summary>
		public string GetPatternElementPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.PatternElementPropertiesDialogPosition, false, string.Empty);
		}

		public void SetPatternElementPropertiesDialogPosition(string value)
		{
			// The string is forwarded to SetValue as given; this accessor does no parsing or
			// validation of the position text.
			SetValue(InterProcessDataKey.PatternElementPropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultPatternElementPropertiesDialogPosition()
		{
			SetValue(InterProcessDataKey.PatternElementPropertiesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyPatternElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// A missing entry is created here with string.Empty before Register runs.
			if(!ExistsValue(InterProcessDataKey.PatternElementPropertiesDialogPosition, false))
			{
				ResetToDefaultPatternElementPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.PatternElementPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifyPatternElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Counterpart of the register method above for the same key.
			Unregister(InterProcessDataKey.PatternElementPropertiesDialogPosition, callback);
		}

		#endregion

		#region ColorArrangeElementPropertiesDialogPosition

		/// <summary>
		/// Color arrange element properties dialog position, read as a string with string.Empty as
		/// the getter's third argument.
		/// </summary>
		public string GetColorArrangeElementPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, false, string.Empty);
		}

		public void SetColorArrangeElementPropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultColorArrangeElementPropertiesDialogPosition()
		{
			// Keep this reset value equal to the getter's third argument; both are string.Empty.
			SetValue(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyColorArrangeElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Existence is checked with the same false flag the other calls use, so the check and
			// the seeding write target one entry.
			if(!ExistsValue(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, false))
			{
				ResetToDefaultColorArrangeElementPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifyColorArrangeElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Unregister for ColorArrangeElementPropertiesDialogPosition; it mirrors the register
			// call's key.
			Unregister(InterProcessDataKey.ColorArrangeElementPropertiesDialogPosition, callback);
		}

		#endregion

		#region KnittingArrangeElementPropertiesDialogPosition

		/// <summary>
		/// Knitting arrange element properties dialog position, read as a string with the
		/// string.Empty default.
		/// </summary>
		public string GetKnittingArrangeElementPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, false, string.Empty);
		}

		public void SetKnittingArrangeElementPropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultKnittingArrangeElementPropertiesDialogPosition()
		{
			// Reset is a plain write of string.Empty, not a removal of the key.
			SetValue(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyKnittingArrangeElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Seed-then-register order, as in the other regions: the default write comes first,
			// then the callback is attached.
			if(!ExistsValue(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, false))
			{
				ResetToDefaultKnittingArrangeElementPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifyKnittingArrangeElementPropertiesDialogPosition(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the callback for KnittingArrangeElementPropertiesDialogPosition.
			Unregister(InterProcessDataKey.KnittingArrangeElementPropertiesDialogPosition, callback);
		}

		#endregion

		#region PlatingBorderDialog

		/// <summary>
		/// String setting for PlatingBorderDialog, read with string.Empty as the third argument,
		/// matching its reset.
		/// </summary>
		public string GetPlatingBorderDialog()
		{
			return GetValue(InterProcessDataKey.PlatingBorderDialog, false, string.Empty);
		}

		public void SetPlatingBorderDialog(string value)
		{
			// Stores the given string under PlatingBorderDialog with the shared false flag.
			SetValue(InterProcessDataKey.PlatingBorderDialog, value, false);
		}

		public void ResetToDefaultPlatingBorderDialog()
		{
			SetValue(InterProcessDataKey.PlatingBorderDialog, string.Empty, false);
		}

		public void RegisterNotifyPlatingBorderDialog(System.Action<InterProcessDataKey> callback)
		{
			// When the key is absent, the reset below writes string.Empty so that the entry exists
			// before the callback is attached.
			if(!ExistsValue(InterProcessDataKey.PlatingBorderDialog, false))
			{
				ResetToDefaultPlatingBorderDialog();
			}
			Register(InterProcessDataKey.PlatingBorderDialog, callback);
		}

		public void UnregisterNotifyPlatingBorderDialog(System.Action<InterProcessDataKey> callback)
		{
			// Removes a callback registered through RegisterNotifyPlatingBorderDialog.
			Unregister(InterProcessDataKey.PlatingBorderDialog, callback);
		}

		#endregion

		#region PrintingCustomerDialog

		/// <summary>
		/// String setting for PrintingCustomerDialog; string.Empty is both the getter's third
		/// argument and the reset value.
		/// </summary>
		public string GetPrintingCustomerDialog()
		{
			return GetValue(InterProcessDataKey.PrintingCustomerDialog, false, string.Empty);
		}

		public void SetPrintingCustomerDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingCustomerDialog, value, false);
		}

		public void ResetToDefaultPrintingCustomerDialog()
		{
			// Writes string.Empty, the same value the getter above passes, keeping reset and
			// first-read state alike.
			SetValue(InterProcessDataKey.PrintingCustomerDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingCustomerDialog(System.Action<InterProcessDataKey> callback)
		{
			// Seeds only a missing entry; a value already saved by another writer is preserved.
			if(!ExistsValue(InterProcessDataKey.PrintingCustomerDialog, false))
			{
				ResetToDefaultPrintingCustomerDialog();
			}
			Register(InterProcessDataKey.PrintingCustomerDialog, callback);
		}

		public void UnregisterNotifyPrintingCustomerDialog(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingCustomerDialog callback.
			Unregister(InterProcessDataKey.PrintingCustomerDialog, callback);
		}

		#endregion

		#region PrintingKnittingRangeTable

		/// <summary>
		/// Boolean flag. Of the two false arguments, the first is the flag every store call here
		/// passes, and the second is the value matching ResetToDefaultPrintingKnittingRangeTable.
		/// Keep the second one in step with the reset.
		/// </summary>
		public bool GetPrintingKnittingRangeTable()
		{
			return GetValue(InterProcessDataKey.PrintingKnittingRangeTable, false, false);
		}

		/// <summary>
		/// Writes the bool under PrintingKnittingRangeTable; the trailing false is the shared flag,
		/// not the stored value.
		/// </summary>
		public void SetPrintingKnittingRangeTable(bool value)
		{
			SetValue(InterProcessDataKey.PrintingKnittingRangeTable, value, false);
		}

		public void ResetToDefaultPrintingKnittingRangeTable()
		{
			// The middle false is the value written, and the last false is the shared flag.
			// Swapping them would not show as a compile error, since both are bool.
			SetValue(InterProcessDataKey.PrintingKnittingRangeTable, false, false);
		}

		public void RegisterNotifyPrintingKnittingRangeTable(System.Action<InterProcessDataKey> callback)
		{
			// Seeding writes false for a missing flag before the callback is attached.
			if(!ExistsValue(InterProcessDataKey.PrintingKnittingRangeTable, false))
			{
				ResetToDefaultPrintingKnittingRangeTable();
			}
			Register(InterProcessDataKey.PrintingKnittingRangeTable, callback);
		}

		public void UnregisterNotifyPrintingKnittingRangeTable(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingKnittingRangeTable callback.
			Unregister(InterProcessDataKey.PrintingKnittingRangeTable, callback);
		}

		#endregion

		#region PrintingLastSelectedTableKind

		/// <summary>
		/// String setting for PrintingLastSelectedTableKind, read with string.Empty as the third
		/// argument.
		/// </summary>
		public string GetPrintingLastSelectedTableKind()
		{
			return GetValue(InterProcessDataKey.PrintingLastSelectedTableKind, false, string.Empty);
		}

		public void SetPrintingLastSelectedTableKind(string value)
		{
			SetValue(InterProcessDataKey.PrintingLastSelectedTableKind, value, false);
		}

		public void ResetToDefaultPrintingLastSelectedTableKind()
		{
			// Resetting writes string.Empty, so the stored kind matches the getter's third
			// argument afterwards.
			SetValue(InterProcessDataKey.PrintingLastSelectedTableKind, string.Empty, false);
		}

		public void RegisterNotifyPrintingLastSelectedTableKind(System.Action<InterProcessDataKey> callback)
		{
			// Creates the entry with string.Empty if absent, then registers below.
			if(!ExistsValue(InterProcessDataKey.PrintingLastSelectedTableKind, false))
			{
				ResetToDefaultPrintingLastSelectedTableKind();
			}
			Register(InterProcessDataKey.PrintingLastSelectedTableKind, callback);
		}

		public void UnregisterNotifyPrintingLastSelectedTableKind(System.Action<InterProcessDataKey> callback)
		{
			// Removes the callback for PrintingLastSelectedTableKind.
			Unregister(InterProcessDataKey.PrintingLastSelectedTableKind, callback);
		}

		#endregion

		#region PrintingMeasurementTable

		/// <summary>
		/// Boolean flag read with false as both the shared flag and the value that matches the
		/// reset.
		/// </summary>
		public bool GetPrintingMeasurementTable()
		{
			return GetValue(InterProcessDataKey.PrintingMeasurementTable, false, false);
		}

		public void SetPrintingMeasurementTable(bool value)
		{
			SetValue(InterProcessDataKey.PrintingMeasurementTable, value, false);
		}

		public void ResetToDefaultPrintingMeasurementTable()
		{
			// Writes false as the value; the final false is the shared flag.
			SetValue(InterProcessDataKey.PrintingMeasurementTable, false, false);
		}

		public void RegisterNotifyPrintingMeasurementTable(System.Action<InterProcessDataKey> callback)
		{
			// A missing flag is seeded to false before registering.
			if(!ExistsValue(InterProcessDataKey.PrintingMeasurementTable, false))
			{
				ResetToDefaultPrintingMeasurementTable();
			}
			Register(InterProcessDataKey.PrintingMeasurementTable, callback);
		}

		public void UnregisterNotifyPrintingMeasurementTable(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingMeasurementTable callback.
			Unregister(InterProcessDataKey.PrintingMeasurementTable, callback);
		}

		#endregion

		#region PrintingMeasurementTableWithCorrection

		/// <summary>
		/// Boolean flag for the measurement table with correction; the getter's third argument
		/// false matches the reset value.
		/// </summary>
		public bool GetPrintingMeasurementTableWithCorrection()
		{
			return GetValue(InterProcessDataKey.PrintingMeasurementTableWithCorrection, false, false);
		}

		public void SetPrintingMeasurementTableWithCorrection(bool value)
		{
			SetValue(InterProcessDataKey.PrintingMeasurementTableWithCorrection, value, false);
		}

		public void ResetToDefaultPrintingMeasurementTableWithCorrection()
		{
			// The first false after the key is the stored value; the second is the flag used by
			// every call here.
			SetValue(InterProcessDataKey.PrintingMeasurementTableWithCorrection, false, false);
		}

		public void RegisterNotifyPrintingMeasurementTableWithCorrection(System.Action<InterProcessDataKey> callback)
		{
			// Seeds false when no value exists, then attaches the callback.
			if(!ExistsValue(InterProcessDataKey.PrintingMeasurementTableWithCorrection, false))
			{
				ResetToDefaultPrintingMeasurementTableWithCorrection();
			}
			Register(InterProcessDataKey.PrintingMeasurementTableWithCorrection, callback);
		}

		public void UnregisterNotifyPrintingMeasurementTableWithCorrection(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingMeasurementTableWithCorrection callback.
			Unregister(InterProcessDataKey.PrintingMeasurementTableWithCorrection, callback);
		}

		#endregion

		#region PrintingMeasurementTableWithSublines

		/// <summary>
		/// Boolean flag for the measurement table with sublines, read with false as the value
		/// matching the reset.
		/// </summary>
		public bool GetPrintingMeasurementTableWithSublines()
		{
			return GetValue(InterProcessDataKey.PrintingMeasurementTableWithSublines, false, false);
		}

		public void SetPrintingMeasurementTableWithSublines(bool value)
		{
			SetValue(InterProcessDataKey.PrintingMeasurementTableWithSublines, value, false);
		}

		public void ResetToDefaultPrintingMeasurementTableWithSublines()
		{
			// Writes false as the stored value under PrintingMeasurementTableWithSublines.
			SetValue(InterProcessDataKey.PrintingMeasurementTableWithSublines, false, false);
		}

		public void RegisterNotifyPrintingMeasurementTableWithSublines(System.Action<InterProcessDataKey> callback)
		{
			// The seeding write for a missing entry happens before Register, as in the other
			// regions.
			if(!ExistsValue(InterProcessDataKey.PrintingMeasurementTableWithSublines, false))
			{
				ResetToDefaultPrintingMeasurementTableWithSublines();
			}
			Register(InterProcessDataKey.PrintingMeasurementTableWithSublines, callback);
		}

		public void UnregisterNotifyPrintingMeasurementTableWithSublines(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingMeasurementTableWithSublines callback.
			Unregister(InterProcessDataKey.PrintingMeasurementTableWithSublines, callback);
		}

		#endregion

		#region PrintingPreviewDialog

		/// <summary>
		/// String setting for PrintingPreviewDialog; string.Empty is passed as the third argument
		/// and written on reset.
		/// </summary>
		public string GetPrintingPreviewDialog()
		{
			return GetValue(InterProcessDataKey.PrintingPreviewDialog, false, string.Empty);
		}

		public void SetPrintingPreviewDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingPreviewDialog, value, false);
		}

		public void ResetToDefaultPrintingPreviewDialog()
		{
			// Keep this value equal to the getter's third argument above.
			SetValue(InterProcessDataKey.PrintingPreviewDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingPreviewDialog(System.Action<InterProcessDataKey> callback)
		{
			// Only an absent entry is seeded; an existing string, empty or not, is left alone.
			if(!ExistsValue(InterProcessDataKey.PrintingPreviewDialog, false))
			{
				ResetToDefaultPrintingPreviewDialog();
			}
			Register(InterProcessDataKey.PrintingPreviewDialog, callback);
		}

		public void UnregisterNotifyPrintingPreviewDialog(System.Action<InterProcessDataKey> callback)
		{
			// Removes the PrintingPreviewDialog callback.
			Unregister(InterProcessDataKey.PrintingPreviewDialog, callback);
		}

		#endregion

		#region PrintingSelectedPaper

		/// <summary>
		/// Selected paper stored as a string; string.Empty is both the getter's third argument and
		/// the reset value.
		/// </summary>
		public string GetPrintingSelectedPaper()
		{
			return GetValue(InterProcessDataKey.PrintingSelectedPaper, false, string.Empty);
		}

		public void SetPrintingSelectedPaper(string value)
		{
			// Writes the paper string as given; no check that it names a known paper is done here.
			SetValue(InterProcessDataKey.PrintingSelectedPaper, value, false);
		}

		public void ResetToDefaultPrintingSelectedPaper()
		{
			SetValue(InterProcessDataKey.PrintingSelectedPaper, string.Empty, false);
		}

		public void RegisterNotifyPrintingSelectedPaper(System.Action<InterProcessDataKey> callback)
		{
			// Seeds string.Empty when the key is missing, then registers.
			if(!ExistsValue(InterProcessDataKey.PrintingSelectedPaper, false))
			{
				ResetToDefaultPrintingSelectedPaper();
			}
			Register(InterProcessDataKey.PrintingSelectedPaper, callback);
		}

		public void UnregisterNotifyPrintingSelectedPaper(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingSelectedPaper callback.
			Unregister(InterProcessDataKey.PrintingSelectedPaper, callback);
		}

		#endregion

		#region PrintingSelectedPaperOrientation

		/// <summary>
		/// The only integer setting in this file. It is read with 1 as the third argument, the same
		/// value the reset writes.
		/// </summary>
		public int GetPrintingSelectedPaperOrientation()
		{
			return GetValue(InterProcessDataKey.PrintingSelectedPaperOrientation, false, 1);
		}

		/// <summary>
		/// Stores the int as given; no range check is made here, so any int value reaches SetValue.
		/// </summary>
		public void SetPrintingSelectedPaperOrientation(int value)
		{
			SetValue(InterProcessDataKey.PrintingSelectedPaperOrientation, value, false);
		}

		public void ResetToDefaultPrintingSelectedPaperOrientation()
		{
			// Writes 1, matching the getter's third argument. If either is changed, change both,
			// or a reset and a never-set entry would read back differently.
			SetValue(InterProcessDataKey.PrintingSelectedPaperOrientation, 1, false);
		}

		public void RegisterNotifyPrintingSelectedPaperOrientation(System.Action<InterProcessDataKey> callback)
		{
			// A missing orientation is seeded to 1 before the callback is attached.
			if(!ExistsValue(InterProcessDataKey.PrintingSelectedPaperOrientation, false))
			{
				ResetToDefaultPrintingSelectedPaperOrientation();
			}
			Register(InterProcessDataKey.PrintingSelectedPaperOrientation, callback);
		}

		public void UnregisterNotifyPrintingSelectedPaperOrientation(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingSelectedPaperOrientation callback.
			Unregister(InterProcessDataKey.PrintingSelectedPaperOrientation, callback);
		}

		#endregion

		#region PrintingStitchDensityTable

		/// <summary>
		/// Boolean flag for the stitch density table; the second false is the value matching the
		/// reset.
		/// </summary>
		public bool GetPrintingStitchDensityTable()
		{
			return GetValue(InterProcessDataKey.PrintingStitchDensityTable, false, false);
		}

		public void SetPrintingStitchDensityTable(bool value)
		{
			SetValue(InterProcessDataKey.PrintingStitchDensityTable, value, false);
		}

		public void ResetToDefaultPrintingStitchDensityTable()
		{
			// Writes false as the value, then the shared false flag.
			SetValue(InterProcessDataKey.PrintingStitchDensityTable, false, false);
		}

		public void RegisterNotifyPrintingStitchDensityTable(System.Action<InterProcessDataKey> callback)
		{
			// Seeds false for a missing entry before Register.
			if(!ExistsValue(InterProcessDataKey.PrintingStitchDensityTable, false))
			{
				ResetToDefaultPrintingStitchDensityTable();
			}
			Register(InterProcessDataKey.PrintingStitchDensityTable, callback);
		}

		public void UnregisterNotifyPrintingStitchDensityTable(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingStitchDensityTable callback.
			Unregister(InterProcessDataKey.PrintingStitchDensityTable, callback);
		}

		#endregion

		#region PrintingUserDefinedFabricPiecesDialog

		/// <summary>
		/// String setting for the user-defined fabric pieces dialog, with string.Empty as its third
		/// argument and reset value.
		/// </summary>
		public string GetPrintingUserDefinedFabricPiecesDialog()
		{
			return GetValue(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, false, string.Empty);
		}

		public void SetPrintingUserDefinedFabricPiecesDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, value, false);
		}

		public void ResetToDefaultPrintingUserDefinedFabricPiecesDialog()
		{
			// Reset writes string.Empty rather than removing the entry.
			SetValue(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingUserDefinedFabricPiecesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Creates a missing entry with string.Empty, then registers the callback.
			if(!ExistsValue(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, false))
			{
				ResetToDefaultPrintingUserDefinedFabricPiecesDialog();
			}
			Register(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, callback);
		}

		public void UnregisterNotifyPrintingUserDefinedFabricPiecesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Removes the PrintingUserDefinedFabricPiecesDialog callback.
			Unregister(InterProcessDataKey.PrintingUserDefinedFabricPiecesDialog, callback);
		}

		#endregion

		#region PrintingUserDefinedGraphicsDialog

		/// <summary>
		/// String setting for the user-defined graphics dialog, read with string.Empty as the third
		/// argument.
		/// </summary>
		public string GetPrintingUserDefinedGraphicsDialog()
		{
			return GetValue(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, false, string.Empty);
		}

		public void SetPrintingUserDefinedGraphicsDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, value, false);
		}

		public void ResetToDefaultPrintingUserDefinedGraphicsDialog()
		{
			// Keep this reset value equal to the getter's third argument above.
			SetValue(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingUserDefinedGraphicsDialog(System.Action<InterProcessDataKey> callback)
		{
			// Only seeds when ExistsValue reports no entry for this key with the false flag.
			if(!ExistsValue(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, false))
			{
				ResetToDefaultPrintingUserDefinedGraphicsDialog();
			}
			Register(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, callback);
		}

		public void UnregisterNotifyPrintingUserDefinedGraphicsDialog(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingUserDefinedGraphicsDialog callback.
			Unregister(InterProcessDataKey.PrintingUserDefinedGraphicsDialog, callback);
		}

		#endregion

		#region PrintingUserDefinedShapeSizesDialog

		/// <summary>
		/// String setting for the user-defined shape sizes dialog, with string.Empty as its
		/// default.
		/// </summary>
		public string GetPrintingUserDefinedShapeSizesDialog()
		{
			return GetValue(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, false, string.Empty);
		}

		public void SetPrintingUserDefinedShapeSizesDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, value, false);
		}

		public void ResetToDefaultPrintingUserDefinedShapeSizesDialog()
		{
			// Writes string.Empty through SetValue, like any other write.
			SetValue(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingUserDefinedShapeSizesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Seed-then-register order, matching every region in this file.
			if(!ExistsValue(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, false))
			{
				ResetToDefaultPrintingUserDefinedShapeSizesDialog();
			}
			Register(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, callback);
		}

		public void UnregisterNotifyPrintingUserDefinedShapeSizesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingUserDefinedShapeSizesDialog callback.
			Unregister(InterProcessDataKey.PrintingUserDefinedShapeSizesDialog, callback);
		}

		#endregion

		#region PrintingUserDefinedTablesDialog

		/// <summary>
		/// String setting for the user-defined tables dialog; string.Empty is shared with the
		/// reset.
		/// </summary>
		public string GetPrintingUserDefinedTablesDialog()
		{
			return GetValue(InterProcessDataKey.PrintingUserDefinedTablesDialog, false, string.Empty);
		}

		public void SetPrintingUserDefinedTablesDialog(string value)
		{
			SetValue(InterProcessDataKey.PrintingUserDefinedTablesDialog, value, false);
		}

		public void ResetToDefaultPrintingUserDefinedTablesDialog()
		{
			// Reset value, string.Empty, equal to the getter's third argument.
			SetValue(InterProcessDataKey.PrintingUserDefinedTablesDialog, string.Empty, false);
		}

		public void RegisterNotifyPrintingUserDefinedTablesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Seeds a missing entry before registering the callback.
			if(!ExistsValue(InterProcessDataKey.PrintingUserDefinedTablesDialog, false))
			{
				ResetToDefaultPrintingUserDefinedTablesDialog();
			}
			Register(InterProcessDataKey.PrintingUserDefinedTablesDialog, callback);
		}

		public void UnregisterNotifyPrintingUserDefinedTablesDialog(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingUserDefinedTablesDialog callback.
			Unregister(InterProcessDataKey.PrintingUserDefinedTablesDialog, callback);
		}

		#endregion

		#region PrintingYarnTable

		/// <summary>
		/// Boolean flag for the yarn table, read with false as both the shared flag and the value
		/// matching the reset.
		/// </summary>
		public bool GetPrintingYarnTable()
		{
			return GetValue(InterProcessDataKey.PrintingYarnTable, false, false);
		}

		public void SetPrintingYarnTable(bool value)
		{
			SetValue(InterProcessDataKey.PrintingYarnTable, value, false);
		}

		public void ResetToDefaultPrintingYarnTable()
		{
			// The middle false is the stored value; the last is the shared flag.
			SetValue(InterProcessDataKey.PrintingYarnTable, false, false);
		}

		public void RegisterNotifyPrintingYarnTable(System.Action<InterProcessDataKey> callback)
		{
			// A missing flag is seeded to false, then the callback is attached.
			if(!ExistsValue(InterProcessDataKey.PrintingYarnTable, false))
			{
				ResetToDefaultPrintingYarnTable();
			}
			Register(InterProcessDataKey.PrintingYarnTable, callback);
		}

		public void UnregisterNotifyPrintingYarnTable(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the PrintingYarnTable callback.
			Unregister(InterProcessDataKey.PrintingYarnTable, callback);
		}

		#endregion

		#region RecentFileListV3

		/// <summary>
		/// Recent-file list stored as an XElement tree. The cast gives the null literal the
		/// XElement type, since a bare null carries no type for the call to take its value type
		/// from. Callers must handle a null result, which is the reset value.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentFileListV3()
		{
			return GetValue(InterProcessDataKey.RecentFileListV3, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentFileListV3(System.Xml.Linq.XElement value)
		{
			// Hands the given element to SetValue as is; this method makes no copy, so changes a
			// caller makes to the same element afterwards are not routed through SetValue.
			SetValue(InterProcessDataKey.RecentFileListV3, value, false);
		}

		public void ResetToDefaultRecentFileListV3()
		{
			// Reset writes a typed null, not an empty element, so readers see null after a reset.
			SetValue(InterProcessDataKey.RecentFileListV3, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentFileListV3(System.Action<InterProcessDataKey> callback)
		{
			// When the list is absent, null is written first, so registering leaves an entry whose
			// value is null.
			if(!ExistsValue(InterProcessDataKey.RecentFileListV3, false))
			{
				ResetToDefaultRecentFileListV3();
			}
			Register(InterProcessDataKey.RecentFileListV3, callback);
		}

		public void UnregisterNotifyRecentFileListV3(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentFileListV3 callback.
			Unregister(InterProcessDataKey.RecentFileListV3, callback);
		}

		#endregion

		#region RecentFileListDxfImportV2

		/// <summary>
		/// XElement list read with a typed null as the third argument, matching the reset; the
		/// result may be null.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentFileListDxfImportV2()
		{
			return GetValue(InterProcessDataKey.RecentFileListDxfImportV2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentFileListDxfImportV2(System.Xml.Linq.XElement value)
		{
			// Stores the element reference under RecentFileListDxfImportV2 without copying it
			// here.
			SetValue(InterProcessDataKey.RecentFileListDxfImportV2, value, false);
		}

		public void ResetToDefaultRecentFileListDxfImportV2()
		{
			// The cast is needed for the same reason as in the getter: a bare null would leave the
			// value type undetermined.
			SetValue(InterProcessDataKey.RecentFileListDxfImportV2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentFileListDxfImportV2(System.Action<InterProcessDataKey> callback)
		{
			// Seeds a missing list with null before registering.
			if(!ExistsValue(InterProcessDataKey.RecentFileListDxfImportV2, false))
			{
				ResetToDefaultRecentFileListDxfImportV2();
			}
			Register(InterProcessDataKey.RecentFileListDxfImportV2, callback);
		}

		public void UnregisterNotifyRecentFileListDxfImportV2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentFileListDxfImportV2 callback.
			Unregister(InterProcessDataKey.RecentFileListDxfImportV2, callback);
		}

		#endregion

		#region RecentFileListTechV2

		/// <summary>
		/// XElement list read with a typed null as the third argument, matching the reset; callers
		/// must expect null.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentFileListTechV2()
		{
			return GetValue(InterProcessDataKey.RecentFileListTechV2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentFileListTechV2(System.Xml.Linq.XElement value)
		{
			SetValue(InterProcessDataKey.RecentFileListTechV2, value, false);
		}

		public void ResetToDefaultRecentFileListTechV2()
		{
			// Reset stores null, not an empty XElement.
			SetValue(InterProcessDataKey.RecentFileListTechV2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentFileListTechV2(System.Action<InterProcessDataKey> callback)
		{
			// A missing list is seeded with null, then the callback is attached.
			if(!ExistsValue(InterProcessDataKey.RecentFileListTechV2, false))
			{
				ResetToDefaultRecentFileListTechV2();
			}
			Register(InterProcessDataKey.RecentFileListTechV2, callback);
		}

		public void UnregisterNotifyRecentFileListTechV2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentFileListTechV2 callback.
			Unregister(InterProcessDataKey.RecentFileListTechV2, callback);
		}

		#endregion

		#region RecentFileListDesignV2

		/// <summary>
		/// XElement list read with a typed null, the same value its reset writes.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentFileListDesignV2()
		{
			return GetValue(InterProcessDataKey.RecentFileListDesignV2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentFileListDesignV2(System.Xml.Linq.XElement value)
		{
			// The element is passed to SetValue as given, with no validation of its structure
			// here.
			SetValue(InterProcessDataKey.RecentFileListDesignV2, value, false);
		}

		public void ResetToDefaultRecentFileListDesignV2()
		{
			SetValue(InterProcessDataKey.RecentFileListDesignV2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentFileListDesignV2(System.Action<InterProcessDataKey> callback)
		{
			// Seeds null for a missing entry before Register.
			if(!ExistsValue(InterProcessDataKey.RecentFileListDesignV2, false))
			{
				ResetToDefaultRecentFileListDesignV2();
			}
			Register(InterProcessDataKey.RecentFileListDesignV2, callback);
		}

		public void UnregisterNotifyRecentFileListDesignV2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentFileListDesignV2 callback.
			Unregister(InterProcessDataKey.RecentFileListDesignV2, callback);
		}

		#endregion

		#region RecentLocationList2V2

		/// <summary>
		/// Recent-location list stored as an XElement tree; the typed null third argument matches
		/// the reset, so a null result is possible.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentLocationList2V2()
		{
			return GetValue(InterProcessDataKey.RecentLocationList2V2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentLocationList2V2(System.Xml.Linq.XElement value)
		{
			SetValue(InterProcessDataKey.RecentLocationList2V2, value, false);
		}

		public void ResetToDefaultRecentLocationList2V2()
		{
			// Reset writes a typed null under RecentLocationList2V2.
			SetValue(InterProcessDataKey.RecentLocationList2V2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentLocationList2V2(System.Action<InterProcessDataKey> callback)
		{
			// Creates the entry with null if it is missing, then registers.
			if(!ExistsValue(InterProcessDataKey.RecentLocationList2V2, false))
			{
				ResetToDefaultRecentLocationList2V2();
			}
			Register(InterProcessDataKey.RecentLocationList2V2, callback);
		}

		public void UnregisterNotifyRecentLocationList2V2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentLocationList2V2 callback.
			Unregister(InterProcessDataKey.RecentLocationList2V2, callback);
		}

		#endregion

		#region RecentLocationListTechV2

		/// <summary>
		/// XElement list read with a typed null as the third argument, equal to its reset value.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentLocationListTechV2()
		{
			return GetValue(InterProcessDataKey.RecentLocationListTechV2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentLocationListTechV2(System.Xml.Linq.XElement value)
		{
			SetValue(InterProcessDataKey.RecentLocationListTechV2, value, false);
		}

		public void ResetToDefaultRecentLocationListTechV2()
		{
			// Reset writes null, matching the getter's third argument.
			SetValue(InterProcessDataKey.RecentLocationListTechV2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentLocationListTechV2(System.Action<InterProcessDataKey> callback)
		{
			// Seeds a missing entry with null before attaching the callback.
			if(!ExistsValue(InterProcessDataKey.RecentLocationListTechV2, false))
			{
				ResetToDefaultRecentLocationListTechV2();
			}
			Register(InterProcessDataKey.RecentLocationListTechV2, callback);
		}

		public void UnregisterNotifyRecentLocationListTechV2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentLocationListTechV2 callback.
			Unregister(InterProcessDataKey.RecentLocationListTechV2, callback);
		}

		#endregion

		#region RecentLocationListDesignV2

		/// <summary>
		/// XElement list read with a typed null as the third argument; callers must expect a null
		/// result.
		/// </summary>
		public System.Xml.Linq.XElement GetRecentLocationListDesignV2()
		{
			return GetValue(InterProcessDataKey.RecentLocationListDesignV2, false, (System.Xml.Linq.XElement)null);
		}

		public void SetRecentLocationListDesignV2(System.Xml.Linq.XElement value)
		{
			// Stores the element reference under RecentLocationListDesignV2, passing it on
			// unchanged.
			SetValue(InterProcessDataKey.RecentLocationListDesignV2, value, false);
		}

		public void ResetToDefaultRecentLocationListDesignV2()
		{
			// Reset writes a typed null, the same value the getter passes.
			SetValue(InterProcessDataKey.RecentLocationListDesignV2, (System.Xml.Linq.XElement)null, false);
		}

		public void RegisterNotifyRecentLocationListDesignV2(System.Action<InterProcessDataKey> callback)
		{
			// Seeds null for a missing list, then Register attaches the callback, the same order
			// as every other region.
			if(!ExistsValue(InterProcessDataKey.RecentLocationListDesignV2, false))
			{
				ResetToDefaultRecentLocationListDesignV2();
			}
			Register(InterProcessDataKey.RecentLocationListDesignV2, callback);
		}

		public void UnregisterNotifyRecentLocationListDesignV2(System.Action<InterProcessDataKey> callback)
		{
			// Detaches the RecentLocationListDesignV2 callback; the stored list is left unchanged.
			Unregister(InterProcessDataKey.RecentLocationListDesignV2, callback);
		}

		#endregion
	}
}
