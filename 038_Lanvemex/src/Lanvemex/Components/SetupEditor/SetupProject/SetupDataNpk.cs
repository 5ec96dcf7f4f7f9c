/*
 * Holds a single numeric setup value with a comment for a setup project and exposes both for
 * binding. Both setters skip equal values, mark the owning SetupProjectData modified, and raise
 * the weak Changed event and a property notification. Changing Value also refreshes the owner's
 * TableStitchLength and asks each of its items to UpdateSum.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataNpk : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        /// <summary>
        /// The field shares its name with the setter's implicit value parameter, so the setter
        /// writes this.value to reach the field.
        /// </summary>
        private double value;
        private string comment;

        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataNpkProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataNpk(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public double Value {
            get => value;
            set {
                if (this.value != value) {
                    this.value = value;

                    SetModified();
                    FireChangedEvent(SetupDataNpkProperties.Value);
                    OnAutoPropertyChanged(nameof(Value));
                    // Runs after this object's own notifications, so Changed listeners have
                    // already fired before the table items are updated.
                    UpdateStitchLengthValues();
                }
            }
        }

        public string Comment {
            get => comment;
            set {
                if (comment != value) {
                    comment = value;

                    SetModified();
                    FireChangedEvent(SetupDataNpkProperties.Comment);
                    OnAutoPropertyChanged(nameof(Comment));
                }
            }
        }

        private void FireChangedEvent(SetupDataNpkProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataNpkProperties>(property));
        }

        private void SetModified() {
            modifyParent.SetModified();
        }

        private void UpdateStitchLengthValues() {
            // Raises a property notification for the owner's TableStitchLength through this
            // object's notification method, before the per-item loop.
            OnPropertyChanged<Tables.SetupTable<Tables.SetupTableItemStitchLength>>(() => modifyParent.TableStitchLength);

            // Every item gets UpdateSum, with no filtering; an empty table makes this a no-op.
            foreach (var tableItem in modifyParent.TableStitchLength.Items) {
                tableItem.UpdateSum();
            }
        }
    }
}
