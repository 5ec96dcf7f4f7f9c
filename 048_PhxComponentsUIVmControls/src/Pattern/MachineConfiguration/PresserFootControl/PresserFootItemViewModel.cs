/*
 * Presents the presser foot choice of one knitting system for the front and rear needle beds of a
 * machine. InitData runs in the constructor and again on a language change. It first builds the
 * option lists from the machine's possible type IDs, then picks the entries matching the stored
 * types, so the lists must exist before selection. Choosing a different entry through either
 * Selected property writes the new type ID straight back into MachineData.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using System.Linq;
using Phx.Extensions;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl
{
    /// <summary>
    /// Item ViewModel for a presser foot control
    /// </summary>
    public class PresserFootItemViewModel : BindingBase
    {
        #region Variables

        /// <summary>
        /// InitSelectedData assigns these fields directly, bypassing the setters, so loading the
        /// stored selection writes nothing back to the machine data.
        /// </summary>
        private PresserFootTypeViewModel selectedPresserFootFront;
        private PresserFootTypeViewModel selectedPresserFootRear;

        #endregion

        #region Constructor

        /// <summary>
        /// The knitting system picks which presser foot entries of the machine data are read and
        /// written; isCalledFromSelection decides how IsEditable is derived.
        /// </summary>
        public PresserFootItemViewModel(IMachineData machineData, IControlDataEnums.KnittingSystem knittingSystem, bool isCalledFromSelection)
        {
            MachineData = machineData;
            KnittingSystem = knittingSystem;
            IsCalledFromSelection = isCalledFromSelection;

            InitData();
        }

        #endregion

        #region Properties

        public IMachineData MachineData { get; }

        /// <summary>
        /// Indicates if it is possible to change the presser foot of the front needle bed
        /// </summary>
        public bool FrontIsEnabled { get; set; }

        /// <summary>
        /// Indicates if it is possible to change the presser foot of the rear needle bed
        /// </summary>
        public bool RearIsEnabled { get; set; }

        /// <summary>
        /// Indicates if the presser foot attributes can be edited
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Indicates whether the control has been called from the machine selection
        /// </summary>
        public bool IsCalledFromSelection { get; set; }

        /// <summary>
        /// Possible presser foot types for the front needle bed
        /// </summary>
        public IEnumerable<PresserFootTypeViewModel> PossiblePresserFootTypesFront { get; set; }

        /// <summary>
        /// The selected presser foot type for the front needle bed
        /// </summary>
        public PresserFootTypeViewModel SelectedPresserFootFront
        {
            get => selectedPresserFootFront;
            set
            {
                // Only a different entry triggers the write-back; reselecting the current item
                // neither changes the machine data nor raises a notification.
                if (SelectedPresserFootFront != value)
                {
                    selectedPresserFootFront = value;
                    // The machine data is updated before the notification, so handlers reacting to
                    // it already read the new type.
                    SetNewPresserFootType(value.PresserFootTypeId, IControlDataEnums.NeedleBed.Front);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Possible presser foot types for the rear needle bed
        /// </summary>
        public IEnumerable<PresserFootTypeViewModel> PossiblePresserFootTypesRear { get; set; }

        /// <summary>
        /// The selected presser foot type for the rear needle bed
        /// </summary>
        public PresserFootTypeViewModel SelectedPresserFootRear
        {
            get => selectedPresserFootRear;
            set
            {
                // Same write-through as the front setter, for the rear needle bed.
                if (SelectedPresserFootRear != value)
                {
                    selectedPresserFootRear = value;
                    SetNewPresserFootType(value.PresserFootTypeId, IControlDataEnums.NeedleBed.Rear);
                    OnAutoPropertyChanged();
                }
            }
        }

        #region Knitting system

        /// <summary>
        /// The selected knitting system
        /// </summary>
        public IControlDataEnums.KnittingSystem KnittingSystem { get; set; }

        #endregion

        #endregion

        #region Translated Strings

        /// <summary>
        /// This method is called if the language are changed. 
        /// Within this method a language depending
        /// list will be updated
        /// </summary>
        public void OnLanguageChanged()
        {
            OnPropertyChanged(() => Translation);

            // The existing items are refreshed first; InitData below then replaces both lists with
            // new items built with the current translations and reselects the stored types.
            PossiblePresserFootTypesFront.ForEach(itm => itm.OnLanguageChanged());
            PossiblePresserFootTypesRear.ForEach(itm => itm.OnLanguageChanged());

            InitData();

            // After InitData the lists and selections are new object references, so bindings are
            // told to reread all four properties.
            OnPropertyChanged(() => PossiblePresserFootTypesFront);
            OnPropertyChanged(() => PossiblePresserFootTypesRear);

            OnPropertyChanged(() => SelectedPresserFootFront);
            OnPropertyChanged(() => SelectedPresserFootRear);
        }

        #endregion

        #region Private Methods

        private void InitData()
        {
            InitPossibleData();
            InitSelectedData();

            // When opened from the machine selection, editing is allowed only while the base
            // data's Yc table is empty; anywhere else it is always editable.
            if (IsCalledFromSelection)
            {
                IsEditable = MachineData.Attrib.BaseData.TableYc.Count == 0;
            }
            else
            {
                IsEditable = true;
            }
        }

        /// <summary>
        /// Writes the chosen type for the given bed of the current knitting system into the
        /// machine's presser foot data.
        /// </summary>
        private void SetNewPresserFootType(PresserFootTypeId newTypeId, IControlDataEnums.NeedleBed needleBed)
        {
            MachineData.Attrib.PresserFoot.SetTypeID(KnittingSystem, needleBed, newTypeId);
        }

        private void InitPossibleData()
        {
            var presserFootTypesFront = MachineData.Attrib.PresserFoot.PossibleTypeIDs(KnittingSystem, IControlDataEnums.NeedleBed.Front);
            var presserFootTypesRear = MachineData.Attrib.PresserFoot.PossibleTypeIDs(KnittingSystem, IControlDataEnums.NeedleBed.Rear);

            // Each list starts with a None entry, so "no presser foot" is offered even when the
            // machine lists none. The loops below skip None IDs so that it appears once, e.g.
            // possible front IDs {None, Type_S} give [None, Type_S].
            var tempTypesFront = new List<PresserFootTypeViewModel>
            {
                new PresserFootTypeViewModel(PresserFootTypeId.None, IControlDataEnums.NeedleBed.Front)
            };

            var tempTypesRear = new List<PresserFootTypeViewModel>
            {
                new PresserFootTypeViewModel(PresserFootTypeId.None, IControlDataEnums.NeedleBed.Front)
            };

            foreach (var presserFootTypeId in presserFootTypesFront)
            {
                if (presserFootTypeId is not PresserFootTypeId.None)
                {
                    PresserFootTypeViewModel tempModel =
                        new PresserFootTypeViewModel(presserFootTypeId, IControlDataEnums.NeedleBed.Front);
                    tempTypesFront.Add(tempModel);
                }
            }

            foreach (var presserFootTypeId in presserFootTypesRear)
            {
                if (presserFootTypeId is not PresserFootTypeId.None)
                {
                    PresserFootTypeViewModel tempModel =
                        new PresserFootTypeViewModel(presserFootTypeId, IControlDataEnums.NeedleBed.Rear);
                    tempTypesRear.Add(tempModel);
                }
            }

            PossiblePresserFootTypesFront = tempTypesFront;
            PossiblePresserFootTypesRear = tempTypesRear;
        }

        private void InitSelectedData()
        {
            // A bed is enabled only when the machine offers more than one type for it. For
            // example, {None, Type_S} gives 2 and enables it, while {Type_S} alone disables it
            // although its list still shows None and Type_S.
            FrontIsEnabled =
                MachineData.Attrib.PresserFoot.PossibleTypeIDs(KnittingSystem,
                    IControlDataEnums.NeedleBed.Front).Count > 1;
            RearIsEnabled =
                MachineData.Attrib.PresserFoot.PossibleTypeIDs(KnittingSystem,
                    IControlDataEnums.NeedleBed.Rear).Count > 1;

            var selectedTypeFront =
                MachineData.Attrib.PresserFoot.GetTypeID(KnittingSystem,
                    IControlDataEnums.NeedleBed.Front);
            var selectedTypeRear =
                MachineData.Attrib.PresserFoot.GetTypeID(KnittingSystem,
                    IControlDataEnums.NeedleBed.Rear);

            // For a disabled bed the selection field is left untouched, so it stays null after
            // construction or keeps its earlier item after a language change. FirstOrDefault also
            // yields null when the stored type is not in the list.
            if (FrontIsEnabled)
            {
                selectedPresserFootFront =
                    PossiblePresserFootTypesFront.FirstOrDefault(x => x.PresserFootTypeId == selectedTypeFront);
            }

            if (RearIsEnabled)
            {
                selectedPresserFootRear =
                    PossiblePresserFootTypesRear.FirstOrDefault(x => x.PresserFootTypeId == selectedTypeRear);
            }
        }
        #endregion
    }
}
