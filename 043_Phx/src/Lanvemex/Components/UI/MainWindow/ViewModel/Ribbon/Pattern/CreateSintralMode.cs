/*
 * Three modes, each member's name extending the previous one with one more step.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.Pattern
{
    public enum CreateSintralMode
    {
        CreateSintral,
        CreateSintralAndSintralCheck,
        CreateSintralAndSintralCheckAndExtract,
    }
}
