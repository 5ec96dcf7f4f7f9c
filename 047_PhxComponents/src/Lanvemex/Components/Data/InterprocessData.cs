/*
 * Provides typed get, set, reset-to-default and change-notification wrappers over a shared
 * key-value store, with one group of methods per InterProcessDataKey entry. Each method delegates
 * to the class's GetValue, SetValue, ExistsValue, Register or Unregister helpers, and every call
 * passes false as the second argument. Values are bools, strings or XElement trees. Each group's
 * default is false, string.Empty or a null element, and that same value is both the getter's
 * fallback argument and what its ResetToDefault method writes. Subscribing first checks whether
 * the key holds a value and writes the default if it does not, and only then attaches the
 * callback.
 */
namespace Phx.Components.Data
{
    #region Using Directives

    using System;
    using System.Xml.Linq;

    #endregion

    public partial class InterprocessData : IInterProcessData
    {
        #region 公共方法

        /// <summary>
        /// Seeds the key with its default only when ExistsValue reports no stored entry, then
        /// attaches the callback. A value that already exists is left untouched, so subscribing
        /// does not overwrite data another caller has written. The reset runs before Register, so
        /// this callback is not yet attached when the default is written.
        /// </summary>
        public void RegisterNotifyTableMeasurementShowDifferenceColumn(Action<InterProcessDataKey> callback)
        {
            // For example, on a store that has never held this flag, ExistsValue returns false,
            // the reset writes the default, and only then Register runs. On a store where the flag
            // was already set to true, the check passes and true survives the subscription.
            if (!ExistsValue(InterProcessDataKey.TableMeasurementShowDifferenceColumn, false)) ResetToDefaultTableMeasurementShowDifferenceColumn();
            // The callback receives an InterProcessDataKey argument, so one delegate can be
            // registered for several keys and tell them apart by that argument.
            Register(InterProcessDataKey.TableMeasurementShowDifferenceColumn, callback);
        }

        /// <summary>
        /// Detaches a callback from this key only. Unlike RegisterNotify, it neither reads nor
        /// writes the stored value, so unsubscribing leaves the data as it is.
        /// </summary>
        public void UnregisterNotifyTableMeasurementShowDifferenceColumn(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.TableMeasurementShowDifferenceColumn, callback);
        }
        /// <summary>
        /// The third argument false is the same value
        /// ResetToDefaultTableMeasurementShowPrintOutColumn writes, so the getter's fallback and
        /// the reset state read back alike.
        /// </summary>
        public bool GetTableMeasurementShowPrintOutColumn()
        {
            return GetValue(InterProcessDataKey.TableMeasurementShowPrintOutColumn, false, false);
        }

        /// <summary>
        /// Uses the same second argument, false, as the getter and the ExistsValue check, so every
        /// call for this key addresses the store in the same way.
        /// </summary>
        public void SetTableMeasurementShowPrintOutColumn(bool value)
        {
            SetValue(InterProcessDataKey.TableMeasurementShowPrintOutColumn, value, false);
        }

        /// <summary>
        /// Resets by writing false through SetValue, the same path as an ordinary set, so the
        /// default is stored like any other value rather than handled specially.
        /// </summary>
        public void ResetToDefaultTableMeasurementShowPrintOutColumn()
        {
            SetValue(InterProcessDataKey.TableMeasurementShowPrintOutColumn, false, false);
        }

