/*
 * Turns a dropped pattern project group into rows of the color schema table. HandleDrop reads the
 * group's yarn type and yarn texture elements and localizes each one against the project's yarn
 * element collection. It passes each localized element to AddYarnElement, which builds a YarnKey
 * and adds a new table row unless a row with that key already exists. After all elements are
 * handled, the owning view model refreshes shuffle mode results once.
 */
#region Using Directives

using System.Linq;

using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Business.Localizing;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorSchemaRef;

#endregion

namespace Phx.Components.UI.VmControls.Common.ColorCombination.Helper;

public class DropHandler
{
    #region Constructors and Destructors

    /// <summary>
    /// The owning view model supplies the yarn element collection and the color schema table that
    /// this handler writes to, and it also runs the shuffle refresh.
    /// </summary>
    public DropHandler(YarnSchemaControlViewModel yarnSchemaControlViewModel)
    {
        this.YarnSchemaControlViewModel = yarnSchemaControlViewModel;
    }

    #endregion

    #region Public Properties

    public YarnSchemaControlViewModel YarnSchemaControlViewModel { get; }

    #endregion

    #region Public Methods and Operators

    public void HandleDrop(IPatternProjectGroupDescriptor patternProjectGroupDescriptor)
    {
        patternProjectGroupDescriptor.GetYarnTypeElements(
            out var yarnTypes);
        patternProjectGroupDescriptor.GetYarnTextureElements(
            out var yarnTextures);

        // Each sequence is copied to a list, so the loops below enumerate lists rather than the
        // sequences returned through the out parameters.
        var yarnTypesCollection = yarnTypes.ToList();
        var yarnTexturesCollection = yarnTextures.ToList();

        // The localizer is resolved from the container once and reused for every element of both
        // loops.
        var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

        foreach (var yarnType in yarnTypesCollection)
        {
            // Item2 of each tuple is the element. The localized copy comes back through the out
            // parameter, and that copy is what gets added, not the original element.
            localizer.LocalizeYarnElement(yarnType.Item2, this.YarnSchemaControlViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection, out var localizedType, true);
            this.AddYarnElement(localizedType);
        }

        foreach (var yarnTexture in yarnTexturesCollection)
        {
            localizer.LocalizeYarnElement(yarnTexture.Item2, this.YarnSchemaControlViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection, out var localizedTexture, true);
            this.AddYarnElement(localizedTexture);
        }

        // This runs after both loops, so a drop of many elements triggers one recompute, and only
        // while shuffle mode is active.
        this.YarnSchemaControlViewModel.UpdateShuffleModeResults();
    }

    private void AddYarnElement(IYarnBaseElementData yarnBaseElementData)
    {
        // The key starts with color variant -1, which stays for elements that are neither textures
        // nor types. Textures and types replace it with their selected color variant; for example,
        // a texture whose SelectedColorVariant is 2 yields a key with variant 2.
        var yarnKey = new YarnKey(yarnBaseElementData.Key, yarnBaseElementData.ElementKind, -1);

        if (yarnBaseElementData is IYarnTextureData texture)
        {
            yarnKey = new YarnKey(texture.Key, texture.ElementKind, texture.YarnColorCollectionData.SelectedColorVariant);
        }
        else if (yarnBaseElementData is IYarnTypeData type)
        {
            yarnKey = new YarnKey(type.Key, type.ElementKind, type.YarnColorCollectionData.SelectedColorVariant);
        }

        var notValid = yarnKey.Kind switch
        {
            // YarnElementKind.Actom => yarnKey.ColorVariant == -1, (other version: YarnElementKind holds no Actom or optic filament kinds)
            // YarnElementKind.OpticFilamentCombination => yarnKey.ColorVariant == -2, (other version)
            _ => false,
        };

        if (notValid)
        {
            PhxMessageBox.Show(this.YarnSchemaControlViewModel.Translation["ColorCombination_QuickHelp_OnlyColoredYarnsPossible"]
                .ToString());
            return;
        }

        // A row is added only if no existing row's YarnKey compares equal with == to the new key.
        // Dropping an element whose key already matches a row leaves the table unchanged.
        if (this.YarnSchemaControlViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.Items.FirstOrDefault(x => x.DataItem.YarnKey == yarnKey) == null)
        {
            var newItem = this.YarnSchemaControlViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.CreateItem();
            // The row key is drawn from the underlying data table and set before AddItem, so the
            // row enters the table already keyed.
            newItem.Key = this.YarnSchemaControlViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.DataTable.GetNextFreeKey();
            // New rows start out allowed both as ground color and as second color.
            newItem.CanBeUsedAsGroundColor = true;
            newItem.CanBeUsedAsSecondColor = true;
            newItem.YarnKey = yarnKey;

            this.YarnSchemaControlViewModel.PatternProjectDataViewModel.TableColorSchemaViewModel.AddItem(newItem);
        }
    }
    #endregion
}
