/*
 * Applies drawings to jacquard data over the rows given to Init. A bit array area is applied
 * either with a jacquard module and picture side or with a jacquard table item. Drawing with
 * colors is split into a pre-check and a post-update. The interface extends ICleanup, and both
 * apply methods return an error popup message through an out parameter.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;

    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Guaranteed Compatibility with other entities")]
    [Guid("B8F9FD6C-170B-4DA7-8A2E-2762DAD77600")]
    public interface IDrawingJacquardApply : ICleanup
    {
        void Init([NotNull] IRowData[] rows);

        /// <summary>
        /// The color table item may be null. The transaction group id defaults to an empty Guid
        /// here, but the table item overload requires it.
        /// </summary>
        void ApplyDrawingWithJacquardModule([NotNull] BitArray[] jacquardArea, [NotNull] IRegionizedModuleData jacquardModule, JacquardPictureSide jacquardPictureSide, [CanBeNull] ITableItemRefColor colorTableItem, out string errorPopUpMessage, Guid transactionGroupId = default(Guid));
        void ApplyDrawingWithJacquardTableItem([NotNull] BitArray[] jacquardArea, [NotNull] ITableItemRefJacquard drawingAttributeJacquardTableItem, out string errorPopUpMessage, Guid transactionGroupId);

        /// <summary>
        /// The pre-check returns an error state and a cancel flag, which a caller can use to decide
        /// whether to run the post-update.
        /// </summary>
        void DrawingWithColorsInJacquardPreCheck([NotNull] BitArray[] hitPoints, [NotNull] List<JacquardColorUpdateInfo> jacquardColorUpdateInfos,
            HashSet<Key16> overdrawedJacquards2, [NotNull] HashSet<Key16> changedJacquards, out JacquardErrorState errorState, out bool isCancel);

        void DrawingWithColorsInJacquardPostUpdate([NotNull] HashSet<Key16> drawingColors,
            [NotNull] HashSet<Key16> overdrawingJacquards2, [NotNull] HashSet<Key16> changedJacquards);
    }
}
