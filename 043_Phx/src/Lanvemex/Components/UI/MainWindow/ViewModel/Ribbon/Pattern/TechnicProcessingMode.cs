/*
 * Five processing modes, from the technical assistant alone up to processing chained with Sintral
 * creation, check and extract.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern
{
    public enum TechnicProcessingMode
    {
        TechnicalAssistant,
        TechnicProcessing,
        TechnicProcessingAndCreateSintral,
        TechnicProcessingAndCreateSintralAndSintralCheck,
        TechnicProcessingAndCreateSintralAndSintralCheckAndExtract,
    }
}
