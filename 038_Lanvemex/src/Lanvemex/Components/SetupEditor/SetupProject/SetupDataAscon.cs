/*
 * Holds one group of editable setup values for a setup project and exposes them for data binding:
 * a working mode plus correction, minimum-distance and deviation numbers, each paired with a
 * description string. Every property setter follows the same path. It ignores a value equal to the
 * stored one, stores the new value and tells the owning SetupProjectData it was modified. It then
 * raises the weak Changed event, naming the property through a SetupDataAsconProperties member,
 * and finally raises the binding change notification. The owner is fixed at construction and
 * shared by all setters, and PossibleWorkingModes supplies translated choices for the working
 * mode.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.SetupEditor.SetupProject {
    /// <summary>
    /// Derives from BindingBase, whose OnAutoPropertyChanged each Ylc setter calls as its last
    /// step, after its own Changed event.
    /// </summary>
    public class SetupDataAscon : Phx.Components.UI.BasicControls.BaseClasses.BindingBase {
        /// <summary>
        /// Only written through YlcWorkingMode, which compares with != so reassigning the same enum
        /// member does nothing.
        /// </summary>
        private Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode ylcWorkingMode;
        private string ylcWorkingModeDescription;
        private double ylcCorrectionOriginal;
        private string ylcCorrectionOriginalDescription;
        /// <summary>
        /// Nullable so that no value can be stored. With lifted comparison, null over null is no
        /// change, while null to any number, or a number back to null, counts as a change and fires
        /// notifications.
        /// </summary>
        private System.Nullable<short> ylcMinDistanceOriginal;
        private System.Nullable<short> ylcMinDistanceOriginalChangedNeedles;
        private string ylcMinDistanceOriginalDescription;
        /// <summary>
        /// The double fields compare with !=. Assigning NaN while the field already holds NaN still
        /// counts as a change, because NaN is unequal to itself. Assigning 0.0 over -0.0 counts as
        /// no change.
        /// </summary>
        private double ylcCorrectionAllWheels;
        private string ylcCorrectionAllWheelsDescription;
        private double ylcMaxDeviationPerRow;
        private string ylcMaxDeviationPerRowDescription;

        /// <summary>
        /// Owner that receives every SetModified call. It is readonly and never checked for null,
        /// so a null passed to the constructor makes the first real change throw
        /// NullReferenceException.
        /// </summary>
        private readonly SetupProjectData modifyParent;

        /// <summary>
        /// Handlers receive the changed property as a SetupDataAsconProperties value rather than a
        /// string. Subscriptions are kept in changedEvent instead of a compiler-generated delegate
        /// field.
        /// </summary>
        public event EventHandler<EventArgs<SetupDataAsconProperties>> Changed {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        /// <summary>
        /// Backing store for Changed, created once per instance and fired by every setter through
        /// FireChangedEvent.
        /// </summary>
        private readonly Infrastructure.WeakEvent changedEvent = new Infrastructure.WeakEvent();

        public SetupDataAscon(SetupProjectData modifyParent) {
            this.modifyParent = modifyParent;
        }

        public Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode YlcWorkingMode {
            get => ylcWorkingMode;
            set {
                // An equal value leaves here, so neither the owner's SetModified nor any
                // notification is called.
                if (ylcWorkingMode != value) {
                    ylcWorkingMode = value;

                    // The owner is marked modified before any listener runs, so SetModified has
                    // already been called on the owner by the time a Changed handler executes.
                    SetModified();
                    // Like the other setters, this one raises Changed and a property change
                    // notification, so a binding on YlcWorkingMode is refreshed by this setter.
                    FireChangedEvent(SetupDataAsconProperties.YlcWorkingMode);
                    OnAutoPropertyChanged(nameof(YlcWorkingMode));
                }
            }
        }

        public string YlcWorkingModeDescription {
            get => ylcWorkingModeDescription;
            set {
                // Strings compare by value with ordinal !=. Null and an empty string differ, so
                // switching between them marks the project modified.
                if (ylcWorkingModeDescription != value) {
                    ylcWorkingModeDescription = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcWorkingModeDescription);
                    OnAutoPropertyChanged(nameof(YlcWorkingModeDescription));
                }
            }
        }

        public double YlcCorrectionOriginal {
            get => ylcCorrectionOriginal;
            set {
                if (ylcCorrectionOriginal != value) {
                    ylcCorrectionOriginal = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcCorrectionOriginal);
                    OnAutoPropertyChanged(nameof(YlcCorrectionOriginal));
                }
            }
        }

        public string YlcCorrectionOriginalDescription {
            get => ylcCorrectionOriginalDescription;
            set {
                if (ylcCorrectionOriginalDescription != value) {
                    ylcCorrectionOriginalDescription = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcCorrectionOriginalDescription);
                    OnAutoPropertyChanged(nameof(YlcCorrectionOriginalDescription));
                }
            }
        }

        public short? YlcMinDistanceOriginal {
            get => ylcMinDistanceOriginal;
            set {
                // Example: the stored value is null and the new value is 3, so null != 3 is true;
                // the value is stored and notifications fire. A second assignment of 3 then stops
                // at this test.
                if (ylcMinDistanceOriginal != value) {
                    ylcMinDistanceOriginal = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcMinDistanceOriginal);
                    OnAutoPropertyChanged(nameof(YlcMinDistanceOriginal));
                }
            }
        }

        public short? YlcMinDistanceOriginalChangedNeedles {
            get => ylcMinDistanceOriginalChangedNeedles;
            set {
                // Same nullable rule as YlcMinDistanceOriginal: only a switch between null and a
                // number, or between two different numbers, passes.
                if (ylcMinDistanceOriginalChangedNeedles != value) {
                    ylcMinDistanceOriginalChangedNeedles = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcMinDistanceOriginalChangedNeedles);
                    OnAutoPropertyChanged(nameof(YlcMinDistanceOriginalChangedNeedles));
                }
            }
        }
        public string YlcMinDistanceOriginalDescription {
            get => ylcMinDistanceOriginalDescription;
            set {
                if (ylcMinDistanceOriginalDescription != value) {
                    ylcMinDistanceOriginalDescription = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcMinDistanceOriginalDescription);
                    OnAutoPropertyChanged(nameof(YlcMinDistanceOriginalDescription));
                }
            }
        }

        public double YlcCorrectionAllWheels {
            get => ylcCorrectionAllWheels;
            set {
                // NaN over NaN passes this test as well, while assigning the same finite number
                // again does not.
                if (ylcCorrectionAllWheels != value) {
                    ylcCorrectionAllWheels = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcCorrectionAllWheels);
                    OnAutoPropertyChanged(nameof(YlcCorrectionAllWheels));
                }
            }
        }

        public string YlcCorrectionAllWheelsDescription {
            get => ylcCorrectionAllWheelsDescription;
            set {
                if (ylcCorrectionAllWheelsDescription != value) {
                    ylcCorrectionAllWheelsDescription = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcCorrectionAllWheelsDescription);
                    OnAutoPropertyChanged(nameof(YlcCorrectionAllWheelsDescription));
                }
            }
        }

        public double YlcMaxDeviationPerRow {
            get => ylcMaxDeviationPerRow;
            set {
                // Same double comparison as the other numeric setters: an equal finite value
                // returns without touching the owner.
                if (ylcMaxDeviationPerRow != value) {
                    ylcMaxDeviationPerRow = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcMaxDeviationPerRow);
                    OnAutoPropertyChanged(nameof(YlcMaxDeviationPerRow));
                }
            }
        }

        public string YlcMaxDeviationPerRowDescription {
            get => ylcMaxDeviationPerRowDescription;
            set {
                if (ylcMaxDeviationPerRowDescription != value) {
                    ylcMaxDeviationPerRowDescription = value;

                    SetModified();
                    FireChangedEvent(SetupDataAsconProperties.YlcMaxDeviationPerRowDescription);
                    OnAutoPropertyChanged(nameof(YlcMaxDeviationPerRowDescription));
                }
            }
        }

        /// <summary>
        /// Wraps the property identifier in a new EventArgs on each call and passes this instance
        /// as the sender.
        /// </summary>
        private void FireChangedEvent(SetupDataAsconProperties property) {
            changedEvent.FireEvent(this, new EventArgs<SetupDataAsconProperties>(property));
        }

        /// <summary>
        /// Plain auto-properties: unlike the Ylc setters, changing them neither calls SetModified
        /// nor raises Changed or a property notification.
        /// </summary>
        public bool MasterPieceData { get; set; }
        public bool CorrectionData { get; set; }

        /// <summary>
        /// Builds a new list on every read. It has one entry for each of the three working modes,
        /// in the order None, WorkingInMm, WorkingWithOriginal. The display texts are looked up
        /// from TranslationManager each time the property is read, not once.
        /// </summary>
        public List<UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase.ComboItem<Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode>> PossibleWorkingModes {
            get {
                return new List<UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase.ComboItem<Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode>>() {
                    new UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase.ComboItem<Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode>() {
                        // Each ComboItem pairs an enum member with the text found under the
                        // resource key beside it; ToString is called on the lookup result.
                        Value = Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode.None,
                        Resource = Phx.Translation.TranslationManager.Translation["ConfigurationControl_ComboBoxItem_YclTabWorkingModeNone"].ToString()
                    },
                    new UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase.ComboItem<Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode>() {
                        Value = Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode.WorkingInMm,
                        Resource = Phx.Translation.TranslationManager.Translation["ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingInMm"].ToString()
                    },
                    new UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase.ComboItem<Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode>() {
                        Value = Phx.Components.Data.PatternData.Config.YarnLengthControlWorkingMode.WorkingWithOriginal,
                        Resource = Phx.Translation.TranslationManager.Translation["ConfigurationControl_ComboBoxItem_YclTabWorkingModeWorkingWithOriginal"].ToString()
                    },
                };
            }
        }

        /// <summary>
        /// Single forwarding point to the owner, shared by all setters in this class.
        /// </summary>
        private void SetModified() {
            modifyParent.SetModified();
        }
    }
}
