/*
 * Exposes a set of shared settings as typed accessor groups on the partial InterprocessData class,
 * with each group bound to one InterProcessDataKey member. The methods forward to the shared
 * GetValue, SetValue, ExistsValue, Register and Unregister helpers and always pass false as the
 * flag argument, so every key here goes through the same storage path. Each key that has a getter
 * here uses one default for both reading and resetting: an empty string for the text settings,
 * true for ShowKnittingElementFabricThumbnail and false for ShowKnittingElementFabricThumbnail2.
 * Registering for notification first seeds the default when the key has no value, then attaches
 * the callback.
 */
namespace Phx.Components.Data
{
	using System;
	using System.Diagnostics.CodeAnalysis;



	public partial class InterprocessData : IInterProcessData
	{
		#region Public methods

		#region QuickAccessToolBarConfigurationMcJacquard2

		/// <summary>
		/// Only the unregister accessor for this key is in this group. It hands the key and
		/// callback straight to Unregister, with no existence check, unlike the register methods
		/// below.
		/// </summary>
		public void UnregisterNotifyQuickAccessToolBarConfigurationMcJacquard2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationColorArrangeElement2

		public string GetQuickAccessToolBarConfigurationColorArrangeElement2()
		{
			// The third argument is the same empty string that the reset method writes, so a read
			// after a reset returns the same text that the getter is given as its default.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationColorArrangeElement2(string value)
		{
			// The caller's string is stored as given. Nothing here rejects null or empty input.
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationColorArrangeElement2()
		{
			// Writes the default as a real stored value instead of removing the key. The register
			// method depends on this to seed a missing entry.
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationColorArrangeElement2(Action<InterProcessDataKey> callback)
		{
			// Only a key with no stored value is seeded. An existing value is left untouched, even
			// an empty string. Example: on a fresh store the first subscriber causes an empty
			// string to be written, and a second subscriber finds the key present and skips the
			// write.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationColorArrangeElement2();
			}

			// Registration comes after seeding, so this callback is not yet attached when the seed
			// value is written.
			Register(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationColorArrangeElement2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationColorArrangeElement2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationKnittingArrangeElement2

		public string GetQuickAccessToolBarConfigurationKnittingArrangeElement2()
		{
			// Same pattern as the color entry above: the empty string is both the getter's default
			// and the reset value, and the flag is false.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationKnittingArrangeElement2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationKnittingArrangeElement2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, string.Empty, false);
		}

		/// <summary>
		/// The existence check and the reset are two separate calls. Between them, another writer
		/// could store a value that the reset then overwrites with the empty default.
		/// </summary>
		public void RegisterNotifyQuickAccessToolBarConfigurationKnittingArrangeElement2(Action<InterProcessDataKey> callback)
		{
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationKnittingArrangeElement2();
			}

			// Called whether or not seeding happened, so every registration reaches Register
			// exactly once.
			Register(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationKnittingArrangeElement2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingArrangeElement2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationKwPattern2

		public string GetQuickAccessToolBarConfigurationKwPattern2()
		{
			// Reads use the same false flag as the Set, Reset and Exists calls for this key.
			// Changing it in one place but not the others would make them address different
			// entries.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationKwPattern2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationKwPattern2()
		{
			// Resetting writes string.Empty through SetValue like any other set, so whatever
			// SetValue does on a write also happens on a reset.
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationKwPattern2(Action<InterProcessDataKey> callback)
		{
			// On first registration a key without a value is given the empty default, so later
			// reads find a stored entry rather than relying on the getter's default.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationKwPattern2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationKwPattern2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKwPattern2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationPattern2

		public string GetQuickAccessToolBarConfigurationPattern2()
		{
			// Returns the stored string, or the empty default passed as the third argument.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationPattern2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationPattern2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationPattern2(Action<InterProcessDataKey> callback)
		{
			// Seeding only happens on this register path. Calling the getter alone never writes a
			// value for the key.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationPattern2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationPattern2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationPattern2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationLineShape2

		public string GetQuickAccessToolBarConfigurationLineShape2()
		{
			// This key follows the same empty-string default as the other toolbar entries in this
			// file.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationLineShape2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationLineShape2()
		{
			// Keep this value in step with the getter's third argument. If they differ, a reset
			// would store something other than what an unset read returns.
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationLineShape2(Action<InterProcessDataKey> callback)
		{
			// When ExistsValue reports true, the reset is skipped and any stored value, including
			// a custom one, survives registration.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationLineShape2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationLineShape2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationLineShape2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationLineShapeKw2

		public string GetQuickAccessToolBarConfigurationLineShapeKw2()
		{
			// Default for this key is an empty string, matching its reset method.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationLineShapeKw2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationLineShapeKw2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationLineShapeKw2(Action<InterProcessDataKey> callback)
		{
			// Subscribing to this key never fails because the key is absent, since the missing
			// entry is created first.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationLineShapeKw2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationLineShapeKw2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationLineShapeKw2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationGradingShape2

		public string GetQuickAccessToolBarConfigurationGradingShape2()
		{
			// Reads this key with the shared false flag and the empty-string default.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationGradingShape2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationGradingShape2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationGradingShape2(Action<InterProcessDataKey> callback)
		{
			// Seeds the empty default only for a missing key, then registers.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationGradingShape2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationGradingShape2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationGradingShape2, callback);
		}
		#endregion

		#region QuickAccessToolBarConfigurationDesignPattern2

		public string GetQuickAccessToolBarConfigurationDesignPattern2()
		{
			// The last of the toolbar entries here, with the same empty-string default as the
			// others.
			return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, false, string.Empty);
		}

		public void SetQuickAccessToolBarConfigurationDesignPattern2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, value, false);
		}

		public void ResetToDefaultQuickAccessToolBarConfigurationDesignPattern2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, string.Empty, false);
		}

		public void RegisterNotifyQuickAccessToolBarConfigurationDesignPattern2(Action<InterProcessDataKey> callback)
		{
			// Same seed-then-register order as the groups above.
			if (ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, false) == false)
			{
				ResetToDefaultQuickAccessToolBarConfigurationDesignPattern2();
			}

			Register(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, callback);
		}

		public void UnregisterNotifyQuickAccessToolBarConfigurationDesignPattern2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern2, callback);
		}
		#endregion

		#region ShowKnittingElementFabricThumbnail

		public bool GetShowKnittingElementFabricThumbnail()
		{
			// Unlike the text settings, this flag defaults to true, and the reset method below
			// writes the same true.
			return GetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail, false, true);
		}

		public void SetShowKnittingElementFabricThumbnail(bool value)
		{
			SetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail, value, false);
		}

		public void ResetToDefaultShowKnittingElementFabricThumbnail()
		{
			// Writes true, matching the getter's default. This differs from the numbered variant
			// below, whose default is false.
			SetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail, true, false);
		}

		public void RegisterNotifyShowKnittingElementFabricThumbnail(Action<InterProcessDataKey> callback)
		{
			// A fresh store ends up holding true for this key after the first registration.
			if (ExistsValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail, false) == false)
			{
				ResetToDefaultShowKnittingElementFabricThumbnail();
			}

			Register(InterProcessDataKey.ShowKnittingElementFabricThumbnail, callback);
		}

		public void UnregisterNotifyShowKnittingElementFabricThumbnail(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShowKnittingElementFabricThumbnail, callback);
		}
		#endregion

		#region ShowKnittingElementFabricThumbnail2

		public bool GetShowKnittingElementFabricThumbnail2()
		{
			// Defaults to false, the opposite of the unnumbered key above. The two are separate
			// keys with separate defaults.
			return GetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, false, false);
		}

		public void SetShowKnittingElementFabricThumbnail2(bool value)
		{
			SetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, value, false);
		}

		public void ResetToDefaultShowKnittingElementFabricThumbnail2()
		{
			// Writes false, matching the getter's third argument for this key.
			SetValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, false, false);
		}

