namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// Counts nested mouse-enter and mouse-leave calls so the highlight stays on until every enter
    /// has been matched by a leave.
    /// </summary>
    public class MouseOverCounter
    {
        /// <summary>
        ///     The mouse over counter.
        /// </summary>
        private int mouseOverCounter = 0;

        /// <summary>
        ///     Value indicating whether control has mouse over.
        /// </summary>
        private bool hasHighlightMouseOver;

        /// <summary>
        ///     Sets the highlight mouse over.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Result.</returns>
        public bool SetHighlightMouseOver(bool value)
        {
            if (value)
            {
                // Example: enter, enter, leave gives a count of 1, so the highlight stays on.
                mouseOverCounter++;
            }

            if (!value)
            {
                // Extra leaves push the count below zero, and later enters must first make up the
                // difference before the highlight returns.
                mouseOverCounter--;
            }

            hasHighlightMouseOver = mouseOverCounter > 0;

            return hasHighlightMouseOver;
        }
    }
}
