/*
 * Repository items are bindable objects with a translation dictionary, plus a language-change
 * call.
 */
namespace Phx.Components.ViewModelFactory.Base;

/// <seealso cref="INotifyPropertyChanged" />
public interface IRepositoryItem : IRepositoryBindingBase
{
  /// <summary>
  /// Takes no arguments and returns nothing.
  /// </summary>
  void ChangeLanguage();
}
