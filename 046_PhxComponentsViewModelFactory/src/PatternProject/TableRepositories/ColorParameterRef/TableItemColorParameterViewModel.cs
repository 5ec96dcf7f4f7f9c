/*
 * Presents one row of the color parameter table. The constructor builds seven child view models,
 * one for each parameter section of the row, and each child receives this item and its section.
 * The item listens to the row's change event and passes Description changes on to the UI. It looks
 * up the matching color table item by Key once and caches it. It sorts by numeric key.
 * ChangeLanguage and Cleanup pass the same calls on to every child, and Cleanup also unsubscribes
 * from the row.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;
using Phx.Translation;
using System;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;

[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemColorParameterViewModel
    : TableItemRefBaseViewModel<TableColorParameterViewModel, ITableItemRefColorParameter>, ITableItemColorParameterViewModel
{
    #region private fields

    private ITableItemColorViewModel tableItemColorViewModel;

    #endregion

    #region v methods & properties

    #region LifeTime

    /// <summary>
    /// Each child view model gets this item as its parent and the data section it edits. They are
    /// created before the change subscription, so no change notice can arrive while any child is
    /// missing.
    /// </summary>
    public TableItemColorParameterViewModel(TableColorParameterViewModel parentViewModel,
        ITableItemRefColorParameter tableDataItem)
        : base(parentViewModel, tableDataItem)
    {
        AdditionalViewModel = new AdditionalParameterViewModel(this, AdditionalParameter);
        BorderProcessingViewModel = new BorderProcessingParameterViewModel(this, BorderProcessingParameter);
        KnitInViewModel = new KnitInParameterViewModel(this, KnitInParameter);
        KnitOutViewModel = new KnitOutParameterViewModel(this, KnitOutParameter);
        YarnCarrierViewModel = new YarnCarrierParameterViewModel(this, YarnCarrierParameter);
        IntarsiaBindingViewModel = new IntarsiaBindingParameterViewModel(this, IntarsiaBindingParameter);
        ClampViewModel = new ClampParameterViewModel(this, ClampParameter);

        DataItem.TableItemChanged += this.OnTableItemChanged;
    }

    /// <summary>
    /// For key 7, this produces the item type name, the word Key, a colon, 7 and a trailing tab.
    /// </summary>
    public string DebuggerDisplay => $"{"TableItemColorParameterViewModel"} {"Key"} : {Key.Key} \t";

    #endregion

    #region Interface Compliance

    #region IHighlightMouseOverInformation
    
    public string IndicatorText => string.Empty;

    #endregion

    #endregion

    #region IsDefault

    /// <summary>
    /// Uses the same key test as the parent table's DefaultItem selection, so both agree on which
    /// item is the default.
    /// </summary>
    public bool IsDefault => Key.Equals(TableColorParameterConstants.DefaultItemKey);

    #endregion

    /// <inheritdoc />
    public ITableColorParameterViewModel TableColorParameterViewModel => ParentViewModel;

    #region AdditionalParameter

    public IAdditionalParameterRef AdditionalParameter => DataItem.Additional;
    public IAdditionalParameterViewModel AdditionalViewModel { get; }

    #endregion

    #region BorderProcessingParameter

    public IBorderProcessingParameterRef BorderProcessingParameter => DataItem.BorderProcessing;

    public IBorderProcessingParameterViewModel BorderProcessingViewModel { get; }

    #endregion

    #region ClampParameter

    public IClampParameterRef ClampParameter => DataItem.Clamp;

    public IClampParameterViewModel ClampViewModel { get; }

    #endregion

    #region IntarsiaBindingParameter

    public IIntarsiaBindingParameterRef IntarsiaBindingParameter => DataItem.IntarsiaBinding;

    public IIntarsiaBindingParameterViewModel IntarsiaBindingViewModel { get; }

    #endregion

    #region IsEmpty

    public bool IsEmpty => DataItem.IsEmpty;

    #endregion

    #region Description

    /// <summary>
    /// Stored as a translation GID and shown as the text found for the current language.
    /// </summary>
    public string Description
    {
        get => TranslationManager.GetTextByGID(DataItem.Description);
        
        set
        {
            // Compares the shown text with the new value and skips the transaction when nothing
            // changed.
            if (Description != value)
            {
                Data.TransactionManagerHelper.UseTransaction(TransactionId.TableItemRefColorParameter_Description, () => DataItem.Description = value);
            }
        }
    }

    #endregion
    
    #region IsMainItem

    /// <summary>
    /// Main and sub are exact opposites of the one IsSubItem flag, so every item is exactly one of
    /// them.
    /// </summary>
    public bool IsMainItem => !DataItem.IsSubItem;

    #endregion

    #region IsSubItem

    public bool IsSubItem => DataItem.IsSubItem;

    #endregion

    #region KnitInParameter

    public IKnitInParameterRef KnitInParameter => DataItem.KnitIn;
    public IKnitInParameterViewModel KnitInViewModel { get; }

    #endregion

    #region KnitOutParameter

    public IKnitOutParameterRef KnitOutParameter => DataItem.KnitOut;

    public IKnitOutParameterViewModel KnitOutViewModel { get; }

    #endregion

    #region MainIndex

    public ushort MainIndex => DataItem.MainIndex;

    #endregion

    #region SubIndex

    public ushort SubIndex => DataItem.SubIndex;

    #endregion

    #region TableItemColorViewModel

    /// <summary>
    /// Goes through the parent table to the project, then searches its color table for the first
    /// item with an equal Key. A found item is cached until Cleanup. A null result is not cached,
    /// so the next read searches again and can find an item added later.
    /// </summary>
    public ITableItemColorViewModel TableItemColorViewModel =>
        tableItemColorViewModel ??= ParentViewModel.ParentViewModel.TableColorViewModel.Items
            .FirstOrDefault(itm => itm.Key.Equals(Key));

    #endregion

    #region YarnCarrierParameter

    public IYarnCarrierParameterRef YarnCarrierParameter => DataItem.YarnCarrier;

    public IYarnCarrierParameterViewModel YarnCarrierViewModel { get; }

    #endregion

    #region v methods

    /// <inheritdoc />
    public override int CompareTo(Object obj)
    {
        // When both items are color parameter items, they sort by the difference of their numeric
        // keys. For example, keys 3 and 5 give -2, so 3 comes first. Any other object falls back
        // to the base comparison.
        return obj is TableItemColorParameterViewModel parameterViewModel ?
            Key.Key - parameterViewModel.Key.Key :
            base.CompareTo(obj);
    }

    /// <summary>
    /// The casts hold because the constructor assigns these concrete types to the properties. Each
    /// child is updated before the base call.
    /// </summary>
    public override void ChangeLanguage()
    {
        ((AdditionalParameterViewModel)AdditionalViewModel).ChangeLanguage();
        ((BorderProcessingParameterViewModel)BorderProcessingViewModel).ChangeLanguage();
        ((KnitInParameterViewModel)KnitInViewModel).ChangeLanguage();
        ((KnitOutParameterViewModel)KnitOutViewModel).ChangeLanguage();
        ((YarnCarrierParameterViewModel)YarnCarrierViewModel).ChangeLanguage();
        ((IntarsiaBindingParameterViewModel)IntarsiaBindingViewModel).ChangeLanguage();
        ((ClampParameterViewModel)ClampViewModel).ChangeLanguage();
        base.ChangeLanguage();
    }

    public override string ToString()
    {
        return DebuggerDisplay;
    }

    #endregion

    #region LifeTime

    /// <summary>
    /// The cache is dropped and the row subscription removed, so this item no longer handles row
    /// changes.
    /// </summary>
    public override void Cleanup()
    {
        ((AdditionalParameterViewModel)AdditionalViewModel).Cleanup();
        ((BorderProcessingParameterViewModel)BorderProcessingViewModel).Cleanup();
        ((KnitInParameterViewModel)KnitInViewModel).Cleanup();
        ((KnitOutParameterViewModel)KnitOutViewModel).Cleanup();
        ((YarnCarrierParameterViewModel)YarnCarrierViewModel).Cleanup();
        ((IntarsiaBindingParameterViewModel)IntarsiaBindingViewModel).Cleanup();
        ((ClampParameterViewModel)ClampViewModel).Cleanup();
        this.tableItemColorViewModel = null;
        this.DataItem.TableItemChanged -= this.OnTableItemChanged;
    }

    #endregion

    #region UpdateParentKnittingElement

    /// <summary>
    /// Runs getDefault for this item first, then passes its result to setTarget along with this
    /// item. Both steps come from the caller.
    /// </summary>
    public void UpdateParentKnittingElement(Func<TableItemColorParameterViewModel, UnionKeKeyOrId> getDefault, Action<TableItemColorParameterViewModel, UnionKeKeyOrId> setTarget)
    {
        setTarget(this, getDefault(this));
    }

    #endregion

    #region event handlers

    private void OnTableItemChanged(object sender, EventArgs<TableItemRefColorParameterProperties> e)
    {
        // Only a Description change is passed on, as a property-changed notice that makes bindings
        // read the translated text again; every other change argument is ignored here.
        switch (e.Argument)
        {
            // A full change can alter the Key, so the cached color link is dropped and looked up
            // again by the new key.
            // case TableItemRefColorParameterProperties.AllPropertiesChanged: (other version)
            //     OnPropertyChanged(() => Key);
            //     tableItemColorViewModel = null;
            //     OnPropertyChanged(() => TableItemColorViewModel);
            //     break;
            case TableItemRefColorParameterProperties.Description:
                OnPropertyChanged(() => Description);
                break;
        }
    }

    #endregion
    
    #endregion
}
