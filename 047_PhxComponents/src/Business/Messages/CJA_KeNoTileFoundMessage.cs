using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// No tile of the jacquard element fits a colour range (its number of colours on its picture
    /// side). Declared nowhere; written from the jacquard design's calls, in the form of the other
    /// CJA messages (a context, selection queries and pins). The design groups these messages by
    /// colour count and picture side and joins each group's queries and first pins into one.
    /// </summary>
    public sealed class CJA_KeNoTileFoundMessage : EvidenceMessage
    {
        public CJA_KeNoTileFoundMessage(int ColorCount, string PictureSide,
            object context, string selectionQuery, Position<uint> pinPosition)
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_KeNoTileFound, true)
        {
            SetParameters(ColorCount, PictureSide, context);
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CJA_KeNoTileFoundMessage(int ColorCount, string PictureSide,
            object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.CJA, CreateDesignJacquardMessageKind.CJA_KeNoTileFound, true)
        {
            SetParameters(ColorCount, PictureSide, context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            pinPositions?.ForEach(BackReferencePins.PinPositions.Add);
        }

        private void SetParameters(int colorCount, string pictureSide, object context)
        {
            AddParameter("ColorCount", colorCount.ToString());
            AddParameter("PictureSide", pictureSide);
            ColorCount = colorCount;
            PictureSide = pictureSide;

            DevelopmentMessage = @"No tile with {0} colours for the picture side {1} found in the knitting element";
            Context = new WeakReference<object>(context);
        }

        public int ColorCount { get; private set; }

        public string PictureSide { get; private set; }
    }
}
