/*
 * Writes a report for a non-null array of orders to a PDF file name and returns a bool.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    using Phx.Components.Data.PatternData.Pattern;

    using JetBrains.Annotations;

    [Guid("8CB220D4-94AC-4E31-9238-30683769B47A")]
    public interface ICreateYcReport
    {
        bool CreateReport([NotNull] IOrderData[] newOrders, string pdfFilename);
    }
}
