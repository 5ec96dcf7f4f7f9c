namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// A text print item. Its content is pre-rendered bytes, not plain text.
    /// </summary>
    public interface IPrintItemText : IPrintItemBase
    {
        /// <summary>
        /// Textbreite Korrektur wird durch on-line Wizards bei Pattern-Size-Änderung genutzt, um die Text-Fluss-Breite der Boxen proportional gleich zu halten. 
        /// 1 entspricht einer proportional ResizeRw (default senkrechter Text linksbündig, waagerechter Text zentriert).
        /// 0 bewirkt einen Text der seinen ursprünglichen Umbruch beibehält.
        /// </summary>
        double WidthCorrection { get; }
        /// <summary>
        /// Text in gerenderten MigraDoc-Format (DocumentRenderer.RenderOfText-XamlPaint)
        /// </summary>
        byte[] Content { get; }

        /// <summary>
        /// Returns a writable copy. Changes take effect only after IPrintItems.Set.
        /// </summary>
        IPrintItemTextRw GetWritable();
    }
}
