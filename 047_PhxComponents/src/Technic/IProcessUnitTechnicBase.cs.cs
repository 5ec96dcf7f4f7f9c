namespace Phx.Components.Technic;

/// <summary>
/// New interface to support the new process unit infrastructure.
/// </summary>
public interface IProcessUnitTechnicBase : IProcessUnitBase
{
    /// <summary>
    /// Entry point shared by all technic process units; the two indices select the part of the
    /// pattern to process, using the same row index space as the fromRowIndex/toRowIndex parameters
    /// elsewhere.
    /// </summary>
    void Start(int fromRowIndex, int toRowIndex);
}
