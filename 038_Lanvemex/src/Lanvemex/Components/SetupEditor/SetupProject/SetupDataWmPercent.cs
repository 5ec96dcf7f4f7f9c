/*
 * Holds two short setup values, each with a comment, for a setup project and exposes them for
 * binding. Each setter skips a value equal to the stored one. Otherwise it stores the value, marks
 * the owning SetupProjectData modified, raises the weak Changed event with the
 * SetupDataWmPercentProperties member, and then raises the binding notification.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataWmPercent : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        /// <summary>
        /// Signed 16-bit, so values range from -32768 to 32767; no range check is made here.
        /// </summary>
        private short valueWmP;
        private string commentWmP;
        private short valueWmKP;
        private string commentWmKP;

        /// <summary>
        /// Owner set in the constructor and called on every real change.
        /// </summary>
        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataWmPercentProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataWmPercent(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public short ValueWmP {
            get => valueWmP;
            set {
                // Integer comparison, so only an actually different number reaches the
                // notifications.
                if (valueWmP != value) {
                    valueWmP = value;

                    SetModified();
                    FireChangedEvent(SetupDataWmPercentProperties.ValueWmP);
                    OnAutoPropertyChanged(nameof(ValueWmP));
                }
            }
        }

        public string CommentWmP {
            get => commentWmP;
            set {
                // Null and empty comment strings differ here, so switching between them marks the
                // project modified.
                if (commentWmP != value) {
                    commentWmP = value;

                    SetModified();
                    FireChangedEvent(SetupDataWmPercentProperties.CommentWmP);
                    OnAutoPropertyChanged(nameof(CommentWmP));
                }
            }
        }

        public short ValueWmKP {
            get => valueWmKP;
            set {
                if (valueWmKP != value) {
                    valueWmKP = value;

                    SetModified();
                    FireChangedEvent(SetupDataWmPercentProperties.ValueWmKP);
                    OnAutoPropertyChanged(nameof(ValueWmKP));
                }
            }
        }

        public string CommentWmKP {
            get => commentWmKP;
            set {
                if (commentWmKP != value) {
                    commentWmKP = value;

                    SetModified();
                    FireChangedEvent(SetupDataWmPercentProperties.CommentWmKP);
                    OnAutoPropertyChanged(nameof(CommentWmKP));
                }
            }
        }

        /// <summary>
        /// A new EventArgs per call; the sender is this instance.
        /// </summary>
        private void FireChangedEvent(SetupDataWmPercentProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataWmPercentProperties>(property));
        }

        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
