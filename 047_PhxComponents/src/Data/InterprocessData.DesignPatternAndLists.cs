/*
 * Each setting here is a typed accessor group over one InterProcessDataKey, built from the shared
 * GetValue, SetValue, ExistsValue, Register and Unregister helpers. A get method reads the key
 * with a typed third argument, and the matching reset writes that same value back. A set method
 * passes the caller's value straight to SetValue. A register method first checks ExistsValue and,
 * if the key is absent, runs the reset so the key holds its default before the callback is
 * attached. Every helper call here passes false as its second argument, so the groups differ only
 * in key, value type and default.
 */
using System.Xml.Linq;
using System;

namespace Phx.Components.Data;

public partial class InterprocessData : IInterProcessData
{
    #region Design Pattern Sync

    #region DesignToPatternCombClampSettings

    /// <summary>
    /// Seeds the comb clamp settings key with its default when ExistsValue reports it absent, then
    /// attaches the callback. Unlike the groups below, this region has only the register and
    /// unregister pair.
    /// </summary>
    public void RegisterNotifyDesignToPatternCombClampSettings(Action<InterProcessDataKey> callback)
    {
        // The existence test runs before registration so a subscriber never attaches to a key that
        // has no stored value; the reset is skipped when a value is already present, which keeps
        // another writer's value intact.
        if (!ExistsValue(InterProcessDataKey.DesignToPatternCombClampSettings, false))
        {
            ResetToDefaultDesignToPatternCombClampSettings();
        }

        // Registration comes after the seeding write, so that write has already happened by the
        // time the callback is attached.
        Register(InterProcessDataKey.DesignToPatternCombClampSettings, callback);
    }

