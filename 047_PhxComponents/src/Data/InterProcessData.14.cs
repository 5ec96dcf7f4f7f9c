using System.Xml.Linq;

namespace Phx.Components.Data
{
	public partial class InterprocessData : IInterProcessData
	{
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Get last border color of last separate file explorer, used to differ the separate Show() is for which component.
		/// </summary>
		public void ResetToDefaultLastDisplayOptionTableFormBorderColor()
		{
			// Writes string.Empty, the same value GetLastDisplayOptionTableFormBorderColor-style
			// getters use as fallback, so a reset key and a never-set key read alike.
			SetValue(InterProcessDataKey.LastDisplayOptionTableFormBorderColor, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the last border color of last separate file explorer, used to differ the separate Show() is for which component.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayOptionTableFormBorderColor(System.Action<InterProcessDataKey> callback)
		{
			// Seeds the key with its default only when it is absent, before the callback is
			// attached. The callback is therefore never attached to a key the store does not hold,
			// and an existing value is never overwritten by registering.
			if (!ExistsValue(InterProcessDataKey.LastDisplayOptionTableFormBorderColor))
			{
				this.ResetToDefaultLastDisplayOptionTableFormBorderColor();
			}

			// Registration comes after the seeding step. Moving it before the reset would attach
			// the callback while the default is still being written.
			this.Register(InterProcessDataKey.LastDisplayOptionTableFormBorderColor, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayOptionTableFormBorderColor"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayOptionTableFormBorderColor(System.Action<InterProcessDataKey> callback)
		{
			// Unregistering does not remove or reset the stored value. The key keeps its last
			// value after the callback is gone.
			this.Unregister(InterProcessDataKey.LastDisplayOptionTableFormBorderColor, callback);
		}


		/// <summary>
		/// Get last properties of last yarn carrier view, as xml serialized data.
		/// The properties are loaded from database earlier on program start.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayOptionYcViewProperties"/>.</returns>
		public string GetLastDisplayOptionYcViewProperties()
		{
			// Every accessor passes isVersionIndependend: false. Reads of a missing key rely on
			// the explicit defaultValue given here, string.Empty.
			return this.GetValue(InterProcessDataKey.LastDisplayOptionYcViewProperties, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Set last properties of last yarn carrier view, as xml serialized data.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayOptionYcViewProperties"/>.</returns>
		public void SetLastDisplayOptionYcViewProperties(string value)
		{
			// Any string is stored as given, and no XML check is made here. Readers of this key
			// must cope with content that does not parse.
			SetValue(InterProcessDataKey.LastDisplayOptionYcViewProperties, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Get last properties of last yarn carrier view, as xml serialized data.
		/// </summary>
		public void ResetToDefaultLastDisplayOptionYcViewProperties()
		{
			SetValue(InterProcessDataKey.LastDisplayOptionYcViewProperties, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the last properties of last yarn carrier view, as xml serialized data.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayOptionYcViewProperties(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.LastDisplayOptionYcViewProperties))
			{
				// Seeds the key with string.Empty when absent, so the callback is attached to an
				// existing key.
				this.ResetToDefaultLastDisplayOptionYcViewProperties();
			}

			// Registered only after the key is known to exist, see the seeding step above.
			this.Register(InterProcessDataKey.LastDisplayOptionYcViewProperties, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayOptionYcViewProperties"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayOptionYcViewProperties(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDisplayOptionYcViewProperties, callback);
		}


		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Get marked lines with physical drawing area.
		/// <see cref="NavigateGlobalMode.Selection"/> signals that the drawing area shall be used.
		/// The lines might be empty or invalid when <see cref="NavigateGlobalMode"/> is different from <see cref="NavigateGlobalMode.Selection"/>.
		/// Has expected default values if <see cref="NavigateGlobalMode.Selection"/>.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.</returns>
		public string GetLastDisplayContainerTableShapeLine()
		{
			// Returns string.Empty when unset, which callers must treat like "no lines".
			return this.GetValue(InterProcessDataKey.LastDisplayContainerTableShapeLine, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Set marked lines with physical drawing area.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.</returns>
		public void SetLastDisplayContainerTableShapeLine(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayContainerTableShapeLine, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// (Yarn Carrier Perspective, Master Mode only) Get marked lines with physical drawing area.
		/// <see cref="NavigateGlobalMode.Selection"/> signals that the drawing area shall be used.
		/// The lines might be empty or invalid when <see cref="NavigateGlobalMode"/> is different from <see cref="NavigateGlobalMode.Selection"/>.
		/// Has expected default values if <see cref="NavigateGlobalMode.Selection"/>.
		/// </summary>
		public void ResetToDefaultLastDisplayContainerTableShapeLine()
		{
			// Resets to string.Empty, the same value the getter falls back to.
			SetValue(InterProcessDataKey.LastDisplayContainerTableShapeLine, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the (Yarn Carrier Perspective, Master Mode only) Get marked lines with physical drawing area.
		/// <see cref="NavigateGlobalMode.Selection"/> signals that the drawing area shall be used.
		/// The lines might be empty or invalid when <see cref="NavigateGlobalMode"/> is different from <see cref="NavigateGlobalMode.Selection"/>.
		/// Has expected default values if <see cref="NavigateGlobalMode.Selection"/>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayContainerTableShapeLine(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.LastDisplayContainerTableShapeLine))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultLastDisplayContainerTableShapeLine();
			}

			this.Register(InterProcessDataKey.LastDisplayContainerTableShapeLine, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayContainerTableShapeLine(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDisplayContainerTableShapeLine, callback);
		}


		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Last global <see cref="PositionedMark"/>s.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableFormMarks"/>.</returns>
		public string GetLastDisplayContainerTableFormMarks()
		{
			// The fallback is string.Empty, matching
			// ResetToDefaultLastDisplayContainerTableFormMarks.
			return this.GetValue(InterProcessDataKey.LastDisplayContainerTableFormMarks, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Last global <see cref="PositionedMark"/>s.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableFormMarks"/>.</returns>
		public void SetLastDisplayContainerTableFormMarks(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayContainerTableFormMarks, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Last global <see cref="PositionedMark"/>s.
		/// </summary>
		public void ResetToDefaultLastDisplayContainerTableFormMarks()
		{
			// Resets to string.Empty, matching the getter's fallback.
			SetValue(InterProcessDataKey.LastDisplayContainerTableFormMarks, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Last global <see cref="PositionedMark"/>s.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayContainerTableFormMarks(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.LastDisplayContainerTableFormMarks))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultLastDisplayContainerTableFormMarks();
			}

			this.Register(InterProcessDataKey.LastDisplayContainerTableFormMarks, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayContainerTableFormMarks"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayContainerTableFormMarks(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDisplayContainerTableFormMarks, callback);
		}


		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Path to the last shape.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableFormBorderColor"/>.</returns>
		public string GetLastDisplayContainerTableFormBorderColor()
		{
			// The fallback is string.Empty, matching
			// ResetToDefaultLastDisplayContainerTableFormBorderColor.
			return this.GetValue(InterProcessDataKey.LastDisplayContainerTableFormBorderColor, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerTableFormBorderColor"/>.</returns>
		public void SetLastDisplayContainerTableFormBorderColor(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayContainerTableFormBorderColor, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Path to the last shape.
		/// </summary>
		public void ResetToDefaultLastDisplayContainerTableFormBorderColor()
		{
			// Resets to string.Empty, matching the getter.
			SetValue(InterProcessDataKey.LastDisplayContainerTableFormBorderColor, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Path to the last shape.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayContainerTableFormBorderColor(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.LastDisplayContainerTableFormBorderColor))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultLastDisplayContainerTableFormBorderColor();
			}

			this.Register(InterProcessDataKey.LastDisplayContainerTableFormBorderColor, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayContainerTableFormBorderColor"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayContainerTableFormBorderColor(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDisplayContainerTableFormBorderColor, callback);
		}


		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Get last properties of last yarn carrier view, as xml serialized data.
		/// The properties are loaded from database earlier on program start.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerYcViewProperties"/>.</returns>
		public string GetLastDisplayContainerYcViewProperties()
		{
			// The fallback is string.Empty, matching the reset method for this key.
			return this.GetValue(InterProcessDataKey.LastDisplayContainerYcViewProperties, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Set last properties of last yarn carrier view, as xml serialized data.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.LastDisplayContainerYcViewProperties"/>.</returns>
		public void SetLastDisplayContainerYcViewProperties(string value)
		{
			SetValue(InterProcessDataKey.LastDisplayContainerYcViewProperties, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Get last properties of last yarn carrier view, as xml serialized data.
		/// </summary>
		public void ResetToDefaultLastDisplayContainerYcViewProperties()
		{
			// Resets to string.Empty, matching the getter.
			SetValue(InterProcessDataKey.LastDisplayContainerYcViewProperties, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the (Yarn Carrier Perspective, Master Mode only) Per Container value from <see cref="InterProcessDataKey.LastDisplayContainerTableShapeLine"/>.
		/// Get last properties of last yarn carrier view, as xml serialized data.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyLastDisplayContainerYcViewProperties(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.LastDisplayContainerYcViewProperties))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultLastDisplayContainerYcViewProperties();
			}

			this.Register(InterProcessDataKey.LastDisplayContainerYcViewProperties, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.LastDisplayContainerYcViewProperties"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyLastDisplayContainerYcViewProperties(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.LastDisplayContainerYcViewProperties, callback);
		}


		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="ShapeOfWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>
		/// will be set.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableShapeLineOpenBefore"/>.</returns>
		public bool GetWasTableShapeLineOpenBefore()
		{
			// The fallback is false, so an unset key reads as "was not open before".
			return this.GetValue(InterProcessDataKey.WasTableShapeLineOpenBefore, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="ShapeOfWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>
		/// will be set.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableShapeLineOpenBefore"/>.</returns>
		public void SetWasTableShapeLineOpenBefore(bool value)
		{
			SetValue(InterProcessDataKey.WasTableShapeLineOpenBefore, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Did a previous yarn carrier module session happen with the open <see cref="ShapeOfWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>
		/// will be set.
		/// </summary>
		public void ResetToDefaultWasTableShapeLineOpenBefore()
		{
			// Resets to false. This equals the C# default of bool, but it is written explicitly so
			// that the key exists afterwards.
			SetValue(InterProcessDataKey.WasTableShapeLineOpenBefore, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Did a previous yarn carrier module session happen with the open <see cref="ShapeOfWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>
		/// will be set.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyWasTableShapeLineOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.WasTableShapeLineOpenBefore))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultWasTableShapeLineOpenBefore();
			}

			this.Register(InterProcessDataKey.WasTableShapeLineOpenBefore, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.WasTableShapeLineOpenBefore"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyWasTableShapeLineOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.WasTableShapeLineOpenBefore, callback);
		}


		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="InspectionProcessBuildBenchmarksWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>
		/// will be set.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableFormMarksOpenBefore"/>.</returns>
		public bool GetWasTableFormMarksOpenBefore()
		{
			// The fallback is false, matching the reset method.
			return this.GetValue(InterProcessDataKey.WasTableFormMarksOpenBefore, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="InspectionProcessBuildBenchmarksWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>
		/// will be set.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableFormMarksOpenBefore"/>.</returns>
		public void SetWasTableFormMarksOpenBefore(bool value)
		{
			SetValue(InterProcessDataKey.WasTableFormMarksOpenBefore, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Did a previous yarn carrier module session happen with the open <see cref="InspectionProcessBuildBenchmarksWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>
		/// will be set.
		/// </summary>
		public void ResetToDefaultWasTableFormMarksOpenBefore()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.WasTableFormMarksOpenBefore, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Did a previous yarn carrier module session happen with the open <see cref="InspectionProcessBuildBenchmarksWindow"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value, the value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>
		/// will be set.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyWasTableFormMarksOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.WasTableFormMarksOpenBefore))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultWasTableFormMarksOpenBefore();
			}

			this.Register(InterProcessDataKey.WasTableFormMarksOpenBefore, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.WasTableFormMarksOpenBefore"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyWasTableFormMarksOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.WasTableFormMarksOpenBefore, callback);
		}


		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="Color"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value.
		/// The value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>
		/// will be set.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableFormBorderColorOpenBefore"/>.</returns>
		public bool GetWasTableFormBorderColorOpenBefore()
		{
			// The fallback is false, matching the reset method.
			return this.GetValue(InterProcessDataKey.WasTableFormBorderColorOpenBefore, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Did a previous yarn carrier module session happen with the open <see cref="Color"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value.
		/// The value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>
		/// will be set.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasTableFormBorderColorOpenBefore"/>.</returns>
		public void SetWasTableFormBorderColorOpenBefore(bool value)
		{
			SetValue(InterProcessDataKey.WasTableFormBorderColorOpenBefore, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Did a previous yarn carrier module session happen with the open <see cref="Color"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value.
		/// The value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>
		/// will be set.
		/// </summary>
		public void ResetToDefaultWasTableFormBorderColorOpenBefore()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.WasTableFormBorderColorOpenBefore, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Did a previous yarn carrier module session happen with the open <see cref="Color"/> in this perspective,
		/// signaled by the occurance of the bool <c>true</c> as settings-value.
		/// The value is stored if it changes;
		/// If it is <c>false</c>, for example at initial start, <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>
		/// will be set.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyWasTableFormBorderColorOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.WasTableFormBorderColorOpenBefore))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultWasTableFormBorderColorOpenBefore();
			}

			this.Register(InterProcessDataKey.WasTableFormBorderColorOpenBefore, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.WasTableFormBorderColorOpenBefore"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyWasTableFormBorderColorOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.WasTableFormBorderColorOpenBefore, callback);
		}


		/// <summary>
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasYcViewPropertiesOpenBefore"/>.</returns>
		public bool GetWasYcViewPropertiesOpenBefore()
		{
			// The fallback is false, matching ResetToDefaultWasYcViewPropertiesOpenBefore.
			return this.GetValue(InterProcessDataKey.WasYcViewPropertiesOpenBefore, isVersionIndependend: false, defaultValue: false);
		}
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.WasYcViewPropertiesOpenBefore"/>.</returns>
		public void SetWasYcViewPropertiesOpenBefore(bool value)
		{
			SetValue(InterProcessDataKey.WasYcViewPropertiesOpenBefore, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// </summary>
		public void ResetToDefaultWasYcViewPropertiesOpenBefore()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.WasYcViewPropertiesOpenBefore, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the 
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyWasYcViewPropertiesOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.WasYcViewPropertiesOpenBefore))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultWasYcViewPropertiesOpenBefore();
			}

			this.Register(InterProcessDataKey.WasYcViewPropertiesOpenBefore, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.WasYcViewPropertiesOpenBefore"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyWasYcViewPropertiesOpenBefore(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.WasYcViewPropertiesOpenBefore, callback);
		}


		/// <summary>
		/// Whether <see cref="ShapeOfWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>.</returns>
		public bool GetOpenTableShapeLineInitially()
		{
			// The fallback is false, matching the reset method.
			return this.GetValue(InterProcessDataKey.OpenTableShapeLineInitially, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Whether <see cref="ShapeOfWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>.</returns>
		public void SetOpenTableShapeLineInitially(bool value)
		{
			SetValue(InterProcessDataKey.OpenTableShapeLineInitially, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Whether <see cref="ShapeOfWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		public void ResetToDefaultOpenTableShapeLineInitially()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.OpenTableShapeLineInitially, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Whether <see cref="ShapeOfWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyOpenTableShapeLineInitially(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.OpenTableShapeLineInitially))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultOpenTableShapeLineInitially();
			}

			this.Register(InterProcessDataKey.OpenTableShapeLineInitially, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.OpenTableShapeLineInitially"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyOpenTableShapeLineInitially(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.OpenTableShapeLineInitially, callback);
		}


		/// <summary>
		/// Whether <see cref="InspectionProcessBuildBenchmarksWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>.</returns>
		public bool GetOpenTableFormMarksInitially()
		{
			// The fallback is false, matching the reset method.
			return this.GetValue(InterProcessDataKey.OpenTableFormMarksInitially, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Whether <see cref="InspectionProcessBuildBenchmarksWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>.</returns>
		public void SetOpenTableFormMarksInitially(bool value)
		{
			SetValue(InterProcessDataKey.OpenTableFormMarksInitially, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Whether <see cref="InspectionProcessBuildBenchmarksWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		public void ResetToDefaultOpenTableFormMarksInitially()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.OpenTableFormMarksInitially, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Whether <see cref="InspectionProcessBuildBenchmarksWindow"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyOpenTableFormMarksInitially(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.OpenTableFormMarksInitially))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultOpenTableFormMarksInitially();
			}

			this.Register(InterProcessDataKey.OpenTableFormMarksInitially, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.OpenTableFormMarksInitially"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyOpenTableFormMarksInitially(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.OpenTableFormMarksInitially, callback);
		}


		/// <summary>
		/// Whether <see cref="Color"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// Default is <see langword="false"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>.</returns>
		public bool GetOpenTableFormBorderColorInitially()
		{
			// The fallback is false, matching the reset method.
			return this.GetValue(InterProcessDataKey.OpenTableFormBorderColorInitially, isVersionIndependend: false, defaultValue: false);
		}
		/// <summary>
		/// Whether <see cref="Color"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>.</returns>
		public void SetOpenTableFormBorderColorInitially(bool value)
		{
			SetValue(InterProcessDataKey.OpenTableFormBorderColorInitially, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Whether <see cref="Color"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// </summary>
		public void ResetToDefaultOpenTableFormBorderColorInitially()
		{
			// Resets to false, matching the getter.
			SetValue(InterProcessDataKey.OpenTableFormBorderColorInitially, false, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Whether <see cref="Color"/> shall even be opened initially (e.g. checkbox in view menu item),
		/// default is <c>false</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyOpenTableFormBorderColorInitially(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.OpenTableFormBorderColorInitially))
			{
				// Seeds the key with false before registering.
				this.ResetToDefaultOpenTableFormBorderColorInitially();
			}

			this.Register(InterProcessDataKey.OpenTableFormBorderColorInitially, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.OpenTableFormBorderColorInitially"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyOpenTableFormBorderColorInitially(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.OpenTableFormBorderColorInitially, callback);
		}


		/// <summary>
		/// default is <c>true</c>.
		/// Default is <see langword="true"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenYcViewPropertiesInitially"/>.</returns>
		public bool GetOpenYcViewPropertiesInitially()
		{
			// The fallback is true, and it must match the value written by
			// ResetToDefaultOpenYcViewPropertiesInitially. Otherwise a key that was never set and
			// a key that was reset would read differently.
			return this.GetValue(InterProcessDataKey.OpenYcViewPropertiesInitially, isVersionIndependend: false, defaultValue: true);
		}
		/// <summary>
		/// default is <c>true</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.OpenYcViewPropertiesInitially"/>.</returns>
		public void SetOpenYcViewPropertiesInitially(bool value)
		{
			SetValue(InterProcessDataKey.OpenYcViewPropertiesInitially, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// default is <c>true</c>.
		/// </summary>
		public void ResetToDefaultOpenYcViewPropertiesInitially()
		{
			// The default here is true, unlike every other flag in this file, so resetting to the
			// C# default of bool would turn this option off instead of restoring it. Keep this
			// value equal to the fallback in GetOpenYcViewPropertiesInitially.
			SetValue(InterProcessDataKey.OpenYcViewPropertiesInitially, true, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the default is <c>true</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyOpenYcViewPropertiesInitially(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.OpenYcViewPropertiesInitially))
			{
				// Seeds the key with true, not false, so a subscriber that reads the value right
				// after registering sees the same default as the getter.
				this.ResetToDefaultOpenYcViewPropertiesInitially();
			}

			this.Register(InterProcessDataKey.OpenYcViewPropertiesInitially, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.OpenYcViewPropertiesInitially"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyOpenYcViewPropertiesInitially(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.OpenYcViewPropertiesInitially, callback);
		}


		/// <summary>
		/// Can-dock-tool-window latest values from a program start or one session, see <see cref="InterProcessDataKey.GermanyBuild"/> for an example use case of this key.
		/// Default is <see langword="null"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.CanDockToolWindowSettings"/>.</returns>
		public XElement? GetCanDockToolWindowSettings()
		{
			// The fallback is a null XElement, so callers must handle null both before the
			// settings are first stored and after a reset.
			return this.GetValue(InterProcessDataKey.CanDockToolWindowSettings, isVersionIndependend: false, defaultValue: default(XElement?));
		}
		/// <summary>
		/// Can-dock-tool-window latest values from a program start or one session, see <see cref="InterProcessDataKey.GermanyBuild"/> for an example use case of this key.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.CanDockToolWindowSettings"/>.</returns>
		public void SetCanDockToolWindowSettings(XElement? value)
		{
			SetValue(InterProcessDataKey.CanDockToolWindowSettings, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Can-dock-tool-window latest values from a program start or one session, see <see cref="InterProcessDataKey.GermanyBuild"/> for an example use case of this key.
		/// </summary>
		public void ResetToDefaultCanDockToolWindowSettings()
		{
			// Stores null explicitly rather than removing the key, so ExistsValue stays true after
			// a reset and a later register call does not seed it again.
			SetValue(InterProcessDataKey.CanDockToolWindowSettings, default(XElement?), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Can-dock-tool-window latest values from a program start or one session, see <see cref="InterProcessDataKey.GermanyBuild"/> for an example use case of this key.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyCanDockToolWindowSettings(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.CanDockToolWindowSettings))
			{
				// Seeds the key with a null XElement so that the key exists before the callback is
				// attached. Subscribers must expect a null value at that point.
				this.ResetToDefaultCanDockToolWindowSettings();
			}

			this.Register(InterProcessDataKey.CanDockToolWindowSettings, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.CanDockToolWindowSettings"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyCanDockToolWindowSettings(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.CanDockToolWindowSettings, callback);
		}


		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// Default Value is {X = 200, Y = 200}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormBorderColorInitialFloatingPoint"/>.</returns>
		public Position<double> GetTableFormBorderColorInitialFloatingPoint()
		{
			// The fallback is a new Position of (200, 200), X and Y in the same units the window
			// uses. A fresh instance is built on each call, so callers never share one default
			// object.
			return this.GetValue(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint, isVersionIndependend: false, defaultValue: new Position<double>(200, 200));
		}
		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormBorderColorInitialFloatingPoint"/>.</returns>
		public void SetTableFormBorderColorInitialFloatingPoint(Position<double> value)
		{
			SetValue(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		public void ResetToDefaultTableFormBorderColorInitialFloatingPoint()
		{
			// Must stay equal to the fallback in the getter, (200, 200). Otherwise a reset and a
			// missing key would place the window differently.
			SetValue(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint, new Position<double>(200, 200), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyTableFormBorderColorInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint))
			{
				// Seeds the key with (200, 200) before registering, so the stored point equals the
				// getter's fallback.
				this.ResetToDefaultTableFormBorderColorInitialFloatingPoint();
			}

			this.Register(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.TableFormBorderColorInitialFloatingPoint"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyTableFormBorderColorInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.TableFormBorderColorInitialFloatingPoint, callback);
		}


		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// Default Value is {X = 748, Y = 748}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormBorderColorInitialSize"/>.</returns>
		public Position<double> GetTableFormBorderColorInitialSize()
		{
			// For this size the fallback is (748, 748): X is the width and Y the height, reusing
			// Position<double> as a size.
			return this.GetValue(InterProcessDataKey.TableFormBorderColorInitialSize, isVersionIndependend: false, defaultValue: new Position<double>(748, 748));
		}
		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormBorderColorInitialSize"/>.</returns>
		public void SetTableFormBorderColorInitialSize(Position<double> value)
		{
			SetValue(InterProcessDataKey.TableFormBorderColorInitialSize, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		public void ResetToDefaultTableFormBorderColorInitialSize()
		{
			// Resets to (748, 748), the same size the getter falls back to. Keep both literals in
			// step when changing the default.
			SetValue(InterProcessDataKey.TableFormBorderColorInitialSize, new Position<double>(748, 748), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyTableFormBorderColorInitialSize(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableFormBorderColorInitialSize))
			{
				// Seeds the key with (748, 748) before registering.
				this.ResetToDefaultTableFormBorderColorInitialSize();
			}

			this.Register(InterProcessDataKey.TableFormBorderColorInitialSize, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.TableFormBorderColorInitialSize"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyTableFormBorderColorInitialSize(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.TableFormBorderColorInitialSize, callback);
		}


		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// Default Value is {X = 200, Y = 200}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormMarksInitialFloatingPoint"/>.</returns>
		public Position<double> GetTableFormMarksInitialFloatingPoint()
		{
			// The fallback point is (200, 200), the same start point as the other floating tool
			// windows here.
			return this.GetValue(InterProcessDataKey.TableFormMarksInitialFloatingPoint, isVersionIndependend: false, defaultValue: new Position<double>(200, 200));
		}
		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormMarksInitialFloatingPoint"/>.</returns>
		public void SetTableFormMarksInitialFloatingPoint(Position<double> value)
		{
			SetValue(InterProcessDataKey.TableFormMarksInitialFloatingPoint, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		public void ResetToDefaultTableFormMarksInitialFloatingPoint()
		{
			// Resets to (200, 200), matching the getter's fallback for this key.
			SetValue(InterProcessDataKey.TableFormMarksInitialFloatingPoint, new Position<double>(200, 200), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyTableFormMarksInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableFormMarksInitialFloatingPoint))
			{
				// Seeds the key with (200, 200) before registering.
				this.ResetToDefaultTableFormMarksInitialFloatingPoint();
			}

			this.Register(InterProcessDataKey.TableFormMarksInitialFloatingPoint, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.TableFormMarksInitialFloatingPoint"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyTableFormMarksInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.TableFormMarksInitialFloatingPoint, callback);
		}


		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// Default Value is {X = 700, Y = 400}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormMarksInitialSize"/>.</returns>
		public Position<double> GetTableFormMarksInitialSize()
		{
			// The fallback size is (700, 400): 700 wide and 400 high, so unlike the other windows
			// this one is not square.
			return this.GetValue(InterProcessDataKey.TableFormMarksInitialSize, isVersionIndependend: false, defaultValue: new Position<double>(700, 400));
		}
		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.TableFormMarksInitialSize"/>.</returns>
		public void SetTableFormMarksInitialSize(Position<double> value)
		{
			SetValue(InterProcessDataKey.TableFormMarksInitialSize, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		public void ResetToDefaultTableFormMarksInitialSize()
		{
			// Resets to (700, 400), matching the getter. Swapping the two numbers would give a
			// tall window instead of a wide one.
			SetValue(InterProcessDataKey.TableFormMarksInitialSize, new Position<double>(700, 400), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyTableFormMarksInitialSize(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.TableFormMarksInitialSize))
			{
				// Seeds the key with (700, 400) before registering.
				this.ResetToDefaultTableFormMarksInitialSize();
			}

			this.Register(InterProcessDataKey.TableFormMarksInitialSize, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.TableFormMarksInitialSize"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyTableFormMarksInitialSize(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.TableFormMarksInitialSize, callback);
		}


		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// Default Value is {X = 200, Y = 200}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint"/>.</returns>
		public Position<double> GetToolWindowYarnCarrierInitialFloatingPoint()
		{
			// The fallback point is (200, 200), matching the other tool windows.
			return this.GetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint, isVersionIndependend: false, defaultValue: new Position<double>(200, 200));
		}
		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint"/>.</returns>
		public void SetToolWindowYarnCarrierInitialFloatingPoint(Position<double> value)
		{
			SetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		public void ResetToDefaultToolWindowYarnCarrierInitialFloatingPoint()
		{
			// Resets to (200, 200), matching the getter's fallback.
			SetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint, new Position<double>(200, 200), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyToolWindowYarnCarrierInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint))
			{
				// Seeds the key with (200, 200) before registering.
				this.ResetToDefaultToolWindowYarnCarrierInitialFloatingPoint();
			}

			this.Register(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyToolWindowYarnCarrierInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.ToolWindowYarnCarrierInitialFloatingPoint, callback);
		}


		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// Default Value is {X = 1220, Y = 880}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialSize"/>.</returns>
		public Position<double> GetToolWindowYarnCarrierInitialSize()
		{
			// The fallback size is (1220, 880), the largest default window in this file.
			return this.GetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialSize, isVersionIndependend: false, defaultValue: new Position<double>(1220, 880));
		}
		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialSize"/>.</returns>
		public void SetToolWindowYarnCarrierInitialSize(Position<double> value)
		{
			SetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialSize, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// </summary>
		public void ResetToDefaultToolWindowYarnCarrierInitialSize()
		{
			// Resets to (1220, 880), matching the getter. Both literals must be changed together.
			SetValue(InterProcessDataKey.ToolWindowYarnCarrierInitialSize, new Position<double>(1220, 880), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyToolWindowYarnCarrierInitialSize(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.ToolWindowYarnCarrierInitialSize))
			{
				// Seeds the key with (1220, 880) before registering.
				this.ResetToDefaultToolWindowYarnCarrierInitialSize();
			}

			this.Register(InterProcessDataKey.ToolWindowYarnCarrierInitialSize, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.ToolWindowYarnCarrierInitialSize"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyToolWindowYarnCarrierInitialSize(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.ToolWindowYarnCarrierInitialSize, callback);
		}


		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// Default Value is {X = 15, Y = 15}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint"/>.</returns>
		public Position<double> GetSingleShapeShapeTableInitialFloatingPoint()
		{
			// The fallback point is (15, 15), much closer to the origin than the (200, 200) used
			// by the other windows.
			return this.GetValue(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint, isVersionIndependend: false, defaultValue: new Position<double>(15, 15));
		}
		/// <summary>
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint"/>.</returns>
		public void SetSingleShapeShapeTableInitialFloatingPoint(Position<double> value)
		{
			SetValue(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		public void ResetToDefaultSingleShapeShapeTableInitialFloatingPoint()
		{
			// Resets to (15, 15), matching the getter's fallback for this key.
			SetValue(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint, new Position<double>(15, 15), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow point, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifySingleShapeShapeTableInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint))
			{
				// Seeds the key with (15, 15) before registering.
				this.ResetToDefaultSingleShapeShapeTableInitialFloatingPoint();
			}

			this.Register(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifySingleShapeShapeTableInitialFloatingPoint(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SingleShapeShapeTableInitialFloatingPoint, callback);
		}


		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// Default Value is {X = 1340, Y = 400}
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SingleShapeShapeTableInitialSize"/>.</returns>
		public Position<double> GetSingleShapeShapeTableInitialSize()
		{
			// The fallback size is (1340, 400): a wide, low window.
			return this.GetValue(InterProcessDataKey.SingleShapeShapeTableInitialSize, isVersionIndependend: false, defaultValue: new Position<double>(1340, 400));
		}
		/// <summary>
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SingleShapeShapeTableInitialSize"/>.</returns>
		public void SetSingleShapeShapeTableInitialSize(Position<double> value)
		{
			SetValue(InterProcessDataKey.SingleShapeShapeTableInitialSize, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// </summary>
		public void ResetToDefaultSingleShapeShapeTableInitialSize()
		{
			// Resets to (1340, 400), matching the getter.
			SetValue(InterProcessDataKey.SingleShapeShapeTableInitialSize, new Position<double>(1340, 400), isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Initial floating widow size, that is configuration which is meant for testing purposes,
		/// used before <see cref="InterProcessDataKey.CanDockToolWindowSettings"/> are loaded.
		/// If this value is missing, a value calculated from <c>other variables</c> must be set later on by the <c>owner</c>.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifySingleShapeShapeTableInitialSize(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SingleShapeShapeTableInitialSize))
			{
				// Seeds the key with (1340, 400) before registering.
				this.ResetToDefaultSingleShapeShapeTableInitialSize();
			}

			this.Register(InterProcessDataKey.SingleShapeShapeTableInitialSize, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.SingleShapeShapeTableInitialSize"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifySingleShapeShapeTableInitialSize(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SingleShapeShapeTableInitialSize, callback);
		}


		/// <summary>
		/// Get path configuration value for the last modules pattern-parameter that was used throughout the whole system.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.PatternParameterTemplatePathForModule"/>.</returns>
		public string GetPatternParameterTemplatePathForModule()
		{
			// Empty string means no template path has been stored, so callers must check for it
			// before using the value as a path.
			return this.GetValue(InterProcessDataKey.PatternParameterTemplatePathForModule, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Set path configuration value for the last modules pattern-parameter that was used throughout the whole system.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.PatternParameterTemplatePathForModule"/>.</returns>
		public void SetPatternParameterTemplatePathForModule(string value)
		{
			SetValue(InterProcessDataKey.PatternParameterTemplatePathForModule, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Get path configuration value for the last modules pattern-parameter that was used throughout the whole system.
		/// </summary>
		public void ResetToDefaultPatternParameterTemplatePathForModule()
		{
			// Resets to string.Empty, matching the getter.
			SetValue(InterProcessDataKey.PatternParameterTemplatePathForModule, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Get path configuration value for the last modules pattern-parameter that was used throughout the whole system.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyPatternParameterTemplatePathForModule(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.PatternParameterTemplatePathForModule))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultPatternParameterTemplatePathForModule();
			}

			this.Register(InterProcessDataKey.PatternParameterTemplatePathForModule, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.PatternParameterTemplatePathForModule"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyPatternParameterTemplatePathForModule(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.PatternParameterTemplatePathForModule, callback);
		}


		/// <summary>
		/// Latest suppressed <see cref="PhxMessageBoxView"/> per id-frame and dialog id, as json serialized <see cref="PhxMessageBoxSupression"/>.
		/// Currently one dialog id is used throughout the system. The dialog id is made accessible, because it is supposed to be changed
		/// when a major software version is introduced, independent from the id-frame.
		/// The options gets bigger and so the values of the setting is overwritten.
		/// Stage 0: Added error suppression when CPS is not installed correctly.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2"/>.</returns>
		public string GetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2()
		{
			// Empty string is the fallback, so a parser of the stored JSON must accept an empty
			// value as "nothing suppressed" before anything is stored.
			return this.GetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Latest suppressed <see cref="PhxMessageBoxView"/> per id-frame and dialog id, as json serialized <see cref="PhxMessageBoxSupression"/>.
		/// Currently one dialog id is used throughout the system. The dialog id is made accessible, because it is supposed to be changed
		/// when a major software version is introduced, independent from the id-frame.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2"/>.</returns>
		public void SetSuppressiblePhxMessageBoxSuppressedMessageBoxesV2(string value)
		{
			SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Latest suppressed <see cref="PhxMessageBoxView"/> per id-frame and dialog id, as json serialized <see cref="PhxMessageBoxSupression"/>.
		/// Currently one dialog id is used throughout the system. The dialog id is made accessible, because it is supposed to be changed
		/// when a major software version is introduced, independent from the id-frame.
		/// </summary>
		public void ResetToDefaultSuppressiblePhxMessageBoxSuppressedMessageBoxesV2()
		{
			// Writing string.Empty clears every stored suppression for this key at once, not a
			// single dialog's entry.
			SetValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Latest suppressed <see cref="PhxMessageBoxView"/> per id-frame and dialog id, as json serialized <see cref="PhxMessageBoxSupression"/>.
		/// Currently one dialog id is used throughout the system. The dialog id is made accessible, because it is supposed to be changed
		/// when a major software version is introduced, independent from the id-frame.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifySuppressiblePhxMessageBoxSuppressedMessageBoxesV2(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2))
			{
				// Seeds the key with string.Empty before the callback is attached, so a subscriber
				// may receive or read an empty string and not JSON.
				this.ResetToDefaultSuppressiblePhxMessageBoxSuppressedMessageBoxesV2();
			}

			this.Register(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifySuppressiblePhxMessageBoxSuppressedMessageBoxesV2(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.SuppressiblePhxMessageBoxSuppressedMessageBoxesV2, callback);
		}


		/// <summary>
		/// Stored Toolbar (QAT)-Settings for knitting element.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2"/>.</returns>
		public string GetQuickAccessToolBarConfigurationKnittingElement2()
		{
			// Empty string means no stored toolbar layout, which is also what a reset writes.
			return this.GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Set Stored Toolbar (QAT)-Settings for knitting element.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2"/>.</returns>
		public void SetQuickAccessToolBarConfigurationKnittingElement2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Stored Toolbar (QAT)-Settings for knitting element.
		/// </summary>
		public void ResetToDefaultQuickAccessToolBarConfigurationKnittingElement2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Stored Toolbar (QAT)-Settings for knitting element.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyQuickAccessToolBarConfigurationKnittingElement2(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultQuickAccessToolBarConfigurationKnittingElement2();
			}

			this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyQuickAccessToolBarConfigurationKnittingElement2(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationKnittingElement2, callback);
		}


		/// <summary>
		/// Stored Toolbar (QAT)-Settings for pattern element.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2"/>.</returns>
		public string GetQuickAccessToolBarConfigurationPatternElement2()
		{
			// Empty string means no stored toolbar layout, which is also what a reset writes.
			return this.GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Set Stored Toolbar (QAT)-Settings for pattern element.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2"/>.</returns>
		public void SetQuickAccessToolBarConfigurationPatternElement2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Stored Toolbar (QAT)-Settings for pattern element.
		/// </summary>
		public void ResetToDefaultQuickAccessToolBarConfigurationPatternElement2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Stored Toolbar (QAT)-Settings for pattern element.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyQuickAccessToolBarConfigurationPatternElement2(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultQuickAccessToolBarConfigurationPatternElement2();
			}

			this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2, callback);
		}
		/// <summary>
		/// Unregister a callback for the key <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2"/>.
		/// </summary>
		/// <param name="callback">Callback received from <see cref="IInterProcessData.Register"/></param>
		public void UnregisterNotifyQuickAccessToolBarConfigurationPatternElement2(System.Action<InterProcessDataKey> callback)
		{
			this.Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationPatternElement2, callback);
		}


		/// <summary>
		/// Stored Toolbar (QAT)-Settings for McJacquard element.
		/// Default Value is <see langword="empty"/>
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2"/>.</returns>
		public string GetQuickAccessToolBarConfigurationMcJacquard2()
		{
			// Empty string means no stored toolbar layout, which is also what a reset writes.
			return this.GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2, isVersionIndependend: false, defaultValue: string.Empty);
		}
		/// <summary>
		/// Set Stored Toolbar (QAT)-Settings for McJacquard element.
		/// </summary>
		/// <returns>Value of the variable that is stored for <see cref="InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2"/>.</returns>
		public void SetQuickAccessToolBarConfigurationMcJacquard2(string value)
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2, value, isVersionIndependend: false);
		}
		/// <summary>
		/// Reset this configuration value to it's default value. Simply setting it to default() of CS-Language is misleading in some cases.
		/// Stored Toolbar (QAT)-Settings for McJacquard element.
		/// </summary>
		public void ResetToDefaultQuickAccessToolBarConfigurationMcJacquard2()
		{
			SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2, string.Empty, isVersionIndependend: false);
		}

		/// <summary>
		///	Register for the variable containing the Stored Toolbar (QAT)-Settings for McJacquard element.
		/// You can only register for on key at a time per callback.
		/// </summary>
		/// <param name="callback"> Your next callback, store it somewhere if you want to stop the callback-chain at some time.</param>
		public void RegisterNotifyQuickAccessToolBarConfigurationMcJacquard2(System.Action<InterProcessDataKey> callback)
		{
			if (!ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2))
			{
				// Seeds the key with its empty default before registering.
				this.ResetToDefaultQuickAccessToolBarConfigurationMcJacquard2();
			}

			// Registered only after the key exists. There is no matching unregister method for
			// this key in this file, so callers use the general Unregister with this key.
			this.Register(InterProcessDataKey.QuickAccessToolBarConfigurationMcJacquard2, callback);
		}
	}
}
