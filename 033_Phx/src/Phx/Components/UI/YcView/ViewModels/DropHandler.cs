/*
 * Only stores the owning YcViewViewModel passed to the constructor; it has no further state or
 * behaviour.
 */
namespace Phx.Components.UI.YcView.ViewModels
{
    public class DropHandler
    {
        #region Constructor

        public DropHandler(YcViewViewModel ycViewViewModel)
        {
            YcViewViewModel = ycViewViewModel;
        }

        #endregion Constructor

        public YcViewViewModel YcViewViewModel { get; }
    }
}
