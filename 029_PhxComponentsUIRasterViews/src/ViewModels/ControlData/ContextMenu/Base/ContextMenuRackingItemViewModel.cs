namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;

    /// <summary>
    /// Kontext-Menü für Racking
    /// </summary>
    public class ContextMenuRackingItemViewModel : ContextMenuRepositoryItemViewModel
    {
        private bool doWorkRelative;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuRackingItemViewModel"/> class.
        /// </summary>
        /// <param name="controlDataKind">Art des zu bearbeitenden ControlData-Datensatz</param>
        /// <param name="repositoryItem">Repository welches zum holen und setzen der Werte benutzt wird</param>
        /// <param name="repositoryItemForDoWorkRelativ">Repository welches für DoWorkRelative benutzt wird</param>
        public ContextMenuRackingItemViewModel(ControlDataKind controlDataKind, IRepositoryItem repositoryItem, IRepositoryItem repositoryItemForDoWorkRelativ = null)
            : base(controlDataKind, repositoryItem)
        {
            // May be null, in which case switching to relative leaves Repository null and the
            // context menu reads no value.
            this.RepositoryItemForDoWorkRelativ = repositoryItemForDoWorkRelativ;
        }

        /// <summary>
        /// Gets die ControlDataRacking
        /// </summary>
        public IControlDataBaseRw ControlDataRacking => (this.Repository as IControlDataRepositoryItem<IControlDataBaseRw>)?.ControlData;

        /// <summary>
        /// Gets oder setzt ob die Rakingwerte im relativen Modus geholt bzw. gesetzt zu werden.
        /// </summary>
        public bool DoWorkRelative
        {
            get => this.doWorkRelative;

            set
            {
                // The swap runs only on a real change; repeated sets would otherwise overwrite the
                // stored opposite repository.
                if (this.doWorkRelative != value)
                {
                    this.doWorkRelative = value;
                    if (this.doWorkRelative)
                    {
                        // Keeps the active repository as the absolute one before switching, so
                        // turning relative off restores it.
                        this.RepositoryItemForDoWorkAbsolute = this.Repository;
                        this.Repository = this.RepositoryItemForDoWorkRelativ;
                    }
                    else
                    {
                        // Stores the active repository back as the relative one, so later relative
                        // work reuses it.
                        this.RepositoryItemForDoWorkRelativ = this.Repository;
                        this.Repository = this.RepositoryItemForDoWorkAbsolute;
                    }
                }
            }
        }

        private IRepositoryBindingBase RepositoryItemForDoWorkRelativ { get; set; }

        private IRepositoryBindingBase RepositoryItemForDoWorkAbsolute { get; set; }
    }
}