        /// <summary>
        /// Follows the same seed-then-register order as the difference column. A never-written flag
        /// is first set to false, so GetTableMeasurementShowPrintOutColumn returns false to the new
        /// subscriber, while an existing true is kept.
        /// </summary>
        public void RegisterNotifyTableMeasurementShowPrintOutColumn(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.TableMeasurementShowPrintOutColumn, false)) ResetToDefaultTableMeasurementShowPrintOutColumn();
            Register(InterProcessDataKey.TableMeasurementShowPrintOutColumn, callback);
        }

        /// <summary>
        /// Removes a listener for the print-out column key only; listeners on the difference column
        /// key are registered separately and stay attached.
        /// </summary>
        public void UnregisterNotifyTableMeasurementShowPrintOutColumn(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.TableMeasurementShowPrintOutColumn, callback);
        }
        /// <summary>
        /// The position is carried as plain text with string.Empty as the fallback. The string's
        /// format is up to the callers that write and parse it, and an empty string is the reset
        /// state they must accept.
        /// </summary>
        public string GetToolTipConfigDialogPosition()
        {
            return GetValue(InterProcessDataKey.ToolTipConfigDialogPosition, false, string.Empty);
        }

        /// <summary>
        /// Whatever string is passed is handed straight to SetValue with no format check, so a
        /// malformed position only surfaces when a reader parses it.
        /// </summary>
        public void SetToolTipConfigDialogPosition(string value)
        {
            SetValue(InterProcessDataKey.ToolTipConfigDialogPosition, value, false);
        }

        /// <summary>
        /// Writes string.Empty, matching the getter's fallback, so a reset position and the
        /// fallback cannot be told apart by a reader.
        /// </summary>
        public void ResetToDefaultToolTipConfigDialogPosition()
        {
            SetValue(InterProcessDataKey.ToolTipConfigDialogPosition, string.Empty, false);
        }

        /// <summary>
        /// For example, if the store has no position entry, the first subscriber causes
        /// ResetToDefaultToolTipConfigDialogPosition to write an empty string before its callback
        /// is attached.
        /// </summary>
        public void RegisterNotifyToolTipConfigDialogPosition(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.ToolTipConfigDialogPosition, false)) ResetToDefaultToolTipConfigDialogPosition();
            Register(InterProcessDataKey.ToolTipConfigDialogPosition, callback);
        }

        public void UnregisterNotifyToolTipConfigDialogPosition(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ToolTipConfigDialogPosition, callback);
        }
        /// <summary>
        /// The XElement groups use default(XElement), which is null, as the fallback argument, so
        /// callers of this getter must be ready to receive null rather than an empty element.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewCombClampPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, false, default(XElement));
        }

        /// <summary>
        /// Calling this with null makes exactly the same SetValue call as
        /// ResetToDefaultUiSettingsConfigurationViewCombClampPageV2, since default(XElement) is
        /// null.
        /// </summary>
        public void SetUiSettingsConfigurationViewCombClampPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, value, false);
        }

        /// <summary>
        /// Resetting writes null, not an empty element, so after a reset this key holds no element
        /// tree, only the null reference.
        /// </summary>
        public void ResetToDefaultUiSettingsConfigurationViewCombClampPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewCombClampPageV2(Action<InterProcessDataKey> callback)
        {
            // When the key is absent, seeding writes null before Register. The new subscriber
            // therefore starts from a null page setting until some caller stores a real element.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, false)) ResetToDefaultUiSettingsConfigurationViewCombClampPageV2();
            Register(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewCombClampPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewCombClampPageV2, callback);
        }
        /// <summary>
        /// Follows the same pattern as the other page settings, with null as both the getter's
        /// fallback and the reset value. Readers should check for null before walking the element
        /// tree.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewFurtherPageV3()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewFurtherPageV3(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewFurtherPageV3()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewFurtherPageV3(Action<InterProcessDataKey> callback)
        {
            // For example, a first subscriber on a fresh store triggers
            // ResetToDefaultUiSettingsConfigurationViewFurtherPageV3, which stores null. A second
            // subscriber finds the key present and skips the reset.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, false)) ResetToDefaultUiSettingsConfigurationViewFurtherPageV3();
            Register(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewFurtherPageV3(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewFurtherPageV3, callback);
        }
        /// <summary>
        /// Returns the stored element for this page setting, with null as the fallback argument;
        /// code that reads attributes from the result must handle null first.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewJacquardPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewJacquardPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewJacquardPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewJacquardPageV2(Action<InterProcessDataKey> callback)
        {
            // The ExistsValue check keeps an already stored element from being replaced by null
            // when a listener subscribes late.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, false)) ResetToDefaultUiSettingsConfigurationViewJacquardPageV2();
            Register(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewJacquardPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewJacquardPageV2, callback);
        }
        /// <summary>
        /// Same XElement pattern: null is the fallback, and
        /// ResetToDefaultUiSettingsConfigurationViewKnittingAreaPageV2 writes null.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewKnittingAreaPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewKnittingAreaPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewKnittingAreaPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewKnittingAreaPageV2(Action<InterProcessDataKey> callback)
        {
            // Seed-then-register again: an absent key gets null before the callback is attached,
            // while a present element is kept as it is.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, false)) ResetToDefaultUiSettingsConfigurationViewKnittingAreaPageV2();
            Register(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewKnittingAreaPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewKnittingAreaPageV2, callback);
        }
        /// <summary>
        /// Getter for this page setting with a null fallback, matching what its reset method
        /// stores.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewYarnCarrierPage()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewYarnCarrierPage(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewYarnCarrierPage()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewYarnCarrierPage(Action<InterProcessDataKey> callback)
        {
            // If the key is missing, the reset writes null first; afterwards Register attaches the
            // callback, which receives
            // InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage as its argument when
            // notified for this key.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, false)) ResetToDefaultUiSettingsConfigurationViewYarnCarrierPage();
            Register(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewYarnCarrierPage(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewYarnCarrierPage, callback);
        }
        /// <summary>
        /// Returns the stored element for this page or the null fallback; treat null as the reset
        /// state.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewSintralPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewSintralPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewSintralPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewSintralPageV2(Action<InterProcessDataKey> callback)
        {
            // Subscribing to this key has one side effect: it may write null once, when
            // ExistsValue reports no entry, and never after a value has been stored.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, false)) ResetToDefaultUiSettingsConfigurationViewSintralPageV2();
            Register(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewSintralPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewSintralPageV2, callback);
        }
        /// <summary>
        /// Dialog settings follow the same XElement contract as the page settings: null fallback
        /// and null reset value.
        /// </summary>
        public XElement GetUiSettingsMachineConfigurationMachineSelectionDialogV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, false, default(XElement));
        }

        public void SetUiSettingsMachineConfigurationMachineSelectionDialogV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, value, false);
        }

        public void ResetToDefaultUiSettingsMachineConfigurationMachineSelectionDialogV2()
        {
            SetValue(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsMachineConfigurationMachineSelectionDialogV2(Action<InterProcessDataKey> callback)
        {
            // For example, a dialog that subscribes before any settings were saved causes null to
            // be stored first, so its initial read sees the reset state.
            if (!ExistsValue(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, false)) ResetToDefaultUiSettingsMachineConfigurationMachineSelectionDialogV2();
            Register(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, callback);
        }

        public void UnregisterNotifyUiSettingsMachineConfigurationMachineSelectionDialogV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsMachineConfigurationMachineSelectionDialogV2, callback);
        }
        /// <summary>
        /// Getter for the machine configuration page element, with null as the fallback argument.
        /// </summary>
        public XElement GetUiSettingsMachineConfigurationPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, false, default(XElement));
        }

        public void SetUiSettingsMachineConfigurationPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, value, false);
        }

        public void ResetToDefaultUiSettingsMachineConfigurationPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsMachineConfigurationPageV2(Action<InterProcessDataKey> callback)
        {
            // The order is check, optional reset, then Register. Swapping the reset after Register
            // would let this subscriber's own callback take part in the seeding write.
            if (!ExistsValue(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, false)) ResetToDefaultUiSettingsMachineConfigurationPageV2();
            Register(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsMachineConfigurationPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsMachineConfigurationPageV2, callback);
        }
        /// <summary>
        /// Same XElement contract as the other page settings; callers must check for null before
        /// using the tree.
        /// </summary>
        public XElement GetUiSettingsConfigurationViewFormPageV2()
        {
            return GetValue(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, false, default(XElement));
        }

        public void SetUiSettingsConfigurationViewFormPageV2(XElement value)
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, value, false);
        }

        public void ResetToDefaultUiSettingsConfigurationViewFormPageV2()
        {
            SetValue(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, default(XElement), false);
        }

        public void RegisterNotifyUiSettingsConfigurationViewFormPageV2(Action<InterProcessDataKey> callback)
        {
            // Seeds null only for an absent key, then subscribes.
            if (!ExistsValue(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, false)) ResetToDefaultUiSettingsConfigurationViewFormPageV2();
            Register(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, callback);
        }

        public void UnregisterNotifyUiSettingsConfigurationViewFormPageV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UiSettingsConfigurationViewFormPageV2, callback);
        }
        /// <summary>
        /// Bool flag with false as both fallback and reset value, so an unset store and a reset
        /// store both read as false.
        /// </summary>
        public bool GetUseLocalHelp2()
        {
            return GetValue(InterProcessDataKey.UseLocalHelp2, false, false);
        }

        public void SetUseLocalHelp2(bool value)
        {
            SetValue(InterProcessDataKey.UseLocalHelp2, value, false);
        }

        public void ResetToDefaultUseLocalHelp2()
        {
            SetValue(InterProcessDataKey.UseLocalHelp2, false, false);
        }

        public void RegisterNotifyUseLocalHelp2(Action<InterProcessDataKey> callback)
        {
            // For example, on a store with no entry the reset writes false and GetUseLocalHelp2
            // then returns false. If another caller had set true, ExistsValue succeeds and true is
            // kept.
            if (!ExistsValue(InterProcessDataKey.UseLocalHelp2, false)) ResetToDefaultUseLocalHelp2();
            Register(InterProcessDataKey.UseLocalHelp2, callback);
        }

        public void UnregisterNotifyUseLocalHelp2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UseLocalHelp2, callback);
        }
        /// <summary>
        /// String value with string.Empty as the fallback and reset value. The content is whatever
        /// SetUserTemplateChanged last stored.
        /// </summary>
        public string GetUserTemplateChanged()
        {
            return GetValue(InterProcessDataKey.UserTemplateChanged, false, string.Empty);
        }

        /// <summary>
        /// Each call stores the given string through SetValue. Writing the same text twice still
        /// makes two SetValue calls, since there is no comparison here.
        /// </summary>
        public void SetUserTemplateChanged(string value)
        {
            SetValue(InterProcessDataKey.UserTemplateChanged, value, false);
        }

        public void ResetToDefaultUserTemplateChanged()
        {
            SetValue(InterProcessDataKey.UserTemplateChanged, string.Empty, false);
        }

        public void RegisterNotifyUserTemplateChanged(Action<InterProcessDataKey> callback)
        {
            // Seeds string.Empty for a missing key, then attaches the callback, so a listener
            // starts from the empty reset state.
            if (!ExistsValue(InterProcessDataKey.UserTemplateChanged, false)) ResetToDefaultUserTemplateChanged();
            Register(InterProcessDataKey.UserTemplateChanged, callback);
        }

        public void UnregisterNotifyUserTemplateChanged(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.UserTemplateChanged, callback);
        }
        /// <summary>
        /// The ViewModelData groups that hold XElement use null as the fallback, so a reader with
        /// no stored data receives null and must not dereference it.
        /// </summary>
        public XElement GetViewModelDataJacquardBorderBlockSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, false, default(XElement));
        }

        public void SetViewModelDataJacquardBorderBlockSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, value, false);
        }

        /// <summary>
        /// Writes null for this serialized block, which is the same call
        /// SetViewModelDataJacquardBorderBlockSerializeV2(null) would make.
        /// </summary>
        public void ResetToDefaultViewModelDataJacquardBorderBlockSerializeV2()
        {
            SetValue(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataJacquardBorderBlockSerializeV2(Action<InterProcessDataKey> callback)
        {
            if (!ExistsValue(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, false)) ResetToDefaultViewModelDataJacquardBorderBlockSerializeV2();
            Register(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, callback);
        }

        public void UnregisterNotifyViewModelDataJacquardBorderBlockSerializeV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataJacquardBorderBlockSerializeV2, callback);
        }
        /// <summary>
        /// Null fallback, the same as every XElement group here; the stored tree is returned as
        /// GetValue hands it back.
        /// </summary>
        public XElement GetViewModelDataNewJacquardModuleSerialize()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, false, default(XElement));
        }

        public void SetViewModelDataNewJacquardModuleSerialize(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, value, false);
        }

        public void ResetToDefaultViewModelDataNewJacquardModuleSerialize()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewJacquardModuleSerialize(Action<InterProcessDataKey> callback)
        {
            // Seed-then-register: an absent serialized module entry is set to null before the
            // callback is attached.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, false)) ResetToDefaultViewModelDataNewJacquardModuleSerialize();
            Register(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, callback);
        }

        public void UnregisterNotifyViewModelDataNewJacquardModuleSerialize(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewJacquardModuleSerialize, callback);
        }
        /// <summary>
        /// XElement getter with a null fallback; callers must test for null before reading the
        /// serialized content.
        /// </summary>
        public XElement GetViewModelDataJacquardBorderIntarsiaSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, false, default(XElement));
        }

        public void SetViewModelDataJacquardBorderIntarsiaSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, value, false);
        }

        public void ResetToDefaultViewModelDataJacquardBorderIntarsiaSerializeV2()
        {
            SetValue(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataJacquardBorderIntarsiaSerializeV2(Action<InterProcessDataKey> callback)
        {
            // An existing serialized element is preserved; only a missing key is reset to null
            // before subscribing.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, false)) ResetToDefaultViewModelDataJacquardBorderIntarsiaSerializeV2();
            Register(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, callback);
        }

        public void UnregisterNotifyViewModelDataJacquardBorderIntarsiaSerializeV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataJacquardBorderIntarsiaSerializeV2, callback);
        }
        /// <summary>
        /// Returns the serialized element or the null fallback.
        /// </summary>
        public XElement GetViewModelDataNewKnittingElementSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, false, default(XElement));
        }

        public void SetViewModelDataNewKnittingElementSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, value, false);
        }

        public void ResetToDefaultViewModelDataNewKnittingElementSerializeV2()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewKnittingElementSerializeV2(Action<InterProcessDataKey> callback)
        {
            // Seeds null for a missing entry, then registers the callback for this key.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, false)) ResetToDefaultViewModelDataNewKnittingElementSerializeV2();
            Register(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, callback);
        }

        public void UnregisterNotifyViewModelDataNewKnittingElementSerializeV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewKnittingElementSerializeV2, callback);
        }
        /// <summary>
        /// Same XElement contract: null fallback, and null written on reset.
        /// </summary>
        public XElement GetViewModelDataNewPatternSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, false, default(XElement));
        }

        public void SetViewModelDataNewPatternSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, value, false);
        }

        public void ResetToDefaultViewModelDataNewPatternSerializeV2()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            // Subscribing late does not wipe stored pattern data, because the reset is guarded by
            // ExistsValue.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, false)) ResetToDefaultViewModelDataNewPatternSerializeV2();
            Register(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, callback);
        }

        public void UnregisterNotifyViewModelDataNewPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewPatternSerializeV2, callback);
        }
        /// <summary>
        /// XElement key with a null fallback, like the other serialized pattern entries.
        /// </summary>
        public XElement GetViewModelDataNewPatternV3SerializeMcData()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, false, default(XElement));
        }

        public void SetViewModelDataNewPatternV3SerializeMcData(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, value, false);
        }

        public void ResetToDefaultViewModelDataNewPatternV3SerializeMcData()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewPatternV3SerializeMcData(Action<InterProcessDataKey> callback)
        {
            // For example, with no stored entry the reset writes null first and then the callback
            // is attached; with an entry present only Register runs.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, false)) ResetToDefaultViewModelDataNewPatternV3SerializeMcData();
            Register(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, callback);
        }

        public void UnregisterNotifyViewModelDataNewPatternV3SerializeMcData(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewPatternV3SerializeMcData, callback);
        }
        /// <summary>
        /// Null fallback, matching ResetToDefaultViewModelDataNewKwPatternSerializeV2.
        /// </summary>
        public XElement GetViewModelDataNewKwPatternSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, false, default(XElement));
        }

        public void SetViewModelDataNewKwPatternSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, value, false);
        }

        public void ResetToDefaultViewModelDataNewKwPatternSerializeV2()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewKwPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            // Guarded seeding keeps an existing serialized element intact when a listener
            // subscribes.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, false)) ResetToDefaultViewModelDataNewKwPatternSerializeV2();
            Register(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, callback);
        }

        public void UnregisterNotifyViewModelDataNewKwPatternSerializeV2(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewKwPatternSerializeV2, callback);
        }
        /// <summary>
        /// Returns the stored element, or the null fallback argument passed to GetValue.
        /// </summary>
        public XElement GetViewModelDataNewKwPatternV2SerializeMcData()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, false, default(XElement));
        }

        public void SetViewModelDataNewKwPatternV2SerializeMcData(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, value, false);
        }

        public void ResetToDefaultViewModelDataNewKwPatternV2SerializeMcData()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, default(XElement), false);
        }

        public void RegisterNotifyViewModelDataNewKwPatternV2SerializeMcData(Action<InterProcessDataKey> callback)
        {
            // Seeds null for an absent key before Register, like the other XElement groups.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, false)) ResetToDefaultViewModelDataNewKwPatternV2SerializeMcData();
            Register(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, callback);
        }

        public void UnregisterNotifyViewModelDataNewKwPatternV2SerializeMcData(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewKwPatternV2SerializeMcData, callback);
        }
        /// <summary>
        /// Unlike the XElement entries, this serialized shape is a string with string.Empty as the
        /// fallback, so readers see an empty string, never null from the fallback, when nothing was
        /// stored.
        /// </summary>
        public string GetViewModelDataNewShapeSerialize()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewShapeSerialize, false, string.Empty);
        }

        public void SetViewModelDataNewShapeSerialize(string value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewShapeSerialize, value, false);
        }

        public void ResetToDefaultViewModelDataNewShapeSerialize()
        {
            // Resetting writes string.Empty; code that parses the serialized shape must accept an
            // empty input.
            SetValue(InterProcessDataKey.ViewModelDataNewShapeSerialize, string.Empty, false);
        }

        public void RegisterNotifyViewModelDataNewShapeSerialize(Action<InterProcessDataKey> callback)
        {
            // An absent key is first set to string.Empty, so the subscriber's initial read is the
            // empty reset value.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewShapeSerialize, false)) ResetToDefaultViewModelDataNewShapeSerialize();
            Register(InterProcessDataKey.ViewModelDataNewShapeSerialize, callback);
        }

        public void UnregisterNotifyViewModelDataNewShapeSerialize(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewShapeSerialize, callback);
        }
        /// <summary>
        /// String entry with an empty-string fallback, matching its reset method.
        /// </summary>
        public string GetViewModelDataNewShapeKwSerialize()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, false, string.Empty);
        }

        public void SetViewModelDataNewShapeKwSerialize(string value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, value, false);
        }

        public void ResetToDefaultViewModelDataNewShapeKwSerialize()
        {
            SetValue(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, string.Empty, false);
        }

        public void RegisterNotifyViewModelDataNewShapeKwSerialize(Action<InterProcessDataKey> callback)
        {
            // Seeds string.Empty only when ExistsValue reports no entry, then subscribes.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, false)) ResetToDefaultViewModelDataNewShapeKwSerialize();
            Register(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, callback);
        }

        public void UnregisterNotifyViewModelDataNewShapeKwSerialize(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataNewShapeKwSerialize, callback);
        }
        /// <summary>
        /// String entry with an empty-string fallback; an empty result is the reset state and
        /// carries no serialized data.
        /// </summary>
        public string GetViewModelDataPlatingBorderSerialize()
        {
            return GetValue(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, false, string.Empty);
        }

        public void SetViewModelDataPlatingBorderSerialize(string value)
        {
            SetValue(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, value, false);
        }

        public void ResetToDefaultViewModelDataPlatingBorderSerialize()
        {
            SetValue(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, string.Empty, false);
        }

        public void RegisterNotifyViewModelDataPlatingBorderSerialize(Action<InterProcessDataKey> callback)
        {
            // Guarded seeding: an existing serialized string is kept, and a missing one becomes
            // string.Empty before Register.
            if (!ExistsValue(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, false)) ResetToDefaultViewModelDataPlatingBorderSerialize();
            Register(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, callback);
        }

        public void UnregisterNotifyViewModelDataPlatingBorderSerialize(Action<InterProcessDataKey> callback)
        {
            Unregister(InterProcessDataKey.ViewModelDataPlatingBorderSerialize, callback);
        }
        /// <summary>
        /// Returns the stored element or the null fallback, so callers must handle null.
        /// </summary>
        public XElement GetViewModelDataNewDesignPatternSerializeV2()
        {
            return GetValue(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, false, default(XElement));
        }

        /// <summary>
        /// Stores the element through SetValue with the same second argument, false, used by the
        /// getter, so both methods address this key in the same way.
        /// </summary>
        public void SetViewModelDataNewDesignPatternSerializeV2(XElement value)
        {
            SetValue(InterProcessDataKey.ViewModelDataNewDesignPatternSerializeV2, value, false);
        }
        #endregion
    }
}