		public void RegisterNotifyShowKnittingElementFabricThumbnail2(Action<InterProcessDataKey> callback)
		{
			// On a fresh store the seed written here is false, not true as for the unnumbered key.
			if (ExistsValue(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, false) == false)
			{
				ResetToDefaultShowKnittingElementFabricThumbnail2();
			}

			Register(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, callback);
		}

		public void UnregisterNotifyShowKnittingElementFabricThumbnail2(Action<InterProcessDataKey> callback)
		{
			Unregister(InterProcessDataKey.ShowKnittingElementFabricThumbnail2, callback);
		}
		#endregion

		#region OptionsCompanyLogoImageData

		public string GetOptionsCompanyLogoImageData()
		{
			// The value is kept as a string with an empty default. No decoding or validation
			// happens here.
			return GetValue(InterProcessDataKey.OptionsCompanyLogoImageData, false, string.Empty);
		}

		public void SetOptionsCompanyLogoImageData(string value)
		{
			// The whole string is stored in one SetValue call, so its size is limited only by what
			// SetValue accepts.
			SetValue(InterProcessDataKey.OptionsCompanyLogoImageData, value, false);
		}

		public void ResetToDefaultOptionsCompanyLogoImageData()
		{
			SetValue(InterProcessDataKey.OptionsCompanyLogoImageData, string.Empty, false);
		}

		public void RegisterNotifyOptionsCompanyLogoImageData(Action<InterProcessDataKey> callback)
		{
			// A missing entry is seeded with an empty string before the callback is attached.
			if (ExistsValue(InterProcessDataKey.OptionsCompanyLogoImageData, false) == false)
			{
				ResetToDefaultOptionsCompanyLogoImageData();
			}

			Register(InterProcessDataKey.OptionsCompanyLogoImageData, callback);
		}

		public void UnregisterNotifyOptionsCompanyLogoImageData(Action<InterProcessDataKey> callback)
		{
			// Removes the callback from this key. As elsewhere in this file, unregistering does
			// not touch the stored value.
			Unregister(InterProcessDataKey.OptionsCompanyLogoImageData, callback);
		}
		#endregion
		#endregion Public methods
	}
}
