/*
 * Holds a set of on/off flags, each deciding whether one parameter group is shown in the setup
 * editing interface. Every flag follows the same pattern: its setter ignores writes of the current
 * value and, on a real change, stores the new value, raises Changed with the enum member naming
 * that flag, and then calls the base class's OnAutoPropertyChanged. Listeners can therefore react
 * through Changed, which says which flag moved, or through whatever notification BindingBase
 * provides. The owning SetupProjectData, passed to the constructor, is kept so that modifications
 * can be reported to it through SetModified.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.SetupEditor.SetupProject
{
    /// <summary>
    ///     Class which contains the visibility of parameters no more visible by default in setup edition interface.
    /// </summary>
    public class SetupVisibility : BindingBase
    {
        private bool showTakeDownAux; //Visibility of Take Down Aux
        private bool showTakeDownBelt; //Visibility of Take Down Belt

        private bool hasComb; //Visibility of Comb

        private bool showStitchLengthSecond; //Visibility of Stitch Length Second
        private bool showReclaiming; //Visibility of Reclaiming
        private bool showStitchLengthInMm; //Visibility of stitch length in mm
        private bool showAscon; //Visibility of Ascon left and right
        private bool showAsconLeftSide; //Visibility of Ascon left
        private bool showAsconRightSide; //Visibility of Ascon right
        private bool showYPI; //Visibility of YPI
        private bool showFournisseur; //Visibility of Fournisseur
        private bool isTandemMode; //Visibility when Tandem
        private bool isAdfMachine; //Visibility when ADF
        private bool showPresserFootCorrection; //Visibility of Presser Foot Correction

        private readonly SetupProjectData modifyParent;

        /// <summary>
        /// Backs the Changed event, so subscribers are added and removed through this object and
        /// not through a compiler-generated delegate field; readonly, so every subscription for the
        /// instance's lifetime lands on the same store.
        /// </summary>
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// The argument carries a SetupVisibilityProperties value naming the single flag that
        /// changed, so one handler can serve all flags by switching on it.
        /// </summary>
        public event EventHandler<EventArgs<SetupVisibilityProperties>> Changed
        {
            add
            {
                changedEvent.Add(value);
            }
            remove
            {
                changedEvent.Remove(value);
            }
        }

        /// <summary>
        /// All flags start false, since the constructor sets none of them.
        /// </summary>
        public bool ShowTakeDownAux
        {
            get
            {
                return showTakeDownAux;
            }

            set
            {
                // Equality guard: writing the value a flag already holds raises no event. For
                // example, setting ShowTakeDownAux to true while it is false fires one Changed;
                // setting true a second time fires nothing.
                if (showTakeDownAux != value)
                {
                    showTakeDownAux = value;
                    // Changed is raised before OnAutoPropertyChanged, so Changed handlers run
                    // first and already see the new field value.
                    FireChangedEvent(SetupVisibilityProperties.ShowTakeDownAux);
                    // Called without an argument, so any property name the base class uses is
                    // supplied by it, not by this setter.
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowTakeDownBelt
        {
            get
            {
                return showTakeDownBelt;
            }

            set
            {
                if (showTakeDownBelt != value)
                {
                    showTakeDownBelt = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowTakeDownBelt);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool HasComb
        {
            get
            {
                return hasComb;
            }

            set
            {
                if (hasComb != value)
                {
                    hasComb = value;
                    FireChangedEvent(SetupVisibilityProperties.HasComb);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowStitchLengthSecond
        {
            get
            {
                return showStitchLengthSecond;
            }

            set
            {
                if (showStitchLengthSecond != value)
                {
                    showStitchLengthSecond = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowStitchLengthSecond);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowReclaiming
        {
            get
            {
                return showReclaiming;
            }

            set
            {
                if (showReclaiming != value)
                {
                    showReclaiming = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowReclaiming);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowStitchLengthInMm
        {
            get
            {
                return showStitchLengthInMm;
            }

            set
            {
                if (showStitchLengthInMm != value)
                {
                    showStitchLengthInMm = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowStitchLengthInMm);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Independent of ShowAsconLeftSide and ShowAsconRightSide: setting this flag does not
        /// alter either side flag, and each of the three raises its own Changed value.
        /// </summary>
        public bool ShowAscon
        {
            get
            {
                return showAscon;
            }

            set
            {
                if (showAscon != value)
                {
                    showAscon = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowAscon);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowAsconLeftSide
        {
            get
            {
                return showAsconLeftSide;
            }

            set
            {
                if (showAsconLeftSide != value)
                {
                    showAsconLeftSide = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowAsconLeftSide);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowAsconRightSide
        {
            get
            {
                return showAsconRightSide;
            }

            set
            {
                if (showAsconRightSide != value)
                {
                    showAsconRightSide = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowAsconRightSide);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowYPI
        {
            get
            {
                return showYPI;
            }

            set
            {
                if (showYPI != value)
                {
                    showYPI = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowYPI);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool ShowFournisseur
        {
            get
            {
                return showFournisseur;
            }

            set
            {
                if (showFournisseur != value)
                {
                    showFournisseur = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowFournisseur);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike the Show flags, this and IsAdfMachine describe a machine mode, yet they travel
        /// through the same Changed path with their own enum values.
        /// </summary>
        public bool IsTandemMode
        {
            get
            {
                return isTandemMode;
            }
            set
            {
                if (isTandemMode != value)
                {
                    isTandemMode = value;
                    FireChangedEvent(SetupVisibilityProperties.IsTandemMode);
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsAdfMachine
        {
            get
            {
                return isAdfMachine;
            }
            set
            {
                if (isAdfMachine != value)
                {
                    isAdfMachine = value;
                    FireChangedEvent(SetupVisibilityProperties.IsAdfMachine);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The last flag follows the same guard, store, Changed, then OnAutoPropertyChanged order
        /// as all the others.
        /// </summary>
        public bool ShowPresserFootCorrection
        {
            get
            {
                return showPresserFootCorrection;
            }
            set
            {
                if (showPresserFootCorrection != value)
                {
                    showPresserFootCorrection = value;
                    FireChangedEvent(SetupVisibilityProperties.ShowPresserFootCorrection);
                    OnAutoPropertyChanged();
                }
            }
        }


        /// <summary>
        /// Only stores the owner; no flag is initialised here and no event fires during
        /// construction.
        /// </summary>
        public SetupVisibility(SetupProjectData modifyParent)
        {
            this.modifyParent = modifyParent;
        }

        /// <summary>
        /// Single point through which every setter raises Changed, always with this instance as
        /// sender and a new argument object per call.
        /// </summary>
        private void FireChangedEvent(SetupVisibilityProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<SetupVisibilityProperties>(property));
        }

        /// <summary>
        /// Forwards to the owning SetupProjectData given to the constructor, so the call relies on
        /// that reference being set.
        /// </summary>
        private void SetModified()
        {
            modifyParent.SetModified();
        }
    }
}
