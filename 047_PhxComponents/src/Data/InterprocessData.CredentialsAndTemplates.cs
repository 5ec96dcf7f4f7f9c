/*
 * Gives named settings of the InterprocessData store typed access, with each key wrapped in a set
 * of thin methods over the class's generic GetValue, SetValue, ExistsValue, Register and
 * Unregister calls. Each getter reads with a literal fallback, each setter writes the caller's
 * value, and each reset writes that same literal back. Each register method first checks whether
 * the key exists, seeds it through the reset when it is absent, and only then adds the callback.
 * Values are XElement, bool or string; the strings hold folder paths, dialog placement text, whole
 * dictionaries flattened into one value, and account names and keys. Every store call here passes
 * false as its flag argument, so all these wrappers use the store the same way.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data
{
	public partial class InterprocessData : IInterProcessData
	{
		/// <summary>
		/// Writes a typed null under the selection sort-direction key, so the default for this key
		/// is the lack of an element, not a built XML value.
		/// RegisterNotifyMachineSelectionSortDirection calls this method to seed the key when it is
		/// absent.
		/// </summary>
		public void ResetToDefaultMachineSelectionSortDirection()
		{
			// The cast gives the null literal a type, so the compiler can bind the XElement form
			// of SetValue; a bare null gives it no type to choose or infer. The trailing false is
			// the same flag every call in this file passes.
			this.SetValue(InterProcessDataKey.MachineSelectionSortDirection, (XElement)null, false);
		}

		/// <summary>
		/// Seeds the key only when ExistsValue reports it absent, then adds the callback. Example:
		/// the first subscriber on a fresh store causes the null write; a second subscriber finds
		/// the key present, skips the reset, and leaves the stored element untouched.
		/// </summary>
		public void RegisterNotifyMachineSelectionSortDirection(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.MachineSelectionSortDirection, false))
			{
				// The default is written before Register runs, so the callback passed to this call
				// is not yet registered when the seeding write happens.
				this.ResetToDefaultMachineSelectionSortDirection();
			}
			// Callbacks receive the InterProcessDataKey itself, so one handler can be registered
			// for several keys and tell them apart by that argument.
			this.Register(InterProcessDataKey.MachineSelectionSortDirection, callback);
		}

		/// <summary>
		/// Removal depends on how Unregister matches callbacks. Handing back the same delegate
		/// instance that was given to the register method is the case that matches under ordinary
		/// delegate equality; a fresh lambda with the same body is a different delegate.
		/// </summary>
		public void UnregisterNotifyMachineSelectionSortDirection(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.MachineSelectionSortDirection, callback);
		}

		/// <summary>
		/// The fallback passed is a typed null, the same value the reset writes. A caller can
		/// therefore get null back after a reset, and has to handle that before reading attributes
		/// or children.
		/// </summary>
		public XElement GetMachineAttributesSortDirection()
		{
			return this.GetValue(InterProcessDataKey.MachineAttributesSortDirection, false, (XElement)null);
		}

		/// <summary>
		/// Stores the element as given. This wrapper does no checking, so a null passed here ends
		/// up stored just like a reset.
		/// </summary>
		public void SetMachineAttributesSortDirection(XElement value)
		{
			this.SetValue(InterProcessDataKey.MachineAttributesSortDirection, value, false);
		}

		public void ResetToDefaultMachineAttributesSortDirection()
		{
			// Uses the same typed-null write as the selection sort-direction reset. Both
			// sort-direction keys follow the rule that a stored null means default.
			this.SetValue(InterProcessDataKey.MachineAttributesSortDirection, (XElement)null, false);
		}

		/// <summary>
		/// Uses the same seed-then-register order as the selection key: an absent key is first set
		/// to null, and only then is the callback added.
		/// </summary>
		public void RegisterNotifyMachineAttributesSortDirection(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.MachineAttributesSortDirection, false))
			{
				this.ResetToDefaultMachineAttributesSortDirection();
			}
			this.Register(InterProcessDataKey.MachineAttributesSortDirection, callback);
		}

		/// <summary>
		/// Unregisters only from the attributes sort-direction key. A handler that was also
		/// registered on the selection key stays registered there.
		/// </summary>
		public void UnregisterNotifyMachineAttributesSortDirection(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.MachineAttributesSortDirection, callback);
		}

		/// <summary>
		/// Passes true as the fallback argument, which matches the true that
		/// ResetToDefaultDrawingSelectionClickClickSelected writes. The two literals are written
		/// out separately, so if one changes, the other has to change with it or reads and resets
		/// will disagree.
		/// </summary>
		public bool GetDrawingSelectionClickClickSelected()
		{
			return this.GetValue(InterProcessDataKey.DrawingSelectionClickClickSelected, false, true);
		}

		/// <summary>
		/// Writes whichever bool is given. Because true is also the reset value, calling this with
		/// true and calling the reset leave the same stored value.
		/// </summary>
		public void SetDrawingSelectionClickClickSelected(bool value)
		{
			this.SetValue(InterProcessDataKey.DrawingSelectionClickClickSelected, value, false);
		}

		public void ResetToDefaultDrawingSelectionClickClickSelected()
		{
			this.SetValue(InterProcessDataKey.DrawingSelectionClickClickSelected, true, false);
		}

		public void RegisterNotifyDrawingSelectionClickClickSelected(Action<InterProcessDataKey> callback)
		{
			// Example: on a store with no entry, ExistsValue returns false, the reset writes true,
			// and the callback is added. If a caller had already set false, the check finds the
			// key, the reset is skipped, and false is kept.
			if (!this.ExistsValue(InterProcessDataKey.DrawingSelectionClickClickSelected, false))
			{
				this.ResetToDefaultDrawingSelectionClickClickSelected();
			}
			this.Register(InterProcessDataKey.DrawingSelectionClickClickSelected, callback);
		}

		public void UnregisterNotifyDrawingSelectionClickClickSelected(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.DrawingSelectionClickClickSelected, callback);
		}

		/// <summary>
		/// Reads another bool whose fallback is true. It uses its own key, so changing the
		/// click-selection flag does not affect it.
		/// </summary>
		public bool GetLineShapeShapeElementsExpanded()
		{
			return this.GetValue(InterProcessDataKey.LineShapeShapeElementsExpanded, false, true);
		}

		public void SetLineShapeShapeElementsExpanded(bool value)
		{
			this.SetValue(InterProcessDataKey.LineShapeShapeElementsExpanded, value, false);
		}

		public void ResetToDefaultLineShapeShapeElementsExpanded()
		{
			// The reset literal true matches the getter's fallback above. Keep the two equal when
			// editing either one.
			this.SetValue(InterProcessDataKey.LineShapeShapeElementsExpanded, true, false);
		}

		public void RegisterNotifyLineShapeShapeElementsExpanded(Action<InterProcessDataKey> callback)
		{
			// Seeds true only on a missing key. A stored false survives a later subscription.
			if (!this.ExistsValue(InterProcessDataKey.LineShapeShapeElementsExpanded, false))
			{
				this.ResetToDefaultLineShapeShapeElementsExpanded();
			}
			this.Register(InterProcessDataKey.LineShapeShapeElementsExpanded, callback);
		}

		public void UnregisterNotifyLineShapeShapeElementsExpanded(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LineShapeShapeElementsExpanded, callback);
		}

		/// <summary>
		/// The returned string holds a whole dictionary flattened into one value. Its format is
		/// produced and parsed elsewhere. The empty string is both the fallback and the reset
		/// value, so any parser has to accept empty text as a valid input.
		/// </summary>
		public string GetSuppressiblePhxMessageBoxSavedValuesDictionaryAsString()
		{
			return this.GetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, false, string.Empty);
		}

		/// <summary>
		/// There is no per-entry update: the only write takes the complete string. Changing one
		/// entry means reading the string, editing it, and writing the whole value back.
		/// </summary>
		public void SetSuppressiblePhxMessageBoxSavedValuesDictionaryAsString(string value)
		{
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, value, false);
		}

		public void ResetToDefaultSuppressiblePhxMessageBoxSavedValuesDictionaryAsString()
		{
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, string.Empty, false);
		}

		public void RegisterNotifySuppressiblePhxMessageBoxSavedValuesDictionaryAsString(Action<InterProcessDataKey> callback)
		{
			// On a fresh store, seeding writes the empty string before the callback is added. A
			// subscriber's first read then sees empty text, not a missing key.
			if (!this.ExistsValue(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, false))
			{
				this.ResetToDefaultSuppressiblePhxMessageBoxSavedValuesDictionaryAsString();
			}
			this.Register(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, callback);
		}

		public void UnregisterNotifySuppressiblePhxMessageBoxSavedValuesDictionaryAsString(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SuppressiblePhxMessageBoxSavedValuesDictionaryAsString, callback);
		}

		/// <summary>
		/// This is a second flattened dictionary, kept under its own key apart from the
		/// saved-values one. The two are read, written and reset independently, and nothing here
		/// keeps their entries in step.
		/// </summary>
		public string GetSuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString()
		{
			return this.GetValue(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, false, string.Empty);
		}

		public void SetSuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString(string value)
		{
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, value, false);
		}

		public void ResetToDefaultSuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString()
		{
			// Clears only this dictionary string. The saved-values dictionary and the suppressed
			// list keep their contents.
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, string.Empty, false);
		}

		public void RegisterNotifySuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, false))
			{
				this.ResetToDefaultSuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString();
			}
			this.Register(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, callback);
		}

		public void UnregisterNotifySuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SuppressiblePhxMessageBoxLastSelectedValueDictionaryAsString, callback);
		}

		/// <summary>
		/// The suppressed message-box data is also kept as a single string with an empty default.
		/// After a reset, this key holds empty text.
		/// </summary>
		public string GetSuppressiblePhxMessageBoxSuppressedMessageBoxes()
		{
			return this.GetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, false, string.Empty);
		}

		public void SetSuppressiblePhxMessageBoxSuppressedMessageBoxes(string value)
		{
			// The whole list is replaced in one write, just as for the two dictionary strings
			// above.
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, value, false);
		}

		public void ResetToDefaultSuppressiblePhxMessageBoxSuppressedMessageBoxes()
		{
			this.SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, string.Empty, false);
		}

		public void RegisterNotifySuppressiblePhxMessageBoxSuppressedMessageBoxes(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, false))
			{
				this.ResetToDefaultSuppressiblePhxMessageBoxSuppressedMessageBoxes();
			}
			this.Register(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, callback);
		}

		public void UnregisterNotifySuppressiblePhxMessageBoxSuppressedMessageBoxes(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxes, callback);
		}

		/// <summary>
		/// The fallback extension is the literal "PNG", and
		/// ResetToDefaultDefaultExtensionImageExport repeats it, so both have to change together.
		/// Example: registering a callback on a fresh store writes "PNG", and a following get reads
		/// "PNG" back.
		/// </summary>
		public string GetDefaultExtensionImageExport()
		{
			return this.GetValue(InterProcessDataKey.DefaultExtensionImageExport, false, "PNG");
		}

		/// <summary>
		/// This wrapper does not normalise case or a leading dot. For example, "jpg" is stored as
		/// "jpg".
		/// </summary>
		public void SetDefaultExtensionImageExport(string value)
		{
			this.SetValue(InterProcessDataKey.DefaultExtensionImageExport, value, false);
		}

		public void ResetToDefaultDefaultExtensionImageExport()
		{
			this.SetValue(InterProcessDataKey.DefaultExtensionImageExport, "PNG", false);
		}

		public void RegisterNotifyDefaultExtensionImageExport(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.DefaultExtensionImageExport, false))
			{
				this.ResetToDefaultDefaultExtensionImageExport();
			}
			this.Register(InterProcessDataKey.DefaultExtensionImageExport, callback);
		}

		public void UnregisterNotifyDefaultExtensionImageExport(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.DefaultExtensionImageExport, callback);
		}

		/// <summary>
		/// The last export folder falls back to empty text, not a real path. Callers have to check
		/// for empty before they combine it into a path or open it in a folder dialog.
		/// </summary>
		public string GetLastDirectoryImageExport()
		{
			return this.GetValue(InterProcessDataKey.LastDirectoryImageExport, false, string.Empty);
		}

		public void SetLastDirectoryImageExport(string value)
		{
			this.SetValue(InterProcessDataKey.LastDirectoryImageExport, value, false);
		}

		public void ResetToDefaultLastDirectoryImageExport()
		{
			this.SetValue(InterProcessDataKey.LastDirectoryImageExport, string.Empty, false);
		}

		public void RegisterNotifyLastDirectoryImageExport(Action<InterProcessDataKey> callback)
		{
			// A missing key is seeded with empty text, so a subscriber cannot tell "never chosen"
			// apart from "explicitly cleared" by this value alone.
			if (!this.ExistsValue(InterProcessDataKey.LastDirectoryImageExport, false))
			{
				this.ResetToDefaultLastDirectoryImageExport();
			}
			this.Register(InterProcessDataKey.LastDirectoryImageExport, callback);
		}

		public void UnregisterNotifyLastDirectoryImageExport(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDirectoryImageExport, callback);
		}

		/// <summary>
		/// This is one of four near-identical symbols-control flags, with the prefixes Ca, Ma, Ke
		/// and Pe. Each has its own key and a true default, and they share no state, so setting one
		/// leaves the others unchanged.
		/// </summary>
		public bool GetCaViewSymbolsControlExpanded()
		{
			return this.GetValue(InterProcessDataKey.CaViewSymbolsControlExpanded, false, true);
		}

		public void SetCaViewSymbolsControlExpanded(bool value)
		{
			this.SetValue(InterProcessDataKey.CaViewSymbolsControlExpanded, value, false);
		}

		public void ResetToDefaultCaViewSymbolsControlExpanded()
		{
			// Resets only the Ca flag, to true.
			this.SetValue(InterProcessDataKey.CaViewSymbolsControlExpanded, true, false);
		}

		public void RegisterNotifyCaViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.CaViewSymbolsControlExpanded, false))
			{
				this.ResetToDefaultCaViewSymbolsControlExpanded();
			}
			this.Register(InterProcessDataKey.CaViewSymbolsControlExpanded, callback);
		}

		public void UnregisterNotifyCaViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.CaViewSymbolsControlExpanded, callback);
		}

		/// <summary>
		/// This is the Ma flag, following the same pattern with a true fallback.
		/// </summary>
		public bool GetMaViewSymbolsControlExpanded()
		{
			return this.GetValue(InterProcessDataKey.MaViewSymbolsControlExpanded, false, true);
		}

		public void SetMaViewSymbolsControlExpanded(bool value)
		{
			this.SetValue(InterProcessDataKey.MaViewSymbolsControlExpanded, value, false);
		}

		public void ResetToDefaultMaViewSymbolsControlExpanded()
		{
			this.SetValue(InterProcessDataKey.MaViewSymbolsControlExpanded, true, false);
		}

		public void RegisterNotifyMaViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.MaViewSymbolsControlExpanded, false))
			{
				this.ResetToDefaultMaViewSymbolsControlExpanded();
			}
			this.Register(InterProcessDataKey.MaViewSymbolsControlExpanded, callback);
		}

		public void UnregisterNotifyMaViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.MaViewSymbolsControlExpanded, callback);
		}

		/// <summary>
		/// This is the Ke flag, with its own key and a true fallback.
		/// </summary>
		public bool GetKeViewSymbolsControlExpanded()
		{
			return this.GetValue(InterProcessDataKey.KeViewSymbolsControlExpanded, false, true);
		}

		public void SetKeViewSymbolsControlExpanded(bool value)
		{
			this.SetValue(InterProcessDataKey.KeViewSymbolsControlExpanded, value, false);
		}

		public void ResetToDefaultKeViewSymbolsControlExpanded()
		{
			this.SetValue(InterProcessDataKey.KeViewSymbolsControlExpanded, true, false);
		}

		public void RegisterNotifyKeViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.KeViewSymbolsControlExpanded, false))
			{
				this.ResetToDefaultKeViewSymbolsControlExpanded();
			}
			this.Register(InterProcessDataKey.KeViewSymbolsControlExpanded, callback);
		}

		public void UnregisterNotifyKeViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.KeViewSymbolsControlExpanded, callback);
		}

		/// <summary>
		/// This is the Pe flag, the last of the four, with a true fallback.
		/// </summary>
		public bool GetPeViewSymbolsControlExpanded()
		{
			return this.GetValue(InterProcessDataKey.PeViewSymbolsControlExpanded, false, true);
		}

		public void SetPeViewSymbolsControlExpanded(bool value)
		{
			this.SetValue(InterProcessDataKey.PeViewSymbolsControlExpanded, value, false);
		}

		public void ResetToDefaultPeViewSymbolsControlExpanded()
		{
			this.SetValue(InterProcessDataKey.PeViewSymbolsControlExpanded, true, false);
		}

		/// <summary>
		/// Seeding and registration act on the Pe key alone; a callback added here is not tied to
		/// the other three flags.
		/// </summary>
		public void RegisterNotifyPeViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.PeViewSymbolsControlExpanded, false))
			{
				this.ResetToDefaultPeViewSymbolsControlExpanded();
			}
			this.Register(InterProcessDataKey.PeViewSymbolsControlExpanded, callback);
		}

		public void UnregisterNotifyPeViewSymbolsControlExpanded(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.PeViewSymbolsControlExpanded, callback);
		}

		/// <summary>
		/// Dialog placement is kept as a string whose format is set by whatever writes it. Empty is
		/// both the fallback and the reset value, so a reader has to handle "no stored placement".
		/// </summary>
		public string GetReplaceSingleKwPatternStartDialogPosition()
		{
			return this.GetValue(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, false, string.Empty);
		}

		public void SetReplaceSingleKwPatternStartDialogPosition(string value)
		{
			this.SetValue(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, value, false);
		}

		public void ResetToDefaultReplaceSingleKwPatternStartDialogPosition()
		{
			this.SetValue(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyReplaceSingleKwPatternStartDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, false))
			{
				this.ResetToDefaultReplaceSingleKwPatternStartDialogPosition();
			}
			this.Register(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, callback);
		}

		public void UnregisterNotifyReplaceSingleKwPatternStartDialogPosition(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.ReplaceSingleKwPatternStartDialogPosition, callback);
		}

		/// <summary>
		/// The upload account name is stored as plain text with an empty default. This wrapper
		/// passes the string through unchanged.
		/// </summary>
		public string GetUploadToPatternShopUsername()
		{
			return this.GetValue(InterProcessDataKey.UploadToPatternShopUsername, false, string.Empty);
		}

		public void SetUploadToPatternShopUsername(string value)
		{
			this.SetValue(InterProcessDataKey.UploadToPatternShopUsername, value, false);
		}

		public void ResetToDefaultUploadToPatternShopUsername()
		{
			this.SetValue(InterProcessDataKey.UploadToPatternShopUsername, string.Empty, false);
		}

		public void RegisterNotifyUploadToPatternShopUsername(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.UploadToPatternShopUsername, false))
			{
				this.ResetToDefaultUploadToPatternShopUsername();
			}
			this.Register(InterProcessDataKey.UploadToPatternShopUsername, callback);
		}

		public void UnregisterNotifyUploadToPatternShopUsername(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.UploadToPatternShopUsername, callback);
		}

		/// <summary>
		/// The upload account password is held as a plain string under its own key, with an empty
		/// default. The getter returns whatever the setter last stored, and this wrapper applies no
		/// transformation.
		/// </summary>
		public string GetUploadToPatternShopPassword()
		{
			return this.GetValue(InterProcessDataKey.UploadToPatternShopPassword, false, string.Empty);
		}

		public void SetUploadToPatternShopPassword(string value)
		{
			this.SetValue(InterProcessDataKey.UploadToPatternShopPassword, value, false);
		}

		public void ResetToDefaultUploadToPatternShopPassword()
		{
			// Clears only the password. The username key keeps its value, so the two can drift
			// apart if only one of them is reset.
			this.SetValue(InterProcessDataKey.UploadToPatternShopPassword, string.Empty, false);
		}

		public void RegisterNotifyUploadToPatternShopPassword(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.UploadToPatternShopPassword, false))
			{
				this.ResetToDefaultUploadToPatternShopPassword();
			}
			this.Register(InterProcessDataKey.UploadToPatternShopPassword, callback);
		}

		public void UnregisterNotifyUploadToPatternShopPassword(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.UploadToPatternShopPassword, callback);
		}

		/// <summary>
		/// The access key string is stored under its own key with an empty default, apart from the
		/// secret key below.
		/// </summary>
		public string GetAwsUserCredentialsAccessKey()
		{
			return this.GetValue(InterProcessDataKey.AwsUserCredentialsAccessKey, false, string.Empty);
		}

		public void SetAwsUserCredentialsAccessKey(string value)
		{
			this.SetValue(InterProcessDataKey.AwsUserCredentialsAccessKey, value, false);
		}

		public void ResetToDefaultAwsUserCredentialsAccessKey()
		{
			this.SetValue(InterProcessDataKey.AwsUserCredentialsAccessKey, string.Empty, false);
		}

		public void RegisterNotifyAwsUserCredentialsAccessKey(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.AwsUserCredentialsAccessKey, false))
			{
				this.ResetToDefaultAwsUserCredentialsAccessKey();
			}
			this.Register(InterProcessDataKey.AwsUserCredentialsAccessKey, callback);
		}

		public void UnregisterNotifyAwsUserCredentialsAccessKey(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.AwsUserCredentialsAccessKey, callback);
		}

		/// <summary>
		/// The secret key string follows the same pattern, with an empty default and no
		/// transformation in this wrapper.
		/// </summary>
		public string GetAwsUserCredentialsSecretKey()
		{
			return this.GetValue(InterProcessDataKey.AwsUserCredentialsSecretKey, false, string.Empty);
		}

		public void SetAwsUserCredentialsSecretKey(string value)
		{
			this.SetValue(InterProcessDataKey.AwsUserCredentialsSecretKey, value, false);
		}

		public void ResetToDefaultAwsUserCredentialsSecretKey()
		{
			// Resetting the secret key leaves the access key in place. A caller that wants both
			// cleared has to call both resets.
			this.SetValue(InterProcessDataKey.AwsUserCredentialsSecretKey, string.Empty, false);
		}

		public void RegisterNotifyAwsUserCredentialsSecretKey(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.AwsUserCredentialsSecretKey, false))
			{
				this.ResetToDefaultAwsUserCredentialsSecretKey();
			}
			this.Register(InterProcessDataKey.AwsUserCredentialsSecretKey, callback);
		}

		public void UnregisterNotifyAwsUserCredentialsSecretKey(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.AwsUserCredentialsSecretKey, callback);
		}

		/// <summary>
		/// The chosen graphics device is stored as a name string. Empty means nothing is stored,
		/// which is also what the reset writes.
		/// </summary>
		public string GetSelectedGraphicsDevice()
		{
			return this.GetValue(InterProcessDataKey.SelectedGraphicsDevice, false, string.Empty);
		}

		public void SetSelectedGraphicsDevice(string value)
		{
			this.SetValue(InterProcessDataKey.SelectedGraphicsDevice, value, false);
		}

		public void ResetToDefaultSelectedGraphicsDevice()
		{
			this.SetValue(InterProcessDataKey.SelectedGraphicsDevice, string.Empty, false);
		}

		public void RegisterNotifySelectedGraphicsDevice(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.SelectedGraphicsDevice, false))
			{
				this.ResetToDefaultSelectedGraphicsDevice();
			}
			this.Register(InterProcessDataKey.SelectedGraphicsDevice, callback);
		}

		public void UnregisterNotifySelectedGraphicsDevice(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SelectedGraphicsDevice, callback);
		}

		/// <summary>
		/// This is the only bool in this file whose fallback and reset value are false. The view
		/// and selection flags default to true, but this one reads as off until something sets it.
		/// </summary>
		public bool GetAvoidIntelGen12TessellationBug()
		{
			// In this call the first false is the flag argument shared by every call, and the
			// second false is the fallback value.
			return this.GetValue(InterProcessDataKey.AvoidIntelGen12TessellationBug, false, false);
		}

		public void SetAvoidIntelGen12TessellationBug(bool value)
		{
			this.SetValue(InterProcessDataKey.AvoidIntelGen12TessellationBug, value, false);
		}

		public void ResetToDefaultAvoidIntelGen12TessellationBug()
		{
			// In this call the middle false is the value written, and the last false is the shared
			// flag.
			this.SetValue(InterProcessDataKey.AvoidIntelGen12TessellationBug, false, false);
		}

		public void RegisterNotifyAvoidIntelGen12TessellationBug(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.AvoidIntelGen12TessellationBug, false))
			{
				this.ResetToDefaultAvoidIntelGen12TessellationBug();
			}
			this.Register(InterProcessDataKey.AvoidIntelGen12TessellationBug, callback);
		}

		public void UnregisterNotifyAvoidIntelGen12TessellationBug(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.AvoidIntelGen12TessellationBug, callback);
		}

		/// <summary>
		/// Stores another dialog placement string with an empty default. It is independent of the
		/// replace dialog's placement key.
		/// </summary>
		public string GetAssignKwShapesDialogPosition()
		{
			return this.GetValue(InterProcessDataKey.AssignKwShapesDialogPosition, false, string.Empty);
		}

		public void SetAssignKwShapesDialogPosition(string value)
		{
			this.SetValue(InterProcessDataKey.AssignKwShapesDialogPosition, value, false);
		}

		public void ResetToDefaultAssignKwShapesDialogPosition()
		{
			this.SetValue(InterProcessDataKey.AssignKwShapesDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyAssignKwShapesDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.AssignKwShapesDialogPosition, false))
			{
				this.ResetToDefaultAssignKwShapesDialogPosition();
			}
			this.Register(InterProcessDataKey.AssignKwShapesDialogPosition, callback);
		}

		public void UnregisterNotifyAssignKwShapesDialogPosition(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.AssignKwShapesDialogPosition, callback);
		}

		/// <summary>
		/// The fallback is read from ApplicationSettings.Directories.MyTemplatesDirectory on every
		/// call, not captured once. A change to that setting therefore shows up in the next
		/// fallback read or reset.
		/// </summary>
		public string GetLastDirectoryForTemplates()
		{
			return this.GetValue(InterProcessDataKey.LastDirectoryForTemplates, false, ApplicationSettings.Directories.MyTemplatesDirectory);
		}

		public void SetLastDirectoryForTemplates(string value)
		{
			this.SetValue(InterProcessDataKey.LastDirectoryForTemplates, value, false);
		}

		public void ResetToDefaultLastDirectoryForTemplates()
		{
			// The reset copies the current directory setting into the store. From then on the
			// stored text stays as it was written and does not follow later changes to the
			// setting.
			this.SetValue(InterProcessDataKey.LastDirectoryForTemplates, ApplicationSettings.Directories.MyTemplatesDirectory, false);
		}

		public void RegisterNotifyLastDirectoryForTemplates(Action<InterProcessDataKey> callback)
		{
			// On a fresh store, seeding stores the templates directory as it is at the moment of
			// subscription.
			if (!this.ExistsValue(InterProcessDataKey.LastDirectoryForTemplates, false))
			{
				this.ResetToDefaultLastDirectoryForTemplates();
			}
			this.Register(InterProcessDataKey.LastDirectoryForTemplates, callback);
		}

		public void UnregisterNotifyLastDirectoryForTemplates(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDirectoryForTemplates, callback);
		}

		public string GetLastDirectoryForKwTemplates()
		{
			// Uses the same live-read fallback as the templates folder, but from
			// MyKwTemplatesDirectory. The two template folders are separate keys.
			return this.GetValue(InterProcessDataKey.LastDirectoryForKwTemplates, false, ApplicationSettings.Directories.MyKwTemplatesDirectory);
		}

		public void SetLastDirectoryForKwTemplates(string value)
		{
			this.SetValue(InterProcessDataKey.LastDirectoryForKwTemplates, value, false);
		}

		public void ResetToDefaultLastDirectoryForKwTemplates()
		{
			this.SetValue(InterProcessDataKey.LastDirectoryForKwTemplates, ApplicationSettings.Directories.MyKwTemplatesDirectory, false);
		}

		public void RegisterNotifyLastDirectoryForKwTemplates(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.LastDirectoryForKwTemplates, false))
			{
				this.ResetToDefaultLastDirectoryForKwTemplates();
			}
			this.Register(InterProcessDataKey.LastDirectoryForKwTemplates, callback);
		}

		public void UnregisterNotifyLastDirectoryForKwTemplates(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDirectoryForKwTemplates, callback);
		}

		/// <summary>
		/// Holds the selected setup template file for the FullyFashion kind. An empty default means
		/// no file is chosen.
		/// </summary>
		public string GetSelectedSetupTemplateFileFullyFashion()
		{
			return this.GetValue(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, false, string.Empty);
		}

		public void SetSelectedSetupTemplateFileFullyFashion(string value)
		{
			this.SetValue(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, value, false);
		}

		public void ResetToDefaultSelectedSetupTemplateFileFullyFashion()
		{
			this.SetValue(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, string.Empty, false);
		}

		public void RegisterNotifySelectedSetupTemplateFileFullyFashion(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, false))
			{
				this.ResetToDefaultSelectedSetupTemplateFileFullyFashion();
			}
			this.Register(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, callback);
		}

		public void UnregisterNotifySelectedSetupTemplateFileFullyFashion(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SelectedSetupTemplateFileFullyFashion, callback);
		}

		/// <summary>
		/// Holds the selected setup template file for the Kw kind. It is a separate key from the
		/// FullyFashion choice, so picking one leaves the other as stored.
		/// </summary>
		public string GetSelectedSetupTemplateFileKw()
		{
			return this.GetValue(InterProcessDataKey.SelectedSetupTemplateFileKw, false, string.Empty);
		}

		public void SetSelectedSetupTemplateFileKw(string value)
		{
			this.SetValue(InterProcessDataKey.SelectedSetupTemplateFileKw, value, false);
		}

		public void ResetToDefaultSelectedSetupTemplateFileKw()
		{
			this.SetValue(InterProcessDataKey.SelectedSetupTemplateFileKw, string.Empty, false);
		}

		public void RegisterNotifySelectedSetupTemplateFileKw(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.SelectedSetupTemplateFileKw, false))
			{
				this.ResetToDefaultSelectedSetupTemplateFileKw();
			}
			this.Register(InterProcessDataKey.SelectedSetupTemplateFileKw, callback);
		}

		public void UnregisterNotifySelectedSetupTemplateFileKw(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SelectedSetupTemplateFileKw, callback);
		}

		/// <summary>
		/// Stores a dialog placement string with an empty fallback, in the same form as the other
		/// dialog keys.
		/// </summary>
		public string GetShapeSizesRemoveDialogPosition()
		{
			return this.GetValue(InterProcessDataKey.ShapeSizesRemoveDialogPosition, false, string.Empty);
		}

		public void SetShapeSizesRemoveDialogPosition(string value)
		{
			this.SetValue(InterProcessDataKey.ShapeSizesRemoveDialogPosition, value, false);
		}

		public void ResetToDefaultShapeSizesRemoveDialogPosition()
		{
			this.SetValue(InterProcessDataKey.ShapeSizesRemoveDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyShapeSizesRemoveDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.ShapeSizesRemoveDialogPosition, false))
			{
				this.ResetToDefaultShapeSizesRemoveDialogPosition();
			}
			this.Register(InterProcessDataKey.ShapeSizesRemoveDialogPosition, callback);
		}

		public void UnregisterNotifyShapeSizesRemoveDialogPosition(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.ShapeSizesRemoveDialogPosition, callback);
		}

		/// <summary>
		/// Keeps both position and size in a single string. Empty is the fallback and the reset
		/// value, so a reader has to supply its own placement when the string is empty.
		/// </summary>
		public string GetUserTemplateEditorPositionAndSize()
		{
			return this.GetValue(InterProcessDataKey.UserTemplateEditorPositionAndSize, false, string.Empty);
		}

		public void SetUserTemplateEditorPositionAndSize(string value)
		{
			this.SetValue(InterProcessDataKey.UserTemplateEditorPositionAndSize, value, false);
		}

		public void ResetToDefaultUserTemplateEditorPositionAndSize()
		{
			this.SetValue(InterProcessDataKey.UserTemplateEditorPositionAndSize, string.Empty, false);
		}

		public void RegisterNotifyUserTemplateEditorPositionAndSize(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.UserTemplateEditorPositionAndSize, false))
			{
				this.ResetToDefaultUserTemplateEditorPositionAndSize();
			}
			this.Register(InterProcessDataKey.UserTemplateEditorPositionAndSize, callback);
		}

		public void UnregisterNotifyUserTemplateEditorPositionAndSize(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.UserTemplateEditorPositionAndSize, callback);
		}

		/// <summary>
		/// Stores another dialog placement string, with empty as its default.
		/// </summary>
		public string GetMultipleSintralCheckDialogPosition()
		{
			return this.GetValue(InterProcessDataKey.MultipleSintralCheckDialogPosition, false, string.Empty);
		}

		public void SetMultipleSintralCheckDialogPosition(string value)
		{
			this.SetValue(InterProcessDataKey.MultipleSintralCheckDialogPosition, value, false);
		}

		public void ResetToDefaultMultipleSintralCheckDialogPosition()
		{
			this.SetValue(InterProcessDataKey.MultipleSintralCheckDialogPosition, string.Empty, false);
		}

		public void RegisterNotifyMultipleSintralCheckDialogPosition(Action<InterProcessDataKey> callback)
		{
			if (!this.ExistsValue(InterProcessDataKey.MultipleSintralCheckDialogPosition, false))
			{
				this.ResetToDefaultMultipleSintralCheckDialogPosition();
			}
			this.Register(InterProcessDataKey.MultipleSintralCheckDialogPosition, callback);
		}

		public void UnregisterNotifyMultipleSintralCheckDialogPosition(Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.MultipleSintralCheckDialogPosition, callback);
		}

		/// <summary>
		/// Reads a bool with a true fallback, matching the true written by its reset.
		/// </summary>
		public bool GetShowNpValuesInSintral()
		{
			return this.GetValue(InterProcessDataKey.ShowNpValuesInSintral, false, true);
		}

		public void SetShowNpValuesInSintral(bool value)
		{
			this.SetValue(InterProcessDataKey.ShowNpValuesInSintral, value, false);
		}

		public void ResetToDefaultShowNpValuesInSintral()
		{
			// Restores true, the same literal as the getter's fallback; keep the two equal.
			this.SetValue(InterProcessDataKey.ShowNpValuesInSintral, true, false);
		}

		public void RegisterNotifyShowNpValuesInSintral(Action<InterProcessDataKey> callback)
		{
			// As with every key here, an absent value is seeded through the reset before the
			// callback is added. An existing false is left in place.
			if (!this.ExistsValue(InterProcessDataKey.ShowNpValuesInSintral, false))
			{
				this.ResetToDefaultShowNpValuesInSintral();
			}
			this.Register(InterProcessDataKey.ShowNpValuesInSintral, callback);
		}
	}
}
