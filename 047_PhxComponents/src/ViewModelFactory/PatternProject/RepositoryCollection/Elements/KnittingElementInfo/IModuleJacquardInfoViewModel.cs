/*
 * Declares jacquard queries for a module: the allowed picture sides, the minimum and maximum
 * colour count for each side, and the relief colour index for a given colour count and side.
 */
using Phx.Components.Data.PatternData.Tables;

using System.Collections.Generic;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.KnittingElementInfo;

public interface IModuleJacquardInfoViewModel
{
    IList<JacquardPictureSide> PossiblePictureSides { get; }

    int GetMaximumColorCountForPictureSide(JacquardPictureSide jacquardPictureSide);

    int GetMinimalColorCountForPictureSide(JacquardPictureSide jacquardPictureSide);

    int GetIndexOfReliefColor(int colorsCount, JacquardPictureSide pictureSide);
}