    /// <summary>
    /// Counterpart of the register method for the same key; callers should pass the delegate they
    /// registered so the two calls pair up.
    /// </summary>
    public void UnregisterNotifyDesignToPatternCombClampSettings(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DesignToPatternCombClampSettings, callback);
    }

    #endregion DesignToPatternCombClampSettings

    #endregion Design Pattern Sync

    #region ReplaceSinglePatternDesignStartDialogPosition

    /// <summary>
    /// Returns the stored string for this key, with string.Empty as the third argument; this
    /// matches what the reset writes, so reading after a reset yields string.Empty.
    /// </summary>
    public string GetReplaceSinglePatternDesignStartDialogPosition()
    {
        return GetValue(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, false, string.Empty);
    }

    /// <summary>
    /// The value goes to SetValue as given, with no trimming, parsing or null check in this method,
    /// so any format rules belong to the caller that produces the string.
    /// </summary>
    public void SetReplaceSinglePatternDesignStartDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, value, false);
    }

    /// <summary>
    /// Keep this literal equal to the getter's third argument; if one changed to, say, "0,0" and
    /// the other stayed string.Empty, a reset value and the getter's fallback would no longer
    /// agree.
    /// </summary>
    public void ResetToDefaultReplaceSinglePatternDesignStartDialogPosition()
    {
        SetValue(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, string.Empty, false);
    }

    /// <summary>
    /// Follows the same seed-then-register order as every group in this class: check existence,
    /// reset if absent, then attach the callback.
    /// </summary>
    public void RegisterNotifyReplaceSinglePatternDesignStartDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, false))
        {
            // Runs only when the key is absent, writing string.Empty through the reset method
            // rather than calling SetValue directly, so the default literal lives in one place per
            // group.
            ResetToDefaultReplaceSinglePatternDesignStartDialogPosition();
        }

        Register(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, callback);
    }

    /// <summary>
    /// Detaches the callback for this key only; other keys the same delegate was registered on are
    /// not touched.
    /// </summary>
    public void UnregisterNotifyReplaceSinglePatternDesignStartDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ReplaceSinglePatternDesignStartDialogPosition, callback);
    }

    #endregion ReplaceSinglePatternDesignStartDialogPosition

    #region MainWindowDesignPatternIsRibbonMinimized

    /// <summary>
    /// Boolean flag whose getter and reset both use false, so a fresh key reads as not minimized.
    /// </summary>
    public bool GetMainWindowDesignPatternIsRibbonMinimized()
    {
        return GetValue(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, false, false);
    }

    public void SetMainWindowDesignPatternIsRibbonMinimized(bool value)
    {
        SetValue(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, value, false);
    }

    public void ResetToDefaultMainWindowDesignPatternIsRibbonMinimized()
    {
        // Writes false, the same value as the getter's third argument; for example, after
        // Set(true) then this reset, the getter returns false.
        SetValue(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, false, false);
    }

    public void RegisterNotifyMainWindowDesignPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
    {
        // Seeding here writes false before the callback is attached, so the first stored value a
        // subscriber sees for an unset key is false.
        if (!ExistsValue(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, false))
        {
            ResetToDefaultMainWindowDesignPatternIsRibbonMinimized();
        }

        Register(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, callback);
    }

    public void UnregisterNotifyMainWindowDesignPatternIsRibbonMinimized(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.MainWindowDesignPatternIsRibbonMinimized, callback);
    }

    #endregion MainWindowDesignPatternIsRibbonMinimized

    #region QuickAccessToolBarConfigurationDesignPattern

    /// <summary>
    /// XML settings whose getter passes a null XElement as the third argument, so callers must be
    /// ready for null, for example after a reset, before reading elements or attributes.
    /// </summary>
    public XElement GetQuickAccessToolBarConfigurationDesignPattern()
    {
        return GetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, false, (XElement)null);
    }

    /// <summary>
    /// The XElement reference is handed to SetValue as is; nothing in this method copies or
    /// validates its shape.
    /// </summary>
    public void SetQuickAccessToolBarConfigurationDesignPattern(XElement value)
    {
        SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, value, false);
    }

    public void ResetToDefaultQuickAccessToolBarConfigurationDesignPattern()
    {
        // The cast gives the null literal a type, which a bare null lacks, so this call binds with
        // XElement as the value type just as the setter's call does.
        SetValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, (XElement)null, false);
    }

    public void RegisterNotifyQuickAccessToolBarConfigurationDesignPattern(Action<InterProcessDataKey> callback)
    {
        // When the key is absent the reset stores a typed null, so the key exists afterwards even
        // though its value is null.
        if (!ExistsValue(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, false))
        {
            ResetToDefaultQuickAccessToolBarConfigurationDesignPattern();
        }

        Register(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, callback);
    }

    public void UnregisterNotifyQuickAccessToolBarConfigurationDesignPattern(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.QuickAccessToolBarConfigurationDesignPattern, callback);
    }

    #endregion QuickAccessToolBarConfigurationDesignPattern

    #region CustomUsername

    /// <summary>
    /// The third argument is Environment.UserName, evaluated on every call, so a process reading an
    /// unset key gets the name of the account it runs under.
    /// </summary>
    public string GetCustomUsername()
    {
        return GetValue(InterProcessDataKey.CustomUsername, false, Environment.UserName);
    }

    public void SetCustomUsername(string value)
    {
        // Stores whatever string is passed, including an empty one; the getter then returns it
        // instead of the account name.
        SetValue(InterProcessDataKey.CustomUsername, value, false);
    }

    public void ResetToDefaultCustomUsername()
    {
        // The reset stores the account name of the calling process at that moment; after this
        // write other readers get that stored name rather than their own Environment.UserName.
        SetValue(InterProcessDataKey.CustomUsername, Environment.UserName, false);
    }

    public void RegisterNotifyCustomUsername(Action<InterProcessDataKey> callback)
    {
        // If the name is absent, registering seeds it with the registering process's account name,
        // so the first subscriber's process fixes the stored default.
        if (!ExistsValue(InterProcessDataKey.CustomUsername, false))
        {
            ResetToDefaultCustomUsername();
        }

        Register(InterProcessDataKey.CustomUsername, callback);
    }

    public void UnregisterNotifyCustomUsername(Action<InterProcessDataKey> callback)
    {
        // Removes only the subscription for the custom name key.
        Unregister(InterProcessDataKey.CustomUsername, callback);
    }

    #endregion CustomUsername

    #region YarnCompositionPropertiesDialogPosition

    /// <summary>
    /// Same string pattern as the other position keys: string.Empty as the getter's third argument
    /// and as the reset value.
    /// </summary>
    public string GetYarnCompositionPropertiesDialogPosition()
    {
        return GetValue(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, false, string.Empty);
    }

    public void SetYarnCompositionPropertiesDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, value, false);
    }

    public void ResetToDefaultYarnCompositionPropertiesDialogPosition()
    {
        // Must stay in step with the getter's third argument above so reset and fallback agree.
        SetValue(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyYarnCompositionPropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        // Seeds string.Empty when absent, then registers, in the order used by every group here.
        if (!ExistsValue(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, false))
        {
            ResetToDefaultYarnCompositionPropertiesDialogPosition();
        }

        Register(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, callback);
    }

    public void UnregisterNotifyYarnCompositionPropertiesDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.YarnCompositionPropertiesDialogPosition, callback);
    }

    #endregion YarnCompositionPropertiesDialogPosition

    #region ColorCombinationCompareDialogPosition

    /// <summary>
    /// String setting with string.Empty used both as the getter's third argument and by the reset.
    /// </summary>
    public string GetColorCombinationCompareDialogPosition()
    {
        return GetValue(InterProcessDataKey.ColorCombinationCompareDialogPosition, false, string.Empty);
    }

    public void SetColorCombinationCompareDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ColorCombinationCompareDialogPosition, value, false);
    }

    public void ResetToDefaultColorCombinationCompareDialogPosition()
    {
        // Writes string.Empty; a reader cannot tell this from a caller having set string.Empty
        // explicitly.
        SetValue(InterProcessDataKey.ColorCombinationCompareDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyColorCombinationCompareDialogPosition(Action<InterProcessDataKey> callback)
    {
        // Existence is checked before seeding so a value written earlier by any caller survives a
        // new registration.
        if (!ExistsValue(InterProcessDataKey.ColorCombinationCompareDialogPosition, false))
        {
            ResetToDefaultColorCombinationCompareDialogPosition();
        }

        Register(InterProcessDataKey.ColorCombinationCompareDialogPosition, callback);
    }

    public void UnregisterNotifyColorCombinationCompareDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ColorCombinationCompareDialogPosition, callback);
    }

    #endregion ColorCombinationCompareDialogPosition

    #region ResizePatternDialog

    /// <summary>
    /// The key and method names carry no position or size word; the value is still a plain string
    /// passed through unchanged, and its format is up to the caller.
    /// </summary>
    public string GetResizePatternDialog()
    {
        return GetValue(InterProcessDataKey.ResizePatternDialog, false, string.Empty);
    }

    public void SetResizePatternDialog(string value)
    {
        SetValue(InterProcessDataKey.ResizePatternDialog, value, false);
    }

    public void ResetToDefaultResizePatternDialog()
    {
        // Reset and getter both use string.Empty for this key.
        SetValue(InterProcessDataKey.ResizePatternDialog, string.Empty, false);
    }

    public void RegisterNotifyResizePatternDialog(Action<InterProcessDataKey> callback)
    {
        // The register path seeds string.Empty only when ExistsValue reports no value.
        if (!ExistsValue(InterProcessDataKey.ResizePatternDialog, false))
        {
            ResetToDefaultResizePatternDialog();
        }

        Register(InterProcessDataKey.ResizePatternDialog, callback);
    }

    public void UnregisterNotifyResizePatternDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ResizePatternDialog, callback);
    }

    #endregion ResizePatternDialog

    #region ResizeDesignPatternDialog

    /// <summary>
    /// Separate key from the one used by the methods above, so the two dialog strings are stored
    /// and notified independently.
    /// </summary>
    public string GetResizeDesignPatternDialog()
    {
        return GetValue(InterProcessDataKey.ResizeDesignPatternDialog, false, string.Empty);
    }

    public void SetResizeDesignPatternDialog(string value)
    {
        SetValue(InterProcessDataKey.ResizeDesignPatternDialog, value, false);
    }

    public void ResetToDefaultResizeDesignPatternDialog()
    {
        // Resetting this key leaves the other resize keys in this class unchanged.
        SetValue(InterProcessDataKey.ResizeDesignPatternDialog, string.Empty, false);
    }

    public void RegisterNotifyResizeDesignPatternDialog(Action<InterProcessDataKey> callback)
    {
        // Same seed-then-register order as the other groups.
        if (!ExistsValue(InterProcessDataKey.ResizeDesignPatternDialog, false))
        {
            ResetToDefaultResizeDesignPatternDialog();
        }

        Register(InterProcessDataKey.ResizeDesignPatternDialog, callback);
    }

    public void UnregisterNotifyResizeDesignPatternDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ResizeDesignPatternDialog, callback);
    }

    #endregion ResizeDesignPatternDialog
    
    #region FabricViewExportDialogSettings

    /// <summary>
    /// XML settings with a null XElement as the getter's third argument and reset value, so callers
    /// must null-check the result.
    /// </summary>
    public XElement GetFabricViewExportDialogSettings()
    {
        return GetValue(InterProcessDataKey.FabricViewExportDialogSettings, false, (XElement)null);
    }

    public void SetFabricViewExportDialogSettings(XElement value)
    {
        SetValue(InterProcessDataKey.FabricViewExportDialogSettings, value, false);
    }

    public void ResetToDefaultFabricViewExportDialogSettings()
    {
        // The typed null cast keeps the value type as XElement, matching the setter's call.
        SetValue(InterProcessDataKey.FabricViewExportDialogSettings, (XElement)null, false);
    }

    public void RegisterNotifyFabricViewExportDialogSettings(Action<InterProcessDataKey> callback)
    {
        // When the key is absent the reset writes the typed null before the callback is attached.
        if (!ExistsValue(InterProcessDataKey.FabricViewExportDialogSettings, false))
        {
            ResetToDefaultFabricViewExportDialogSettings();
        }

        Register(InterProcessDataKey.FabricViewExportDialogSettings, callback);
    }

    public void UnregisterNotifyFabricViewExportDialogSettings(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.FabricViewExportDialogSettings, callback);
    }

    #endregion FabricViewExportDialogSettings

    #region ExportSinglePatternImagesDialogSettings

    /// <summary>
    /// Another XElement group: null is the getter's third argument, and the setter passes the
    /// caller's element on unchanged.
    /// </summary>
    public XElement GetExportSinglePatternImagesDialogSettings()
    {
        return GetValue(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, false, (XElement)null);
    }

    public void SetExportSinglePatternImagesDialogSettings(XElement value)
    {
        SetValue(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, value, false);
    }

    public void ResetToDefaultExportSinglePatternImagesDialogSettings()
    {
        // Writes a typed null, the same value the getter uses, so a reset reads back as null.
        SetValue(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, (XElement)null, false);
    }

    public void RegisterNotifyExportSinglePatternImagesDialogSettings(Action<InterProcessDataKey> callback)
    {
        // Seeds the null default only when ExistsValue says the key is absent.
        if (!ExistsValue(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, false))
        {
            ResetToDefaultExportSinglePatternImagesDialogSettings();
        }

        Register(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, callback);
    }

    public void UnregisterNotifyExportSinglePatternImagesDialogSettings(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ExportSinglePatternImagesDialogSettings, callback);
    }

    #endregion ExportSinglePatternImagesDialogSettings
    
    #region ResizeShapeDialog

    /// <summary>
    /// Plain string group using string.Empty for both the getter's third argument and the reset.
    /// </summary>
    public string GetResizeShapeDialog()
    {
        return GetValue(InterProcessDataKey.ResizeShapeDialog, false, string.Empty);
    }

    public void SetResizeShapeDialog(string value)
    {
        SetValue(InterProcessDataKey.ResizeShapeDialog, value, false);
    }

    public void ResetToDefaultResizeShapeDialog()
    {
        // Keep this literal and the getter's third argument the same when editing either.
        SetValue(InterProcessDataKey.ResizeShapeDialog, string.Empty, false);
    }

    public void RegisterNotifyResizeShapeDialog(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ResizeShapeDialog, false))
        {
            // The reset runs only for an absent key, before the callback is registered.
            ResetToDefaultResizeShapeDialog();
        }

        Register(InterProcessDataKey.ResizeShapeDialog, callback);
    }

    public void UnregisterNotifyResizeShapeDialog(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ResizeShapeDialog, callback);
    }

    #endregion ResizeShapeDialog

    #region CreateShapeFromPatternDialogPosition

    /// <summary>
    /// String group with string.Empty shared by the getter's third argument and the reset.
    /// </summary>
    public string GetCreateShapeFromPatternDialogPosition()
    {
        return GetValue(InterProcessDataKey.CreateShapeFromPatternDialogPosition, false, string.Empty);
    }

    public void SetCreateShapeFromPatternDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.CreateShapeFromPatternDialogPosition, value, false);
    }

    public void ResetToDefaultCreateShapeFromPatternDialogPosition()
    {
        // A reset writes string.Empty rather than removing the key, so ExistsValue afterwards
        // decides nothing new for the register path.
        SetValue(InterProcessDataKey.CreateShapeFromPatternDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyCreateShapeFromPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.CreateShapeFromPatternDialogPosition, false))
        {
            ResetToDefaultCreateShapeFromPatternDialogPosition();
        }

        Register(InterProcessDataKey.CreateShapeFromPatternDialogPosition, callback);
    }

    public void UnregisterNotifyCreateShapeFromPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.CreateShapeFromPatternDialogPosition, callback);
    }

    #endregion CreateShapeFromPatternDialogPosition

    #region ViewModelDataCreateShapeFromPatternSerialize

    /// <summary>
    /// Holds a serialized string that this class neither parses nor checks; whoever writes it also
    /// decides its format, and string.Empty is what the getter falls back to.
    /// </summary>
    public string GetViewModelDataCreateShapeFromPatternSerialize()
    {
        return GetValue(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, false, string.Empty);
    }

    public void SetViewModelDataCreateShapeFromPatternSerialize(string value)
    {
        // Stored verbatim through SetValue; a reader deserializing it must cope with string.Empty
        // after a reset.
        SetValue(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, value, false);
    }

    public void ResetToDefaultViewModelDataCreateShapeFromPatternSerialize()
    {
        SetValue(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, string.Empty, false);
    }

    public void RegisterNotifyViewModelDataCreateShapeFromPatternSerialize(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, false))
        {
            // Seeding writes string.Empty, so a subscriber that deserializes on change must handle
            // an empty payload.
            ResetToDefaultViewModelDataCreateShapeFromPatternSerialize();
        }

        Register(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, callback);
    }

    public void UnregisterNotifyViewModelDataCreateShapeFromPatternSerialize(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ViewModelDataCreateShapeFromPatternSerialize, callback);
    }

    #endregion ViewModelDataCreateShapeFromPatternSerialize

    #region AddMissingShapeSymbolsDialogPosition

    /// <summary>
    /// String group with string.Empty for both the getter's third argument and the reset.
    /// </summary>
    public string GetAddMissingShapeSymbolsDialogPosition()
    {
        return GetValue(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, false, string.Empty);
    }

    public void SetAddMissingShapeSymbolsDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, value, false);
    }

    public void ResetToDefaultAddMissingShapeSymbolsDialogPosition()
    {
        // Same value as the getter's third argument, keeping reset and fallback in agreement.
        SetValue(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyAddMissingShapeSymbolsDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, false))
        {
            ResetToDefaultAddMissingShapeSymbolsDialogPosition();
        }

        Register(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, callback);
    }

    public void UnregisterNotifyAddMissingShapeSymbolsDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.AddMissingShapeSymbolsDialogPosition, callback);
    }

    #endregion AddMissingShapeSymbolsDialogPosition

    #region ViewModelDataAddMissingShapeSymbolsSerialize

    /// <summary>
    /// Serialized string kept as given; string.Empty is both the fallback passed to GetValue and
    /// the reset value, so readers must handle an empty payload.
    /// </summary>
    public string GetViewModelDataAddMissingShapeSymbolsSerialize()
    {
        return GetValue(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, false, string.Empty);
    }

    public void SetViewModelDataAddMissingShapeSymbolsSerialize(string value)
    {
        SetValue(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, value, false);
    }

    public void ResetToDefaultViewModelDataAddMissingShapeSymbolsSerialize()
    {
        // After this reset, code that deserializes the value gets string.Empty, not null.
        SetValue(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, string.Empty, false);
    }

    public void RegisterNotifyViewModelDataAddMissingShapeSymbolsSerialize(Action<InterProcessDataKey> callback)
    {
        // Seeding runs before Register, matching the other groups.
        if (!ExistsValue(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, false))
        {
            ResetToDefaultViewModelDataAddMissingShapeSymbolsSerialize();
        }

        Register(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, callback);
    }

    public void UnregisterNotifyViewModelDataAddMissingShapeSymbolsSerialize(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ViewModelDataAddMissingShapeSymbolsSerialize, callback);
    }

    #endregion ViewModelDataAddMissingShapeSymbolsSerialize

    #region DesignViewLayerSwitcherPanelPosition

    /// <summary>
    /// String group whose getter and reset both use string.Empty.
    /// </summary>
    public string GetDesignViewLayerSwitcherPanelPosition()
    {
        return GetValue(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, false, string.Empty);
    }

    public void SetDesignViewLayerSwitcherPanelPosition(string value)
    {
        SetValue(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, value, false);
    }

    public void ResetToDefaultDesignViewLayerSwitcherPanelPosition()
    {
        // Keep in step with the getter's third argument.
        SetValue(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, string.Empty, false);
    }

    public void RegisterNotifyDesignViewLayerSwitcherPanelPosition(Action<InterProcessDataKey> callback)
    {
        // Seeds string.Empty for an absent key before attaching the callback.
        if (!ExistsValue(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, false))
        {
            ResetToDefaultDesignViewLayerSwitcherPanelPosition();
        }

        Register(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, callback);
    }

    public void UnregisterNotifyDesignViewLayerSwitcherPanelPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.DesignViewLayerSwitcherPanelPosition, callback);
    }

    #endregion DesignViewLayerSwitcherPanelPosition

    #region SelectionInsertDialogSettingsV2

    /// <summary>
    /// The V2 suffix makes this a distinct key, so values stored under any other settings key are
    /// not read here; null is the getter's third argument and the reset value.
    /// </summary>
    public XElement GetSelectionInsertDialogSettingsV2()
    {
        return GetValue(InterProcessDataKey.SelectionInsertDialogSettingsV2, false, (XElement)null);
    }

    public void SetSelectionInsertDialogSettingsV2(XElement value)
    {
        SetValue(InterProcessDataKey.SelectionInsertDialogSettingsV2, value, false);
    }

    public void ResetToDefaultSelectionInsertDialogSettingsV2()
    {
        // Typed null keeps the value type as XElement, like the setter's call.
        SetValue(InterProcessDataKey.SelectionInsertDialogSettingsV2, (XElement)null, false);
    }

    public void RegisterNotifySelectionInsertDialogSettingsV2(Action<InterProcessDataKey> callback)
    {
        // When absent, the key is seeded with the typed null before registration.
        if (!ExistsValue(InterProcessDataKey.SelectionInsertDialogSettingsV2, false))
        {
            ResetToDefaultSelectionInsertDialogSettingsV2();
        }

        Register(InterProcessDataKey.SelectionInsertDialogSettingsV2, callback);
    }

    public void UnregisterNotifySelectionInsertDialogSettingsV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.SelectionInsertDialogSettingsV2, callback);
    }

    #endregion SelectionInsertDialogSettingsV2

    #region SyntaxEditorFloatingSize

    /// <summary>
    /// String group whose getter and reset share string.Empty; the stored text is not parsed in
    /// this class.
    /// </summary>
    public string GetSyntaxEditorFloatingSize()
    {
        return GetValue(InterProcessDataKey.SyntaxEditorFloatingSize, false, string.Empty);
    }

    public void SetSyntaxEditorFloatingSize(string value)
    {
        SetValue(InterProcessDataKey.SyntaxEditorFloatingSize, value, false);
    }

    public void ResetToDefaultSyntaxEditorFloatingSize()
    {
        // Reset writes string.Empty, matching the getter's third argument.
        SetValue(InterProcessDataKey.SyntaxEditorFloatingSize, string.Empty, false);
    }

    public void RegisterNotifySyntaxEditorFloatingSize(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.SyntaxEditorFloatingSize, false))
        {
            ResetToDefaultSyntaxEditorFloatingSize();
        }

        Register(InterProcessDataKey.SyntaxEditorFloatingSize, callback);
    }

    public void UnregisterNotifySyntaxEditorFloatingSize(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.SyntaxEditorFloatingSize, callback);
    }

    #endregion SyntaxEditorFloatingSize

    #region QuickAccessListToolTipShowPreview

    /// <summary>
    /// Unlike the false-default flags, this one uses true for both the getter's third argument and
    /// the reset, so a fresh key reads as showing the preview.
    /// </summary>
    public bool GetQuickAccessListToolTipShowPreview()
    {
        return GetValue(InterProcessDataKey.QuickAccessListToolTipShowPreview, false, true);
    }

    public void SetQuickAccessListToolTipShowPreview(bool value)
    {
        SetValue(InterProcessDataKey.QuickAccessListToolTipShowPreview, value, false);
    }

    public void ResetToDefaultQuickAccessListToolTipShowPreview()
    {
        // Writes true; for example, Set(false) followed by this reset makes the getter return true
        // again.
        SetValue(InterProcessDataKey.QuickAccessListToolTipShowPreview, true, false);
    }

    public void RegisterNotifyQuickAccessListToolTipShowPreview(Action<InterProcessDataKey> callback)
    {
        // Seeding an absent key stores true, so subscribers start from the shown state.
        if (!ExistsValue(InterProcessDataKey.QuickAccessListToolTipShowPreview, false))
        {
            ResetToDefaultQuickAccessListToolTipShowPreview();
        }

        Register(InterProcessDataKey.QuickAccessListToolTipShowPreview, callback);
    }

    public void UnregisterNotifyQuickAccessListToolTipShowPreview(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.QuickAccessListToolTipShowPreview, callback);
    }

    #endregion QuickAccessListToolTipShowPreview

    #region QuickAccessListToolTipShowName

    /// <summary>
    /// Another true-default flag: the getter's third argument and the reset both use true.
    /// </summary>
    public bool GetQuickAccessListToolTipShowName()
    {
        return GetValue(InterProcessDataKey.QuickAccessListToolTipShowName, false, true);
    }

    public void SetQuickAccessListToolTipShowName(bool value)
    {
        SetValue(InterProcessDataKey.QuickAccessListToolTipShowName, value, false);
    }

    public void ResetToDefaultQuickAccessListToolTipShowName()
    {
        // Must match the getter's third argument of true.
        SetValue(InterProcessDataKey.QuickAccessListToolTipShowName, true, false);
    }

    public void RegisterNotifyQuickAccessListToolTipShowName(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.QuickAccessListToolTipShowName, false))
        {
            ResetToDefaultQuickAccessListToolTipShowName();
        }

        Register(InterProcessDataKey.QuickAccessListToolTipShowName, callback);
    }

    public void UnregisterNotifyQuickAccessListToolTipShowName(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.QuickAccessListToolTipShowName, callback);
    }

    #endregion QuickAccessListToolTipShowName

    #region QuickAccessListToolWindowIsSmallVariant

    /// <summary>
    /// False-default flag: the getter's third argument and the reset both use false.
    /// </summary>
    public bool GetQuickAccessListToolWindowIsSmallVariant()
    {
        return GetValue(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, false, false);
    }

    public void SetQuickAccessListToolWindowIsSmallVariant(bool value)
    {
        SetValue(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, value, false);
    }

    public void ResetToDefaultQuickAccessListToolWindowIsSmallVariant()
    {
        // Writes false, the same value as the getter's third argument.
        SetValue(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, false, false);
    }

    public void RegisterNotifyQuickAccessListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, false))
        {
            ResetToDefaultQuickAccessListToolWindowIsSmallVariant();
        }

        Register(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, callback);
    }

    public void UnregisterNotifyQuickAccessListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.QuickAccessListToolWindowIsSmallVariant, callback);
    }

    #endregion QuickAccessListToolWindowIsSmallVariant

    #region ColorArrangementListToolWindowIsSmallVariant

    /// <summary>
    /// False-default flag kept under its own key, independent of the quick access list's flag of
    /// the same kind.
    /// </summary>
    public bool GetColorArrangementListToolWindowIsSmallVariant()
    {
        return GetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, false, false);
    }

    public void SetColorArrangementListToolWindowIsSmallVariant(bool value)
    {
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, value, false);
    }

    public void ResetToDefaultColorArrangementListToolWindowIsSmallVariant()
    {
        // Reset writes false, matching the getter.
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, false, false);
    }

    public void RegisterNotifyColorArrangementListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, false))
        {
            ResetToDefaultColorArrangementListToolWindowIsSmallVariant();
        }

        Register(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, callback);
    }

    public void UnregisterNotifyColorArrangementListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ColorArrangementListToolWindowIsSmallVariant, callback);
    }

    #endregion ColorArrangementListToolWindowIsSmallVariant

    #region ModuleArrangementListToolTipShowPreview

    /// <summary>
    /// True-default flag, like the quick access preview flag but stored under a separate key.
    /// </summary>
    public bool GetModuleArrangementListToolTipShowPreview()
    {
        return GetValue(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, false, true);
    }

    public void SetModuleArrangementListToolTipShowPreview(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, value, false);
    }

    public void ResetToDefaultModuleArrangementListToolTipShowPreview()
    {
        // Writes true, the same value as the getter's third argument.
        SetValue(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, true, false);
    }

    public void RegisterNotifyModuleArrangementListToolTipShowPreview(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, false))
        {
            ResetToDefaultModuleArrangementListToolTipShowPreview();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolTipShowPreview(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ModuleArrangementListToolTipShowPreview, callback);
    }

    #endregion ModuleArrangementListToolTipShowPreview

    #region ModuleArrangementListToolTipShowName

    /// <summary>
    /// True-default flag; getter and reset both use true.
    /// </summary>
    public bool GetModuleArrangementListToolTipShowName()
    {
        return GetValue(InterProcessDataKey.ModuleArrangementListToolTipShowName, false, true);
    }

    public void SetModuleArrangementListToolTipShowName(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolTipShowName, value, false);
    }

    public void ResetToDefaultModuleArrangementListToolTipShowName()
    {
        // Keep equal to the getter's third argument of true.
        SetValue(InterProcessDataKey.ModuleArrangementListToolTipShowName, true, false);
    }

    public void RegisterNotifyModuleArrangementListToolTipShowName(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolTipShowName, false))
        {
            ResetToDefaultModuleArrangementListToolTipShowName();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolTipShowName, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolTipShowName(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ModuleArrangementListToolTipShowName, callback);
    }

    #endregion ModuleArrangementListToolTipShowName

    #region ModuleArrangementListToolWindowIsSmallVariant

    /// <summary>
    /// False-default flag with its own key; getter and reset both use false.
    /// </summary>
    public bool GetModuleArrangementListToolWindowIsSmallVariant()
    {
        return GetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, false, false);
    }

    public void SetModuleArrangementListToolWindowIsSmallVariant(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, value, false);
    }

    public void ResetToDefaultModuleArrangementListToolWindowIsSmallVariant()
    {
        // Writes false to match the getter.
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, false, false);
    }

    public void RegisterNotifyModuleArrangementListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, false))
        {
            ResetToDefaultModuleArrangementListToolWindowIsSmallVariant();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolWindowIsSmallVariant(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ModuleArrangementListToolWindowIsSmallVariant, callback);
    }

    #endregion ModuleArrangementListToolWindowIsSmallVariant

    #region KnittingElementListToolWindowIsGroupFilterActive

    /// <summary>
    /// False-default flag, so a fresh key reads as the filter being off.
    /// </summary>
    public bool GetKnittingElementListToolWindowIsGroupFilterActive()
    {
        return GetValue(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, false, false);
    }

    public void SetKnittingElementListToolWindowIsGroupFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, value, false);
    }

    public void ResetToDefaultKnittingElementListToolWindowIsGroupFilterActive()
    {
        // Reset writes false, the getter's third argument.
        SetValue(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, false, false);
    }

    public void RegisterNotifyKnittingElementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        // Seeding an absent key stores false before the callback is attached.
        if (!ExistsValue(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, false))
        {
            ResetToDefaultKnittingElementListToolWindowIsGroupFilterActive();
        }

        Register(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, callback);
    }

    public void UnregisterNotifyKnittingElementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KnittingElementListToolWindowIsGroupFilterActive, callback);
    }

    #endregion KnittingElementListToolWindowIsGroupFilterActive

    #region ColorArrangementListToolWindowIsGroupFilterActive

    /// <summary>
    /// False-default flag stored separately from the knitting element list's filter flag, so
    /// toggling one leaves the other unchanged.
    /// </summary>
    public bool GetColorArrangementListToolWindowIsGroupFilterActive()
    {
        return GetValue(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, false, false);
    }

    public void SetColorArrangementListToolWindowIsGroupFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, value, false);
    }

    public void ResetToDefaultColorArrangementListToolWindowIsGroupFilterActive()
    {
        // Writes false, matching the getter's third argument.
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, false, false);
    }

    public void RegisterNotifyColorArrangementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        // Seeds false only for an absent key, then registration follows.
        if (!ExistsValue(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, false))
        {
            ResetToDefaultColorArrangementListToolWindowIsGroupFilterActive();
        }

        Register(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, callback);
    }

    /// <summary>
    /// Last unregister in this set; like the others it detaches the callback from this one key
    /// only.
    /// </summary>
    public void UnregisterNotifyColorArrangementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ColorArrangementListToolWindowIsGroupFilterActive, callback);
    }

    #endregion ColorArrangementListToolWindowIsGroupFilterActive
}
