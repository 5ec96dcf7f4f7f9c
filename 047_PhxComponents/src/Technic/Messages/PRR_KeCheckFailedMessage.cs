/*
 * Builds a PRR evidence message saying that a named knitting element failed a check. The three
 * constructors differ only in how they receive selection queries and pin positions. Each one
 * stores the name both as a message parameter and in keName, and sets the same development text.
 * Each holds the caller's context only through a weak reference. Queries go into
 * BackReferenceStateSelections.SelectionQueries and pins into BackReferencePins.PinPositions.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRR_KeCheckFailedMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Creates new instance of <see cref="PRR_KeCheckFailedMessage"/>.
        /// </summary>
        public PRR_KeCheckFailedMessage(string keName, object context, string selectionQuery, Position<uint>? pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KeCheckFailed, true)
        {
            // Calling ToString on a null name throws here, so the constructor fails before it
            // stores anything.
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;

            // A null pin position adds no pin. Otherwise X and Y are stored with a null mode, so
            // the list gains one tuple such as (3, 7, null).
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
            // A weak reference does not keep the context alive, so whoever reads Context later
            // must handle a target that has already been collected.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_KeCheckFailedMessage"/>.
        /// </summary>
        public PRR_KeCheckFailedMessage(string keName, object context,
       IEnumerable<string> selectionQueryList, Position<uint> pinPosition) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KeCheckFailed, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;

            // Here the pin is a non-nullable struct, so this constructor always adds exactly one
            // pin with a null mode.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
            Context = new WeakReference<object>(context);
            // Each query is passed to the list's Add, one at a time.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

        }

        /// <summary>
        /// Creates new instance of <see cref="PRR_KeCheckFailedMessage"/>.
        /// </summary>
        public PRR_KeCheckFailedMessage(string keName, object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? Mode)>? pinPositions) : base(EvidenceMessageKind.PRR,ProcessUnitProtectionRowsMessageKind.PRR_KeCheckFailed, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            this.keName = keName;

            DevelopmentMessage = "Knitting element ‘{0}’ is invalid!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // When pin tuples are given, each is added as is and keeps its own mode. When the
            // argument is null, the pin list is cleared, which drops anything it already held
            // instead of leaving it unchanged.
            if (pinPositions is not null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Name of the Knitting Element wich violates the Check.
        /// </summary>
        public string keName { get; private set; }
    }
}
