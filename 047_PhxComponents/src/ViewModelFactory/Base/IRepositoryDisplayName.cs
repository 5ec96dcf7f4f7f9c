namespace Phx.Components.ViewModelFactory.Base;

using System.Diagnostics.CodeAnalysis;

/// <seealso cref="INotifyPropertyChanged" />
public interface IRepositoryDisplayName : IRepositoryBindingBase
{
  /// <summary>
  /// Gets the name of this object.
  /// </summary>
  /// <value>The name.</value>
  string DisplayName { get; }
}
