/*
 * Models one stitch-length row that can be tied to a stitch-length group, and computes a display
 * Sum from its own NpValue, the project's Npk and the group's NpValue. Plain setters follow the
 * change-guard pattern: mark the item modified, raise the typed Changed event and raise the
 * binding notification. The setters whose values feed the display also re-announce Sum.
 * StitchLengthGroupIndexUI keeps both sides of the group link in step: it moves the row between
 * groups' AssociatedStitchLengths collections, and creates a group when none has the requested
 * index. Groups call UpdateSum and UpdateSetupTableItemStitchLengthGroup back when their own
 * NpValue changes.
 */
using System;
using System.Linq;

using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.SetupEditor.SetupProject.Tables
{
    public class SetupTableItemStitchLength : SetupTableItemBase
    {
        #region Private Member Variables

        private readonly WeakEvent changedEvent = new WeakEvent();

        private double npValue;
        private double mmValue;
        private bool   isProtect;
        /// <summary>
        /// Zero means no group: StitchLengthGroupIndexUI shows 0 as null, and detaching from a
        /// group writes 0 back here.
        /// </summary>
        private ushort tableItemStitchLengthGroupKey;

        #endregion Private Member Variables

        #region Public Member Variables

        public event EventHandler<EventArgs<SetupTableItemStitchLengthProperties>> Changed
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        public double NpValue
        {
            get => this.npValue;
            set
            {
                if (this.npValue != value)
                {
                    this.npValue = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthProperties.NpValue);
                    this.OnAutoPropertyChanged(nameof(NpValue));
                    // Sum reads NpValue, so bindings on Sum are refreshed along with NpValue.
                    this.OnPropertyChanged(() => Sum);
                }
            }
        }

        public double MmValue
        {
            get => this.mmValue;
            set
            {
                if (this.mmValue != value)
                {
                    this.mmValue = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthProperties.MmValue);
                    this.OnAutoPropertyChanged(nameof(MmValue));
                    this.OnPropertyChanged(() => Sum);
                }
            }
        }

        public bool IsProtect
        {
            get => this.isProtect;
            set
            {
                if (this.isProtect != value)
                {
                    this.isProtect = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthProperties.IsProtect);
                    this.OnAutoPropertyChanged(nameof(IsProtect));
                    // IsProtect decides whether Sum adds anything to NpValue, so Sum is
                    // re-announced.
                    this.OnPropertyChanged(() => Sum);
                }
            }
        }

        public ushort TableItemStitchLengthGroupKey
        {
            get => this.tableItemStitchLengthGroupKey;
            set
            {
                if (this.tableItemStitchLengthGroupKey != value)
                {
                    // Writing the key directly updates only the key. It does not edit any group's
                    // AssociatedStitchLengths and does not raise Sum or StitchLengthGroupIndexUI
                    // notifications; the UI setter below does those steps itself.
                    this.tableItemStitchLengthGroupKey = value;
                    this.SetModified();
                    this.FireChangedEvent(SetupTableItemStitchLengthProperties.TableItemStitchLengthGroupKey);
                    this.OnAutoPropertyChanged(nameof(TableItemStitchLengthGroupKey));
                }
            }
        }

        #endregion Public Member Variables

        #region Private Methods

        private void FireChangedEvent(SetupTableItemStitchLengthProperties property) => this.changedEvent.FireEvent(this, new EventArgs<SetupTableItemStitchLengthProperties>(property));

        #endregion Private Methods

        /// <summary>
        /// The enum cast keeps the numeric value, so base properties surface on Changed as the
        /// member of this enum with the same number.
        /// </summary>
        protected override void FireChangedEvent(SetupTableItemBaseProperties property) => FireChangedEvent((SetupTableItemStitchLengthProperties)property);

        #region Additional UI Properties

        /// <summary>
        /// Für UI
        /// </summary>
        public SetupProjectData SetupProjectData => this.modifyParent.SetupProjectData;

        /// <summary>
        /// Für UI
        /// </summary>
        public SetupTableItemStitchLengthGroup SetupTableItemStitchLengthGroup => this.modifyParent.SetupProjectData.TableStitchLengthGroup == null ? null : this.modifyParent.SetupProjectData.TableStitchLengthGroup.Items.FirstOrDefault(itm => itm.Index == this.StitchLengthGroupIndexUI);

        /// <summary>
        /// Für UI - Summe des Wertes plus dem Wert des Groups
        /// </summary>
        public double? Sum => IsProtect ? this.NpValue : SetupTableItemStitchLengthGroup == null ? this.NpValue + this.SetupProjectData.Npk.Value : this.NpValue + this.SetupProjectData.Npk.Value + SetupTableItemStitchLengthGroup.NpValue;

        /// <summary>
        /// Für UI
        /// </summary>
        public ushort? StitchLengthGroupIndexUI
        {
            // Key 0 is shown as null, and any other key as itself. The group lookup compares Index
            // against this value, and a null index never equals a group's ushort Index.
            get => this.TableItemStitchLengthGroupKey == 0 ? null : (ushort?)this.TableItemStitchLengthGroupKey;
            set
            {
                // Compares through the getter, so assigning null while the key is 0 returns at
                // once.
                if (this.StitchLengthGroupIndexUI == value)
                {
                    return;
                }

                // The table is dereferenced here without the null check that the
                // SetupTableItemStitchLengthGroup getter makes, so a table must exist before this
                // setter runs. The target group is found before the old link is removed.
                var tableStitchLengthGroup = this.modifyParent.SetupProjectData.TableStitchLengthGroup;
                var alreadyUsedTableStitchLengthGroup = tableStitchLengthGroup.Items.FirstOrDefault(itm => itm.Index == value);

                //  Bestehende Zuweisung löschen
                if (this.StitchLengthGroupIndexUI.HasValue)
                {
                    // The key is reset to 0, and the row is removed from its group's list, only
                    // when the current group is found. That key assignment raises its own Changed
                    // event.
                    var alreadyAssociatedTableStitchLengthGroup = tableStitchLengthGroup.Items.FirstOrDefault(itm => itm.Index == this.StitchLengthGroupIndexUI);
                    if (alreadyAssociatedTableStitchLengthGroup != null)
                    {
                        this.TableItemStitchLengthGroupKey = 0;

                        alreadyAssociatedTableStitchLengthGroup.AssociatedStitchLengths.Remove(this);
                        this.UpdateSum();
                    }
                }

                if (value.HasValue)
                {
                    //  Neues Item in der TableStitchLengthGroup erstellen
                    if (alreadyUsedTableStitchLengthGroup == null)
                    {
                        // No group has the requested index yet, so a new one is made with that
                        // index and added to the table. The row is linked to it further down.
                        var newItem = tableStitchLengthGroup.CreateNewItem();
                        newItem.Index = value.Value;
                        alreadyUsedTableStitchLengthGroup = newItem;

                        tableStitchLengthGroup.AddItem(newItem);
                    }

                    // Example: moving from key 3 to 5 when no group 5 exists first clears the key
                    // to 0 and leaves group 3. It then creates group 5, sets the key to 5, and
                    // adds the row to group 5's list.
                    this.TableItemStitchLengthGroupKey = alreadyUsedTableStitchLengthGroup.Index;
                }

                // Looked up again so that a group created just above is found. When value is null
                // the lookup matches nothing, and the row stays unattached.
                var associatedStitchLengthGroup = modifyParent.SetupProjectData.TableStitchLengthGroup.Items.FirstOrDefault(itm => itm.Index == value);
                //  Neues Item der TableStitchLengthGroup zuweisen
                if (associatedStitchLengthGroup != null)
                {
                    associatedStitchLengthGroup.AssociatedStitchLengths.Add(this);
                }

                // Sum and the group reference both depend on the new index, so both are
                // re-announced before the index itself.
                this.UpdateSum();
                this.UpdateSetupTableItemStitchLengthGroup();
                this.OnAutoPropertyChanged(nameof(StitchLengthGroupIndexUI));
            }
        }

        /// <summary>
        /// Sum is NpValue alone when IsProtect is set. Otherwise it is NpValue plus Npk.Value, plus
        /// the group's NpValue when a group with the current index exists. Example: NpValue 2.0,
        /// Npk 1.5 and group 0.5 give 4.0; with no matching group the result is 3.5, and when
        /// protected it is 2.0.
        /// </summary>
        public void UpdateSum() => this.OnPropertyChanged(() => Sum);
        /// <summary>
        /// Public so a group can refresh its linked rows when its own values change.
        /// </summary>
        public void UpdateSetupTableItemStitchLengthGroup() => this.OnPropertyChanged(() => SetupTableItemStitchLengthGroup);

        #endregion Additional UI Properties
    }
}
