/*
 * Holds error spans, which are column ranges tagged with an error kind and optional text, and
 * groups them into rows. ErrorSpan reuses FormSpan's column fields with part number -1, and
 * ErrorSpanRow keeps the spans in insertion order for index access and enumeration.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Phx.Components.Infrastructure.SequentialIO;


namespace Phx.Components.Technic
{
    internal class ErrorSpan : FormSpan
    {
        /// <summary>
        /// leftCol and rightCol are stored unchanged in LeftColTimes2 and RightColTimes2, so
        /// callers pass the same units as for form spans.
        /// </summary>
        internal ErrorSpan(int leftCol, int rightCol, ErrorSpanKind kind, string errorString = "")
            : base(-1, leftCol, rightCol)
        {
            this.kind = kind;
            this.ErrorString = errorString;
        }
        public ErrorSpanKind kind;
        public String ErrorString;
    }


    /// <summary>
    /// To have an equivalent of an Eyelet-Row of errors
    /// </summary>
    internal class ErrorSpanRow : IEnumerable<ErrorSpan>
    {
        #region IEnumerable<ErrorSpan> Members
        public IEnumerator<ErrorSpan> GetEnumerator()
        {
            // Yields the spans in the order Add received them; changing the row during enumeration
            // makes the List throw.
            foreach (ErrorSpan f in spansOfRow) yield return f;
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        private List<ErrorSpan> spansOfRow;

        internal ErrorSpanRow()
        {
            spansOfRow = new List<ErrorSpan>();
        }

        internal void Add(ErrorSpan span)
        {
            spansOfRow.Add(span);
        }

        internal int Length
        {
            get
            {
                return spansOfRow.Count;
            }
        }

        internal ErrorSpan this[int index]
        {
            get
            {
                return spansOfRow[index];
            }
        }
    }
}
