/*
 * Exposes named entries kept in a shared key-value store, each keyed by an InterProcessDataKey
 * value and reached through a group of methods that read it, write it, restore its default, and
 * add or remove a change callback. Every method hands off to the class's GetValue, SetValue,
 * ExistsValue, Register and Unregister helpers, and every read, write and existence check passes
 * false as its flag argument. Each getter's fallback argument matches what its reset method
 * writes: string.Empty for text entries, null for XElement entries, 0 for the integer, and true or
 * false for the booleans. Register methods first seed a key that ExistsValue does not report by
 * calling the matching reset, then attach the callback, so a key missing from the store gets its
 * default written before anyone subscribes to it.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Linq;

namespace Phx.Components.Data
{
	public partial class InterprocessData : IInterProcessData
	{
		#region Methods

		/// <summary>
		/// Reads the RegradingSizeDialogPosition text; string.Empty is the fallback argument handed
		/// to GetValue and also the value the reset below writes, so an empty string is what
		/// callers must expect when no position has been saved.
		/// </summary>
		public string GetRegradingSizeDialogPosition()
		{
			return GetValue(InterProcessDataKey.RegradingSizeDialogPosition, false, string.Empty);
		}

		/// <summary>
		/// Writes the caller's string unchanged; no parsing or validation happens here, so the
		/// format of the position text is decided entirely by whoever calls this and whoever reads
		/// it back.
		/// </summary>
		public void SetRegradingSizeDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.RegradingSizeDialogPosition, value, false);
		}

		/// <summary>
		/// Restores the default by writing string.Empty through SetValue rather than removing the
		/// key; the Register method below calls this to seed the key when it is absent.
		/// </summary>
		public void ResetToDefaultRegradingSizeDialogPosition()
		{
			SetValue(InterProcessDataKey.RegradingSizeDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Order matters: the existence check and the seeding write both run before Register, so
		/// the callback passed in is not yet attached when the default is written. If the key is
		/// already reported, its stored value is left untouched and only Register runs.
		/// </summary>
		public void RegisterNotifyRegradingSizeDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.RegradingSizeDialogPosition, false))
			{
				ResetToDefaultRegradingSizeDialogPosition();
			}
			Register(InterProcessDataKey.RegradingSizeDialogPosition, callback);
		}

		/// <summary>
		/// Uses the same key as the register method above but does no existence check or seeding;
		/// this method itself makes no SetValue call.
		/// </summary>
		public void UnregisterNotifyRegradingSizeDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.RegradingSizeDialogPosition, callback);
		}

		/// <summary>
		/// Same text handling as the regrading entry, for the
		/// ReplacePickupAfterPressOffDialogPosition key, with string.Empty as both fallback and
		/// reset value.
		/// </summary>
		public string GetReplacePickupAfterPressOffDialogPosition()
		{
			return GetValue(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, false, string.Empty);
		}

		public void SetReplacePickupAfterPressOffDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, value, false);
		}

		/// <summary>
		/// Writes string.Empty, the same value as the getter's fallback, so resetting and the
		/// fallback agree for this key.
		/// </summary>
		public void ResetToDefaultReplacePickupAfterPressOffDialogPosition()
		{
			SetValue(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// On a fresh store the first subscriber triggers one SetValue call through the reset; once
		/// ExistsValue reports the key, later subscribers skip the write and only Register runs.
		/// </summary>
		public void RegisterNotifyReplacePickupAfterPressOffDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, false))
			{
				ResetToDefaultReplacePickupAfterPressOffDialogPosition();
			}
			Register(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, callback);
		}

		public void UnregisterNotifyReplacePickupAfterPressOffDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ReplacePickupAfterPressOffDialogPosition, callback);
		}

		/// <summary>
		/// Reads the ReplaceSinglePatternStartDialogPosition text with string.Empty as the fallback
		/// argument.
		/// </summary>
		public string GetReplaceSinglePatternStartDialogPosition()
		{
			return GetValue(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, false, string.Empty);
		}

		public void SetReplaceSinglePatternStartDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, value, false);
		}

		public void ResetToDefaultReplaceSinglePatternStartDialogPosition()
		{
			SetValue(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// The seeding step writes string.Empty only when the key is not reported, so registering
		/// never overwrites a position that another caller has already stored.
		/// </summary>
		public void RegisterNotifyReplaceSinglePatternStartDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, false))
			{
				ResetToDefaultReplaceSinglePatternStartDialogPosition();
			}
			Register(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, callback);
		}

		public void UnregisterNotifyReplaceSinglePatternStartDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ReplaceSinglePatternStartDialogPosition, callback);
		}

		/// <summary>
		/// Reads the SearchAndReplaceDialogPosition text; the fallback is string.Empty, never null,
		/// so callers can test for an empty string without a null check.
		/// </summary>
		public string GetSearchAndReplaceDialogPosition()
		{
			return GetValue(InterProcessDataKey.SearchAndReplaceDialogPosition, false, string.Empty);
		}

		public void SetSearchAndReplaceDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.SearchAndReplaceDialogPosition, value, false);
		}

		public void ResetToDefaultSearchAndReplaceDialogPosition()
		{
			SetValue(InterProcessDataKey.SearchAndReplaceDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Seeds the key with string.Empty through the reset method if it is not reported, then
		/// attaches the callback; the seeding happens before Register, so this callback is not yet
		/// attached when that write happens.
		/// </summary>
		public void RegisterNotifySearchAndReplaceDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SearchAndReplaceDialogPosition, false))
			{
				ResetToDefaultSearchAndReplaceDialogPosition();
			}
			Register(InterProcessDataKey.SearchAndReplaceDialogPosition, callback);
		}

		public void UnregisterNotifySearchAndReplaceDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SearchAndReplaceDialogPosition, callback);
		}

		/// <summary>
		/// The key name has no Position suffix, yet the entry is handled like its neighbours: a
		/// string with string.Empty as both fallback and reset value.
		/// </summary>
		public string GetSelectionDeleteDialog()
		{
			return GetValue(InterProcessDataKey.SelectionDeleteDialog, false, string.Empty);
		}

		/// <summary>
		/// Stores the given text under SelectionDeleteDialog as is; nothing here checks or trims
		/// it.
		/// </summary>
		public void SetSelectionDeleteDialog(string value)
		{
			SetValue(InterProcessDataKey.SelectionDeleteDialog, value, false);
		}

		public void ResetToDefaultSelectionDeleteDialog()
		{
			SetValue(InterProcessDataKey.SelectionDeleteDialog, string.Empty, false);
		}

		/// <summary>
		/// Same seed-then-register order as the other entries; the reset call is the only write
		/// this method can cause.
		/// </summary>
		public void RegisterNotifySelectionDeleteDialog(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SelectionDeleteDialog, false))
			{
				ResetToDefaultSelectionDeleteDialog();
			}
			Register(InterProcessDataKey.SelectionDeleteDialog, callback);
		}

		public void UnregisterNotifySelectionDeleteDialog(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SelectionDeleteDialog, callback);
		}

		/// <summary>
		/// Reads SelectionInsertDialog as a string, with string.Empty as the fallback argument,
		/// matching the delete and border entries beside it.
		/// </summary>
		public string GetSelectionInsertDialog()
		{
			return GetValue(InterProcessDataKey.SelectionInsertDialog, false, string.Empty);
		}

		public void SetSelectionInsertDialog(string value)
		{
			SetValue(InterProcessDataKey.SelectionInsertDialog, value, false);
		}

		public void ResetToDefaultSelectionInsertDialog()
		{
			SetValue(InterProcessDataKey.SelectionInsertDialog, string.Empty, false);
		}

		/// <summary>
		/// When SelectionInsertDialog is not reported, string.Empty is written first, then the
		/// callback is registered on that key.
		/// </summary>
		public void RegisterNotifySelectionInsertDialog(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SelectionInsertDialog, false))
			{
				ResetToDefaultSelectionInsertDialog();
			}
			Register(InterProcessDataKey.SelectionInsertDialog, callback);
		}

		public void UnregisterNotifySelectionInsertDialog(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SelectionInsertDialog, callback);
		}

		/// <summary>
		/// Reads SelectionBorderDialog; fallback and reset value are both string.Empty.
		/// </summary>
		public string GetSelectionBorderDialog()
		{
			return GetValue(InterProcessDataKey.SelectionBorderDialog, false, string.Empty);
		}

		public void SetSelectionBorderDialog(string value)
		{
			SetValue(InterProcessDataKey.SelectionBorderDialog, value, false);
		}

		public void ResetToDefaultSelectionBorderDialog()
		{
			SetValue(InterProcessDataKey.SelectionBorderDialog, string.Empty, false);
		}

		/// <summary>
		/// Existing stored text is preserved: the reset runs only inside the not-exists branch.
		/// </summary>
		public void RegisterNotifySelectionBorderDialog(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SelectionBorderDialog, false))
			{
				ResetToDefaultSelectionBorderDialog();
			}
			Register(InterProcessDataKey.SelectionBorderDialog, callback);
		}

		public void UnregisterNotifySelectionBorderDialog(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SelectionBorderDialog, callback);
		}

		/// <summary>
		/// Reads Check1x1ToAllNeedlesDialog as a string with string.Empty as the fallback, the same
		/// handling as the selection dialog entries above.
		/// </summary>
		public string GetCheck1x1ToAllNeedlesDialog()
		{
			return GetValue(InterProcessDataKey.Check1x1ToAllNeedlesDialog, false, string.Empty);
		}

		public void SetCheck1x1ToAllNeedlesDialog(string value)
		{
			SetValue(InterProcessDataKey.Check1x1ToAllNeedlesDialog, value, false);
		}

		public void ResetToDefaultCheck1x1ToAllNeedlesDialog()
		{
			SetValue(InterProcessDataKey.Check1x1ToAllNeedlesDialog, string.Empty, false);
		}

		/// <summary>
		/// Seeds Check1x1ToAllNeedlesDialog with string.Empty if it is not reported, then registers
		/// the callback.
		/// </summary>
		public void RegisterNotifyCheck1x1ToAllNeedlesDialog(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.Check1x1ToAllNeedlesDialog, false))
			{
				ResetToDefaultCheck1x1ToAllNeedlesDialog();
			}
			Register(InterProcessDataKey.Check1x1ToAllNeedlesDialog, callback);
		}

		public void UnregisterNotifyCheck1x1ToAllNeedlesDialog(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.Check1x1ToAllNeedlesDialog, callback);
		}

		/// <summary>
		/// Reads the SetupSelectionDialogPosition text; string.Empty is passed as the fallback
		/// argument.
		/// </summary>
		public string GetSetupSelectionDialogPosition()
		{
			return GetValue(InterProcessDataKey.SetupSelectionDialogPosition, false, string.Empty);
		}

		public void SetSetupSelectionDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.SetupSelectionDialogPosition, value, false);
		}

		public void ResetToDefaultSetupSelectionDialogPosition()
		{
			SetValue(InterProcessDataKey.SetupSelectionDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// As with every register method in this class, seeding uses the entry's own reset method,
		/// so changing the default in the reset also changes what a first subscriber sees written.
		/// </summary>
		public void RegisterNotifySetupSelectionDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SetupSelectionDialogPosition, false))
			{
				ResetToDefaultSetupSelectionDialogPosition();
			}
			Register(InterProcessDataKey.SetupSelectionDialogPosition, callback);
		}

		public void UnregisterNotifySetupSelectionDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SetupSelectionDialogPosition, callback);
		}

		/// <summary>
		/// Reads ShapeDataPropertiesDialogPosition with string.Empty as the fallback argument.
		/// </summary>
		public string GetShapeDataPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.ShapeDataPropertiesDialogPosition, false, string.Empty);
		}

		public void SetShapeDataPropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ShapeDataPropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultShapeDataPropertiesDialogPosition()
		{
			SetValue(InterProcessDataKey.ShapeDataPropertiesDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Writes the empty default only for a key ExistsValue does not report, then registers the
		/// callback.
		/// </summary>
		public void RegisterNotifyShapeDataPropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeDataPropertiesDialogPosition, false))
			{
				ResetToDefaultShapeDataPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.ShapeDataPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifyShapeDataPropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeDataPropertiesDialogPosition, callback);
		}

		/// <summary>
		/// Reads ShapeGradingDescriptionDialogPosition; fallback and reset value are both
		/// string.Empty.
		/// </summary>
		public string GetShapeGradingDescriptionDialogPosition()
		{
			return GetValue(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, false, string.Empty);
		}

		public void SetShapeGradingDescriptionDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, value, false);
		}

		public void ResetToDefaultShapeGradingDescriptionDialogPosition()
		{
			SetValue(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Seeding runs before Register, so the callback being added is not yet in place when the
		/// default is written for a missing key.
		/// </summary>
		public void RegisterNotifyShapeGradingDescriptionDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, false))
			{
				ResetToDefaultShapeGradingDescriptionDialogPosition();
			}
			Register(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, callback);
		}

		public void UnregisterNotifyShapeGradingDescriptionDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeGradingDescriptionDialogPosition, callback);
		}

		/// <summary>
		/// XElement entry: the fallback is null cast to XElement, which gives the literal a type so
		/// the call resolves with XElement as the value type. Callers get an XElement that may be
		/// null and must check it before calling members such as Element or Attribute.
		/// </summary>
		public XElement GetShapeLineConfigurationDataV2()
		{
			return GetValue(InterProcessDataKey.ShapeLineConfigurationDataV2, false, (XElement)null);
		}

		/// <summary>
		/// Passing null here makes exactly the same SetValue call as the reset below, so setting
		/// null and resetting are equivalent for this key.
		/// </summary>
		public void SetShapeLineConfigurationDataV2(XElement value)
		{
			SetValue(InterProcessDataKey.ShapeLineConfigurationDataV2, value, false);
		}

		/// <summary>
		/// The cast is needed here too, because a bare null literal has no type for SetValue to
		/// resolve against.
		/// </summary>
		public void ResetToDefaultShapeLineConfigurationDataV2()
		{
			SetValue(InterProcessDataKey.ShapeLineConfigurationDataV2, (XElement)null, false);
		}

		/// <summary>
		/// For a key that is not reported, this writes null through the reset before registering,
		/// so the first stored value of ShapeLineConfigurationDataV2 can be null.
		/// </summary>
		public void RegisterNotifyShapeLineConfigurationDataV2(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeLineConfigurationDataV2, false))
			{
				ResetToDefaultShapeLineConfigurationDataV2();
			}
			Register(InterProcessDataKey.ShapeLineConfigurationDataV2, callback);
		}

		public void UnregisterNotifyShapeLineConfigurationDataV2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeLineConfigurationDataV2, callback);
		}

		/// <summary>
		/// Comb-clamp settings are kept as a single string with string.Empty as the fallback; any
		/// structure inside the string is left to callers, since nothing here parses it.
		/// </summary>
		public string GetShapeToPatternCombClampSettings()
		{
			return GetValue(InterProcessDataKey.ShapeToPatternCombClampSettings, false, string.Empty);
		}

		public void SetShapeToPatternCombClampSettings(string value)
		{
			SetValue(InterProcessDataKey.ShapeToPatternCombClampSettings, value, false);
		}

		public void ResetToDefaultShapeToPatternCombClampSettings()
		{
			SetValue(InterProcessDataKey.ShapeToPatternCombClampSettings, string.Empty, false);
		}

		/// <summary>
		/// Seeds ShapeToPatternCombClampSettings with string.Empty only when it is not reported,
		/// then attaches the callback.
		/// </summary>
		public void RegisterNotifyShapeToPatternCombClampSettings(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeToPatternCombClampSettings, false))
			{
				ResetToDefaultShapeToPatternCombClampSettings();
			}
			Register(InterProcessDataKey.ShapeToPatternCombClampSettings, callback);
		}

		public void UnregisterNotifyShapeToPatternCombClampSettings(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeToPatternCombClampSettings, callback);
		}

		/// <summary>
		/// Parallel to the ShapeToPatternCombClampSettings entry but under its own key, so the two
		/// settings strings are stored and notified separately.
		/// </summary>
		public string GetKwShapeToKwPatternCombClampSettings()
		{
			return GetValue(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, false, string.Empty);
		}

		public void SetKwShapeToKwPatternCombClampSettings(string value)
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, value, false);
		}

		public void ResetToDefaultKwShapeToKwPatternCombClampSettings()
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, string.Empty, false);
		}

		/// <summary>
		/// Registration on this key is independent of the ShapeToPatternCombClampSettings key; a
		/// callback registered here is attached only to KwShapeToKwPatternCombClampSettings.
		/// </summary>
		public void RegisterNotifyKwShapeToKwPatternCombClampSettings(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, false))
			{
				ResetToDefaultKwShapeToKwPatternCombClampSettings();
			}
			Register(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, callback);
		}

		public void UnregisterNotifyKwShapeToKwPatternCombClampSettings(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.KwShapeToKwPatternCombClampSettings, callback);
		}

		/// <summary>
		/// Reads ShapeToPatternDialogPosition with string.Empty as the fallback argument.
		/// </summary>
		public string GetShapeToPatternDialogPosition()
		{
			return GetValue(InterProcessDataKey.ShapeToPatternDialogPosition, false, string.Empty);
		}

		public void SetShapeToPatternDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.ShapeToPatternDialogPosition, value, false);
		}

		public void ResetToDefaultShapeToPatternDialogPosition()
		{
			SetValue(InterProcessDataKey.ShapeToPatternDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Same guard-then-register order: the reset writes string.Empty only for a key ExistsValue
		/// does not report.
		/// </summary>
		public void RegisterNotifyShapeToPatternDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeToPatternDialogPosition, false))
			{
				ResetToDefaultShapeToPatternDialogPosition();
			}
			Register(InterProcessDataKey.ShapeToPatternDialogPosition, callback);
		}

		public void UnregisterNotifyShapeToPatternDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeToPatternDialogPosition, callback);
		}

		/// <summary>
		/// Reads KwShapeToKwPatternDialogPosition, stored under a separate key from
		/// ShapeToPatternDialogPosition, with string.Empty as the fallback.
		/// </summary>
		public string GetKwShapeToKwPatternDialogPosition()
		{
			return GetValue(InterProcessDataKey.KwShapeToKwPatternDialogPosition, false, string.Empty);
		}

		public void SetKwShapeToKwPatternDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternDialogPosition, value, false);
		}

		public void ResetToDefaultKwShapeToKwPatternDialogPosition()
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyKwShapeToKwPatternDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.KwShapeToKwPatternDialogPosition, false))
			{
				ResetToDefaultKwShapeToKwPatternDialogPosition();
			}
			Register(InterProcessDataKey.KwShapeToKwPatternDialogPosition, callback);
		}

		public void UnregisterNotifyKwShapeToKwPatternDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.KwShapeToKwPatternDialogPosition, callback);
		}

		/// <summary>
		/// XElement entry with a null fallback, like ShapeLineConfigurationDataV2; callers must
		/// handle a null result.
		/// </summary>
		public XElement GetShapeToPatternV2LastMachine()
		{
			return GetValue(InterProcessDataKey.ShapeToPatternV2LastMachine, false, (XElement)null);
		}

		public void SetShapeToPatternV2LastMachine(XElement value)
		{
			SetValue(InterProcessDataKey.ShapeToPatternV2LastMachine, value, false);
		}

		/// <summary>
		/// Writes a typed null, identical to calling SetShapeToPatternV2LastMachine(null).
		/// </summary>
		public void ResetToDefaultShapeToPatternV2LastMachine()
		{
			SetValue(InterProcessDataKey.ShapeToPatternV2LastMachine, (XElement)null, false);
		}

		/// <summary>
		/// When the key is not reported, seeding stores null, so a first subscriber on a fresh
		/// store sees the key created with a null XElement.
		/// </summary>
		public void RegisterNotifyShapeToPatternV2LastMachine(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShapeToPatternV2LastMachine, false))
			{
				ResetToDefaultShapeToPatternV2LastMachine();
			}
			Register(InterProcessDataKey.ShapeToPatternV2LastMachine, callback);
		}

		public void UnregisterNotifyShapeToPatternV2LastMachine(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShapeToPatternV2LastMachine, callback);
		}

		/// <summary>
		/// Separate XElement key from ShapeToPatternV2LastMachine; fallback is a typed null.
		/// </summary>
		public XElement GetKwShapeToKwPatternLastMachine()
		{
			return GetValue(InterProcessDataKey.KwShapeToKwPatternLastMachine, false, (XElement)null);
		}

		public void SetKwShapeToKwPatternLastMachine(XElement value)
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternLastMachine, value, false);
		}

		public void ResetToDefaultKwShapeToKwPatternLastMachine()
		{
			SetValue(InterProcessDataKey.KwShapeToKwPatternLastMachine, (XElement)null, false);
		}

		/// <summary>
		/// Seeds KwShapeToKwPatternLastMachine with null before registering, only if ExistsValue
		/// does not report it.
		/// </summary>
		public void RegisterNotifyKwShapeToKwPatternLastMachine(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.KwShapeToKwPatternLastMachine, false))
			{
				ResetToDefaultKwShapeToKwPatternLastMachine();
			}
			Register(InterProcessDataKey.KwShapeToKwPatternLastMachine, callback);
		}

		public void UnregisterNotifyKwShapeToKwPatternLastMachine(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.KwShapeToKwPatternLastMachine, callback);
		}

		/// <summary>
		/// Boolean entry whose fallback is true, not false; the reset below also writes true, so
		/// getter fallback and reset agree.
		/// </summary>
		public bool GetShowSubLinesKnittingRangeType()
		{
			return GetValue(InterProcessDataKey.ShowSubLinesKnittingRangeType, false, true);
		}

		public void SetShowSubLinesKnittingRangeType(bool value)
		{
			SetValue(InterProcessDataKey.ShowSubLinesKnittingRangeType, value, false);
		}

		public void ResetToDefaultShowSubLinesKnittingRangeType()
		{
			// Writes true; note the last argument is the shared flag, false in every call here,
			// not the stored value.
			SetValue(InterProcessDataKey.ShowSubLinesKnittingRangeType, true, false);
		}

		/// <summary>
		/// Seeding writes true, so a key created by this method matches the getter's fallback of
		/// true.
		/// </summary>
		public void RegisterNotifyShowSubLinesKnittingRangeType(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShowSubLinesKnittingRangeType, false))
			{
				ResetToDefaultShowSubLinesKnittingRangeType();
			}
			Register(InterProcessDataKey.ShowSubLinesKnittingRangeType, callback);
		}

		public void UnregisterNotifyShowSubLinesKnittingRangeType(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShowSubLinesKnittingRangeType, callback);
		}

		/// <summary>
		/// Same default of true as ShowSubLinesKnittingRangeType, but stored and notified under its
		/// own key.
		/// </summary>
		public bool GetShowSubLinesMeasurement()
		{
			return GetValue(InterProcessDataKey.ShowSubLinesMeasurement, false, true);
		}

		public void SetShowSubLinesMeasurement(bool value)
		{
			SetValue(InterProcessDataKey.ShowSubLinesMeasurement, value, false);
		}

		public void ResetToDefaultShowSubLinesMeasurement()
		{
			SetValue(InterProcessDataKey.ShowSubLinesMeasurement, true, false);
		}

		/// <summary>
		/// Seeds ShowSubLinesMeasurement with true when it is not reported, then attaches the
		/// callback.
		/// </summary>
		public void RegisterNotifyShowSubLinesMeasurement(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ShowSubLinesMeasurement, false))
			{
				ResetToDefaultShowSubLinesMeasurement();
			}
			Register(InterProcessDataKey.ShowSubLinesMeasurement, callback);
		}

		public void UnregisterNotifyShowSubLinesMeasurement(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShowSubLinesMeasurement, callback);
		}

		/// <summary>
		/// Reads SinglePatternPropertiesDialogPosition; string.Empty is the fallback argument.
		/// </summary>
		public string GetSinglePatternPropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.SinglePatternPropertiesDialogPosition, false, string.Empty);
		}

		public void SetSinglePatternPropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.SinglePatternPropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultSinglePatternPropertiesDialogPosition()
		{
			SetValue(InterProcessDataKey.SinglePatternPropertiesDialogPosition, string.Empty, false);
		}

		/// <summary>
		/// Writes string.Empty first only for a key that is not reported, then registers the
		/// callback.
		/// </summary>
		public void RegisterNotifySinglePatternPropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SinglePatternPropertiesDialogPosition, false))
			{
				ResetToDefaultSinglePatternPropertiesDialogPosition();
			}
			Register(InterProcessDataKey.SinglePatternPropertiesDialogPosition, callback);
		}

		public void UnregisterNotifySinglePatternPropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SinglePatternPropertiesDialogPosition, callback);
		}

		/// <summary>
		/// Reads SingleShapePropertiesDialogPosition with string.Empty as the fallback.
		/// </summary>
		public string GetSingleShapePropertiesDialogPosition()
		{
			return GetValue(InterProcessDataKey.SingleShapePropertiesDialogPosition, false, string.Empty);
		}

		public void SetSingleShapePropertiesDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.SingleShapePropertiesDialogPosition, value, false);
		}

		public void ResetToDefaultSingleShapePropertiesDialogPosition()
		{
			SetValue(InterProcessDataKey.SingleShapePropertiesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifySingleShapePropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SingleShapePropertiesDialogPosition, false))
			{
				ResetToDefaultSingleShapePropertiesDialogPosition();
			}
			Register(InterProcessDataKey.SingleShapePropertiesDialogPosition, callback);
		}

		public void UnregisterNotifySingleShapePropertiesDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SingleShapePropertiesDialogPosition, callback);
		}

		/// <summary>
		/// Reads the SnsServerAdress text with string.Empty as the fallback; the key keeps this
		/// exact spelling, and nothing here checks the format of the stored string.
		/// </summary>
		public string GetSnsServerAdress()
		{
			return GetValue(InterProcessDataKey.SnsServerAdress, false, string.Empty);
		}

		/// <summary>
		/// Stores the given string unchanged; an empty string here is indistinguishable from the
		/// reset value.
		/// </summary>
		public void SetSnsServerAdress(string value)
		{
			SetValue(InterProcessDataKey.SnsServerAdress, value, false);
		}

		public void ResetToDefaultSnsServerAdress()
		{
			SetValue(InterProcessDataKey.SnsServerAdress, string.Empty, false);
		}

		public void RegisterNotifySnsServerAdress(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SnsServerAdress, false))
			{
				ResetToDefaultSnsServerAdress();
			}
			Register(InterProcessDataKey.SnsServerAdress, callback);
		}

		public void UnregisterNotifySnsServerAdress(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SnsServerAdress, callback);
		}

		/// <summary>
		/// Reads StartPageDialogPosition with string.Empty as the fallback argument.
		/// </summary>
		public string GetStartPageDialogPosition()
		{
			return GetValue(InterProcessDataKey.StartPageDialogPosition, false, string.Empty);
		}

		public void SetStartPageDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.StartPageDialogPosition, value, false);
		}

		public void ResetToDefaultStartPageDialogPosition()
		{
			SetValue(InterProcessDataKey.StartPageDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyStartPageDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.StartPageDialogPosition, false))
			{
				ResetToDefaultStartPageDialogPosition();
			}
			Register(InterProcessDataKey.StartPageDialogPosition, callback);
		}

		public void UnregisterNotifyStartPageDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.StartPageDialogPosition, callback);
		}

		/// <summary>
		/// Reads SelectedRowRangeMarksOfStart as a single string; string.Empty is both the fallback
		/// and the reset value, and any structure inside the text is left to callers.
		/// </summary>
		public string GetSelectedRowRangeMarksOfStart()
		{
			return GetValue(InterProcessDataKey.SelectedRowRangeMarksOfStart, false, string.Empty);
		}

		public void SetSelectedRowRangeMarksOfStart(string value)
		{
			SetValue(InterProcessDataKey.SelectedRowRangeMarksOfStart, value, false);
		}

		public void ResetToDefaultSelectedRowRangeMarksOfStart()
		{
			SetValue(InterProcessDataKey.SelectedRowRangeMarksOfStart, string.Empty, false);
		}

		/// <summary>
		/// Seeds SelectedRowRangeMarksOfStart with string.Empty if it is not reported, then
		/// registers the callback.
		/// </summary>
		public void RegisterNotifySelectedRowRangeMarksOfStart(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SelectedRowRangeMarksOfStart, false))
			{
				ResetToDefaultSelectedRowRangeMarksOfStart();
			}
			Register(InterProcessDataKey.SelectedRowRangeMarksOfStart, callback);
		}

		public void UnregisterNotifySelectedRowRangeMarksOfStart(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.SelectedRowRangeMarksOfStart, callback);
		}

		/// <summary>
		/// Reads StitchDensityDialogPosition with string.Empty as the fallback argument.
		/// </summary>
		public string GetStitchDensityDialogPosition()
		{
			return GetValue(InterProcessDataKey.StitchDensityDialogPosition, false, string.Empty);
		}

		public void SetStitchDensityDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.StitchDensityDialogPosition, value, false);
		}

		public void ResetToDefaultStitchDensityDialogPosition()
		{
			SetValue(InterProcessDataKey.StitchDensityDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyStitchDensityDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.StitchDensityDialogPosition, false))
			{
				ResetToDefaultStitchDensityDialogPosition();
			}
			Register(InterProcessDataKey.StitchDensityDialogPosition, callback);
		}

		public void UnregisterNotifyStitchDensityDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.StitchDensityDialogPosition, callback);
		}

		/// <summary>
		/// Integer entry whose fallback and reset value are both 0; the literal 0 makes the call
		/// resolve with int as the value type.
		/// </summary>
		public int GetTableMasurementGridSplitterRelationPosition()
		{
			return GetValue(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, false, 0);
		}

		/// <summary>
		/// No range check here: negative or very large values, such as -5 or int.MaxValue, are
		/// passed straight to SetValue.
		/// </summary>
		public void SetTableMasurementGridSplitterRelationPosition(int value)
		{
			SetValue(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, value, false);
		}

		public void ResetToDefaultTableMasurementGridSplitterRelationPosition()
		{
			SetValue(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, 0, false);
		}

		/// <summary>
		/// Seeds TableMasurementGridSplitterRelationPosition with 0 when it is not reported, so a
		/// first subscriber on a fresh store sees the key created as 0.
		/// </summary>
		public void RegisterNotifyTableMasurementGridSplitterRelationPosition(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, false))
			{
				ResetToDefaultTableMasurementGridSplitterRelationPosition();
			}
			Register(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, callback);
		}

		public void UnregisterNotifyTableMasurementGridSplitterRelationPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.TableMasurementGridSplitterRelationPosition, callback);
		}

		/// <summary>
		/// Unlike the ShowSubLines entries, which default to true, this table flag uses false as
		/// both fallback and reset value.
		/// </summary>
		public bool GetTableMasurementShowAllGroupValues()
		{
			return GetValue(InterProcessDataKey.TableMasurementShowAllGroupValues, false, false);
		}

		public void SetTableMasurementShowAllGroupValues(bool value)
		{
			SetValue(InterProcessDataKey.TableMasurementShowAllGroupValues, value, false);
		}

		public void ResetToDefaultTableMasurementShowAllGroupValues()
		{
			SetValue(InterProcessDataKey.TableMasurementShowAllGroupValues, false, false);
		}

		/// <summary>
		/// Writes false through the reset only for a key that is not reported, then registers the
		/// callback.
		/// </summary>
		public void RegisterNotifyTableMasurementShowAllGroupValues(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableMasurementShowAllGroupValues, false))
			{
				ResetToDefaultTableMasurementShowAllGroupValues();
			}
			Register(InterProcessDataKey.TableMasurementShowAllGroupValues, callback);
		}

		public void UnregisterNotifyTableMasurementShowAllGroupValues(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.TableMasurementShowAllGroupValues, callback);
		}

		/// <summary>
		/// Boolean with a false default; reads, writes and existence checks all pass the same false
		/// flag as the rest of this class.
		/// </summary>
		public bool GetTableMasurementShowCorrectionValues()
		{
			return GetValue(InterProcessDataKey.TableMasurementShowCorrectionValues, false, false);
		}

		public void SetTableMasurementShowCorrectionValues(bool value)
		{
			SetValue(InterProcessDataKey.TableMasurementShowCorrectionValues, value, false);
		}

		public void ResetToDefaultTableMasurementShowCorrectionValues()
		{
			SetValue(InterProcessDataKey.TableMasurementShowCorrectionValues, false, false);
		}

		/// <summary>
		/// Seeds TableMasurementShowCorrectionValues with false before attaching the callback, only
		/// if ExistsValue does not report it.
		/// </summary>
		public void RegisterNotifyTableMasurementShowCorrectionValues(Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableMasurementShowCorrectionValues, false))
			{
				ResetToDefaultTableMasurementShowCorrectionValues();
			}
			Register(InterProcessDataKey.TableMasurementShowCorrectionValues, callback);
		}

		public void UnregisterNotifyTableMasurementShowCorrectionValues(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.TableMasurementShowCorrectionValues, callback);
		}

		/// <summary>
		/// The key is spelled Measurement, whereas the three entries above use TableMasurement;
		/// each InterProcessDataKey member must be referenced with its exact spelling.
		/// </summary>
		public bool GetTableMeasurementShowDifferenceColumn()
		{
			return GetValue(InterProcessDataKey.TableMeasurementShowDifferenceColumn, false, false);
		}

		public void SetTableMeasurementShowDifferenceColumn(bool value)
		{
			SetValue(InterProcessDataKey.TableMeasurementShowDifferenceColumn, value, false);
		}

		/// <summary>
		/// Writes false, matching the getter's fallback, so resetting and the fallback agree for
		/// this key.
		/// </summary>
		public void ResetToDefaultTableMeasurementShowDifferenceColumn()
		{
			SetValue(InterProcessDataKey.TableMeasurementShowDifferenceColumn, false, false);
		}

		#endregion
	}
}
