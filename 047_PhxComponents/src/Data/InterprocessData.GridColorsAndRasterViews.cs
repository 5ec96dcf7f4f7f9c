namespace Phx.Components.Data
{
    using System.Windows.Media;
    using System.Xml.Linq;
    using SystemColor = System.Windows.Media.Color;

    /// <summary>
    /// Provides methods to access interprocess data of PHX.Creator applications. Interprocess data can be accessed and modified from
    /// different processes. By using interprocess data, all applications can share them.
    /// </summary>
    public partial class InterprocessData : IInterProcessData
    {

        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServer' has been changed.
        /// The string value containes the host name or IP address of the pattern management server.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServer' has been changed.</param>
        public void RegisterNotifyKnittingExplorerTeamRepositoryServer(System.Action<InterProcessDataKey> callback)
        {
            // If no value is stored yet, the default is written first, so every process that
            // registers starts from the same stored value. The seed happens before this callback
            // is added, so the callback is not yet registered when the default is written.
            if (!ExistsValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, false))
            {
                ResetToDefaultKnittingExplorerTeamRepositoryServer();
            }

            // The callback receives only the key, not the new value. A handler must call
            // GetKnittingExplorerTeamRepositoryServer (or the matching getter) to read what
            // changed.
            this.Register(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServer' has been changed.
        /// The string value containes the host name or IP address of the pattern management server.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServer' has been changed.</param>
        public void UnregisterNotifyKnittingExplorerTeamRepositoryServer(System.Action<InterProcessDataKey> callback)
        {
            // Pass the same delegate instance that was given to the register call. A new lambda
            // with the same body is a different delegate.
            this.Unregister(InterProcessDataKey.KnittingExplorerTeamRepositoryServer, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'KnittingExplorerTeamRepositoryServerPort'.
        /// The integer value containes the port number of the pattern management server.
        /// </summary>
        /// <returns>The current value of the settings value 'KnittingExplorerTeamRepositoryServerPort'.</returns>
        public int GetKnittingExplorerTeamRepositoryServerPort()
        {
            // The fallback 8900 must stay equal to the value written by
            // ResetToDefaultKnittingExplorerTeamRepositoryServerPort. Otherwise a missing value
            // and a reset value would differ.
            return GetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, false, 8900);
        }


        /// <summary>
        /// Sets the value of interprocess data 'KnittingExplorerTeamRepositoryServerPort'.
        /// The integer value containes the port number of the pattern management server.
        /// </summary>
        /// <param name="value">The new value of the settings value 'KnittingExplorerTeamRepositoryServerPort'.</param>
        public void SetKnittingExplorerTeamRepositoryServerPort(int value)
        {
            this.SetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'KnittingExplorerTeamRepositoryServerPort' to its default value.
        /// The integer value containes the port number of the pattern management server.
        /// </summary>
        public void ResetToDefaultKnittingExplorerTeamRepositoryServerPort()
        {
            // This must stay in step with the 8900 fallback in
            // GetKnittingExplorerTeamRepositoryServerPort.
            this.SetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, 8900, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServerPort' has been changed.
        /// The integer value containes the port number of the pattern management server.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServerPort' has been changed.</param>
        public void RegisterNotifyKnittingExplorerTeamRepositoryServerPort(System.Action<InterProcessDataKey> callback)
        {
            // If the port has never been written, the reset stores 8900 before the callback is
            // registered. Readers in other processes then find a stored value instead of relying
            // on their own fallback.
            if (!ExistsValue(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, false))
            {
                ResetToDefaultKnittingExplorerTeamRepositoryServerPort();
            }

            // The callback gets the key only; read the port again through
            // GetKnittingExplorerTeamRepositoryServerPort.
            this.Register(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServerPort' has been changed.
        /// The integer value containes the port number of the pattern management server.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryServerPort' has been changed.</param>
        public void UnregisterNotifyKnittingExplorerTeamRepositoryServerPort(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.KnittingExplorerTeamRepositoryServerPort, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'KnittingExplorerTeamRepositoryWriteAccessKey'.
        /// The string containes the key that allows write access to the pattern management.
        /// </summary>
        /// <returns>The current value of the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey'.</returns>
        public string GetKnittingExplorerTeamRepositoryWriteAccessKey()
        {
            // The fallback here and the value written by the reset below are the same, so an unset
            // key and a reset key read alike.
            return GetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, false, string.Empty);
        }


        /// <summary>
        /// Sets the value of interprocess data 'KnittingExplorerTeamRepositoryWriteAccessKey'.
        /// The string containes the key that allows write access to the pattern management.
        /// </summary>
        /// <param name="value">The new value of the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey'.</param>
        public void SetKnittingExplorerTeamRepositoryWriteAccessKey(string value)
        {
            // The value is stored as given and shared with every process that reads this key.
            this.SetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'KnittingExplorerTeamRepositoryWriteAccessKey' to its default value.
        /// The string containes the key that allows write access to the pattern management.
        /// </summary>
        public void ResetToDefaultKnittingExplorerTeamRepositoryWriteAccessKey()
        {
            this.SetValue(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey' has been changed.
        /// The string containes the key that allows write access to the pattern management.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey' has been changed.</param>
        public void RegisterNotifyKnittingExplorerTeamRepositoryWriteAccessKey(System.Action<InterProcessDataKey> callback)
        {
            // A missing key is seeded through the reset method before registering, as for the
            // other settings.
            if (!ExistsValue(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, false))
            {
                ResetToDefaultKnittingExplorerTeamRepositoryWriteAccessKey();
            }

            this.Register(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey' has been changed.
        /// The string containes the key that allows write access to the pattern management.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'KnittingExplorerTeamRepositoryWriteAccessKey' has been changed.</param>
        public void UnregisterNotifyKnittingExplorerTeamRepositoryWriteAccessKey(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.KnittingExplorerTeamRepositoryWriteAccessKey, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'SetupEditorZoomFactor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public double GetSetupEditorZoomFactor()
        {
            // The fallback 1.0 is returned when no zoom factor is stored yet.
            return GetValue(InterProcessDataKey.SetupEditorZoomFactor, false, 1.0);
        }

        /// <summary>
        /// Sets the value of interprocess data 'SetupEditorZoomFactor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetSetupEditorZoomFactor(double value)
        {
            this.SetValue(InterProcessDataKey.SetupEditorZoomFactor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'SetupEditorZoomFactor' to its default value.
        /// </summary>
        public void ResetToDefaultSetupEditorZoomFactor()
        {
            // This is the reset counterpart of the 1.0 fallback in GetSetupEditorZoomFactor.
            this.SetValue(InterProcessDataKey.SetupEditorZoomFactor, 1, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'SetupEditorZoomFactor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorZoomFactor' has been changed.</param>
        public void RegisterNotifySetupEditorZoomFactor(System.Action<InterProcessDataKey> callback)
        {
            // If no zoom value is stored, it is seeded through the reset method before the
            // callback is added.
            if (!ExistsValue(InterProcessDataKey.SetupEditorZoomFactor, false))
            {
                ResetToDefaultSetupEditorZoomFactor();
            }

            this.Register(InterProcessDataKey.SetupEditorZoomFactor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'SetupEditorZoomFactor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorZoomFactor' has been changed.</param>
        public void UnregisterNotifySetupEditorZoomFactor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.SetupEditorZoomFactor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsGridMainColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsGridMainColor()
        {
            // The default colour string is repeated in ResetToDefaultOptionsGridMainColor. Both
            // places must change together, or a missing value and a reset value will differ.
            return GetValue(InterProcessDataKey.OptionsGridMainColor, false, new DataColor("#FFAD2F2F"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsGridMainColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsGridMainColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsGridMainColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsGridMainColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsGridMainColor()
        {
            // This must match the fallback colour in GetOptionsGridMainColor.
            this.SetValue(InterProcessDataKey.OptionsGridMainColor, new DataColor("#FFAD2F2F"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsGridMainColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainColor' has been changed.</param>
        public void RegisterNotifyOptionsGridMainColor(System.Action<InterProcessDataKey> callback)
        {
            // A missing colour is seeded with the default before registering, so watchers in all
            // processes see a stored value.
            if (!ExistsValue(InterProcessDataKey.OptionsGridMainColor, false))
            {
                ResetToDefaultOptionsGridMainColor();
            }

            this.Register(InterProcessDataKey.OptionsGridMainColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsGridMainColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainColor' has been changed.</param>
        public void UnregisterNotifyOptionsGridMainColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsGridMainColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsGridMainVisible'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public bool GetOptionsGridMainVisible()
        {
            // The grid is shown by default. The fallback true must match
            // ResetToDefaultOptionsGridMainVisible.
            return GetValue(InterProcessDataKey.OptionsGridMainVisible, false, true);
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsGridMainVisible'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsGridMainVisible(bool value)
        {
            this.SetValue(InterProcessDataKey.OptionsGridMainVisible, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsGridMainVisible' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsGridMainVisible()
        {
            // This must match the fallback true in GetOptionsGridMainVisible.
            this.SetValue(InterProcessDataKey.OptionsGridMainVisible, true, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsGridMainVisible' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainVisible' has been changed.</param>
        public void RegisterNotifyOptionsGridMainVisible(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsGridMainVisible, false))
            {
                ResetToDefaultOptionsGridMainVisible();
            }

            this.Register(InterProcessDataKey.OptionsGridMainVisible, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsGridMainVisible' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainVisible' has been changed.</param>
        public void UnregisterNotifyOptionsGridMainVisible(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsGridMainVisible, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsGridHelpColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsGridHelpColor()
        {
            // The default colour string is repeated in ResetToDefaultOptionsGridHelpColor; keep
            // both equal.
            return GetValue(InterProcessDataKey.OptionsGridHelpColor, false, new DataColor("#FFBFFF00"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsGridHelpColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsGridHelpColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsGridHelpColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsGridHelpColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsGridHelpColor()
        {
            // This must match the fallback colour in GetOptionsGridHelpColor.
            this.SetValue(InterProcessDataKey.OptionsGridHelpColor, new DataColor("#FFBFFF00"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsGridHelpColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridHelpColor' has been changed.</param>
        public void RegisterNotifyOptionsGridHelpColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsGridHelpColor, false))
            {
                ResetToDefaultOptionsGridHelpColor();
            }

            this.Register(InterProcessDataKey.OptionsGridHelpColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsGridHelpColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridHelpColor' has been changed.</param>
        public void UnregisterNotifyOptionsGridHelpColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsGridHelpColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsGridMainDistance'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public int GetOptionsGridMainDistance()
        {
            // The fallback 10 must match ResetToDefaultOptionsGridMainDistance.
            return GetValue(InterProcessDataKey.OptionsGridMainDistance, false, 10);
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsGridMainDistance'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsGridMainDistance(int value)
        {
            this.SetValue(InterProcessDataKey.OptionsGridMainDistance, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsGridMainDistance' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsGridMainDistance()
        {
            // This must match the fallback 10 in GetOptionsGridMainDistance.
            this.SetValue(InterProcessDataKey.OptionsGridMainDistance, 10, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsGridMainDistance' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainDistance' has been changed.</param>
        public void RegisterNotifyOptionsGridMainDistance(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsGridMainDistance, false))
            {
                ResetToDefaultOptionsGridMainDistance();
            }

            this.Register(InterProcessDataKey.OptionsGridMainDistance, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsGridMainDistance' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsGridMainDistance' has been changed.</param>
        public void UnregisterNotifyOptionsGridMainDistance(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsGridMainDistance, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsKnittingElementBordersColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsKnittingElementBordersColor()
        {
            // The default colour string is repeated in
            // ResetToDefaultOptionsKnittingElementBordersColor; keep both equal.
            return GetValue(InterProcessDataKey.OptionsKnittingElementBordersColor, false, new DataColor("#FF000000"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsKnittingElementBordersColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsKnittingElementBordersColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsKnittingElementBordersColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsKnittingElementBordersColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsKnittingElementBordersColor()
        {
            this.SetValue(InterProcessDataKey.OptionsKnittingElementBordersColor, new DataColor("#FF000000"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsKnittingElementBordersColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKnittingElementBordersColor' has been changed.</param>
        public void RegisterNotifyOptionsKnittingElementBordersColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsKnittingElementBordersColor, false))
            {
                ResetToDefaultOptionsKnittingElementBordersColor();
            }

            this.Register(InterProcessDataKey.OptionsKnittingElementBordersColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsKnittingElementBordersColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKnittingElementBordersColor' has been changed.</param>
        public void UnregisterNotifyOptionsKnittingElementBordersColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsKnittingElementBordersColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsSingleStitchAllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsSingleStitchAllocationColor()
        {
            // This default is the same string as the fallback for
            // OptionsKwSingleStitchL0AllocationColor. The two keys are still stored separately, so
            // changing one does not change the other.
            return GetValue(InterProcessDataKey.OptionsSingleStitchAllocationColor, false, new DataColor("#FF1CDA16"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsSingleStitchAllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsSingleStitchAllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsSingleStitchAllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsSingleStitchAllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsSingleStitchAllocationColor()
        {
            // This must match the fallback colour in GetOptionsSingleStitchAllocationColor.
            this.SetValue(InterProcessDataKey.OptionsSingleStitchAllocationColor, new DataColor("#FF1CDA16"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsSingleStitchAllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsSingleStitchAllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsSingleStitchAllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsSingleStitchAllocationColor, false))
            {
                ResetToDefaultOptionsSingleStitchAllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsSingleStitchAllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsSingleStitchAllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsSingleStitchAllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsSingleStitchAllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsSingleStitchAllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsMultiStitchAllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsMultiStitchAllocationColor()
        {
            // This default is the same string as the fallback for
            // OptionsKwMultiStitchL0AllocationColor. The two keys are stored and watched
            // separately.
            return GetValue(InterProcessDataKey.OptionsMultiStitchAllocationColor, false, new DataColor("#FFFF0000"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsMultiStitchAllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsMultiStitchAllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsMultiStitchAllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsMultiStitchAllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsMultiStitchAllocationColor()
        {
            // This must match the fallback colour in GetOptionsMultiStitchAllocationColor.
            this.SetValue(InterProcessDataKey.OptionsMultiStitchAllocationColor, new DataColor("#FFFF0000"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsMultiStitchAllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsMultiStitchAllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsMultiStitchAllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsMultiStitchAllocationColor, false))
            {
                ResetToDefaultOptionsMultiStitchAllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsMultiStitchAllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsMultiStitchAllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsMultiStitchAllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsMultiStitchAllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsMultiStitchAllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsKwSingleStitchL0AllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsKwSingleStitchL0AllocationColor()
        {
            // This shares its default string with OptionsSingleStitchAllocationColor but is its
            // own key with its own watchers.
            return GetValue(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, false, new DataColor("#FF1CDA16"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsKwSingleStitchL0AllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsKwSingleStitchL0AllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsKwSingleStitchL0AllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsKwSingleStitchL0AllocationColor()
        {
            // This must match the fallback colour in GetOptionsKwSingleStitchL0AllocationColor.
            this.SetValue(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, new DataColor("#FF1CDA16"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsKwSingleStitchL0AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwSingleStitchL0AllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsKwSingleStitchL0AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, false))
            {
                ResetToDefaultOptionsKwSingleStitchL0AllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsKwSingleStitchL0AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwSingleStitchL0AllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsKwSingleStitchL0AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsKwSingleStitchL0AllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsKwMultiStitchL0AllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsKwMultiStitchL0AllocationColor()
        {
            // This shares its default string with OptionsMultiStitchAllocationColor but is its own
            // key.
            return GetValue(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, false, new DataColor("#FFFF0000"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsKwMultiStitchL0AllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsKwMultiStitchL0AllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsKwMultiStitchL0AllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsKwMultiStitchL0AllocationColor()
        {
            // This must match the fallback colour in GetOptionsKwMultiStitchL0AllocationColor.
            this.SetValue(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, new DataColor("#FFFF0000"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsKwMultiStitchL0AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwMultiStitchL0AllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsKwMultiStitchL0AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, false))
            {
                ResetToDefaultOptionsKwMultiStitchL0AllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsKwMultiStitchL0AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwMultiStitchL0AllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsKwMultiStitchL0AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsKwMultiStitchL0AllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsKwSingleStitchL1AllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsKwSingleStitchL1AllocationColor()
        {
            // The default colour string is repeated in
            // ResetToDefaultOptionsKwSingleStitchL1AllocationColor; keep both equal.
            return GetValue(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, false, new DataColor("#FF00FFFF"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsKwSingleStitchL1AllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsKwSingleStitchL1AllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsKwSingleStitchL1AllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsKwSingleStitchL1AllocationColor()
        {
            this.SetValue(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, new DataColor("#FF00FFFF"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsKwSingleStitchL1AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwSingleStitchL1AllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsKwSingleStitchL1AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, false))
            {
                ResetToDefaultOptionsKwSingleStitchL1AllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsKwSingleStitchL1AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwSingleStitchL1AllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsKwSingleStitchL1AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsKwSingleStitchL1AllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'OptionsKwMultiStitchL1AllocationColor'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public DataColor GetOptionsKwMultiStitchL1AllocationColor()
        {
            // The default colour string is repeated in
            // ResetToDefaultOptionsKwMultiStitchL1AllocationColor; keep both equal.
            return GetValue(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, false, new DataColor("#FF800080"));
        }

        /// <summary>
        /// Sets the value of interprocess data 'OptionsKwMultiStitchL1AllocationColor'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetOptionsKwMultiStitchL1AllocationColor(DataColor value)
        {
            this.SetValue(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'OptionsKwMultiStitchL1AllocationColor' to its default value.
        /// </summary>
        public void ResetToDefaultOptionsKwMultiStitchL1AllocationColor()
        {
            this.SetValue(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, new DataColor("#FF800080"), false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'OptionsKwMultiStitchL1AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwMultiStitchL1AllocationColor' has been changed.</param>
        public void RegisterNotifyOptionsKwMultiStitchL1AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, false))
            {
                ResetToDefaultOptionsKwMultiStitchL1AllocationColor();
            }

            this.Register(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'OptionsKwMultiStitchL1AllocationColor' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'OptionsKwMultiStitchL1AllocationColor' has been changed.</param>
        public void UnregisterNotifyOptionsKwMultiStitchL1AllocationColor(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.OptionsKwMultiStitchL1AllocationColor, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'SetupEditorDuplicateDialogPosition'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetSetupEditorDuplicateDialogPosition()
        {
            // The stored string is returned as written, and no format is checked here. Callers
            // must handle the default value when no position has been saved.
            return GetValue(InterProcessDataKey.SetupEditorDuplicateDialogPosition, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'SetupEditorDuplicateDialogPosition'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetSetupEditorDuplicateDialogPosition(string value)
        {
            this.SetValue(InterProcessDataKey.SetupEditorDuplicateDialogPosition, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'SetupEditorDuplicateDialogPosition' to its default value.
        /// </summary>
        public void ResetToDefaultSetupEditorDuplicateDialogPosition()
        {
            this.SetValue(InterProcessDataKey.SetupEditorDuplicateDialogPosition, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'SetupEditorDuplicateDialogPosition' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorDuplicateDialogPosition' has been changed.</param>
        public void RegisterNotifySetupEditorDuplicateDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.SetupEditorDuplicateDialogPosition, false))
            {
                ResetToDefaultSetupEditorDuplicateDialogPosition();
            }

            this.Register(InterProcessDataKey.SetupEditorDuplicateDialogPosition, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'SetupEditorDuplicateDialogPosition' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorDuplicateDialogPosition' has been changed.</param>
        public void UnregisterNotifySetupEditorDuplicateDialogPosition(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.SetupEditorDuplicateDialogPosition, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'SetupEditorStandalonePositionAndSize'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetSetupEditorStandalonePositionAndSize()
        {
            // No format is checked here; the string is handed back exactly as a caller stored it.
            return GetValue(InterProcessDataKey.SetupEditorStandalonePositionAndSize, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'SetupEditorStandalonePositionAndSize'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetSetupEditorStandalonePositionAndSize(string value)
        {
            this.SetValue(InterProcessDataKey.SetupEditorStandalonePositionAndSize, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'SetupEditorStandalonePositionAndSize' to its default value.
        /// </summary>
        public void ResetToDefaultSetupEditorStandalonePositionAndSize()
        {
            this.SetValue(InterProcessDataKey.SetupEditorStandalonePositionAndSize, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'SetupEditorStandalonePositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorStandalonePositionAndSize' has been changed.</param>
        public void RegisterNotifySetupEditorStandalonePositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.SetupEditorStandalonePositionAndSize, false))
            {
                ResetToDefaultSetupEditorStandalonePositionAndSize();
            }

            this.Register(InterProcessDataKey.SetupEditorStandalonePositionAndSize, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'SetupEditorStandalonePositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'SetupEditorStandalonePositionAndSize' has been changed.</param>
        public void UnregisterNotifySetupEditorStandalonePositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.SetupEditorStandalonePositionAndSize, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DxfImportStandalonePositionAndSize'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDxfImportStandalonePositionAndSize()
        {
            // No format is checked here; the string is handed back exactly as a caller stored it.
            return GetValue(InterProcessDataKey.DxfImportStandalonePositionAndSize, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DxfImportStandalonePositionAndSize'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDxfImportStandalonePositionAndSize(string value)
        {
            this.SetValue(InterProcessDataKey.DxfImportStandalonePositionAndSize, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DxfImportStandalonePositionAndSize' to its default value.
        /// </summary>
        public void ResetToDefaultDxfImportStandalonePositionAndSize()
        {
            this.SetValue(InterProcessDataKey.DxfImportStandalonePositionAndSize, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DxfImportStandalonePositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DxfImportStandalonePositionAndSize' has been changed.</param>
        public void RegisterNotifyDxfImportStandalonePositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DxfImportStandalonePositionAndSize, false))
            {
                ResetToDefaultDxfImportStandalonePositionAndSize();
            }

            this.Register(InterProcessDataKey.DxfImportStandalonePositionAndSize, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DxfImportStandalonePositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DxfImportStandalonePositionAndSize' has been changed.</param>
        public void UnregisterNotifyDxfImportStandalonePositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DxfImportStandalonePositionAndSize, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DxfImportDialogPositionAndSize'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDxfImportDialogPositionAndSize()
        {
            // No format is checked here; the string is handed back exactly as a caller stored it.
            return GetValue(InterProcessDataKey.DxfImportDialogPositionAndSize, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DxfImportDialogPositionAndSize'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDxfImportDialogPositionAndSize(string value)
        {
            this.SetValue(InterProcessDataKey.DxfImportDialogPositionAndSize, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DxfImportDialogPositionAndSize' to its default value.
        /// </summary>
        public void ResetToDefaultDxfImportDialogPositionAndSize()
        {
            this.SetValue(InterProcessDataKey.DxfImportDialogPositionAndSize, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DxfImportDialogPositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DxfImportDialogPositionAndSize' has been changed.</param>
        public void RegisterNotifyDxfImportDialogPositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DxfImportDialogPositionAndSize, false))
            {
                ResetToDefaultDxfImportDialogPositionAndSize();
            }

            this.Register(InterProcessDataKey.DxfImportDialogPositionAndSize, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DxfImportDialogPositionAndSize' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DxfImportDialogPositionAndSize' has been changed.</param>
        public void UnregisterNotifyDxfImportDialogPositionAndSize(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DxfImportDialogPositionAndSize, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'ViewModelDataSelectionBorderSerializeV2'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public System.Xml.Linq.XElement? GetViewModelDataSelectionBorderSerializeV2()
        {
            // This returns null when nothing is stored, so callers must handle a null element.
            return GetValue(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, false, (System.Xml.Linq.XElement)null);
        }

        /// <summary>
        /// Sets the value of interprocess data 'ViewModelDataSelectionBorderSerializeV2'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetViewModelDataSelectionBorderSerializeV2(System.Xml.Linq.XElement? value)
        {
            // Null is accepted and stored. Storing null reads back the same as the default.
            this.SetValue(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'ViewModelDataSelectionBorderSerializeV2' to its default value.
        /// </summary>
        public void ResetToDefaultViewModelDataSelectionBorderSerializeV2()
        {
            // Reset stores null, matching the null fallback of the getter.
            this.SetValue(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, (System.Xml.Linq.XElement)null, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'ViewModelDataSelectionBorderSerializeV2' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'ViewModelDataSelectionBorderSerializeV2' has been changed.</param>
        public void RegisterNotifyViewModelDataSelectionBorderSerializeV2(System.Action<InterProcessDataKey> callback)
        {
            // Seeding writes a null element when the key is missing. After that the key exists,
            // but the getter still returns null.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, false))
            {
                ResetToDefaultViewModelDataSelectionBorderSerializeV2();
            }

            this.Register(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'ViewModelDataSelectionBorderSerializeV2' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'ViewModelDataSelectionBorderSerializeV2' has been changed.</param>
        public void UnregisterNotifyViewModelDataSelectionBorderSerializeV2(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.ViewModelDataSelectionBorderSerializeV2, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'ActiveInstanceByFileName'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetActiveInstanceByFileName()
        {
            // The default is returned when no active instance has been recorded.
            return GetValue(InterProcessDataKey.ActiveInstanceByFileName, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'ActiveInstanceByFileName'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetActiveInstanceByFileName(string value)
        {
            this.SetValue(InterProcessDataKey.ActiveInstanceByFileName, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'ActiveInstanceByFileName' to its default value.
        /// </summary>
        public void ResetToDefaultActiveInstanceByFileName()
        {
            this.SetValue(InterProcessDataKey.ActiveInstanceByFileName, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'ActiveInstanceByFileName' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'ActiveInstanceByFileName' has been changed.</param>
        public void RegisterNotifyActiveInstanceByFileName(System.Action<InterProcessDataKey> callback)
        {
            // A missing key is seeded before registering, so every watching process starts from
            // the same stored value.
            if (!ExistsValue(InterProcessDataKey.ActiveInstanceByFileName, false))
            {
                ResetToDefaultActiveInstanceByFileName();
            }

            this.Register(InterProcessDataKey.ActiveInstanceByFileName, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'ActiveInstanceByFileName' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'ActiveInstanceByFileName' has been changed.</param>
        public void UnregisterNotifyActiveInstanceByFileName(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.ActiveInstanceByFileName, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewDesignStateOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewDesignStateOption()
        {
            // The string is returned unparsed. The default applies when no option has been stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewDesignStateOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewDesignStateOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewDesignStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewDesignStateOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewDesignStateOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewDesignStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewDesignStateOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewDesignStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewDesignStateOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewDesignStateOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewDesignStateOption, false))
            {
                ResetToDefaultDefaultRasterViewDesignStateOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewDesignStateOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewDesignStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewDesignStateOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewDesignStateOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewDesignStateOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewDesignKwStateOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewDesignKwStateOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewDesignKwStateOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewDesignKwStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewDesignKwStateOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewDesignKwStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewDesignKwStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewDesignKwStateOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewDesignKwStateOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, false))
            {
                ResetToDefaultDefaultRasterViewDesignKwStateOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewDesignKwStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewDesignKwStateOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewDesignKwStateOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewDesignKwStateOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewExpandedStateOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewExpandedStateOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewExpandedStateOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewExpandedStateOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewExpandedStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewExpandedStateOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewExpandedStateOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewExpandedStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewExpandedStateOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewExpandedStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewExpandedStateOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewExpandedStateOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewExpandedStateOption, false))
            {
                ResetToDefaultDefaultRasterViewExpandedStateOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewExpandedStateOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewExpandedStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewExpandedStateOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewExpandedStateOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewExpandedStateOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewPartlyExpandedStateOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewPartlyExpandedStateOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewPartlyExpandedStateOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewPartlyExpandedStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewPartlyExpandedStateOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewPartlyExpandedStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewPartlyExpandedStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewPartlyExpandedStateOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewPartlyExpandedStateOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, false))
            {
                ResetToDefaultDefaultRasterViewPartlyExpandedStateOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewPartlyExpandedStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewPartlyExpandedStateOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewPartlyExpandedStateOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewPartlyExpandedStateOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewTechnicStateOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewTechnicStateOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewTechnicStateOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewTechnicStateOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewTechnicStateOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewTechnicStateOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewTechnicStateOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewTechnicStateOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewTechnicStateOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewTechnicStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewTechnicStateOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewTechnicStateOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewTechnicStateOption, false))
            {
                ResetToDefaultDefaultRasterViewTechnicStateOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewTechnicStateOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewTechnicStateOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewTechnicStateOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewTechnicStateOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewTechnicStateOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewKnittingElementOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewKnittingElementOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewKnittingElementOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewKnittingElementOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewKnittingElementOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewKnittingElementOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewKnittingElementOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewKnittingElementOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewKnittingElementOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewKnittingElementOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewKnittingElementOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewKnittingElementOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewKnittingElementOption, false))
            {
                ResetToDefaultDefaultRasterViewKnittingElementOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewKnittingElementOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewKnittingElementOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewKnittingElementOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewKnittingElementOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewKnittingElementOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewColorArrangementOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewColorArrangementOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewColorArrangementOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewColorArrangementOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewColorArrangementOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewColorArrangementOption, value, false);
        }


        /// <summary>
        /// Resets the value of interprocess data 'DefaultRasterViewColorArrangementOption' to its default value.
        /// </summary>
        public void ResetToDefaultDefaultRasterViewColorArrangementOption()
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewColorArrangementOption, string.Empty, false);
        }


        /// <summary>
        /// Registers a callback notifying the caller if the settings value 'DefaultRasterViewColorArrangementOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewColorArrangementOption' has been changed.</param>
        public void RegisterNotifyDefaultRasterViewColorArrangementOption(System.Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.DefaultRasterViewColorArrangementOption, false))
            {
                ResetToDefaultDefaultRasterViewColorArrangementOption();
            }

            this.Register(InterProcessDataKey.DefaultRasterViewColorArrangementOption, callback);
        }


        /// <summary>
        /// Unregisters a callback notifying the caller if the settings value 'DefaultRasterViewColorArrangementOption' has been changed.
        /// </summary>
        /// <param name="callback">Callback notifying the caller if the settings value 'DefaultRasterViewColorArrangementOption' has been changed.</param>
        public void UnregisterNotifyDefaultRasterViewColorArrangementOption(System.Action<InterProcessDataKey> callback)
        {
            this.Unregister(InterProcessDataKey.DefaultRasterViewColorArrangementOption, callback);
        }


        /// <summary>
        /// Returns the current value of interprocess data 'DefaultRasterViewModuleArrangementOption'.
        /// </summary>
        /// <returns>The current value of the interprocess data.</returns>
        public string GetDefaultRasterViewModuleArrangementOption()
        {
            // The string is returned unparsed; the same default applies when nothing is stored.
            return GetValue(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, false, string.Empty);
        }

        /// <summary>
        /// Sets the value of interprocess data 'DefaultRasterViewModuleArrangementOption'.
        /// </summary>
        /// <param name="value">The new value of the interprocess data.</param>
        public void SetDefaultRasterViewModuleArrangementOption(string value)
        {
            this.SetValue(InterProcessDataKey.DefaultRasterViewModuleArrangementOption, value, false);
        }
    }
}
