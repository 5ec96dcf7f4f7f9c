using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.VmControls.Pattern.MachineConfiguration.PresserFootControl;
using Phx.Translation;
using Xunit;

namespace Phx.Tests.VmControls
{
  public class PresserFootTypeNameTests
  {
    /// <summary>
    /// The machine configuration's presser foot list names each type the machine offers and picks
    /// its icon by bed; "no presser foot" has a name but no icon.
    /// </summary>
    [Fact]
    public void PresserFootTypesShowTheirNameAndBedIcon()
    {
      TranslationDictionary translation = TranslationManager.Translation;
      translation["MachineConfiguration_PresserFootName_TypeS"] = new ResourceString("type S", "MachineConfiguration_PresserFootName_TypeS");
      translation["MachineConfiguration_PresserFootName_NoPresserFoot"] = new ResourceString("none", "MachineConfiguration_PresserFootName_NoPresserFoot");

      var typeS = new PresserFootTypeViewModel(PresserFootTypeId.Type_S, IControlDataEnums.NeedleBed.Rear);
      var none = new PresserFootTypeViewModel(PresserFootTypeId.None, IControlDataEnums.NeedleBed.Front);

      Assert.Equal("type S", typeS.PresserFootName);
      Assert.Equal("PresserFootType2Rear16", typeS.IndicatorIconResource);
      Assert.True(typeS.IsIconAvailable);
      Assert.Equal("none", none.PresserFootName);
      Assert.False(none.IsIconAvailable);
    }
  }
}
