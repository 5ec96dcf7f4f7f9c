/*
 * Contract for a single-pattern Yc state that can be marked modified and can load or unload its
 * content.
 */
namespace Phx.Components.Data.PatternData.State;

public interface IYcStateData :
    ISinglePatternStateDataBase,
    IDataContract,
    IUsedInformationPresenter,
    IFilter<IRowData>
{
    void SetModified();

    bool IsContentLoaded { get; set; }
    void LoadContent();
    void UnloadContent();
}
