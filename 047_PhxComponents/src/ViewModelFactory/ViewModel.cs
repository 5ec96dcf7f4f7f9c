namespace Phx.Components.ViewModelFactory;

/// <summary>
/// Static access to the view model factory, for callers that write ViewModel.Factory.GetXxx(...).
/// </summary>
public static class ViewModel
{
    /// <summary>
    /// The <see cref="IFactory"/> singleton that the dependency injection factory hands out.
    /// </summary>
    public static IFactory Factory => DependencyInjectionFactory.GetInstance<IFactory>();
}
