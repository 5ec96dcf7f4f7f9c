using Phx.Components.Data.PatternData.Machine;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl
{
    /// <summary>
    /// ViewModel for the possible presser foot types
    /// </summary>
    public class PresserFootTypeViewModel : BindingBase
    {
        #region Constructor

        /// <param name="presserFootTypeId"></param>
        /// <param name="needleBed"></param>
        public PresserFootTypeViewModel(PresserFootTypeId presserFootTypeId, IControlDataEnums.NeedleBed needleBed)
        {
            PresserFootTypeId = presserFootTypeId;
            NeedleBed = needleBed;

            InitData();
        }

        #endregion

        #region Properties

        public string IndicatorIconResource { get; set; }

        public bool IsIconAvailable { get; set; }

        public IControlDataEnums.NeedleBed NeedleBed { get; set; }

        public string PresserFootName { get; set; }

        public PresserFootTypeId PresserFootTypeId { get; set; }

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
            InitData();

            OnPropertyChanged(() => PresserFootName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// IsIconAvailable is reset to true first, so only None turns the icon off. NotAssigned
        /// leaves the name and icon as they are, which is null on first construction.
        /// </summary>
        private void InitData()
        {
            IsIconAvailable = true;
            switch (PresserFootTypeId)
            {
                // Other version's presser foot types (none of Type1/Type2/Type3A/Type3B/Type10A/NotAssigned here):
                // case PresserFootTypeId.NotAssigned:
                // break;
                case PresserFootTypeId.None:
                    // None has no icon, so the icon resource is blank and IsIconAvailable is
                    // false.
                    PresserFootName = Translation["MachineConfiguration_PresserFootName_NoPresserFoot"].ToString();
                    IndicatorIconResource = "";
                    IsIconAvailable = false;
                    break;
                // case PresserFootTypeId.Type1:
                // PresserFootName = Translation["MachineConfiguration_PresserFootName_Type1"].ToString();
                // // The icon depends on the needle bed. Any bed other than front gets the rear
                // // variant.
                // IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType2Front16" : "PresserFootType2Rear16";
                // break;
                // case PresserFootTypeId.Type2:
                // PresserFootName = Translation["MachineConfiguration_PresserFootName_Type2"].ToString();
                // IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType2Front16" : "PresserFootType2Rear16";
                // break;
                // case PresserFootTypeId.Type3A:
                // PresserFootName = Translation["MachineConfiguration_PresserFootName_Type3A"].ToString();
                // IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType3AFront16" : "PresserFootType3ARear16";
                // break;
                // case PresserFootTypeId.Type3B:
                // PresserFootName = Translation["MachineConfiguration_PresserFootName_Type3B"].ToString();
                // IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType3BFront16" : "PresserFootType3BRear16";
                // break;
                // case PresserFootTypeId.Type10A:
                // PresserFootName = Translation["MachineConfiguration_PresserFootName_Type10A"].ToString();
                // // Type10A uses the same icons as Type3A.
                // IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType3AFront16" : "PresserFootType3ARear16";
                // break;
                case PresserFootTypeId.Type_S: 
                    PresserFootName = Translation["MachineConfiguration_PresserFootName_TypeS"].ToString();
                    // TypeS uses the same icons as Type1 and Type2.
                    IndicatorIconResource = NeedleBed == IControlDataEnums.NeedleBed.Front ? "PresserFootType2Front16" : "PresserFootType2Rear16";
                    break;
            }
        }

        #endregion
    }
}
