
using System.Xml.Linq;

namespace Phx.Components.Data;

/// <summary>
/// Represents an application-wide, globally available interprocess data store.
/// </summary>
public partial class InterprocessData : IInterProcessData
{
    #region public void UnregisterNotifyShowNpValuesInSintral

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShowNpValuesInSintral" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShowNpValuesInSintral (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShowNpValuesInSintral, callback);
    }

    #endregion

    #region public bool GetCompleteWorkflowDialogExecuteTechnic

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value.
    /// </summary>
    public bool GetCompleteWorkflowDialogExecuteTechnic ()
    {
        // The third argument is the fallback returned when no value is stored. It must stay equal
        // to the value written by ResetToDefaultCompleteWorkflowDialogExecuteTechnic, or a reset
        // and a missing entry would read differently.
        return GetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value.</param>
    public void SetCompleteWorkflowDialogExecuteTechnic (bool value)
    {
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCompleteWorkflowDialogExecuteTechnic ()
    {
        // This default must match the fallback in GetCompleteWorkflowDialogExecuteTechnic.
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value changes.</param>
    public void RegisterNotifyCompleteWorkflowDialogExecuteTechnic (Action<InterProcessDataKey> callback)
    {
        // Registering first writes the default when the key is absent, so the value exists before
        // any callback is attached. This write goes through SetValue, like any other change. Keep
        // the reset before Register so the callback being registered here is not yet attached when
        // the seed value is written.
        if (!ExistsValue (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic))
        {
            ResetToDefaultCompleteWorkflowDialogExecuteTechnic ();
        }

        Register (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCompleteWorkflowDialogExecuteTechnic (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CompleteWorkflowDialogExecuteTechnic, callback);
    }

    #endregion

    #region public bool GetCompleteWorkflowDialogExecuteCreateSintral

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value.
    /// </summary>
    public bool GetCompleteWorkflowDialogExecuteCreateSintral ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value.</param>
    public void SetCompleteWorkflowDialogExecuteCreateSintral (bool value)
    {
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCompleteWorkflowDialogExecuteCreateSintral ()
    {
        // This default must match the fallback in GetCompleteWorkflowDialogExecuteCreateSintral.
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value changes.</param>
    public void RegisterNotifyCompleteWorkflowDialogExecuteCreateSintral (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the default before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral))
        {
            ResetToDefaultCompleteWorkflowDialogExecuteCreateSintral ();
        }

        Register (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCompleteWorkflowDialogExecuteCreateSintral (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CompleteWorkflowDialogExecuteCreateSintral, callback);
    }

    #endregion

    #region public bool GetCompleteWorkflowDialogExecuteSintralCheck

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value.
    /// </summary>
    public bool GetCompleteWorkflowDialogExecuteSintralCheck ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value.</param>
    public void SetCompleteWorkflowDialogExecuteSintralCheck (bool value)
    {
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCompleteWorkflowDialogExecuteSintralCheck ()
    {
        // This default must match the fallback in GetCompleteWorkflowDialogExecuteSintralCheck.
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value changes.</param>
    public void RegisterNotifyCompleteWorkflowDialogExecuteSintralCheck (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the default before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck))
        {
            ResetToDefaultCompleteWorkflowDialogExecuteSintralCheck ();
        }

        Register (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCompleteWorkflowDialogExecuteSintralCheck (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CompleteWorkflowDialogExecuteSintralCheck, callback);
    }

    #endregion

    #region public bool GetCompleteWorkflowDialogExecuteExport

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value.
    /// </summary>
    public bool GetCompleteWorkflowDialogExecuteExport ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteExport, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value.</param>
    public void SetCompleteWorkflowDialogExecuteExport (bool value)
    {
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteExport, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCompleteWorkflowDialogExecuteExport ()
    {
        // This default must match the fallback in GetCompleteWorkflowDialogExecuteExport.
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteExport, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value changes.</param>
    public void RegisterNotifyCompleteWorkflowDialogExecuteExport (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the default before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.CompleteWorkflowDialogExecuteExport))
        {
            ResetToDefaultCompleteWorkflowDialogExecuteExport ();
        }

        Register (InterProcessDataKey.CompleteWorkflowDialogExecuteExport, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteExport" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCompleteWorkflowDialogExecuteExport (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CompleteWorkflowDialogExecuteExport, callback);
    }

    #endregion

    #region public bool GetCompleteWorkflowDialogExecuteSave

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value.
    /// </summary>
    public bool GetCompleteWorkflowDialogExecuteSave ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSave, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value.</param>
    public void SetCompleteWorkflowDialogExecuteSave (bool value)
    {
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSave, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCompleteWorkflowDialogExecuteSave ()
    {
        // This default must match the fallback in GetCompleteWorkflowDialogExecuteSave.
        SetValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSave, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value changes.</param>
    public void RegisterNotifyCompleteWorkflowDialogExecuteSave (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the default before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.CompleteWorkflowDialogExecuteSave))
        {
            ResetToDefaultCompleteWorkflowDialogExecuteSave ();
        }

        Register (InterProcessDataKey.CompleteWorkflowDialogExecuteSave, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CompleteWorkflowDialogExecuteSave" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCompleteWorkflowDialogExecuteSave (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CompleteWorkflowDialogExecuteSave, callback);
    }

    #endregion

    #region public string GetStatisticsDuplicateDialogPosition

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value.
    /// </summary>
    public string GetStatisticsDuplicateDialogPosition ()
    {
        // An empty string, not null, is the fallback, so callers receive an empty position when
        // none has been stored.
        return GetValue (InterProcessDataKey.StatisticsDuplicateDialogPosition, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value.</param>
    public void SetStatisticsDuplicateDialogPosition (string value)
    {
        SetValue (InterProcessDataKey.StatisticsDuplicateDialogPosition, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value to its default value.
    /// </summary>
    public void ResetToDefaultStatisticsDuplicateDialogPosition ()
    {
        // Resetting stores an empty string, which matches the getter's fallback.
        SetValue (InterProcessDataKey.StatisticsDuplicateDialogPosition, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value changes.</param>
    public void RegisterNotifyStatisticsDuplicateDialogPosition (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the empty string before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.StatisticsDuplicateDialogPosition))
        {
            ResetToDefaultStatisticsDuplicateDialogPosition ();
        }

        Register (InterProcessDataKey.StatisticsDuplicateDialogPosition, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.StatisticsDuplicateDialogPosition" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyStatisticsDuplicateDialogPosition (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.StatisticsDuplicateDialogPosition, callback);
    }

    #endregion

    #region public double GetCommonStitchDensitySetting

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value.
    /// </summary>
    public double GetCommonStitchDensitySetting ()
    {
        // The fallback 10 must stay equal to the value written by
        // ResetToDefaultCommonStitchDensitySetting.
        return GetValue (InterProcessDataKey.CommonStitchDensitySetting, false, 10d);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value.</param>
    public void SetCommonStitchDensitySetting (double value)
    {
        SetValue (InterProcessDataKey.CommonStitchDensitySetting, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCommonStitchDensitySetting ()
    {
        // This default of 10 must match the fallback in GetCommonStitchDensitySetting.
        SetValue (InterProcessDataKey.CommonStitchDensitySetting, 10);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value changes.</param>
    public void RegisterNotifyCommonStitchDensitySetting (Action<InterProcessDataKey> callback)
    {
        // An absent key is seeded with the default of 10 before the callback is attached.
        if (!ExistsValue (InterProcessDataKey.CommonStitchDensitySetting))
        {
            ResetToDefaultCommonStitchDensitySetting ();
        }

        Register (InterProcessDataKey.CommonStitchDensitySetting, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CommonStitchDensitySetting" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCommonStitchDensitySetting (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CommonStitchDensitySetting, callback);
    }

    #endregion

    #region public bool GetCommonIsUserInputCmSetting

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value.
    /// </summary>
    public bool GetCommonIsUserInputCmSetting ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.CommonIsUserInputCmSetting, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value.</param>
    public void SetCommonIsUserInputCmSetting (bool value)
    {
        SetValue (InterProcessDataKey.CommonIsUserInputCmSetting, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value to its default value.
    /// </summary>
    public void ResetToDefaultCommonIsUserInputCmSetting ()
    {
        // This default must match the fallback in GetCommonIsUserInputCmSetting.
        SetValue (InterProcessDataKey.CommonIsUserInputCmSetting, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value changes.</param>
    public void RegisterNotifyCommonIsUserInputCmSetting (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.CommonIsUserInputCmSetting))
        {
            ResetToDefaultCommonIsUserInputCmSetting ();
        }

        Register (InterProcessDataKey.CommonIsUserInputCmSetting, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.CommonIsUserInputCmSetting" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyCommonIsUserInputCmSetting (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.CommonIsUserInputCmSetting, callback);
    }

    #endregion

    #region public XElement GetFullyFashionShapeSettings

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value.
    /// </summary>
    public XElement GetFullyFashionShapeSettings ()
    {
        // The fallback here is null, so this returns null when no shape settings are stored,
        // despite the non-nullable return type. Callers must check for null before reading the
        // element.
        return GetValue (InterProcessDataKey.FullyFashionShapeSettings, false, (XElement)null)!;
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value.</param>
    public void SetFullyFashionShapeSettings (XElement value)
    {
        SetValue (InterProcessDataKey.FullyFashionShapeSettings, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value to its default value.
    /// </summary>
    public void ResetToDefaultFullyFashionShapeSettings ()
    {
        // Resetting stores null rather than removing the entry. After this, the getter returns
        // null, the same result as when no value was ever stored.
        SetValue (InterProcessDataKey.FullyFashionShapeSettings, (XElement)null);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value changes.</param>
    public void RegisterNotifyFullyFashionShapeSettings (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.FullyFashionShapeSettings))
        {
            // This seeds the key with null so the entry exists before the callback is attached.
            // The shape settings therefore have no element-valued default.
            ResetToDefaultFullyFashionShapeSettings ();
        }

        Register (InterProcessDataKey.FullyFashionShapeSettings, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.FullyFashionShapeSettings" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyFullyFashionShapeSettings (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.FullyFashionShapeSettings, callback);
    }

    #endregion

    #region public XElement GetKWShapeSettings

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.KWShapeSettings" /> value.
    /// </summary>
    public XElement GetKWShapeSettings ()
    {
        // The fallback here is null, so this returns null when no settings are stored. The `!`
        // only silences the nullability warning, so callers still need a null check.
        return GetValue (InterProcessDataKey.KWShapeSettings, false, (XElement)null)!;
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.KWShapeSettings" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.KWShapeSettings" /> value.</param>
    public void SetKWShapeSettings (XElement value)
    {
        SetValue (InterProcessDataKey.KWShapeSettings, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.KWShapeSettings" /> value to its default value.
    /// </summary>
    public void ResetToDefaultKWShapeSettings ()
    {
        // Resetting stores null rather than removing the entry, so the getter returns null
        // afterwards.
        SetValue (InterProcessDataKey.KWShapeSettings, (XElement)null);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.KWShapeSettings" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.KWShapeSettings" /> value changes.</param>
    public void RegisterNotifyKWShapeSettings (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.KWShapeSettings))
        {
            // This seeds the key with null before registering, so the entry exists before the
            // callback is attached.
            ResetToDefaultKWShapeSettings ();
        }

        Register (InterProcessDataKey.KWShapeSettings, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.KWShapeSettings" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyKWShapeSettings (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.KWShapeSettings, callback);
    }

    #endregion

    #region public bool GetShapeOptionIsHandKnittingMode

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value.
    /// </summary>
    public bool GetShapeOptionIsHandKnittingMode ()
    {
        // The fallback false must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.ShapeOptionIsHandKnittingMode, false, false);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value.</param>
    public void SetShapeOptionIsHandKnittingMode (bool value)
    {
        SetValue (InterProcessDataKey.ShapeOptionIsHandKnittingMode, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionIsHandKnittingMode ()
    {
        SetValue (InterProcessDataKey.ShapeOptionIsHandKnittingMode, false);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value changes.</param>
    public void RegisterNotifyShapeOptionIsHandKnittingMode (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionIsHandKnittingMode))
        {
            ResetToDefaultShapeOptionIsHandKnittingMode ();
        }

        Register (InterProcessDataKey.ShapeOptionIsHandKnittingMode, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionIsHandKnittingMode" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionIsHandKnittingMode (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionIsHandKnittingMode, callback);
    }

    #endregion

    #region public bool GetShapeOptionWideningAfterStartSteppingLogic

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value.
    /// </summary>
    public bool GetShapeOptionWideningAfterStartSteppingLogic ()
    {
        // The fallback false must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic, false, false);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value.</param>
    public void SetShapeOptionWideningAfterStartSteppingLogic (bool value)
    {
        SetValue (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionWideningAfterStartSteppingLogic ()
    {
        SetValue (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic, false);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value changes.</param>
    public void RegisterNotifyShapeOptionWideningAfterStartSteppingLogic (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic))
        {
            ResetToDefaultShapeOptionWideningAfterStartSteppingLogic ();
        }

        Register (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionWideningAfterStartSteppingLogic (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionWideningAfterStartSteppingLogic, callback);
    }

    #endregion

    #region public bool GetShapeOptionIsSizeTypeInternational

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value.
    /// </summary>
    public bool GetShapeOptionIsSizeTypeInternational ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.ShapeOptionIsSizeTypeInternational, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value.</param>
    public void SetShapeOptionIsSizeTypeInternational (bool value)
    {
        SetValue (InterProcessDataKey.ShapeOptionIsSizeTypeInternational, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionIsSizeTypeInternational ()
    {
        SetValue (InterProcessDataKey.ShapeOptionIsSizeTypeInternational, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value changes.</param>
    public void RegisterNotifyShapeOptionIsSizeTypeInternational (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionIsSizeTypeInternational))
        {
            ResetToDefaultShapeOptionIsSizeTypeInternational ();
        }

        Register (InterProcessDataKey.ShapeOptionIsSizeTypeInternational, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionIsSizeTypeInternational" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionIsSizeTypeInternational (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionIsSizeTypeInternational, callback);
    }

    #endregion

    #region public bool GetShapeOptionIsDeviationMeasuringUnitStitches

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value.
    /// </summary>
    public bool GetShapeOptionIsDeviationMeasuringUnitStitches ()
    {
        // The fallback true must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches, false, true);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value.</param>
    public void SetShapeOptionIsDeviationMeasuringUnitStitches (bool value)
    {
        SetValue (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionIsDeviationMeasuringUnitStitches ()
    {
        SetValue (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches, true);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value changes.</param>
    public void RegisterNotifyShapeOptionIsDeviationMeasuringUnitStitches (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches))
        {
            ResetToDefaultShapeOptionIsDeviationMeasuringUnitStitches ();
        }

        Register (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionIsDeviationMeasuringUnitStitches (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionIsDeviationMeasuringUnitStitches, callback);
    }

    #endregion

    #region public double GetShapeOptionMaximumDeviationLength

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value.
    /// </summary>
    public double GetShapeOptionMaximumDeviationLength ()
    {
        // The fallback 1 must stay equal to the value written by
        // ResetToDefaultShapeOptionMaximumDeviationLength.
        return GetValue (InterProcessDataKey.ShapeOptionMaximumDeviationLength, false, 1d);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value.</param>
    public void SetShapeOptionMaximumDeviationLength (double value)
    {
        SetValue (InterProcessDataKey.ShapeOptionMaximumDeviationLength, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionMaximumDeviationLength ()
    {
        // This default of 1 must match the fallback in GetShapeOptionMaximumDeviationLength.
        SetValue (InterProcessDataKey.ShapeOptionMaximumDeviationLength, 1);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value changes.</param>
    public void RegisterNotifyShapeOptionMaximumDeviationLength (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionMaximumDeviationLength))
        {
            ResetToDefaultShapeOptionMaximumDeviationLength ();
        }

        Register (InterProcessDataKey.ShapeOptionMaximumDeviationLength, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationLength" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionMaximumDeviationLength (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionMaximumDeviationLength, callback);
    }

    #endregion

    #region public double GetShapeOptionMaximumDeviationWidth

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value.
    /// </summary>
    public double GetShapeOptionMaximumDeviationWidth ()
    {
        // The fallback 1 must stay equal to the value written by
        // ResetToDefaultShapeOptionMaximumDeviationWidth.
        return GetValue (InterProcessDataKey.ShapeOptionMaximumDeviationWidth, false, 1d);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value.</param>
    public void SetShapeOptionMaximumDeviationWidth (double value)
    {
        SetValue (InterProcessDataKey.ShapeOptionMaximumDeviationWidth, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value to its default value.
    /// </summary>
    public void ResetToDefaultShapeOptionMaximumDeviationWidth ()
    {
        // This default of 1 must match the fallback in GetShapeOptionMaximumDeviationWidth.
        SetValue (InterProcessDataKey.ShapeOptionMaximumDeviationWidth, 1);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value changes.</param>
    public void RegisterNotifyShapeOptionMaximumDeviationWidth (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.ShapeOptionMaximumDeviationWidth))
        {
            ResetToDefaultShapeOptionMaximumDeviationWidth ();
        }

        Register (InterProcessDataKey.ShapeOptionMaximumDeviationWidth, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.ShapeOptionMaximumDeviationWidth" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyShapeOptionMaximumDeviationWidth (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.ShapeOptionMaximumDeviationWidth, callback);
    }

    #endregion

    #region public int GetKwShapeToKwPatternLastWidth

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value.
    /// </summary>
    public int GetKwShapeToKwPatternLastWidth ()
    {
        // The fallback 100 must stay equal to the value written by the matching reset method.
        // Width and height share the same default.
        return GetValue (InterProcessDataKey.KwShapeToKwPatternLastWidth, false, 100);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value.</param>
    public void SetKwShapeToKwPatternLastWidth (int value)
    {
        SetValue (InterProcessDataKey.KwShapeToKwPatternLastWidth, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value to its default value.
    /// </summary>
    public void ResetToDefaultKwShapeToKwPatternLastWidth ()
    {
        // This default of 100 must match the fallback in GetKwShapeToKwPatternLastWidth.
        SetValue (InterProcessDataKey.KwShapeToKwPatternLastWidth, 100);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value changes.</param>
    public void RegisterNotifyKwShapeToKwPatternLastWidth (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.KwShapeToKwPatternLastWidth))
        {
            ResetToDefaultKwShapeToKwPatternLastWidth ();
        }

        Register (InterProcessDataKey.KwShapeToKwPatternLastWidth, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.KwShapeToKwPatternLastWidth" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyKwShapeToKwPatternLastWidth (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.KwShapeToKwPatternLastWidth, callback);
    }

    #endregion

    #region public int GetKwShapeToKwPatternLastHeight

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value.
    /// </summary>
    public int GetKwShapeToKwPatternLastHeight ()
    {
        // The fallback 100 must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.KwShapeToKwPatternLastHeight, false, 100);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value.</param>
    public void SetKwShapeToKwPatternLastHeight (int value)
    {
        SetValue (InterProcessDataKey.KwShapeToKwPatternLastHeight, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value to its default value.
    /// </summary>
    public void ResetToDefaultKwShapeToKwPatternLastHeight ()
    {
        // This default of 100 must match the fallback in GetKwShapeToKwPatternLastHeight.
        SetValue (InterProcessDataKey.KwShapeToKwPatternLastHeight, 100);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value changes.</param>
    public void RegisterNotifyKwShapeToKwPatternLastHeight (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.KwShapeToKwPatternLastHeight))
        {
            ResetToDefaultKwShapeToKwPatternLastHeight ();
        }

        Register (InterProcessDataKey.KwShapeToKwPatternLastHeight, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.KwShapeToKwPatternLastHeight" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyKwShapeToKwPatternLastHeight (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.KwShapeToKwPatternLastHeight, callback);
    }

    #endregion

    #region public bool GetIsDrawingWithSelectionModeActive

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value.
    /// </summary>
    public bool GetIsDrawingWithSelectionModeActive ()
    {
        // The fallback false must stay equal to the value written by the matching reset method.
        return GetValue (InterProcessDataKey.IsDrawingWithSelectionModeActive, false, false);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value.</param>
    public void SetIsDrawingWithSelectionModeActive (bool value)
    {
        SetValue (InterProcessDataKey.IsDrawingWithSelectionModeActive, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value to its default value.
    /// </summary>
    public void ResetToDefaultIsDrawingWithSelectionModeActive ()
    {
        SetValue (InterProcessDataKey.IsDrawingWithSelectionModeActive, false);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value changes.</param>
    public void RegisterNotifyIsDrawingWithSelectionModeActive (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.IsDrawingWithSelectionModeActive))
        {
            ResetToDefaultIsDrawingWithSelectionModeActive ();
        }

        Register (InterProcessDataKey.IsDrawingWithSelectionModeActive, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.IsDrawingWithSelectionModeActive" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyIsDrawingWithSelectionModeActive (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.IsDrawingWithSelectionModeActive, callback);
    }

    #endregion

    #region public string GetLastDirectoryForMachineConfigurations

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value.
    /// </summary>
    public string GetLastDirectoryForMachineConfigurations ()
    {
        // An empty string is returned when no folder has been stored, so callers must treat an
        // empty result as no previous folder.
        return GetValue (InterProcessDataKey.LastDirectoryForMachineConfigurations, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value.</param>
    public void SetLastDirectoryForMachineConfigurations (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForMachineConfigurations, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForMachineConfigurations ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForMachineConfigurations, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForMachineConfigurations (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForMachineConfigurations))
        {
            ResetToDefaultLastDirectoryForMachineConfigurations ();
        }

        Register (InterProcessDataKey.LastDirectoryForMachineConfigurations, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForMachineConfigurations" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForMachineConfigurations (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForMachineConfigurations, callback);
    }

    #endregion

    #region public string GetFileNameConfigurationTemplate

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value.
    /// </summary>
    public string GetFileNameConfigurationTemplate ()
    {
        // An empty string is returned when no template has been stored.
        return GetValue (InterProcessDataKey.FileNameConfigurationTemplate, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value.</param>
    public void SetFileNameConfigurationTemplate (string value)
    {
        SetValue (InterProcessDataKey.FileNameConfigurationTemplate, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value to its default value.
    /// </summary>
    public void ResetToDefaultFileNameConfigurationTemplate ()
    {
        SetValue (InterProcessDataKey.FileNameConfigurationTemplate, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value changes.</param>
    public void RegisterNotifyFileNameConfigurationTemplate (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.FileNameConfigurationTemplate))
        {
            ResetToDefaultFileNameConfigurationTemplate ();
        }

        Register (InterProcessDataKey.FileNameConfigurationTemplate, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.FileNameConfigurationTemplate" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyFileNameConfigurationTemplate (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.FileNameConfigurationTemplate, callback);
    }

    #endregion

    #region public string GetKwFileNameConfigurationTemplate

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value.
    /// </summary>
    public string GetKwFileNameConfigurationTemplate ()
    {
        // An empty string is returned when no template has been stored.
        return GetValue (InterProcessDataKey.KwFileNameConfigurationTemplate, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value.</param>
    public void SetKwFileNameConfigurationTemplate (string value)
    {
        SetValue (InterProcessDataKey.KwFileNameConfigurationTemplate, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value to its default value.
    /// </summary>
    public void ResetToDefaultKwFileNameConfigurationTemplate ()
    {
        SetValue (InterProcessDataKey.KwFileNameConfigurationTemplate, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value changes.</param>
    public void RegisterNotifyKwFileNameConfigurationTemplate (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.KwFileNameConfigurationTemplate))
        {
            ResetToDefaultKwFileNameConfigurationTemplate ();
        }

        Register (InterProcessDataKey.KwFileNameConfigurationTemplate, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.KwFileNameConfigurationTemplate" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyKwFileNameConfigurationTemplate (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.KwFileNameConfigurationTemplate, callback);
    }

    #endregion

    #region public string GetTeamDepotNetworkPath

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value.
    /// </summary>
    public string GetTeamDepotNetworkPath ()
    {
        // An empty string is returned when no path has been stored.
        return GetValue (InterProcessDataKey.TeamDepotNetworkPath, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value.</param>
    public void SetTeamDepotNetworkPath (string value)
    {
        SetValue (InterProcessDataKey.TeamDepotNetworkPath, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value to its default value.
    /// </summary>
    public void ResetToDefaultTeamDepotNetworkPath ()
    {
        SetValue (InterProcessDataKey.TeamDepotNetworkPath, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value changes.</param>
    public void RegisterNotifyTeamDepotNetworkPath (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.TeamDepotNetworkPath))
        {
            ResetToDefaultTeamDepotNetworkPath ();
        }

        Register (InterProcessDataKey.TeamDepotNetworkPath, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.TeamDepotNetworkPath" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyTeamDepotNetworkPath (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.TeamDepotNetworkPath, callback);
    }

    #endregion

    #region public string GetLastDirectoryForImportPattern

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value.
    /// </summary>
    public string GetLastDirectoryForImportPattern ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForImportPattern, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value.</param>
    public void SetLastDirectoryForImportPattern (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportPattern, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForImportPattern ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportPattern, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForImportPattern (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForImportPattern))
        {
            ResetToDefaultLastDirectoryForImportPattern ();
        }

        Register (InterProcessDataKey.LastDirectoryForImportPattern, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForImportPattern" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForImportPattern (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForImportPattern, callback);
    }

    #endregion

    #region public string GetLastDirectoryForOpenFile

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value.
    /// </summary>
    public string GetLastDirectoryForOpenFile ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForOpenFile, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value.</param>
    public void SetLastDirectoryForOpenFile (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForOpenFile, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForOpenFile ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForOpenFile, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForOpenFile (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForOpenFile))
        {
            ResetToDefaultLastDirectoryForOpenFile ();
        }

        Register (InterProcessDataKey.LastDirectoryForOpenFile, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForOpenFile" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForOpenFile (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForOpenFile, callback);
    }

    #endregion

    #region public string GetLastDirectoryForImportColorArrangements

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value.
    /// </summary>
    public string GetLastDirectoryForImportColorArrangements ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForImportColorArrangements, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value.</param>
    public void SetLastDirectoryForImportColorArrangements (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportColorArrangements, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForImportColorArrangements ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportColorArrangements, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForImportColorArrangements (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForImportColorArrangements))
        {
            ResetToDefaultLastDirectoryForImportColorArrangements ();
        }

        Register (InterProcessDataKey.LastDirectoryForImportColorArrangements, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForImportColorArrangements" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForImportColorArrangements (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForImportColorArrangements, callback);
    }

    #endregion

    #region public string GetLastDirectoryForImportModuleArrangements

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value.
    /// </summary>
    public string GetLastDirectoryForImportModuleArrangements ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForImportModuleArrangements, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value.</param>
    public void SetLastDirectoryForImportModuleArrangements (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportModuleArrangements, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForImportModuleArrangements ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportModuleArrangements, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForImportModuleArrangements (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForImportModuleArrangements))
        {
            ResetToDefaultLastDirectoryForImportModuleArrangements ();
        }

        Register (InterProcessDataKey.LastDirectoryForImportModuleArrangements, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForImportModuleArrangements" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForImportModuleArrangements (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForImportModuleArrangements, callback);
    }

    #endregion

    #region public string GetLastDirectoryForImportKnittingElements

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value.
    /// </summary>
    public string GetLastDirectoryForImportKnittingElements ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForImportKnittingElements, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value.</param>
    public void SetLastDirectoryForImportKnittingElements (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportKnittingElements, value);
    }

    /// <summary>
    /// Resets the <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value to its default value.
    /// </summary>
    public void ResetToDefaultLastDirectoryForImportKnittingElements ()
    {
        SetValue (InterProcessDataKey.LastDirectoryForImportKnittingElements, string.Empty);
    }

    /// <summary>
    /// Registers a callback function for the <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value to receive notifications when the value changes.
    /// </summary>
    /// <param name="callback">The callback function that is to be called when <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value changes.</param>
    public void RegisterNotifyLastDirectoryForImportKnittingElements (Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue (InterProcessDataKey.LastDirectoryForImportKnittingElements))
        {
            ResetToDefaultLastDirectoryForImportKnittingElements ();
        }

        Register (InterProcessDataKey.LastDirectoryForImportKnittingElements, callback);
    }

    /// <summary>
    /// Unregisters the notification handler for the <see cref="InterProcessDataKey.LastDirectoryForImportKnittingElements" /> value.
    /// </summary>
    /// <param name="callback">The callback.</param>
    public void UnregisterNotifyLastDirectoryForImportKnittingElements (Action<InterProcessDataKey> callback)
    {
        Unregister (InterProcessDataKey.LastDirectoryForImportKnittingElements, callback);
    }

    #endregion

    #region public string GetLastDirectoryForCreateYarnFromImage

    /// <summary>
    /// Returns the <see cref="InterProcessDataKey.LastDirectoryForCreateYarnFromImage" /> value.
    /// </summary>
    public string GetLastDirectoryForCreateYarnFromImage ()
    {
        // An empty string is returned when no folder has been stored.
        return GetValue (InterProcessDataKey.LastDirectoryForCreateYarnFromImage, false, string.Empty);
    }

    /// <summary>
    /// Sets the <see cref="InterProcessDataKey.LastDirectoryForCreateYarnFromImage" /> value.
    /// </summary>
    /// <param name="value">The new <see cref="InterProcessDataKey.LastDirectoryForCreateYarnFromImage" /> value.</param>
    public void SetLastDirectoryForCreateYarnFromImage (string value)
    {
        SetValue (InterProcessDataKey.LastDirectoryForCreateYarnFromImage, value);
    }
    #endregion
}
