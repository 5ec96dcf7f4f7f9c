/*
 * Reads and writes a set of typed values in the shared InterprocessData store, each under its own
 * InterProcessDataKey. Most keys come with five wrappers that work together. A getter calls
 * GetValue with a per-key default literal, and a setter hands the value to SetValue. A reset
 * writes that same literal through SetValue. A register method first calls ExistsValue, writes the
 * default when the key is absent, and only then calls Register. An unregister forwards to
 * Unregister. The storage, existence checks and callback lists live in GetValue, SetValue,
 * ExistsValue, Register and Unregister, so these wrappers keep no state of their own and need no
 * call order beyond the seeding step inside each register method.
 */
using System;
using System.Xml.Linq;

namespace Phx.Components.Data;

public partial class InterprocessData : IInterProcessData
{
    /// <summary>
    /// The last argument, false, is the same literal that
    /// ResetToDefaultModuleArrangementListToolWindowIsGroupFilterActive writes. If you change one,
    /// change the other too, or a reset and the getter's default will disagree. The middle
    /// argument, false, is passed unchanged by every GetValue call in this class.
    /// </summary>
    public bool GetModuleArrangementListToolWindowIsGroupFilterActive()
    {
        return GetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, false, false);
    }

    /// <summary>
    /// The value goes straight to SetValue with no check. The trailing false matches the flag that
    /// every SetValue call in this class passes.
    /// </summary>
    public void SetModuleArrangementListToolWindowIsGroupFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, value, false);
    }

    /// <summary>
    /// Reset writes the default through SetValue rather than removing the key, so it takes the same
    /// path as an ordinary set.
    /// </summary>
    public void ResetToDefaultModuleArrangementListToolWindowIsGroupFilterActive()
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, false, false);
    }

    /// <summary>
    /// The key is seeded only when ExistsValue reports it absent. Because that write happens before
    /// Register, the callback passed here is not yet attached when the default is stored. A key
    /// that already holds a value keeps it untouched.
    /// </summary>
    public void RegisterNotifyModuleArrangementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, false))
        {
            ResetToDefaultModuleArrangementListToolWindowIsGroupFilterActive();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolWindowIsGroupFilterActive(Action<InterProcessDataKey> callback)
    {
        // The key is fixed inside this method, so the callback is only detached from the
        // group-filter key, not from any other key it was registered under.
        Unregister(InterProcessDataKey.ModuleArrangementListToolWindowIsGroupFilterActive, callback);
    }

    public bool GetKnittingElementListToolWindowIsSinglePatternFilterActive()
    {
        // This flag defaults to false, like every other list tool window filter and sorting flag
        // in this class, and its reset writes the same false.
        return GetValue(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void SetKnittingElementListToolWindowIsSinglePatternFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, value, false);
    }

    /// <summary>
    /// Writes false, the same literal as the getter's default argument.
    /// </summary>
    public void ResetToDefaultKnittingElementListToolWindowIsSinglePatternFilterActive()
    {
        SetValue(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void RegisterNotifyKnittingElementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        // Example: when this key has never been written, ExistsValue returns false, the reset
        // stores false, and then Register attaches the callback. A later call made once a value
        // exists skips the reset and leaves the stored value as it is.
        if (!ExistsValue(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, false))
        {
            ResetToDefaultKnittingElementListToolWindowIsSinglePatternFilterActive();
        }

        Register(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public void UnregisterNotifyKnittingElementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.KnittingElementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public bool GetColorArrangementListToolWindowIsSinglePatternFilterActive()
    {
        // This color arrangement single-pattern flag is kept separately from the knitting element
        // and module arrangement flags of the same kind. Each of the three uses its own key and
        // can be set independently.
        return GetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void SetColorArrangementListToolWindowIsSinglePatternFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, value, false);
    }

    public void ResetToDefaultColorArrangementListToolWindowIsSinglePatternFilterActive()
    {
        // Keep this literal in step with the getter's default argument above.
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void RegisterNotifyColorArrangementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, false))
        {
            ResetToDefaultColorArrangementListToolWindowIsSinglePatternFilterActive();
        }

        Register(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public void UnregisterNotifyColorArrangementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ColorArrangementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public bool GetModuleArrangementListToolWindowIsSinglePatternFilterActive()
    {
        // Same shape as the group-filter flag above but under its own key, so setting one of these
        // module arrangement flags never touches the other.
        return GetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void SetModuleArrangementListToolWindowIsSinglePatternFilterActive(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, value, false);
    }

    public void ResetToDefaultModuleArrangementListToolWindowIsSinglePatternFilterActive()
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, false, false);
    }

    public void RegisterNotifyModuleArrangementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        // Seeds false only for a missing key, before the callback is attached.
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, false))
        {
            ResetToDefaultModuleArrangementListToolWindowIsSinglePatternFilterActive();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolWindowIsSinglePatternFilterActive(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ModuleArrangementListToolWindowIsSinglePatternFilterActive, callback);
    }

    public XElement GetViewModelDataAssignColorArrangementsSerializeV2()
    {
        // The default here is a null XElement. The null-forgiving operators only silence the
        // compiler's nullable warnings and change no runtime value, so callers can receive null
        // despite the non-nullable return type and must check for it before using the element.
        return GetValue(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, false, (XElement)null!)!;
    }

    public void SetViewModelDataAssignColorArrangementsSerializeV2(XElement value)
    {
        // Stores the element exactly as passed. A null argument is not rejected here.
        SetValue(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, value, false);
    }

    public void ResetToDefaultViewModelDataAssignColorArrangementsSerializeV2()
    {
        // Reset stores null, matching the getter's default argument. The cast fixes the argument's
        // static type as XElement, so the call is typed the same way as the setter's.
        SetValue(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, (XElement)null!, false);
    }

    public void RegisterNotifyViewModelDataAssignColorArrangementsSerializeV2(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, false))
        {
            // For this key the seeding write is a null XElement, so a freshly seeded key and a
            // reset key hold the same value.
            ResetToDefaultViewModelDataAssignColorArrangementsSerializeV2();
        }

        Register(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, callback);
    }

    public void UnregisterNotifyViewModelDataAssignColorArrangementsSerializeV2(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ViewModelDataAssignColorArrangementsSerializeV2, callback);
    }

    public Guid GetRepositoryKnittingElementChanged()
    {
        // The default is Guid.Empty. The trailing null-forgiving operators act on a struct value
        // and have no effect at runtime.
        return GetValue(InterProcessDataKey.RepositoryKnittingElementChanged, false, Guid.Empty!)!;
    }

    public void SetRepositoryKnittingElementChanged(Guid value)
    {
        // Any Guid is stored as given, including Guid.Empty. Guid.Empty is also what the reset
        // writes.
        SetValue(InterProcessDataKey.RepositoryKnittingElementChanged, value, false);
    }

    public void ResetToDefaultRepositoryKnittingElementChanged()
    {
        // Reset writes Guid.Empty, the same value as the getter's default argument. A reader
        // comparing against Guid.Empty therefore cannot tell a reset apart from a setter call that
        // passed Guid.Empty.
        SetValue(InterProcessDataKey.RepositoryKnittingElementChanged, Guid.Empty, false);
    }

    public void RegisterNotifyRepositoryKnittingElementChanged(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.RepositoryKnittingElementChanged, false))
        {
            // Seeds Guid.Empty only when the key is absent, so an identifier already stored by
            // another caller survives this registration.
            ResetToDefaultRepositoryKnittingElementChanged();
        }

        Register(InterProcessDataKey.RepositoryKnittingElementChanged, callback);
    }

    public void UnregisterNotifyRepositoryKnittingElementChanged(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.RepositoryKnittingElementChanged, callback);
    }

    public Guid GetRepositoryYarnElementChanged()
    {
        // Same pattern as the knitting element key, but under a separate key. A write to one of
        // the two never changes the other.
        return GetValue(InterProcessDataKey.RepositoryYarnElementChanged, false, Guid.Empty!)!;
    }

    public void SetRepositoryYarnElementChanged(Guid value)
    {
        SetValue(InterProcessDataKey.RepositoryYarnElementChanged, value, false);
    }

    public void ResetToDefaultRepositoryYarnElementChanged()
    {
        // Writes Guid.Empty, matching the getter's default argument.
        SetValue(InterProcessDataKey.RepositoryYarnElementChanged, Guid.Empty, false);
    }

    public void RegisterNotifyRepositoryYarnElementChanged(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.RepositoryYarnElementChanged, false))
        {
            ResetToDefaultRepositoryYarnElementChanged();
        }

        Register(InterProcessDataKey.RepositoryYarnElementChanged, callback);
    }

    public void UnregisterNotifyRepositoryYarnElementChanged(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.RepositoryYarnElementChanged, callback);
    }

    public bool GetUseProjectNameInSintral()
    {
        // This flag defaults to false. The pattern-name flag right below it defaults to true.
        return GetValue(InterProcessDataKey.UseProjectNameInSintral, false, false);
    }

    public void SetUseProjectNameInSintral(bool value)
    {
        SetValue(InterProcessDataKey.UseProjectNameInSintral, value, false);
    }

    public void ResetToDefaultUseProjectNameInSintral()
    {
        // Writes false, the same literal as the getter's default argument.
        SetValue(InterProcessDataKey.UseProjectNameInSintral, false, false);
    }

    public void RegisterNotifyUseProjectNameInSintral(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.UseProjectNameInSintral, false))
        {
            ResetToDefaultUseProjectNameInSintral();
        }

        Register(InterProcessDataKey.UseProjectNameInSintral, callback);
    }

    public void UnregisterNotifyUseProjectNameInSintral(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.UseProjectNameInSintral, callback);
    }

    public bool GetUsePatternNameInSintral()
    {
        // This is one of the boolean keys whose default is true. The getter passes true and the
        // reset writes true, so a key seeded by the register method reads back true.
        return GetValue(InterProcessDataKey.UsePatternNameInSintral, false, true);
    }

    public void SetUsePatternNameInSintral(bool value)
    {
        SetValue(InterProcessDataKey.UsePatternNameInSintral, value, false);
    }

    public void ResetToDefaultUsePatternNameInSintral()
    {
        // Keep this true in step with the getter's default argument. Changing only one of them
        // would make a reset differ from the value read on a missing key.
        SetValue(InterProcessDataKey.UsePatternNameInSintral, true, false);
    }

    public void RegisterNotifyUsePatternNameInSintral(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.UsePatternNameInSintral, false))
        {
            // Example: on a store without this key, ExistsValue returns false and the reset writes
            // true, so the next getter call returns true.
            ResetToDefaultUsePatternNameInSintral();
        }

        Register(InterProcessDataKey.UsePatternNameInSintral, callback);
    }

    public void UnregisterNotifyUsePatternNameInSintral(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.UsePatternNameInSintral, callback);
    }

    public bool GetColorArrangementListToolWindowUserDefinedSorting()
    {
        // The user-defined sorting flags for the color arrangement, module arrangement, pattern
        // element and yarn element lists each use their own key, and each defaults to false.
        return GetValue(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, false, false);
    }

    public void SetColorArrangementListToolWindowUserDefinedSorting(bool value)
    {
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, value, false);
    }

    public void ResetToDefaultColorArrangementListToolWindowUserDefinedSorting()
    {
        SetValue(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, false, false);
    }

    public void RegisterNotifyColorArrangementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, false))
        {
            // Seeds false only for a missing key. A sorting choice already stored is left
            // unchanged.
            ResetToDefaultColorArrangementListToolWindowUserDefinedSorting();
        }

        Register(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, callback);
    }

    public void UnregisterNotifyColorArrangementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ColorArrangementListToolWindowUserDefinedSorting, callback);
    }

    public bool GetModuleArrangementListToolWindowUserDefinedSorting()
    {
        // Same default-false pattern as the color arrangement sorting flag, under a separate key.
        return GetValue(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, false, false);
    }

    public void SetModuleArrangementListToolWindowUserDefinedSorting(bool value)
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, value, false);
    }

    public void ResetToDefaultModuleArrangementListToolWindowUserDefinedSorting()
    {
        SetValue(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, false, false);
    }

    public void RegisterNotifyModuleArrangementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, false))
        {
            ResetToDefaultModuleArrangementListToolWindowUserDefinedSorting();
        }

        Register(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, callback);
    }

    public void UnregisterNotifyModuleArrangementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ModuleArrangementListToolWindowUserDefinedSorting, callback);
    }

    public bool GetPatternElementListToolWindowUserDefinedSorting()
    {
        // The default false here and the false written by the reset must stay equal.
        return GetValue(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, false, false);
    }

    public void SetPatternElementListToolWindowUserDefinedSorting(bool value)
    {
        SetValue(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, value, false);
    }

    public void ResetToDefaultPatternElementListToolWindowUserDefinedSorting()
    {
        SetValue(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, false, false);
    }

    public void RegisterNotifyPatternElementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, false))
        {
            ResetToDefaultPatternElementListToolWindowUserDefinedSorting();
        }

        Register(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, callback);
    }

    public void UnregisterNotifyPatternElementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.PatternElementListToolWindowUserDefinedSorting, callback);
    }

    public bool GetYarnElementListToolWindowUserDefinedSorting()
    {
        // Reads the yarn element list sorting flag, with a default of false.
        return GetValue(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, false, false);
    }

    public void SetYarnElementListToolWindowUserDefinedSorting(bool value)
    {
        SetValue(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, value, false);
    }

    public void ResetToDefaultYarnElementListToolWindowUserDefinedSorting()
    {
        SetValue(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, false, false);
    }

    public void RegisterNotifyYarnElementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, false))
        {
            // Seeding happens before the callback is attached, as in every register method in this
            // class.
            ResetToDefaultYarnElementListToolWindowUserDefinedSorting();
        }

        Register(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, callback);
    }

    public void UnregisterNotifyYarnElementListToolWindowUserDefinedSorting(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.YarnElementListToolWindowUserDefinedSorting, callback);
    }

    public int GetGoToDialogLastSelectedLine()
    {
        // This int defaults to 1. The reset writes the same 1.
        return GetValue(InterProcessDataKey.GoToDialogLastSelectedLine, false, 1);
    }

    public void SetGoToDialogLastSelectedLine(int value)
    {
        // There is no range check, so 0 or negative numbers are stored exactly as passed.
        SetValue(InterProcessDataKey.GoToDialogLastSelectedLine, value, false);
    }

    public void ResetToDefaultGoToDialogLastSelectedLine()
    {
        SetValue(InterProcessDataKey.GoToDialogLastSelectedLine, 1, false);
    }

    public void RegisterNotifyGoToDialogLastSelectedLine(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogLastSelectedLine, false))
        {
            ResetToDefaultGoToDialogLastSelectedLine();
        }

        Register(InterProcessDataKey.GoToDialogLastSelectedLine, callback);
    }

    public void UnregisterNotifyGoToDialogLastSelectedLine(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogLastSelectedLine, callback);
    }

    public string GetGoToDialogLastSelectedRowOption()
    {
        // This string defaults to the literal "Pattern", and the reset writes the identical
        // literal. Edit both together so the two stay equal.
        return GetValue(InterProcessDataKey.GoToDialogLastSelectedRowOption, false, "Pattern");
    }

    public void SetGoToDialogLastSelectedRowOption(string value)
    {
        // The string is stored as passed, with no check against a set of allowed options.
        SetValue(InterProcessDataKey.GoToDialogLastSelectedRowOption, value, false);
    }

    public void ResetToDefaultGoToDialogLastSelectedRowOption()
    {
        SetValue(InterProcessDataKey.GoToDialogLastSelectedRowOption, "Pattern", false);
    }

    public void RegisterNotifyGoToDialogLastSelectedRowOption(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogLastSelectedRowOption, false))
        {
            // For a missing key, seeding writes "Pattern" before the callback is attached.
            ResetToDefaultGoToDialogLastSelectedRowOption();
        }

        Register(InterProcessDataKey.GoToDialogLastSelectedRowOption, callback);
    }

    public void UnregisterNotifyGoToDialogLastSelectedRowOption(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogLastSelectedRowOption, callback);
    }

    public int GetGoToDialogLastSelectedNeedleNumber()
    {
        // Like the last selected line, this defaults to 1 with no range check on the setter.
        return GetValue(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, false, 1);
    }

    public void SetGoToDialogLastSelectedNeedleNumber(int value)
    {
        SetValue(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, value, false);
    }

    public void ResetToDefaultGoToDialogLastSelectedNeedleNumber()
    {
        // Writes 1, matching the getter's default argument.
        SetValue(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, 1, false);
    }

    public void RegisterNotifyGoToDialogLastSelectedNeedleNumber(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, false))
        {
            ResetToDefaultGoToDialogLastSelectedNeedleNumber();
        }

        Register(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, callback);
    }

    public void UnregisterNotifyGoToDialogLastSelectedNeedleNumber(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogLastSelectedNeedleNumber, callback);
    }

    public bool GetGoToDialogSelectResult()
    {
        // This flag defaults to true, and the reset writes true.
        return GetValue(InterProcessDataKey.GoToDialogSelectResult, false, true);
    }

    public void SetGoToDialogSelectResult(bool value)
    {
        SetValue(InterProcessDataKey.GoToDialogSelectResult, value, false);
    }

    public void ResetToDefaultGoToDialogSelectResult()
    {
        SetValue(InterProcessDataKey.GoToDialogSelectResult, true, false);
    }

    public void RegisterNotifyGoToDialogSelectResult(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogSelectResult, false))
        {
            ResetToDefaultGoToDialogSelectResult();
        }

        Register(InterProcessDataKey.GoToDialogSelectResult, callback);
    }

    public void UnregisterNotifyGoToDialogSelectResult(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogSelectResult, callback);
    }

    public bool GetGoToDialogGoToRowSelected()
    {
        // In a store holding neither key, this row flag reads true while the column flag below
        // reads false. A freshly seeded pair therefore starts with row chosen and column not.
        return GetValue(InterProcessDataKey.GoToDialogGoToRowSelected, false, true);
    }

    public void SetGoToDialogGoToRowSelected(bool value)
    {
        SetValue(InterProcessDataKey.GoToDialogGoToRowSelected, value, false);
    }

    public void ResetToDefaultGoToDialogGoToRowSelected()
    {
        SetValue(InterProcessDataKey.GoToDialogGoToRowSelected, true, false);
    }

    public void RegisterNotifyGoToDialogGoToRowSelected(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogGoToRowSelected, false))
        {
            ResetToDefaultGoToDialogGoToRowSelected();
        }

        Register(InterProcessDataKey.GoToDialogGoToRowSelected, callback);
    }

    public void UnregisterNotifyGoToDialogGoToRowSelected(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogGoToRowSelected, callback);
    }

    public bool GetGoToDialogGoToColumnSelected()
    {
        // Defaults to false, the opposite of the row flag's default above.
        return GetValue(InterProcessDataKey.GoToDialogGoToColumnSelected, false, false);
    }

    public void SetGoToDialogGoToColumnSelected(bool value)
    {
        SetValue(InterProcessDataKey.GoToDialogGoToColumnSelected, value, false);
    }

    public void ResetToDefaultGoToDialogGoToColumnSelected()
    {
        // Writes false, matching the getter's default argument.
        SetValue(InterProcessDataKey.GoToDialogGoToColumnSelected, false, false);
    }

    public void RegisterNotifyGoToDialogGoToColumnSelected(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.GoToDialogGoToColumnSelected, false))
        {
            ResetToDefaultGoToDialogGoToColumnSelected();
        }

        Register(InterProcessDataKey.GoToDialogGoToColumnSelected, callback);
    }

    public void UnregisterNotifyGoToDialogGoToColumnSelected(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.GoToDialogGoToColumnSelected, callback);
    }

    public string GetBackupAndRestoreAutomaticBackupPath()
    {
        // This string defaults to string.Empty, and the reset writes string.Empty too. The setter
        // stores whatever path string it is given, without checking it.
        return GetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, false, string.Empty);
    }

    public void SetBackupAndRestoreAutomaticBackupPath(string value)
    {
        SetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, value, false);
    }

    public void ResetToDefaultBackupAndRestoreAutomaticBackupPath()
    {
        SetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, string.Empty, false);
    }

    public void RegisterNotifyBackupAndRestoreAutomaticBackupPath(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, false))
        {
            // Seeds string.Empty only when the key is absent, so a path already stored survives
            // this registration.
            ResetToDefaultBackupAndRestoreAutomaticBackupPath();
        }

        Register(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, callback);
    }

    public void UnregisterNotifyBackupAndRestoreAutomaticBackupPath(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.BackupAndRestoreAutomaticBackupPath, callback);
    }

    public bool GetBackupAndRestoreAutomaticBackupChecked()
    {
        // This flag defaults to true, and the reset writes true.
        return GetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, false, true);
    }

    public void SetBackupAndRestoreAutomaticBackupChecked(bool value)
    {
        SetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, value, false);
    }

    public void ResetToDefaultBackupAndRestoreAutomaticBackupChecked()
    {
        SetValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, true, false);
    }

    public void RegisterNotifyBackupAndRestoreAutomaticBackupChecked(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, false))
        {
            ResetToDefaultBackupAndRestoreAutomaticBackupChecked();
        }

        Register(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, callback);
    }

    public void UnregisterNotifyBackupAndRestoreAutomaticBackupChecked(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.BackupAndRestoreAutomaticBackupChecked, callback);
    }

    public bool GetSaveAfterTechnic()
    {
        // The two save-after flags each default to false under separate keys. Setting one does not
        // change the other.
        return GetValue(InterProcessDataKey.SaveAfterTechnic, false, false);
    }

    public void SetSaveAfterTechnic(bool value)
    {
        SetValue(InterProcessDataKey.SaveAfterTechnic, value, false);
    }

    public void ResetToDefaultSaveAfterTechnic()
    {
        SetValue(InterProcessDataKey.SaveAfterTechnic, false, false);
    }

    public void RegisterNotifySaveAfterTechnic(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.SaveAfterTechnic, false))
        {
            ResetToDefaultSaveAfterTechnic();
        }

        Register(InterProcessDataKey.SaveAfterTechnic, callback);
    }

    public void UnregisterNotifySaveAfterTechnic(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.SaveAfterTechnic, callback);
    }

    public bool GetSaveAfterSintral()
    {
        // Reads the Sintral save-after flag, with a default of false. Its reset writes the same
        // false.
        return GetValue(InterProcessDataKey.SaveAfterSintral, false, false);
    }

    public void SetSaveAfterSintral(bool value)
    {
        SetValue(InterProcessDataKey.SaveAfterSintral, value, false);
    }

    public void ResetToDefaultSaveAfterSintral()
    {
        SetValue(InterProcessDataKey.SaveAfterSintral, false, false);
    }

    public void RegisterNotifySaveAfterSintral(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.SaveAfterSintral, false))
        {
            ResetToDefaultSaveAfterSintral();
        }

        Register(InterProcessDataKey.SaveAfterSintral, callback);
    }

    public void UnregisterNotifySaveAfterSintral(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.SaveAfterSintral, callback);
    }

    public int GetRibbonTechnicProcessingMode()
    {
        // This int defaults to 1, and the reset writes 1. The setter accepts any int without a
        // range check.
        return GetValue(InterProcessDataKey.RibbonTechnicProcessingMode, false, 1);
    }

    public void SetRibbonTechnicProcessingMode(int value)
    {
        SetValue(InterProcessDataKey.RibbonTechnicProcessingMode, value, false);
    }

    public void ResetToDefaultRibbonTechnicProcessingMode()
    {
        SetValue(InterProcessDataKey.RibbonTechnicProcessingMode, 1, false);
    }

    public void RegisterNotifyRibbonTechnicProcessingMode(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.RibbonTechnicProcessingMode, false))
        {
            ResetToDefaultRibbonTechnicProcessingMode();
        }

        Register(InterProcessDataKey.RibbonTechnicProcessingMode, callback);
    }

    public void UnregisterNotifyRibbonTechnicProcessingMode(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.RibbonTechnicProcessingMode, callback);
    }

    public int GetRibbonCreateSintralMode()
    {
        // This mode defaults to 0, unlike the processing mode above, whose default is 1. The two
        // defaults are independent literals.
        return GetValue(InterProcessDataKey.RibbonCreateSintralMode, false, 0);
    }

    public void SetRibbonCreateSintralMode(int value)
    {
        SetValue(InterProcessDataKey.RibbonCreateSintralMode, value, false);
    }

    public void ResetToDefaultRibbonCreateSintralMode()
    {
        // Writes 0, the same literal as the getter's default argument.
        SetValue(InterProcessDataKey.RibbonCreateSintralMode, 0, false);
    }

    public void RegisterNotifyRibbonCreateSintralMode(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.RibbonCreateSintralMode, false))
        {
            ResetToDefaultRibbonCreateSintralMode();
        }

        Register(InterProcessDataKey.RibbonCreateSintralMode, callback);
    }

    public void UnregisterNotifyRibbonCreateSintralMode(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.RibbonCreateSintralMode, callback);
    }

    public string GetReportDesignerDialogPosition()
    {
        // The designer and preview dialog positions are separate string keys. Each defaults to
        // string.Empty and is stored verbatim.
        return GetValue(InterProcessDataKey.ReportDesignerDialogPosition, false, string.Empty);
    }

    public void SetReportDesignerDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ReportDesignerDialogPosition, value, false);
    }

    public void ResetToDefaultReportDesignerDialogPosition()
    {
        SetValue(InterProcessDataKey.ReportDesignerDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyReportDesignerDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ReportDesignerDialogPosition, false))
        {
            ResetToDefaultReportDesignerDialogPosition();
        }

        Register(InterProcessDataKey.ReportDesignerDialogPosition, callback);
    }

    public void UnregisterNotifyReportDesignerDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ReportDesignerDialogPosition, callback);
    }

    public string GetReportPreviewDialogPosition()
    {
        // Reads the preview dialog position, with string.Empty as the default argument.
        return GetValue(InterProcessDataKey.ReportPreviewDialogPosition, false, string.Empty);
    }

    public void SetReportPreviewDialogPosition(string value)
    {
        SetValue(InterProcessDataKey.ReportPreviewDialogPosition, value, false);
    }

    public void ResetToDefaultReportPreviewDialogPosition()
    {
        // Writes string.Empty, matching the getter's default argument.
        SetValue(InterProcessDataKey.ReportPreviewDialogPosition, string.Empty, false);
    }

    public void RegisterNotifyReportPreviewDialogPosition(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ReportPreviewDialogPosition, false))
        {
            ResetToDefaultReportPreviewDialogPosition();
        }

        Register(InterProcessDataKey.ReportPreviewDialogPosition, callback);
    }

    public void UnregisterNotifyReportPreviewDialogPosition(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ReportPreviewDialogPosition, callback);
    }

    public double GetReportPreviewZoomFactor()
    {
        // The d suffix makes the default a double. Dropping it would pass an int literal instead.
        return GetValue(InterProcessDataKey.ReportPreviewZoomFactor, false, 1d);
    }

    public void SetReportPreviewZoomFactor(double value)
    {
        // The value is stored without clamping, so 0 or negative factors are kept as given.
        SetValue(InterProcessDataKey.ReportPreviewZoomFactor, value, false);
    }

    public void ResetToDefaultReportPreviewZoomFactor()
    {
        // The reset also uses 1d. Writing 1 without the suffix would hand SetValue an int rather
        // than a double.
        SetValue(InterProcessDataKey.ReportPreviewZoomFactor, 1d, false);
    }

    public void RegisterNotifyReportPreviewZoomFactor(Action<InterProcessDataKey> callback)
    {
        if (!ExistsValue(InterProcessDataKey.ReportPreviewZoomFactor, false))
        {
            ResetToDefaultReportPreviewZoomFactor();
        }

        Register(InterProcessDataKey.ReportPreviewZoomFactor, callback);
    }

    public void UnregisterNotifyReportPreviewZoomFactor(Action<InterProcessDataKey> callback)
    {
        Unregister(InterProcessDataKey.ReportPreviewZoomFactor, callback);
    }

    public XElement GetMachineSelectionSortDirection()
    {
        // Like the other XElement getter, this one passes null as the default. Despite the
        // non-nullable return type, callers can receive null and must check for it.
        return GetValue(InterProcessDataKey.MachineSelectionSortDirection, false, (XElement)null!)!;
    }

    public void SetMachineSelectionSortDirection(XElement value)
    {
        // Stores the element as passed, including null, with the same trailing false as every
        // other setter here.
        SetValue(InterProcessDataKey.MachineSelectionSortDirection, value, false);
    }
}
