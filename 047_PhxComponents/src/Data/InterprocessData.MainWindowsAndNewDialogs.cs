/*
 * Gives each of a set of interprocess keys (main window layout states for several editors, dialog
 * positions, two dialog state strings, a tooltip configuration, a zoom factor and an XML settings
 * element) its own small group of typed methods for reading, writing, resetting and subscribing.
 * Each method is a one-line forward to the class's shared GetValue, SetValue, ExistsValue,
 * Register and Unregister helpers, with the key fixed by the method. Each read passes a fallback
 * equal to what the matching reset writes: string.Empty for text keys, 1.0 for the zoom factor and
 * null for the XML element. Registering a callback first writes that default if the key holds
 * nothing, then attaches the callback. Each GetValue, SetValue and ExistsValue call here passes
 * the literal false.
 */
namespace Phx.Components.Data;

using System;
using System.Xml.Linq;


/// <summary>
/// Implementation of Vision interprocess data.
/// </summary>
public partial class InterprocessData : IInterProcessData
{
    #region implementation of IInterprocessData

    #region main window knitting element position, size and windows state

    /// <summary>
    /// Writes string.Empty as the default layout. That is the same value the layout getters in this
    /// class pass as their fallback, so for those getters a reset key reads the same as one that
    /// was never written.
    /// </summary>
    public void ResetToDefaultMainWindowKnittingElementPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, string.Empty, false);

    /// <summary>
    /// Subscribes a callback to changes of this layout key in two steps. First it seeds the key
    /// with its default if ExistsValue reports nothing stored. Then it hands the callback to
    /// Register. The callback's parameter is the key enum, so one handler can be registered for
    /// several keys and branch on the key argument it receives.
    /// </summary>
    public void RegisterNotifyMainWindowKnittingElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        // A stored layout is never replaced here. If another caller has already saved a layout
        // string, registering finds it present and leaves it as it is. Only an absent key gets the
        // default.
        if (!this.ExistsValue(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowKnittingElementPositionSizeAndWindowsState();
        }

        // Register runs after the seeding write. The default is therefore stored before this
        // callback is attached, and the seeding write is not delivered to the new subscriber as a
        // change of its own.
        this.Register(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, callback);
    }

    /// <summary>
    /// Removes a subscription made by the matching register method. Keep and pass back the same
    /// delegate object that was registered. A new lambda with the same body is a different delegate
    /// instance.
    /// </summary>
    public void UnregisterNotifyMainWindowKnittingElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowKnittingElementPositionSizeAndWindowsState, callback);

    #endregion

    #region main window Pattern element position, size and windows state

    /// <summary>
    /// Returns the stored layout text unchanged, with string.Empty as the fallback handed to
    /// GetValue. Position, size and window state are packed into this one string, and splitting
    /// them apart is left to the caller.
    /// </summary>
    public string GetMainWindowPatternElementPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, false, string.Empty);

    /// <summary>
    /// Stores whatever string it is given, without checking it. Empty, null or malformed layout
    /// text goes straight to SetValue, so any validation has to happen in the caller or when the
    /// value is read back.
    /// </summary>
    public void SetMainWindowPatternElementPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, value, false);

    /// <summary>
    /// Resetting is an ordinary SetValue write of string.Empty, not a removal of the key. It goes
    /// through the same path as the setter, just with the default as the value.
    /// </summary>
    public void ResetToDefaultMainWindowPatternElementPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowPatternElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        // The check must use the same key as the Register call below. Otherwise the existence test
        // and the subscription would refer to different entries.
        if (!this.ExistsValue(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowPatternElementPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowPatternElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowPatternElementPositionSizeAndWindowsState, callback);

    #endregion

    #region main window MC-Jacquard position, size and windows state

    /// <summary>
    /// Each group in this region differs from the others only in its InterProcessDataKey member.
    /// Adding another window means adding an enum member and a five-method group that uses that
    /// member in every call: get, set, reset, the existence check with its seeding, register and
    /// unregister.
    /// </summary>
    public string GetMainWindowMcJacquardPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowMcJacquardPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowMcJacquardPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, string.Empty, false);

    /// <summary>
    /// Calling this twice for the same key seeds at most once: the second call finds the value the
    /// first one wrote. How a duplicate callback is handled is decided by Register, not by this
    /// wrapper.
    /// </summary>
    public void RegisterNotifyMainWindowMcJacquardPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowMcJacquardPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowMcJacquardPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowMcJacquardPositionSizeAndWindowsState, callback);

    #endregion

    #region main window color arrange element position, size and windows state

    public string GetMainWindowColorArrangeElementPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, false, string.Empty);

    /// <summary>
    /// Every layout key has the same string type. If a group uses the wrong enum member, one window
    /// reads or overwrites another window's layout and the compiler reports no error. Check the
    /// member name when editing these groups.
    /// </summary>
    public void SetMainWindowColorArrangeElementPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowColorArrangeElementPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowColorArrangeElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowColorArrangeElementPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowColorArrangeElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowColorArrangeElementPositionSizeAndWindowsState, callback);

    #endregion

    #region main window knitting arrange element position, size and windows state

    public string GetMainWindowKnittingArrangeElementPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowKnittingArrangeElementPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, value, false);

    /// <summary>
    /// The default for this arrangement layout is the empty string, the same as for the other
    /// layout keys.
    /// </summary>
    public void ResetToDefaultMainWindowKnittingArrangeElementPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, string.Empty, false);

    /// <summary>
    /// Seeding goes through the public ResetToDefault method rather than a direct SetValue call.
    /// Changing the default in that one method therefore also changes what registration seeds for
    /// this key.
    /// </summary>
    public void RegisterNotifyMainWindowKnittingArrangeElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowKnittingArrangeElementPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowKnittingArrangeElementPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowKnittingArrangeElementPositionSizeAndWindowsState, callback);

    #endregion

    #region main window Pattern position, size and windows state

    /// <summary>
    /// MainWindowPatternPositionSizeAndWindowsState is a separate key from
    /// MainWindowPatternElementPositionSizeAndWindowsState above. The two layouts are stored, reset
    /// and notified independently.
    /// </summary>
    public string GetMainWindowPatternPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowPatternPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowPatternPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowPatternPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowPatternPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowPatternPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowPatternPositionSizeAndWindowsState, callback);

    #endregion

    #region main window kw pattern position, size and windows state

    public string GetMainWindowKwPatternPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, false, string.Empty);

    /// <summary>
    /// The Kw pattern window has its own key, apart from the plain pattern window. Writing here
    /// does not change the layout read by GetMainWindowPatternPositionSizeAndWindowsState.
    /// </summary>
    public void SetMainWindowKwPatternPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowKwPatternPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowKwPatternPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowKwPatternPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowKwPatternPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowKwPatternPositionSizeAndWindowsState, callback);

    #endregion

    #region main window CPS Design position, size and windows state

    public string GetMainWindowCPSDesignPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowCPSDesignPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, value, false);

    /// <summary>
    /// The CPS Design layout resets to string.Empty, the same fallback its getter uses.
    /// </summary>
    public void ResetToDefaultMainWindowCPSDesignPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowCPSDesignPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowCPSDesignPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowCPSDesignPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowCPSDesignPositionSizeAndWindowsState, callback);

    #endregion

    #region main window shape grading position, size and windows state

    public string GetMainWindowShapeGradingPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowShapeGradingPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowShapeGradingPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, string.Empty, false);

    /// <summary>
    /// Seeds the shape grading layout with string.Empty only when ExistsValue reports it absent,
    /// then registers the callback.
    /// </summary>
    public void RegisterNotifyMainWindowShapeGradingPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowShapeGradingPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowShapeGradingPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowShapeGradingPositionSizeAndWindowsState, callback);

    #endregion

    #region main window shape editor position, size and windows state

    /// <summary>
    /// The shape editor and the Kw shape editor below use two distinct keys. Each window keeps its
    /// own layout string.
    /// </summary>
    public string GetMainWindowShapeEditorPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, false, string.Empty);

    public void SetMainWindowShapeEditorPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowShapeEditorPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowShapeEditorPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowShapeEditorPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowShapeEditorPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowShapeEditorPositionSizeAndWindowsState, callback);

    #endregion

    #region main window shape editor kw position, size and windows state

    public string GetMainWindowShapeEditorKwPositionSizeAndWindowsState() =>
        this.GetValue(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, false, string.Empty);

    /// <summary>
    /// Stores the Kw shape editor layout under its own key, apart from
    /// MainWindowShapeEditorPositionSizeAndWindowsState.
    /// </summary>
    public void SetMainWindowShapeEditorKwPositionSizeAndWindowsState(string value) =>
        this.SetValue(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, value, false);

    public void ResetToDefaultMainWindowShapeEditorKwPositionSizeAndWindowsState() =>
        this.SetValue(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, string.Empty, false);

    public void RegisterNotifyMainWindowShapeEditorKwPositionSizeAndWindowsState(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, false))
        {
            this.ResetToDefaultMainWindowShapeEditorKwPositionSizeAndWindowsState();
        }

        this.Register(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, callback);
    }

    public void UnregisterNotifyMainWindowShapeEditorKwPositionSizeAndWindowsState(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MainWindowShapeEditorKwPositionSizeAndWindowsState, callback);

    #endregion

    #region MinusTooltipConfig

    /// <summary>
    /// Returns the tooltip configuration as raw text with string.Empty as the fallback. An empty
    /// result can mean a reset or a value that was never written, so callers need a default
    /// configuration of their own for that case.
    /// </summary>
    public string GetMinusToolTipConfiguration() =>
        this.GetValue(InterProcessDataKey.MinusToolTipConfiguration, false, string.Empty);

    public void SetMinusToolTipConfiguration(string value) =>
        this.SetValue(InterProcessDataKey.MinusToolTipConfiguration, value, false);

    public void ResetToDefaultMinusToolTipConfiguration() =>
        this.SetValue(InterProcessDataKey.MinusToolTipConfiguration, string.Empty, false);

    /// <summary>
    /// Registration follows the same seed-then-register order as the layout keys. Here the seeded
    /// default is the empty configuration string.
    /// </summary>
    public void RegisterNotifyMinusToolTipConfiguration(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MinusToolTipConfiguration, false))
        {
            this.ResetToDefaultMinusToolTipConfiguration();
        }

        this.Register(InterProcessDataKey.MinusToolTipConfiguration, callback);
    }

    public void UnregisterNotifyMinusToolTipConfiguration(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MinusToolTipConfiguration, callback);

    #endregion

    #region Mirroring

    /// <summary>
    /// The mirroring dialog's state is a single string. Its content is neither built nor
    /// interpreted in this class; callers decide what it holds.
    /// </summary>
    public string GetMirroringDialog() =>
        this.GetValue(InterProcessDataKey.MirroringDialog, false, string.Empty);

    public void SetMirroringDialog(string value) =>
        this.SetValue(InterProcessDataKey.MirroringDialog, value, false);

    public void ResetToDefaultMirroringDialog() =>
        this.SetValue(InterProcessDataKey.MirroringDialog, string.Empty, false);

    public void RegisterNotifyMirroringDialog(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.MirroringDialog, false))
        {
            this.ResetToDefaultMirroringDialog();
        }

        this.Register(InterProcessDataKey.MirroringDialog, callback);
    }

    public void UnregisterNotifyMirroringDialog(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.MirroringDialog, callback);

    #endregion

    #region Argyle dialog

    public string GetArgyleDialog() =>
        this.GetValue(InterProcessDataKey.ArgyleDialog, false, string.Empty);

    /// <summary>
    /// The Argyle dialog state and the Argyle configuration dialog below are kept under separate
    /// keys.
    /// </summary>
    public void SetArgyleDialog(string value) =>
        this.SetValue(InterProcessDataKey.ArgyleDialog, value, false);

    public void ResetToDefaultArgyleDialog() =>
        this.SetValue(InterProcessDataKey.ArgyleDialog, string.Empty, false);

    public void RegisterNotifyArgyleDialog(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.ArgyleDialog, false))
        {
            this.ResetToDefaultArgyleDialog();
        }

        this.Register(InterProcessDataKey.ArgyleDialog, callback);
    }

    public void UnregisterNotifyArgyleDialog(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.ArgyleDialog, callback);

    #endregion

    #region configuration Argyle dialog

    public string GetArgyleConfigurationDialog() =>
        this.GetValue(InterProcessDataKey.ArgyleConfigurationDialog, false, string.Empty);

    /// <summary>
    /// Stores the configuration dialog's text under ArgyleConfigurationDialog. Writing it leaves
    /// the Argyle dialog's own entry untouched.
    /// </summary>
    public void SetArgyleConfigurationDialog(string value) =>
        this.SetValue(InterProcessDataKey.ArgyleConfigurationDialog, value, false);

    public void ResetToDefaultArgyleConfigurationDialog() =>
        this.SetValue(InterProcessDataKey.ArgyleConfigurationDialog, string.Empty, false);

    public void RegisterNotifyArgyleConfigurationDialog(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.ArgyleConfigurationDialog, false))
        {
            this.ResetToDefaultArgyleConfigurationDialog();
        }

        this.Register(InterProcessDataKey.ArgyleConfigurationDialog, callback);
    }

    public void UnregisterNotifyArgyleConfigurationDialog(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.ArgyleConfigurationDialog, callback);

    #endregion

    #region Argyle dialog zoom factor

    /// <summary>
    /// This is the one double-valued key in this group. The fallback of 1.0 is passed as a double
    /// literal, so the read returns a double even when nothing is stored.
    /// </summary>
    public double GetArgyleDialogZoomFactor() =>
        this.GetValue(InterProcessDataKey.ArgyleDialogZoomFactor, false, 1.0);

    public void SetArgyleDialogZoomFactor(double value) =>
        this.SetValue(InterProcessDataKey.ArgyleDialogZoomFactor, value, false);

    /// <summary>
    /// Writes 1 as the default zoom factor, the value the getter above uses as its fallback. A zoom
    /// of 1 means the dialog is shown at its normal scale.
    /// </summary>
    public void ResetToDefaultArgyleDialogZoomFactor() =>
        this.SetValue(InterProcessDataKey.ArgyleDialogZoomFactor, 1, false);

    /// <summary>
    /// On a fresh store, the first registration writes the default zoom of 1 before attaching the
    /// callback. Later registrations find that value and keep any zoom factor set since then.
    /// </summary>
    public void RegisterNotifyArgyleDialogZoomFactor(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.ArgyleDialogZoomFactor, false))
        {
            this.ResetToDefaultArgyleDialogZoomFactor();
        }

        this.Register(InterProcessDataKey.ArgyleDialogZoomFactor, callback);
    }

    public void UnregisterNotifyArgyleDialogZoomFactor(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.ArgyleDialogZoomFactor, callback);

    #endregion

    #region NewDimensioning

    /// <summary>
    /// Dialog positions from here on use the same string pattern as the main window layouts, with
    /// string.Empty as both the read fallback and the reset value.
    /// </summary>
    public string GetNewDimensioningDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewDimensioningDialogPosition, false, string.Empty);

    public void SetNewDimensioningDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewDimensioningDialogPosition, value, false);

    public void ResetToDefaultNewDimensioningDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewDimensioningDialogPosition, string.Empty, false);

    public void RegisterNotifyNewDimensioningDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewDimensioningDialogPosition, false))
        {
            this.ResetToDefaultNewDimensioningDialogPosition();
        }

        this.Register(InterProcessDataKey.NewDimensioningDialogPosition, callback);
    }

    public void UnregisterNotifyNewDimensioningDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewDimensioningDialogPosition, callback);

    #endregion

    #region NewJacquardModuleDialog

    /// <summary>
    /// Reads the stored position text for the Jacquard module dialog, or string.Empty if GetValue
    /// falls back.
    /// </summary>
    public string GetNewJacquardModuleDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewJacquardModuleDialogPosition, false, string.Empty);

    public void SetNewJacquardModuleDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewJacquardModuleDialogPosition, value, false);

    public void ResetToDefaultNewJacquardModuleDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewJacquardModuleDialogPosition, string.Empty, false);

    public void RegisterNotifyNewJacquardModuleDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewJacquardModuleDialogPosition, false))
        {
            this.ResetToDefaultNewJacquardModuleDialogPosition();
        }

        this.Register(InterProcessDataKey.NewJacquardModuleDialogPosition, callback);
    }

    public void UnregisterNotifyNewJacquardModuleDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewJacquardModuleDialogPosition, callback);

    #endregion

    #region NewGradingShape

    public string GetNewGradingShapeDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewGradingShapeDialogPosition, false, string.Empty);

    /// <summary>
    /// Stores the grading shape dialog position without inspecting it.
    /// </summary>
    public void SetNewGradingShapeDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewGradingShapeDialogPosition, value, false);

    public void ResetToDefaultNewGradingShapeDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewGradingShapeDialogPosition, string.Empty, false);

    public void RegisterNotifyNewGradingShapeDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewGradingShapeDialogPosition, false))
        {
            this.ResetToDefaultNewGradingShapeDialogPosition();
        }

        this.Register(InterProcessDataKey.NewGradingShapeDialogPosition, callback);
    }

    public void UnregisterNotifyNewGradingShapeDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewGradingShapeDialogPosition, callback);

    #endregion
    
    #region NewGradingShapeSettingsV2

    /// <summary>
    /// The XML settings are read with a null fallback. Callers must check for null before walking
    /// the element, both after a reset and when nothing has been stored.
    /// </summary>
    public XElement GetNewGradingShapeSettingsV2() =>
        this.GetValue(InterProcessDataKey.NewGradingShapeSettingsV2, false, (XElement)null);

    /// <summary>
    /// Passes the element to SetValue as it is. A null argument has the same effect as
    /// ResetToDefaultNewGradingShapeSettingsV2.
    /// </summary>
    public void SetNewGradingShapeSettingsV2(XElement value) =>
        this.SetValue(InterProcessDataKey.NewGradingShapeSettingsV2, value, false);

    /// <summary>
    /// The cast gives the null a type. A bare null leaves the compiler with no type to pick the
    /// XElement form of SetValue by.
    /// </summary>
    public void ResetToDefaultNewGradingShapeSettingsV2() =>
        this.SetValue(InterProcessDataKey.NewGradingShapeSettingsV2, (XElement)null, false);

    /// <summary>
    /// Seeding here writes null, so a callback registered on a fresh store still sees a null
    /// element when it reads the key, until some caller sets one.
    /// </summary>
    public void RegisterNotifyNewGradingShapeSettingsV2(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewGradingShapeSettingsV2, false))
        {
            this.ResetToDefaultNewGradingShapeSettingsV2();
        }

        this.Register(InterProcessDataKey.NewGradingShapeSettingsV2, callback);
    }

    public void UnregisterNotifyNewGradingShapeSettingsV2(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewGradingShapeSettingsV2, callback);

    #endregion

    #region NewKnittingElement

    public string GetNewKnittingElementDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewKnittingElementDialogPosition, false, string.Empty);

    /// <summary>
    /// Stores the knitting element dialog position. This key is distinct from the main window
    /// knitting element layout key at the top of this region.
    /// </summary>
    public void SetNewKnittingElementDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewKnittingElementDialogPosition, value, false);

    public void ResetToDefaultNewKnittingElementDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewKnittingElementDialogPosition, string.Empty, false);

    public void RegisterNotifyNewKnittingElementDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewKnittingElementDialogPosition, false))
        {
            this.ResetToDefaultNewKnittingElementDialogPosition();
        }

        this.Register(InterProcessDataKey.NewKnittingElementDialogPosition, callback);
    }

    public void UnregisterNotifyNewKnittingElementDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewKnittingElementDialogPosition, callback);

    #endregion

    #region NewLineShape

    /// <summary>
    /// The line shape dialog and the Kw line shape dialog below have separate position keys, so
    /// each dialog reopens at its own place.
    /// </summary>
    public string GetNewLineShapeDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewLineShapeDialogPosition, false, string.Empty);

    public void SetNewLineShapeDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewLineShapeDialogPosition, value, false);

    public void ResetToDefaultNewLineShapeDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewLineShapeDialogPosition, string.Empty, false);

    public void RegisterNotifyNewLineShapeDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewLineShapeDialogPosition, false))
        {
            this.ResetToDefaultNewLineShapeDialogPosition();
        }

        this.Register(InterProcessDataKey.NewLineShapeDialogPosition, callback);
    }

    public void UnregisterNotifyNewLineShapeDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewLineShapeDialogPosition, callback);

    #endregion

    #region NewLineShapeKw

    public string GetNewLineShapeKwDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewLineShapeKwDialogPosition, false, string.Empty);

    public void SetNewLineShapeKwDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewLineShapeKwDialogPosition, value, false);

    public void ResetToDefaultNewLineShapeKwDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewLineShapeKwDialogPosition, string.Empty, false);

    /// <summary>
    /// Seeds the Kw line shape dialog position with string.Empty only when it is absent, then
    /// subscribes the callback.
    /// </summary>
    public void RegisterNotifyNewLineShapeKwDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewLineShapeKwDialogPosition, false))
        {
            this.ResetToDefaultNewLineShapeKwDialogPosition();
        }

        this.Register(InterProcessDataKey.NewLineShapeKwDialogPosition, callback);
    }

    public void UnregisterNotifyNewLineShapeKwDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewLineShapeKwDialogPosition, callback);

    #endregion

    #region NewPattern

    /// <summary>
    /// The new pattern dialog and the new Kw pattern dialog below store their positions under
    /// separate keys.
    /// </summary>
    public string GetNewPatternDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewPatternDialogPosition, false, string.Empty);

    public void SetNewPatternDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewPatternDialogPosition, value, false);

    public void ResetToDefaultNewPatternDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewPatternDialogPosition, string.Empty, false);

    public void RegisterNotifyNewPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewPatternDialogPosition, false))
        {
            this.ResetToDefaultNewPatternDialogPosition();
        }

        this.Register(InterProcessDataKey.NewPatternDialogPosition, callback);
    }

    public void UnregisterNotifyNewPatternDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewPatternDialogPosition, callback);

    #endregion

    #region NewKwPattern

    public string GetNewKwPatternDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewKwPatternDialogPosition, false, string.Empty);

    public void SetNewKwPatternDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewKwPatternDialogPosition, value, false);

    public void ResetToDefaultNewKwPatternDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewKwPatternDialogPosition, string.Empty, false);

    /// <summary>
    /// Same seed-then-register order as the other keys. Registering does not disturb a position
    /// already saved for the Kw pattern dialog.
    /// </summary>
    public void RegisterNotifyNewKwPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewKwPatternDialogPosition, false))
        {
            this.ResetToDefaultNewKwPatternDialogPosition();
        }

        this.Register(InterProcessDataKey.NewKwPatternDialogPosition, callback);
    }

    public void UnregisterNotifyNewKwPatternDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewKwPatternDialogPosition, callback);

    #endregion

    #region NewDesignPatternDialog

    /// <summary>
    /// Returns the design pattern dialog's saved position text, or string.Empty as the fallback.
    /// </summary>
    public string GetNewDesignPatternDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewDesignPatternDialogPosition, false, string.Empty);

    public void SetNewDesignPatternDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewDesignPatternDialogPosition, value, false);

    public void ResetToDefaultNewDesignPatternDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewDesignPatternDialogPosition, string.Empty, false);

    public void RegisterNotifyNewDesignPatternDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewDesignPatternDialogPosition, false))
        {
            this.ResetToDefaultNewDesignPatternDialogPosition();
        }

        this.Register(InterProcessDataKey.NewDesignPatternDialogPosition, callback);
    }

    public void UnregisterNotifyNewDesignPatternDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewDesignPatternDialogPosition, callback);

    #endregion

    #region NewMcJacquardDialog

    /// <summary>
    /// NewMcJacquardDialogPosition holds a dialog position. It is separate from
    /// MainWindowMcJacquardPositionSizeAndWindowsState, which holds the main window layout.
    /// </summary>
    public string GetNewMcJacquardDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewMcJacquardDialogPosition, false, string.Empty);

    public void SetNewMcJacquardDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewMcJacquardDialogPosition, value, false);

    public void ResetToDefaultNewMcJacquardDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewMcJacquardDialogPosition, string.Empty, false);

    public void RegisterNotifyNewMcJacquardDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewMcJacquardDialogPosition, false))
        {
            this.ResetToDefaultNewMcJacquardDialogPosition();
        }

        this.Register(InterProcessDataKey.NewMcJacquardDialogPosition, callback);
    }

    public void UnregisterNotifyNewMcJacquardDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewMcJacquardDialogPosition, callback);

    #endregion

    #region NewShapeSizeDialogPosition

    public string GetNewShapeSizeDialogPosition() =>
        this.GetValue(InterProcessDataKey.NewShapeSizeDialogPosition, false, string.Empty);

    public void SetNewShapeSizeDialogPosition(string value) =>
        this.SetValue(InterProcessDataKey.NewShapeSizeDialogPosition, value, false);

    /// <summary>
    /// Resets the shape size dialog position to string.Empty through the same SetValue path the
    /// setter uses.
    /// </summary>
    public void ResetToDefaultNewShapeSizeDialogPosition() =>
        this.SetValue(InterProcessDataKey.NewShapeSizeDialogPosition, string.Empty, false);

    public void RegisterNotifyNewShapeSizeDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!this.ExistsValue(InterProcessDataKey.NewShapeSizeDialogPosition, false))
        {
            this.ResetToDefaultNewShapeSizeDialogPosition();
        }

        this.Register(InterProcessDataKey.NewShapeSizeDialogPosition, callback);
    }

    /// <summary>
    /// This wrapper does no checks of its own. Unregistering a callback that was never registered,
    /// or one already removed, is handled entirely by Unregister.
    /// </summary>
    public void UnregisterNotifyNewShapeSizeDialogPosition(Action<InterProcessDataKey> callback) =>
        this.Unregister(InterProcessDataKey.NewShapeSizeDialogPosition, callback);

    #endregion

    #endregion
}
