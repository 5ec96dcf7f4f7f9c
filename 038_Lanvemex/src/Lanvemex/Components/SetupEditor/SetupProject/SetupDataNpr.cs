/*
 * Holds four numeric setup values for front and rear, left and right, plus a comment, and exposes
 * them for binding. Every setter follows one order. It skips an unchanged value, marks the owning
 * SetupProjectData modified, raises the weak Changed event with the SetupDataNprProperties member
 * for that property, and then raises the binding notification. The four numbers are independent:
 * setting one neither reads nor adjusts the others.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataNpr : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        private double frontToLeft;
        private double rearToLeft;
        private double frontToRight;
        private double rearToRight;
        private string comment;

        /// <summary>
        /// Owner given at construction and shared by all setters; a null here makes the first real
        /// change throw.
        /// </summary>
        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataNprProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Weak event store behind Changed, fired only through FireChangedEvent.
        /// </summary>
        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataNpr(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public double FrontToLeft {
            get => frontToLeft;
            set {
                // NaN assigned over NaN passes this test, since NaN never equals itself; 0.0
                // assigned over -0.0 does not.
                if (frontToLeft != value) {
                    frontToLeft = value;

                    SetModified();
                    FireChangedEvent(SetupDataNprProperties.FrontToLeft);
                    OnAutoPropertyChanged(nameof(FrontToLeft));
                }
            }
        }

        public double RearToLeft {
            get => rearToLeft;
            set {
                if (rearToLeft != value) {
                    rearToLeft = value;

                    SetModified();
                    FireChangedEvent(SetupDataNprProperties.RearToLeft);
                    OnAutoPropertyChanged(nameof(RearToLeft));
                }
            }
        }

        public double FrontToRight {
            get => frontToRight;
            set {
                if (frontToRight != value) {
                    frontToRight = value;

                    SetModified();
                    FireChangedEvent(SetupDataNprProperties.FrontToRight);
                    OnAutoPropertyChanged(nameof(FrontToRight));
                }
            }
        }

        public double RearToRight {
            get => rearToRight;
            set {
                if (rearToRight != value) {
                    rearToRight = value;

                    SetModified();
                    FireChangedEvent(SetupDataNprProperties.RearToRight);
                    OnAutoPropertyChanged(nameof(RearToRight));
                }
            }
        }

        public string Comment {
            get => comment;
            set {
                // Null versus empty string counts as a change and marks the project modified.
                if (comment != value) {
                    comment = value;

                    SetModified();
                    FireChangedEvent(SetupDataNprProperties.Comment);
                    OnAutoPropertyChanged(nameof(Comment));
                }
            }
        }

        /// <summary>
        /// The sender is this instance; the argument says which of the five properties changed.
        /// </summary>
        private void FireChangedEvent(SetupDataNprProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataNprProperties>(property));
        }

        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
