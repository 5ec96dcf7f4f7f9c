/*
 * Holds identifying values for a setup project (a machine number, host name, online id and a flag)
 * and exposes them for binding. Each setter ignores an equal value; otherwise it stores the value,
 * marks the owning SetupProjectData modified, and raises the weak Changed event with a
 * SetupMetaProperties member followed by the binding notification. The owner comes from the
 * constructor, which sits below the properties but runs before any of them can be set.
 */
using System;

namespace Phx.Components.SetupEditor.SetupProject {
    public class SetupMeta : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        /// <summary>
        /// Unsigned 32-bit, so it holds 0 to 4294967295.
        /// </summary>
        private uint machineNumber;
        private string hostName;
        /// <summary>
        /// Signed 16-bit, so it holds -32768 to 32767.
        /// </summary>
        private short onlineId;
        private bool hasOtherValues;

        private readonly SetupProjectData modifyParent;

        public event EventHandler<EventArgs<SetupMetaProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public uint MachineNumber {
            get => machineNumber;
            set {
                if (machineNumber != value) {
                    machineNumber = value;

                    SetModified();
                    FireChangedEvent(SetupMetaProperties.MachineNumber);
                    OnAutoPropertyChanged(nameof(MachineNumber));
                }
            }
        }

        public string HostName {
            get => hostName;
            set {
                // Null and empty host names differ, so switching between them marks the project
                // modified.
                if (hostName != value) {
                    hostName = value;

                    SetModified();
                    FireChangedEvent(SetupMetaProperties.HostName);
                    OnAutoPropertyChanged(nameof(HostName));
                }
            }
        }

        public short OnlineId {
            get => onlineId;
            set {
                if (onlineId != value) {
                    onlineId = value;

                    SetModified();
                    FireChangedEvent(SetupMetaProperties.OnlineId);
                    OnAutoPropertyChanged(nameof(OnlineId));
                }
            }
        }

        public bool HasOtherValues {
            get => hasOtherValues;
            set {
                // A bool can only flip, so every assignment that passes this test toggles the flag
                // and notifies.
                if (hasOtherValues != value) {
                    hasOtherValues = value;

                    SetModified();
                    FireChangedEvent(SetupMetaProperties.HasOtherValues);
                    OnAutoPropertyChanged(nameof(HasOtherValues));
                }
            }
        }

        private void FireChangedEvent(SetupMetaProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupMetaProperties>(property));
        }

        public SetupMeta(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        /// <summary>
        /// The owner is not null-checked; a null passed to the constructor makes the first real
        /// change throw.
        /// </summary>
        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
