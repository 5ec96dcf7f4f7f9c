/*
 * Holds one numeric setup value with a comment for a setup project and exposes both for binding.
 * Each setter ignores an equal value; otherwise it stores the value, marks the owning
 * SetupProjectData modified, and raises the weak Changed event with a SetupDataNpskProperties
 * member followed by the property notification. Unlike SetupDataNpk, changing Value here triggers
 * no table update.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataNpsk : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        /// <summary>
        /// Named like the setter's implicit parameter, hence this.value in the setter.
        /// </summary>
        private double value;
        private string comment;

        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataNpskProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataNpsk(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public double Value {
            get => value;
            set {
                // Double comparison: NaN assigned over NaN still fires every notification.
                if (this.value != value) {
                    this.value = value;

                    SetModified();
                    FireChangedEvent(SetupDataNpskProperties.Value);
                    OnAutoPropertyChanged(nameof(Value));
                }
            }
        }

        public string Comment {
            get => comment;
            set {
                // Null and empty comments differ, so switching between them marks the project
                // modified.
                if (comment != value) {
                    comment = value;

                    SetModified();
                    FireChangedEvent(SetupDataNpskProperties.Comment);
                    OnAutoPropertyChanged(nameof(Comment));
                }
            }
        }

        private void FireChangedEvent(SetupDataNpskProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataNpskProperties>(property));
        }

        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
