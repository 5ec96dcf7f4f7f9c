/*
 * Exposes a fixed set of named settings, each addressed by an InterProcessDataKey member, through
 * small typed accessors that all delegate to the shared GetValue, SetValue, ExistsValue, Register
 * and Unregister members of this partial class. Most keys follow the same pattern: a getter that
 * passes a default as its last argument, a setter, a reset that writes that same default back, and
 * a pair of methods that add or remove an Action<InterProcessDataKey> callback for the key.
 * Registering a callback first asks ExistsValue whether the key holds anything and, if not, writes
 * the default through the reset method before the callback is added. This part keeps no state of
 * its own; every read and write goes through the keyed store reached by those shared members.
 * Values are strings, booleans or an XElement, and every call here passes false as the flag
 * argument.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using System.Windows;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Phx.Components.Data
{
	using System;

	#region Namespaces

	using Ensure = System.Diagnostics.Debug;

	#endregion

	/// <summary>
	/// Implements shared application data functionality.
	/// </summary>
	public partial class InterprocessData : IInterProcessData
	{
		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDirectoryForCreateYarnFromImage()
		{
			// Writes string.Empty for this key; the RegisterNotify method below relies on this to
			// seed the key when nothing is stored yet.
			SetValue(InterProcessDataKey.LastDirectoryForCreateYarnFromImage, string.Empty, false);
		}

		/// <summary>
		/// Seeds the key before watching it: when ExistsValue reports no value, the reset writes
		/// string.Empty, and only after that is the callback registered.
		/// </summary>
		public void RegisterNotifyLastDirectoryForCreateYarnFromImage(Action<InterProcessDataKey> callback)
		{
			// The reset runs only when ExistsValue returns false, so a value that is already
			// stored, whatever it is, is never overwritten by registering a callback.
			if (ExistsValue(InterProcessDataKey.LastDirectoryForCreateYarnFromImage, false) == false)
			{
				ResetToDefaultLastDirectoryForCreateYarnFromImage();
			}

			// Register is called after the seeding write, so that write happens before this
			// callback is registered for the key.
			Register(InterProcessDataKey.LastDirectoryForCreateYarnFromImage, callback);
		}

		/// <summary>
		/// Only removes the callback; the stored value is left as it is, so unregistering does not
		/// undo the seeding done by RegisterNotify.
		/// </summary>
		public void UnregisterNotifyLastDirectoryForCreateYarnFromImage(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDirectoryForCreateYarnFromImage, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDirectoryForImportYarn()
		{
			// Passes string.Empty as the last argument, the same value
			// ResetToDefaultLastDirectoryForImportYarn writes; keep the two in step when changing
			// this default.
			return GetValue(InterProcessDataKey.LastDirectoryForImportYarn, false, string.Empty);
		}

		public void SetLastDirectoryForImportYarn(string value)
		{
			// Stores the string as given; no null check or path check is made in this method
			// before handing it to SetValue.
			SetValue(InterProcessDataKey.LastDirectoryForImportYarn, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDirectoryForImportYarn()
		{
			// Writes the same string.Empty that the getter passes as its default, so after a reset
			// the getter and a fresh key agree.
			SetValue(InterProcessDataKey.LastDirectoryForImportYarn, string.Empty, false);
		}

		public void RegisterNotifyLastDirectoryForImportYarn(Action<InterProcessDataKey> callback)
		{
			// Missing key only: seeds string.Empty through the reset method, then falls through to
			// Register below.
			if (ExistsValue(InterProcessDataKey.LastDirectoryForImportYarn, false) == false)
			{
				ResetToDefaultLastDirectoryForImportYarn();
			}

			// The callback receives an InterProcessDataKey, so one handler can be shared across
			// several keys and tell them apart by this argument.
			Register(InterProcessDataKey.LastDirectoryForImportYarn, callback);
		}

		public void UnregisterNotifyLastDirectoryForImportYarn(Action<InterProcessDataKey> callback)
		{
			// Pairs with RegisterNotifyLastDirectoryForImportYarn; pass the callback that was
			// registered for this key.
			Unregister(InterProcessDataKey.LastDirectoryForImportYarn, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDirectoryForSearchAndReplaceListProcessing()
		{
			// Default here is string.Empty, matching the value written by
			// ResetToDefaultLastDirectoryForSearchAndReplaceListProcessing.
			return GetValue(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, false, string.Empty);
		}

		public void SetLastDirectoryForSearchAndReplaceListProcessing(string value)
		{
			// Same false flag as the getter and the reset use for this key; keeping the flag
			// identical across the accessors of one key keeps them working on the same stored
			// value.
			SetValue(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDirectoryForSearchAndReplaceListProcessing()
		{
			// Reset is a plain write of the default; it is not a removal, so ExistsValue will
			// still find the key afterwards.
			SetValue(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, string.Empty, false);
		}

		public void RegisterNotifyLastDirectoryForSearchAndReplaceListProcessing(Action<InterProcessDataKey> callback)
		{
			// Seeding uses the reset method instead of calling SetValue directly, so the default
			// is defined in one place per key.
			if (ExistsValue(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, false) == false)
			{
				ResetToDefaultLastDirectoryForSearchAndReplaceListProcessing();
			}

			// Registration for LastDirectoryForSearchAndReplaceListProcessing happens after any
			// seeding write.
			Register(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, callback);
		}

		public void UnregisterNotifyLastDirectoryForSearchAndReplaceListProcessing(Action<InterProcessDataKey> callback)
		{
			// Removes the callback for this key only; callbacks registered for other keys stay in
			// place.
			Unregister(InterProcessDataKey.LastDirectoryForSearchAndReplaceListProcessing, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDirectoryForStitchDensity()
		{
			// Falls back to string.Empty, as the reset method below writes.
			return GetValue(InterProcessDataKey.LastDirectoryForStitchDensity, false, string.Empty);
		}

		public void SetLastDirectoryForStitchDensity(string value)
		{
			// The value goes to SetValue unchanged; an empty string here stores the same value a
			// reset would.
			SetValue(InterProcessDataKey.LastDirectoryForStitchDensity, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDirectoryForStitchDensity()
		{
			// Resets LastDirectoryForStitchDensity to string.Empty.
			SetValue(InterProcessDataKey.LastDirectoryForStitchDensity, string.Empty, false);
		}

		public void RegisterNotifyLastDirectoryForStitchDensity(Action<InterProcessDataKey> callback)
		{
			// Example: on a store with nothing for this key, ExistsValue returns false, the reset
			// writes string.Empty, and the key then exists when Register runs.
			if (ExistsValue(InterProcessDataKey.LastDirectoryForStitchDensity, false) == false)
			{
				ResetToDefaultLastDirectoryForStitchDensity();
			}

			// Registers the caller's callback for LastDirectoryForStitchDensity.
			Register(InterProcessDataKey.LastDirectoryForStitchDensity, callback);
		}

		public void UnregisterNotifyLastDirectoryForStitchDensity(Action<InterProcessDataKey> callback)
		{
			// Stops notifications for LastDirectoryForStitchDensity to the given callback; the
			// stored directory string is kept.
			Unregister(InterProcessDataKey.LastDirectoryForStitchDensity, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetSyncShareRepositoryDialogPosition()
		{
			// The position is held as an opaque string; nothing in this part parses or checks its
			// format, so callers own both writing and reading it.
			return GetValue(InterProcessDataKey.SyncShareRepositoryDialogPosition, false, string.Empty);
		}

		public void SetSyncShareRepositoryDialogPosition(string value)
		{
			// Whatever text the caller produces is stored as is; the matching getter hands the
			// same text back for the caller to interpret.
			SetValue(InterProcessDataKey.SyncShareRepositoryDialogPosition, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultSyncShareRepositoryDialogPosition()
		{
			// After a reset the stored position is string.Empty, so readers of the getter should
			// expect an empty string as well as a real position.
			SetValue(InterProcessDataKey.SyncShareRepositoryDialogPosition, string.Empty, false);
		}

		public void RegisterNotifySyncShareRepositoryDialogPosition(Action<InterProcessDataKey> callback)
		{
			// Seeds an empty position only when the key is missing, then registers.
			if (ExistsValue(InterProcessDataKey.SyncShareRepositoryDialogPosition, false) == false)
			{
				ResetToDefaultSyncShareRepositoryDialogPosition();
			}

			// Callback is added after the seeding write.
			Register(InterProcessDataKey.SyncShareRepositoryDialogPosition, callback);
		}

		public void UnregisterNotifySyncShareRepositoryDialogPosition(Action<InterProcessDataKey> callback)
		{
			// Removes the callback; the last stored position stays.
			Unregister(InterProcessDataKey.SyncShareRepositoryDialogPosition, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetUseMcJacquardMode()
		{
			// Boolean key with false passed as the default; the reset below writes the same false.
			return GetValue(InterProcessDataKey.UseMcJacquardMode, false, false);
		}

		public void SetUseMcJacquardMode(bool value)
		{
			// Stores the flag through SetValue; example: SetUseMcJacquardMode(true) makes the
			// stored value true until a later set or reset writes false.
			SetValue(InterProcessDataKey.UseMcJacquardMode, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultUseMcJacquardMode()
		{
			// Writes false, the same value the getter uses as its default, so a reset and an
			// unwritten key read alike.
			SetValue(InterProcessDataKey.UseMcJacquardMode, false, false);
		}

		public void RegisterNotifyUseMcJacquardMode(Action<InterProcessDataKey> callback)
		{
			// Seeding writes false only when ExistsValue reports the key missing; a stored true is
			// left untouched.
			if (ExistsValue(InterProcessDataKey.UseMcJacquardMode, false) == false)
			{
				ResetToDefaultUseMcJacquardMode();
			}

			// Registers the callback after any seeding write.
			Register(InterProcessDataKey.UseMcJacquardMode, callback);
		}

		public void UnregisterNotifyUseMcJacquardMode(Action<InterProcessDataKey> callback)
		{
			// Removes the callback for UseMcJacquardMode.
			Unregister(InterProcessDataKey.UseMcJacquardMode, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public XElement GetNewConfigurationTemplateMcData()
		{
			// The cast gives the null literal a type so the call resolves with XElement as the
			// value type; a bare null carries no type of its own.
			return GetValue(InterProcessDataKey.NewConfigurationTemplateMcData, false, (XElement)null);
		}

		public void SetNewConfigurationTemplateMcData(XElement value)
		{
			// The element reference is handed to SetValue; this method neither copies nor checks
			// it, and null is accepted here.
			SetValue(InterProcessDataKey.NewConfigurationTemplateMcData, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultNewConfigurationTemplateMcData()
		{
			// A reset stores a null element, the same value the getter passes as its default, so
			// callers of the getter should expect null.
			SetValue(InterProcessDataKey.NewConfigurationTemplateMcData, (XElement)null, false);
		}

		public void RegisterNotifyNewConfigurationTemplateMcData(Action<InterProcessDataKey> callback)
		{
			// For this key seeding writes null, so a watched key can exist yet hold no element.
			if (ExistsValue(InterProcessDataKey.NewConfigurationTemplateMcData, false) == false)
			{
				ResetToDefaultNewConfigurationTemplateMcData();
			}

			// Registration follows the seeding write of a null element.
			Register(InterProcessDataKey.NewConfigurationTemplateMcData, callback);
		}

		public void UnregisterNotifyNewConfigurationTemplateMcData(Action<InterProcessDataKey> callback)
		{
			// Removes the callback; any stored element is kept.
			Unregister(InterProcessDataKey.NewConfigurationTemplateMcData, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetSaveMcJacquardUncompressed()
		{
			// Default false, matching the reset below.
			return GetValue(InterProcessDataKey.SaveMcJacquardUncompressed, false, false);
		}

		public void SetSaveMcJacquardUncompressed(bool value)
		{
			// Stores the flag as given.
			SetValue(InterProcessDataKey.SaveMcJacquardUncompressed, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultSaveMcJacquardUncompressed()
		{
			// Writes false as the reset value for SaveMcJacquardUncompressed.
			SetValue(InterProcessDataKey.SaveMcJacquardUncompressed, false, false);
		}

		public void RegisterNotifySaveMcJacquardUncompressed(Action<InterProcessDataKey> callback)
		{
			// Seeds false only when the key has no value yet.
			if (ExistsValue(InterProcessDataKey.SaveMcJacquardUncompressed, false) == false)
			{
				ResetToDefaultSaveMcJacquardUncompressed();
			}

			// Registers after seeding.
			Register(InterProcessDataKey.SaveMcJacquardUncompressed, callback);
		}

		public void UnregisterNotifySaveMcJacquardUncompressed(Action<InterProcessDataKey> callback)
		{
			// Removes the callback for SaveMcJacquardUncompressed.
			Unregister(InterProcessDataKey.SaveMcJacquardUncompressed, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowYG()
		{
			// This and the following PatternReportDialog_Show keys are all booleans with false as
			// both getter default and reset value.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowYG, false, false);
		}

		public void SetPatternReportDialog_ShowYG(bool value)
		{
			// Stores the flag for PatternReportDialog_ShowYG.
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYG, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowYG()
		{
			// Reset writes false for PatternReportDialog_ShowYG.
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYG, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowYG(Action<InterProcessDataKey> callback)
		{
			// Seeds false when missing, then registers below.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowYG, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowYG();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowYG, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowYG(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowYG, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowYarnFeeding()
		{
			// Default false, matching ResetToDefaultPatternReportDialog_ShowYarnFeeding.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, false, false);
		}

		public void SetPatternReportDialog_ShowYarnFeeding(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowYarnFeeding()
		{
			// Reset writes false for this key.
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowYarnFeeding(Action<InterProcessDataKey> callback)
		{
			// Example: first registration on an empty store writes false here, then adds the
			// callback; a second registration finds the key and skips the write.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowYarnFeeding();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowYarnFeeding(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowYarnFeeding, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowTakeDown()
		{
			// Default false for PatternReportDialog_ShowTakeDown.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowTakeDown, false, false);
		}

		public void SetPatternReportDialog_ShowTakeDown(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowTakeDown, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowTakeDown()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowTakeDown, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowTakeDown(Action<InterProcessDataKey> callback)
		{
			// Seeds false only when ExistsValue reports the key missing.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowTakeDown, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowTakeDown();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowTakeDown, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowTakeDown(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowTakeDown, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowYarnCarriers()
		{
			// Default false for PatternReportDialog_ShowYarnCarriers; keep it equal to the reset
			// value.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, false, false);
		}

		public void SetPatternReportDialog_ShowYarnCarriers(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowYarnCarriers()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowYarnCarriers(Action<InterProcessDataKey> callback)
		{
			// Same seed-then-register order as the other keys.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowYarnCarriers();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowYarnCarriers(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowYarnCarriers, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowStitchLength()
		{
			// Default false for PatternReportDialog_ShowStitchLength.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowStitchLength, false, false);
		}

		public void SetPatternReportDialog_ShowStitchLength(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowStitchLength, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowStitchLength()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowStitchLength, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowStitchLength(Action<InterProcessDataKey> callback)
		{
			// Seeds the key with false when it is absent.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowStitchLength, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowStitchLength();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowStitchLength, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowStitchLength(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowStitchLength, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowSpeed()
		{
			// Default false for PatternReportDialog_ShowSpeed.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowSpeed, false, false);
		}

		public void SetPatternReportDialog_ShowSpeed(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowSpeed, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowSpeed()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowSpeed, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowSpeed(Action<InterProcessDataKey> callback)
		{
			// Seeds false when the key is missing.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowSpeed, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowSpeed();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowSpeed, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowSpeed(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowSpeed, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowCycleCounters()
		{
			// Default false for PatternReportDialog_ShowCycleCounters.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, false, false);
		}

		public void SetPatternReportDialog_ShowCycleCounters(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowCycleCounters()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowCycleCounters(Action<InterProcessDataKey> callback)
		{
			// Seeding writes false only when no value exists.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowCycleCounters();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowCycleCounters(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowCycleCounters, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowRacking()
		{
			// Default false for PatternReportDialog_ShowRacking.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowRacking, false, false);
		}

		public void SetPatternReportDialog_ShowRacking(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowRacking, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowRacking()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowRacking, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowRacking(Action<InterProcessDataKey> callback)
		{
			// Missing-key check before registration, as for the other flags.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowRacking, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowRacking();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowRacking, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowRacking(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowRacking, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowFournisseur()
		{
			// Default false for PatternReportDialog_ShowFournisseur.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowFournisseur, false, false);
		}

		public void SetPatternReportDialog_ShowFournisseur(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowFournisseur, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowFournisseur()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowFournisseur, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowFournisseur(Action<InterProcessDataKey> callback)
		{
			// Seeds false when absent.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowFournisseur, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowFournisseur();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowFournisseur, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowFournisseur(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowFournisseur, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowPresserFoot()
		{
			// Default false for PatternReportDialog_ShowPresserFoot.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, false, false);
		}

		public void SetPatternReportDialog_ShowPresserFoot(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowPresserFoot()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowPresserFoot(Action<InterProcessDataKey> callback)
		{
			// Seeds false when absent, then registers.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowPresserFoot();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowPresserFoot(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowPresserFoot, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowNeedleData()
		{
			// Default false for PatternReportDialog_ShowNeedleData.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowNeedleData, false, false);
		}

		public void SetPatternReportDialog_ShowNeedleData(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowNeedleData, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowNeedleData()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowNeedleData, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowNeedleData(Action<InterProcessDataKey> callback)
		{
			// Seeds false when absent.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowNeedleData, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowNeedleData();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowNeedleData, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowNeedleData(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowNeedleData, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowColorArrangement()
		{
			// Default false for PatternReportDialog_ShowColorArrangement.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, false, false);
		}

		public void SetPatternReportDialog_ShowColorArrangement(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowColorArrangement()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowColorArrangement(Action<InterProcessDataKey> callback)
		{
			// Seeds false when absent.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowColorArrangement();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowColorArrangement(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowColorArrangement, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public bool GetPatternReportDialog_ShowModuleArrangement()
		{
			// Default false for PatternReportDialog_ShowModuleArrangement.
			return GetValue(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, false, false);
		}

		public void SetPatternReportDialog_ShowModuleArrangement(bool value)
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialog_ShowModuleArrangement()
		{
			SetValue(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, false, false);
		}

		public void RegisterNotifyPatternReportDialog_ShowModuleArrangement(Action<InterProcessDataKey> callback)
		{
			// Seeds false when absent, then registers.
			if (ExistsValue(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, false) == false)
			{
				ResetToDefaultPatternReportDialog_ShowModuleArrangement();
			}

			Register(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, callback);
		}

		public void UnregisterNotifyPatternReportDialog_ShowModuleArrangement(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialog_ShowModuleArrangement, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetPatternReportDialogPosition()
		{
			// Position string with string.Empty as the default, like the other dialog position
			// keys.
			return GetValue(InterProcessDataKey.PatternReportDialogPosition, false, string.Empty);
		}

		public void SetPatternReportDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.PatternReportDialogPosition, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultPatternReportDialogPosition()
		{
			// Reset writes string.Empty for PatternReportDialogPosition.
			SetValue(InterProcessDataKey.PatternReportDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyPatternReportDialogPosition(Action<InterProcessDataKey> callback)
		{
			// Seeds an empty position when missing.
			if (ExistsValue(InterProcessDataKey.PatternReportDialogPosition, false) == false)
			{
				ResetToDefaultPatternReportDialogPosition();
			}

			Register(InterProcessDataKey.PatternReportDialogPosition, callback);
		}

		public void UnregisterNotifyPatternReportDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.PatternReportDialogPosition, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetTextPreviewDialogPosition()
		{
			// Opaque position string; string.Empty is both the getter default and the reset value.
			return GetValue(InterProcessDataKey.TextPreviewDialogPosition, false, string.Empty);
		}

		public void SetTextPreviewDialogPosition(string value)
		{
			SetValue(InterProcessDataKey.TextPreviewDialogPosition, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultTextPreviewDialogPosition()
		{
			SetValue(InterProcessDataKey.TextPreviewDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyTextPreviewDialogPosition(Action<InterProcessDataKey> callback)
		{
			// Seeds an empty position for TextPreviewDialogPosition when missing.
			if (ExistsValue(InterProcessDataKey.TextPreviewDialogPosition, false) == false)
			{
				ResetToDefaultTextPreviewDialogPosition();
			}

			Register(InterProcessDataKey.TextPreviewDialogPosition, callback);
		}

		public void UnregisterNotifyTextPreviewDialogPosition(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.TextPreviewDialogPosition, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
        public string GetDisplayOptionTableShapeLine()
        {
            // Unlike most string keys here, the default is the literal "TableFloat", repeated in
            // ResetToDefaultDisplayOptionTableShapeLine; change both together or the getter's
            // default and the reset value would differ.
            return GetValue(InterProcessDataKey.DisplayOptionTableShapeLine, false, "TableFloat");
        }

        public void SetDisplayOptionTableShapeLine(string value)
        {
            // Any string is accepted; no check limits the value to "TableFloat" or any other set
            // of names.
            SetValue(InterProcessDataKey.DisplayOptionTableShapeLine, value, false);
        }

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultDisplayOptionTableShapeLine()
		{
			// Writes "TableFloat", the same literal the getter passes as its default.
			SetValue(InterProcessDataKey.DisplayOptionTableShapeLine, "TableFloat", false);
		}

		public void RegisterNotifyDisplayOptionTableShapeLine(Action<InterProcessDataKey> callback)
		{
			// Seeding for this key writes "TableFloat", not an empty string.
			if (ExistsValue(InterProcessDataKey.DisplayOptionTableShapeLine, false) == false)
			{
				ResetToDefaultDisplayOptionTableShapeLine();
			}

			Register(InterProcessDataKey.DisplayOptionTableShapeLine, callback);
		}

		public void UnregisterNotifyDisplayOptionTableShapeLine(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.DisplayOptionTableShapeLine, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetDisplayOptionTableFormMarks()
		{
			// Default "TableFloat", matching ResetToDefaultDisplayOptionTableFormMarks.
			return GetValue(InterProcessDataKey.DisplayOptionTableFormMarks, false, "TableFloat");
		}

		public void SetDisplayOptionTableFormMarks(string value)
		{
			SetValue(InterProcessDataKey.DisplayOptionTableFormMarks, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultDisplayOptionTableFormMarks()
		{
			// Reset writes "TableFloat".
			SetValue(InterProcessDataKey.DisplayOptionTableFormMarks, "TableFloat", false);
		}

		public void RegisterNotifyDisplayOptionTableFormMarks(Action<InterProcessDataKey> callback)
		{
			// Seeds "TableFloat" when the key is missing.
			if (ExistsValue(InterProcessDataKey.DisplayOptionTableFormMarks, false) == false)
			{
				ResetToDefaultDisplayOptionTableFormMarks();
			}

			Register(InterProcessDataKey.DisplayOptionTableFormMarks, callback);
		}

		public void UnregisterNotifyDisplayOptionTableFormMarks(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.DisplayOptionTableFormMarks, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetDisplayOptionTableFormBorderColor()
		{
			// Default "TableFloat" for DisplayOptionTableFormBorderColor, the same literal the
			// reset writes.
			return GetValue(InterProcessDataKey.DisplayOptionTableFormBorderColor, false, "TableFloat");
		}

		public void SetDisplayOptionTableFormBorderColor(string value)
		{
			SetValue(InterProcessDataKey.DisplayOptionTableFormBorderColor, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultDisplayOptionTableFormBorderColor()
		{
			SetValue(InterProcessDataKey.DisplayOptionTableFormBorderColor, "TableFloat", false);
		}

		public void RegisterNotifyDisplayOptionTableFormBorderColor(Action<InterProcessDataKey> callback)
		{
			// Seeds "TableFloat" when missing.
			if (ExistsValue(InterProcessDataKey.DisplayOptionTableFormBorderColor, false) == false)
			{
				ResetToDefaultDisplayOptionTableFormBorderColor();
			}

			Register(InterProcessDataKey.DisplayOptionTableFormBorderColor, callback);
		}

		public void UnregisterNotifyDisplayOptionTableFormBorderColor(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.DisplayOptionTableFormBorderColor, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetDisplayOptionYcViewProperties()
		{
			// Default "TableFloat", also used by the reset for DisplayOptionYcViewProperties.
			return GetValue(InterProcessDataKey.DisplayOptionYcViewProperties, false, "TableFloat");
		}

		public void SetDisplayOptionYcViewProperties(string value)
		{
			SetValue(InterProcessDataKey.DisplayOptionYcViewProperties, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultDisplayOptionYcViewProperties()
		{
			SetValue(InterProcessDataKey.DisplayOptionYcViewProperties, "TableFloat", false);
		}

		public void RegisterNotifyDisplayOptionYcViewProperties(Action<InterProcessDataKey> callback)
		{
			// Seeds "TableFloat" when missing, then registers.
			if (ExistsValue(InterProcessDataKey.DisplayOptionYcViewProperties, false) == false)
			{
				ResetToDefaultDisplayOptionYcViewProperties();
			}

			Register(InterProcessDataKey.DisplayOptionYcViewProperties, callback);
		}

		public void UnregisterNotifyDisplayOptionYcViewProperties(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.DisplayOptionYcViewProperties, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDisplayOptionTableShapeLine()
		{
			// The Last counterpart of DisplayOptionTableShapeLine uses string.Empty as its
			// default, not "TableFloat", so the two related keys start from different values.
			return GetValue(InterProcessDataKey.LastDisplayOptionTableShapeLine, false, string.Empty);
		}

		public void SetLastDisplayOptionTableShapeLine(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayOptionTableShapeLine, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDisplayOptionTableShapeLine()
		{
			// Reset writes string.Empty for LastDisplayOptionTableShapeLine.
			SetValue(InterProcessDataKey.LastDisplayOptionTableShapeLine, string.Empty, false);
		}

		public void RegisterNotifyLastDisplayOptionTableShapeLine(Action<InterProcessDataKey> callback)
		{
			// Seeds an empty string when missing.
			if (ExistsValue(InterProcessDataKey.LastDisplayOptionTableShapeLine, false) == false)
			{
				ResetToDefaultLastDisplayOptionTableShapeLine();
			}

			Register(InterProcessDataKey.LastDisplayOptionTableShapeLine, callback);
		}

		public void UnregisterNotifyLastDisplayOptionTableShapeLine(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDisplayOptionTableShapeLine, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDisplayOptionTableFormMarks()
		{
			// Default string.Empty, unlike the "TableFloat" default of
			// DisplayOptionTableFormMarks.
			return GetValue(InterProcessDataKey.LastDisplayOptionTableFormMarks, false, string.Empty);
		}

		public void SetLastDisplayOptionTableFormMarks(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayOptionTableFormMarks, value, false);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public void ResetToDefaultLastDisplayOptionTableFormMarks()
		{
			// Reset writes string.Empty.
			SetValue(InterProcessDataKey.LastDisplayOptionTableFormMarks, string.Empty, false);
		}

		public void RegisterNotifyLastDisplayOptionTableFormMarks(Action<InterProcessDataKey> callback)
		{
			// Seeds an empty string when missing, then registers.
			if (ExistsValue(InterProcessDataKey.LastDisplayOptionTableFormMarks, false) == false)
			{
				ResetToDefaultLastDisplayOptionTableFormMarks();
			}

			Register(InterProcessDataKey.LastDisplayOptionTableFormMarks, callback);
		}

		public void UnregisterNotifyLastDisplayOptionTableFormMarks(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.LastDisplayOptionTableFormMarks, callback);
		}

		/// <summary>
		/// Coming from IInterprocessData implementation.
		/// </summary>
		public string GetLastDisplayOptionTableFormBorderColor()
		{
			// Default string.Empty, unlike the "TableFloat" default of
			// DisplayOptionTableFormBorderColor.
			return GetValue(InterProcessDataKey.LastDisplayOptionTableFormBorderColor, false, string.Empty);
		}

		public void SetLastDisplayOptionTableFormBorderColor(string value)
		{
			// Stores the value through SetValue with the same false flag as the getter above.
			SetValue(InterProcessDataKey.LastDisplayOptionTableFormBorderColor, value, false);
		}
	}
}
