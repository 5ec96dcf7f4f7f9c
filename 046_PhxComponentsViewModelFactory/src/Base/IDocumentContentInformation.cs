/*
 * Lets a view model be told its document is open, focused or selected.
 */
namespace Phx.Components.ViewModelFactory.Base;

public interface IDocumentContentInformation
{
    public void SetDocumentOpen(bool value);

    public void SetDocumentFocus(bool value);

    public void SetDocumentSelection(bool value);
}
