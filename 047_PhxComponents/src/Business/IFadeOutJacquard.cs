/*
 * Handles fade-out jacquard in design states. It processes a design state with a fade-out module
 * and width, and it processes pending and raster forms. It replaces jacquard keys in fade-out
 * ranges, or module keys for a new technology. It also sets the ranges of one jacquard key to
 * intarsia or updates them.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;

    using JetBrains.Annotations;

    [Guid("AD56BAE3-861D-45BE-B720-E1BE90F25D49")]
    public interface IFadeOutJacquard
    {
        bool ProcessDesignState([NotNull] IDesignStateData designState, UnionKeKeyOrId fadeOutJacquardKeyOrId, int fadeOutJacquardWidth, bool isUseSelection);

        void ProcessPendingForm([NotNull] IStateDataBase overlayState, [NotNull] ISinglePatternData singlePattern);

        void ProcessRasterForm([NotNull] IStateDataBase state, [NotNull] IFormDataTablePresenter formDataTablePresenter);

        /// <summary>
        /// Takes the old and the new jacquard key. The state parameters in this interface are
        /// annotated not null.
        /// </summary>
        void ReplaceJacKeysInFadeOutRanges([NotNull] IDesignStateData designStateData, Key16 jacquardKeyOld, Key16 jacquardKeyNew);
        bool ReplaceFadeOutJacquardKeKeys([NotNull] IDesignStateData designStateData, KnittingTechnology newTechnology);

        void SetFadeOutJacquardRangesToIntarisa([NotNull] IDesignStateData designStateData, Key16 jacquardKey);
        void UpdateFadeOutJacquardRanges([NotNull] IDesignStateData designStateData, Key16 jacquardKey);
    }
}
