/*
 * Builds the list entry for one colour definition mode. It stores the enum value and sets
 * DisplayText from a translated resource chosen for that value. The entry has no icon, colour or
 * other fixed data.
 */
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ColorDefinitionMode
{
    public class ColorDefinitionModeItemViewModel : StaticRepositoryItem<Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode>, IColorDefinitionModeItemViewModel
    {
        /// <summary>
        /// The value must be set before the two setup calls, because both read it.
        /// </summary>
        public ColorDefinitionModeItemViewModel(Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode ColorDefinitionMode)
        {
            this.Value = ColorDefinitionMode;
            this.SetLanguageDependentProperties();
            this.SetFixedProperties();
        }

        protected override sealed void SetLanguageDependentProperties()
        {
            // Each of the three listed modes has its own resource key. Any other value looks up an
            // empty key.
            string toolTipResource = string.Empty;
            switch (this.Value)
            {
                case Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode.ColorPicking:
                    toolTipResource = "ColorDefinitionMode_ColorPicking";
                    break;

                case Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode.ColorWheel:
                    toolTipResource = "ColorDefinitionMode_ColorWheel";
                    break;

                case Phx.Components.Data.PatternData.Yarn.ColorDefinitionMode.AutomaticUniformColor:
                    toolTipResource = "ColorDefinitionMode_AutomaticUniformColor";
                    break;
            }

            // Translation is indexed by key, and the result is turned into the shown text with
            // ToString.
            this.DisplayText = this.Translation[toolTipResource].ToString();
        }

        protected override sealed void SetFixedProperties()
        {
        }
    }
}
