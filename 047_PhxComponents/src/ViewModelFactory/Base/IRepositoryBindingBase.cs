namespace Phx.Components.ViewModelFactory.Base;

using System.ComponentModel;

/// <summary>
/// The binding base interface of the repository ViewModels.
/// </summary>
public interface IRepositoryBindingBase : INotifyPropertyChanged
{
  /// <summary>
  /// Gets the translation dictionary.
  /// </summary>
  /// <value>The translation dictionary.</value>
  TranslationDictionary Translation { get; }
}
