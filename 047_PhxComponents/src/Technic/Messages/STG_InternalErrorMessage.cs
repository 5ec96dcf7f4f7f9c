/*
 * Defines a sealed STG evidence message carrying a row number and free text. Each constructor
 * registers both values as parameters and keeps them as read-only properties. It then sets a
 * development text with two placeholders, holds the context weakly, and records pin and
 * state-selection back-references. The three overloads accept one query with an optional pin, a
 * query list with one required pin, or a query list with a pin sequence.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class STG_InternalErrorMessage : EvidenceMessage
	{
		#region Constructor ...

		public STG_InternalErrorMessage(int RowNumber, string Text, object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_InternalError), true)
		{
			// RowNumber is an int, so its ToString never fails; for example, 42 is stored as "42".
			// Text, however, must be non-null because ToString is called on it.
			base.AddParameter("RowNumber", RowNumber.ToString());
			base.AddParameter("Text", Text.ToString());
			// The typed int is kept as a property, so callers need not parse the string parameter
			// back.
			this.RowNumber = RowNumber;
			this.Text = Text;

			if(pinPosition.HasValue)
			{
				BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
			}

			// Placeholder {0} lines up with the RowNumber parameter and {1} with Text, the same
			// order in which they were added.
			this.DevelopmentMessage = "Ein interner Fehler ist in Reihe {0} bei der Hubgenerierung aufgetreten: {1}";

			this.Context = new WeakReference<object>(context);

			BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
		}

        public STG_InternalErrorMessage(int RowNumber, string Text, object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_InternalError), true)
        {
			base.AddParameter("RowNumber", RowNumber.ToString());
			base.AddParameter("Text", Text.ToString());
			this.RowNumber = RowNumber;
			this.Text = Text;

			// The position here is a plain struct, so one pin is always added.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			this.DevelopmentMessage = "Ein interner Fehler ist in Reihe {0} bei der Hubgenerierung aufgetreten: {1}";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

		public STG_InternalErrorMessage(int RowNumber, string Text, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlData)> pinPositions)
			: base(EvidenceMessageKind.STG, (ProcessUnitStrokeGenerationMessageKind.STG_InternalError), true)
		{
			base.AddParameter("RowNumber", RowNumber.ToString());
			base.AddParameter("Text", Text.ToString());
			this.RowNumber = RowNumber;
			this.Text = Text;

			this.DevelopmentMessage = "Ein interner Fehler ist in Reihe {0} bei der Hubgenerierung aufgetreten: {1}";

			this.Context = new WeakReference<object>(context);

			selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

			// A null sequence clears the pin list, while a non-null one has each tuple added with
			// its own control data kind.
			if(pinPositions != null)
			{
				pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
			}
			else
			{
				BackReferencePins.PinPositions.Clear();
			}
		}

        #endregion

        #region Public Properties ...

        /// <summary>
        /// Set only in the constructors; together with Text it mirrors the two parameters.
        /// </summary>
        public int RowNumber { get; private set; }

		public string Text { get; private set; }

		#endregion
	}
}
