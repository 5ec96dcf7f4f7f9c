/*
 * Base for repository items: subclasses supply Cleanup, and ChangeLanguage re-announces
 * Translation so bindings refresh.
 */
using Phx.Extensions;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.Base
{
    public abstract class RepositoryItem : BindingBase, IRepositoryItem
    {
        public abstract void Cleanup();

        public virtual void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }
    }
}
