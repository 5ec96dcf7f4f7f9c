/*
 * Holds a block of numeric setup values, each with a comment string, plus a row count for one
 * setup project, and exposes them for binding. Each setter skips a value equal to the stored one.
 * Otherwise it stores the value, calls SetModified on the owning SetupProjectData passed to the
 * constructor, raises the weak Changed event with the matching SetupDataMsecProperties member, and
 * finally raises the binding property notification.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupDataMsec : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        private double mSECI;
        private string mSECIComment;
        private double mSECC;
        private string mSECCComment;
        private double mSECK;
        /// <summary>
        /// Unsigned 16-bit, so it holds 0 to 65535.
        /// </summary>
        private ushort mSECKRows;
        private string mSECKComment;

        /// <summary>
        /// Owner shared by all setters and not null-checked; a null passed to the constructor makes
        /// the first real change throw.
        /// </summary>
        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupDataMsecProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataMsec(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public double MSECI {
            get => mSECI;
            set {
                // Double comparison: assigning NaN over NaN counts as a change, because NaN != NaN
                // is true.
                if (mSECI != value) {
                    mSECI = value;

                    // The order is modified flag, then Changed, then property notification; every
                    // setter in this class keeps it.
                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECI);
                    OnAutoPropertyChanged(nameof(MSECI));
                }
            }
        }

        public string MSECIComment {
            get => mSECIComment;
            set {
                // Null and empty comments differ under string !=, so changing between them marks
                // the project modified.
                if (mSECIComment != value) {
                    mSECIComment = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECIComment);
                    OnAutoPropertyChanged(nameof(MSECIComment));
                }
            }
        }

        public double MSECC {
            get => mSECC;
            set {
                if (mSECC != value) {
                    mSECC = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECC);
                    OnAutoPropertyChanged(nameof(MSECC));
                }
            }
        }

        public string MSECCComment {
            get => mSECCComment;
            set {
                if (mSECCComment != value) {
                    mSECCComment = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECCComment);
                    OnAutoPropertyChanged(nameof(MSECCComment));
                }
            }
        }

        public double MSECK {
            get => mSECK;
            set {
                if (mSECK != value) {
                    mSECK = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECK);
                    OnAutoPropertyChanged(nameof(MSECK));
                }
            }
        }

        public ushort MSECKRows {
            get => mSECKRows;
            set {
                // Integer comparison, so only a different row count reaches the notifications.
                if (mSECKRows != value) {
                    mSECKRows = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECKRows);
                    OnAutoPropertyChanged(nameof(MSECKRows));
                }
            }
        }

        public string MSECKComment {
            get => mSECKComment;
            set {
                if (mSECKComment != value) {
                    mSECKComment = value;

                    SetModified();
                    FireChangedEvent(SetupDataMsecProperties.MSECKComment);
                    OnAutoPropertyChanged(nameof(MSECKComment));
                }
            }
        }

        /// <summary>
        /// Creates a new EventArgs per call carrying which property changed; the sender is this
        /// instance.
        /// </summary>
        private void FireChangedEvent(SetupDataMsecProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataMsecProperties>(property));
        }

        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
