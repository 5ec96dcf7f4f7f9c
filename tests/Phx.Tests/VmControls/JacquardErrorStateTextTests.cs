using Phx;
using Phx.Components.Business;
using Phx.Components.UI.VmControls.Common.Tables.Jacquard;
using Phx.Translation;
using Xunit;

namespace Phx.Tests.VmControls
{
  public class JacquardErrorStateTextTests
  {
    /// <summary>
    /// The jacquard table shows each error state by its translation text (the keys the jacquard
    /// table view model uses for the same states); no error shows no text.
    /// </summary>
    [Fact]
    public void ErrorStatesShowTheirTranslationTexts()
    {
      TranslationDictionary translation = TranslationManager.Translation;
      translation["JacquardDialog_ErrorStatus_MinimumColors"] = new ResourceString("too few colours", "JacquardDialog_ErrorStatus_MinimumColors");
      translation["JacquardDialog_StatusText_NoSelectedRange"] = new ResourceString("no range", "JacquardDialog_StatusText_NoSelectedRange");

      Assert.Equal("too few colours", JacquardErrorState.MinimumColors.GetErrorStateText(translation, null));
      Assert.Equal("no range", JacquardErrorState.NoWorkingArea.GetErrorStateText(translation, null));
      Assert.Equal(string.Empty, JacquardErrorState.NoError.GetErrorStateText(translation, null));
      Assert.Equal(string.Empty, JacquardErrorState.UndefinedError.GetErrorStateText(translation, null));
    }
  }
}
