using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.ApplicationService.Services.TransactionManager
{
  /// <summary>
  /// The ViewModel for the simple TransactionContextInfo.
  /// </summary>
  public class SimpleTransactionContextInfoViewModel : BindingBase, IRepositoryBindingBase
  {
    /// <summary>
    /// Icon resource key for the undo entry; changed values raise a property notification, equal
    /// values do not.
    /// </summary>
    private string _iconResourceKey;
    /// <summary>
    /// Gets the ResourceKey for the Icon. 
    /// </summary>
    public string IconResourceKey
    {
      get
      {
        return _iconResourceKey;
      }
      set
      {
        if(_iconResourceKey != value)
        {
          _iconResourceKey = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Translation key used for the undo entry's description text.
    /// </summary>
    private string _descriptionTranslationKey;
    /// <summary>
    /// Gets the Translationkey for the Description-Text
    /// </summary>
    public string DescriptionTranslationKey
    {
      get
      {
        return _descriptionTranslationKey;
      }
      set
      {
        if(_descriptionTranslationKey != value)
        {
          _descriptionTranslationKey = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Shown name of the undo entry; setting the same value raises no notification.
    /// </summary>
    private string _name;
    /// <summary>
    /// Gets the name for the UndoInfo.
    /// </summary>
    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        if(_name != value)
        {
          _name = value;
          OnAutoPropertyChanged();
        }
      }
    }
  }
}
