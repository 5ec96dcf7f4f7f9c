namespace Phx.Components.Data.PatternData.PrintData
{
    /// <summary>
    /// WidthCorrection runs from 0 (keep the original line breaks) to 1 (fully proportional), per
    /// the summary.
    /// </summary>
    public interface IPrintItemTextRw : IPrintItemBaseRw
    {
        /// <summary>
        /// Textbreite Korrektur wird durch on-line Wizards bei Pattern-Size-Änderung genutzt, um die Text-Fluss-Breite der Boxen proportional gleich zu halten. 
        /// 1 entspricht einer proportional ResizeRw (default senkrechter Text linksbündig, waagerechter Text zentriert).
        /// 0 bewirkt einen Text der seinen ursprünglichen Umbruch beibehält.
        /// </summary>
        double WidthCorrection { get; set; }
        /// <summary>
        /// Text in gerenderten MigraDoc-Format (DocumentRenderer.RenderOfText-XamlPaint)
        /// </summary>
        byte[] Content { get; set; }

    }
}
