/*
 * Adds yarn carrier layout options and a mutable list of single pattern options to the file
 * options.
 */
using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.Option.FileOption;

public interface IPatternOptionViewModel : IFileOptionBaseViewModel
{
    IYarnCarrierDefinitionOption YarnCarrierDefinitionOption { get; }

    IList<SinglePatternOption> SinglePatternOptions { get; }
}
