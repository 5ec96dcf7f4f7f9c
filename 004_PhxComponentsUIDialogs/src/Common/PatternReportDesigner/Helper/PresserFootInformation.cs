namespace Phx.Components.UI.Dialogs.Common.PatternReportDesigner.Helper
{
    /// <summary>
    /// The presser foot part of the project information of the pattern report
    /// (<see cref="PatternProjectInformation.PresserFoot"/>).
    /// </summary>
    public class PresserFootInformation
    {
    }
}
