namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.ViewModelFactory.Base;
    using Phx.Extensions;

    /// <summary>
    /// Kontext-Menü für die Auswahl eines Racking-Eintrags
    /// </summary>
    public class ContextMenuRackingItemSelectionViewModel : ContextMenuRepositoryItemViewModel
    {
        private bool doWorkRelative;
        private ContextMenuRackingItemViewModel selectedRackingItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextMenuRackingItemSelectionViewModel"/> class.
        /// </summary>
        /// <param name="controlDataKind">Art des zu bearbeitenden ControlData-Datensatz</param>
        /// <param name="rackingItemViewModel">Racking-Kontextmenueobjekt</param>
        public ContextMenuRackingItemSelectionViewModel(ControlDataKind controlDataKind, ContextMenuRackingItemViewModel rackingItemViewModel)
            : base(controlDataKind, null)
        {
            // Passes a null repository to the base; this entry holds its value through the
            // selected item instead.
            SelectedRackingItem = rackingItemViewModel;
        }

        /// <summary>
        /// Gets oder setzt das SelectedRackingItem
        /// </summary>
        public ContextMenuRackingItemViewModel SelectedRackingItem
        {
            get => selectedRackingItem;

            set
            {
                if (selectedRackingItem != value)
                {
                    this.selectedRackingItem = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets Liste aller RackingItems der RackingGruppe
        /// </summary>
        public IEnumerable<ContextMenuRackingItemViewModel> RackingValues => this.GetRackingValues?.Invoke();

        /// <summary>
        /// Gets oder setzt die Methode zum holen der RackingWerte
        /// </summary>
        public Func<IEnumerable<ContextMenuRackingItemViewModel>> GetRackingValues { get; set; }

        /// <summary>
        /// Gets ein Wert ob es Werte zum holen einer Reihe gibt
        /// </summary>
        public override bool HasValue => this.GetRackingValues != null;

        /// <summary>
        /// Gets oder setzt ob die Rakingwerte im relativen Modus geholt bzw. gesetzt zu werden.
        /// </summary>
        public bool DoWorkRelative
        {
            get => this.doWorkRelative;

            // Setting the current value again does nothing, so labels are not swapped twice.
            set
            {
                if (this.doWorkRelative != value)
                {
                    this.doWorkRelative = value;
                    // Only the labels L and R are swapped for their arrow forms and back; other
                    // text stays as it is, and null text throws here.
                    if (this.doWorkRelative)
                    {
                        if (this.Text.Equals("L"))
                        {
                            this.Text = "<";
                        }
                        else if (this.Text.Equals("R"))
                        {
                            this.Text = ">";
                        }
                    }
                    else
                    {
                        if (this.Text.Equals("<"))
                        {
                            this.Text = "L";
                        }
                        else if (this.Text.Equals(">"))
                        {
                            this.Text = "R";
                        }
                    }

                    // Pushes the mode to every racking value so each one swaps its repository;
                    // nothing is pushed when GetRackingValues is not set, because RackingValues is
                    // then null.
                    this.RackingValues?.ForEach(d => d.DoWorkRelative = this.DoWorkRelative);
                }
            }
        }

        /// <summary>
        /// Gets oder setzt den Text
        /// </summary>
        public string Text { get; set; }
    }
}
