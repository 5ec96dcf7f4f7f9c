/*
 * Holds one search filter shown in the UI, with its option and value, and clears it through a
 * reset callback when the user presses a mouse button on it.
 */
using System;
using System.Windows.Input;
using JetBrains.Annotations;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace KnitExplorer.RepositoryProviderViewModels.Search
{
  public class RepositorySearchFilterItem : BindingBase
  {
    private Enum optionValue;
    private readonly Action resetAction;

    public RepositorySearchFilterItem(FilterSearchOption searchOption, Enum optionValue, Action resetAction)
    {
      this.SearchOption = searchOption;
      this.OptionValue = optionValue;
      this.resetAction = resetAction;
    }

    public FilterSearchOption SearchOption { get; }

    public Enum OptionValue
    {
      get => optionValue;
      set
      {
        // Raises a change notification only when Equals reports a different value.
        if(!Equals(optionValue, value))
        {
          optionValue = value;
          this.OnAutoPropertyChanged();
        }
      }
    }

    [UsedImplicitly]
    public void OnMouseDownHandler(object sender, MouseButtonEventArgs e)
    {
      // Any mouse button press runs the reset action given at construction; a null action does
      // nothing.
      this.resetAction?.Invoke();
    }
  }
}
