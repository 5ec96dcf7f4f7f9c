using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;

/// <summary>
/// Concrete <see cref="IStaticRepositoryItem{TValue}"/> of type <see cref="TableColorTypes"/>.
/// </summary>
public class TableColorTypesItemViewModel :
    StaticRepositoryItem<Phx.Components.Data.PatternData.Tables.TableColorTypes>,
    ITableColorTypesItemViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="TableColorTypesItemViewModel"/>.
    /// </summary>
    /// <param name="TableColorTypes">The value for <see cref="StaticRepositoryItem{TValue}.Value"/>.</param>
    public TableColorTypesItemViewModel(Phx.Components.Data.PatternData.Tables.TableColorTypes TableColorTypes)
    {
        Value = TableColorTypes;
        SetLanguageDependentProperties();
        SetFixedProperties();
    }

    /// <inheritdoc/>
    protected sealed override void SetLanguageDependentProperties()
    {
        // Two members borrow another member's translation key: _8_Colors is shown with the
        // _6_Colors text and _10_Colors with the _7_Colors text.
        switch (Value)
        {
            // case Phx.Components.Data.PatternData.Tables.TableColorTypes._8_Colors: (other version)
            //     DisplayText = this.Translation[$"TableColorTypes_{Phx.Components.Data.PatternData.Tables.TableColorTypes._6_Colors}"].ToString();
            //     break;

            // case Phx.Components.Data.PatternData.Tables.TableColorTypes._10_Colors: (other version)
            //     DisplayText = this.Translation[$"TableColorTypes_{Phx.Components.Data.PatternData.Tables.TableColorTypes._7_Colors}"].ToString();
            //     break;

            default:
                // The key is built from the enum member name, for example
                // "TableColorTypes__6_Colors" for _6_Colors, so renaming an enum member changes
                // the key it looks up.
                DisplayText = this.Translation[$"TableColorTypes_{Value}"].ToString();
                break;
        }
    }

    /// <inheritdoc/>
    protected sealed override void SetFixedProperties()
    {
    }
}
