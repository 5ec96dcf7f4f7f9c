/*
 * Item view model for a check-area yarn-carrier offset record that can hold several entries. It
 * mirrors the record's entries as child view models in Values, and rebuilds that list after each
 * Add or Remove. Its display text, colour and icons come from the SelectorValue entry. The
 * overloads that take raw data objects throw NotSupportedException, so changes go through the
 * view-model overloads.
 */
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

// ReSharper disable once CheckNamespace
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset
{
  public class ControlDataItemCheckAreaYcOffsetViewModel : ControlDataRepositoryItem<IControlDataCheckAreaYcOffsetRw>, IControlDataItemCheckAreaYcOffsetViewModel
  {
    #region Constructor & Destructor

    public ControlDataItemCheckAreaYcOffsetViewModel(IControlDataCheckAreaYcOffsetRw controlData) : base(controlData)
    {
      ReloadValues();
    }

    #endregion

    #region IControlDataItemCheckAreaYcOffsetViewModel Members

    private ICheckAreaYcOffsetDataViewModel selectorValue;
    /// <summary>
    /// An item counts as a selector only once SelectorValue has been set, as the repository does
    /// for its editable items.
    /// </summary>
    public bool IsSelector => selectorValue != null;

    public ICheckAreaYcOffsetDataViewModel SelectorValue
    {
      get => selectorValue;

      // Assigning the selector copies its text and appearance into this item and notifies
      // IsSelector as well as SelectorValue.
      internal set
      {
        selectorValue = value;
        SetLanguageDependentProperties();
        SetFixedProperties();
        OnPropertyChanged(() => this.IsSelector);
        OnAutoPropertyChanged();
      }
    }

    private readonly AsyncObservableCollection<ICheckAreaYcOffsetDataViewModel> values = new AsyncObservableCollection<ICheckAreaYcOffsetDataViewModel>();

    public ObservableCollection<ICheckAreaYcOffsetDataViewModel> Values => values;

    #endregion

    #region IControlDataCheckAreaYcOffsetRw Members

    [System.Obsolete("Don't use it.")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void Add(CheckAreaYcOffsetData checkAreaYcOffsetData)
    {
      throw new System.NotSupportedException();
    }

    #endregion

    #region IControlDataItemCheckAreaYcOffsetViewModel Members

    /// <summary>
    /// Unwraps the child view model to its data object by casting to
    /// CheckAreaYcOffsetDataViewModel, so only instances of that class are accepted.
    /// </summary>
    public void Add(ICheckAreaYcOffsetDataViewModel checkAreaYcOffsetData)
    { 
      ControlData.Add(((CheckAreaYcOffsetDataViewModel)checkAreaYcOffsetData).Data);
      ReloadValues();
    }

    [System.Obsolete("Don't use it.")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool Remove(CheckAreaYcOffsetData checkAreaYcOffsetData)
    {
      throw new System.NotSupportedException();
    }

    public bool Remove(ICheckAreaYcOffsetDataViewModel checkAreaYcOffsetData)
    {
      // The result is the control data's own Remove result. Values is reloaded whether or not
      // anything was removed.
      var result = ControlData.Remove(((CheckAreaYcOffsetDataViewModel)checkAreaYcOffsetData).Data);
      ReloadValues();
      return result;
    }

    #endregion

    #region IControlDataCheckAreaYcOffsetRw Members

    [System.Obsolete("Don't use it.")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    System.Collections.Generic.IReadOnlyCollection<CheckAreaYcOffsetData> IControlDataCheckAreaYcOffsetRw.Values
    {
      get { throw new System.NotSupportedException(); }
    }

    #endregion

    /// <summary>
    /// Both overrides read from SelectorValue, so they depend on it being set before they run.
    /// </summary>
    protected override void SetLanguageDependentProperties()
    {
      DisplayText = SelectorValue.DisplayText;
      DisplayTextWithValue = SelectorValue.DisplayTextWithValue;
    }

    protected override void SetFixedProperties()
    {
      IndicatorColor = SelectorValue.IndicatorColor;
      IndicatorIconResource = SelectorValue.IndicatorIconResource;
      IndicatorWhiteIconResource = SelectorValue.IndicatorWhiteIconResource;
    }

    internal void ReloadValues()
    {
      // Values is rebuilt from scratch, so each call replaces the earlier child view models with
      // new ones over the record's current entries.
      Values.Clear();
      foreach (var item in ControlData.Values)
      {
        Values.Add(new CheckAreaYcOffsetDataViewModel(item, this));
      }
    }
  }
}
