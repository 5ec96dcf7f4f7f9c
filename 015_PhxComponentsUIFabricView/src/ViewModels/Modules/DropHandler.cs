/*
 * Applies a dropped pattern group's yarn to the color entry currently under the mouse. HandleDrop
 * finds the color assignment item whose key matches the mouse-over color key. It takes the first
 * yarn type element of the dropped group or, when there is none, the first yarn texture element.
 * It localizes that element into the project's yarn element collection and sets the item's yarn
 * reference to the localized element with its selected color variant. It returns without change
 * when no item matches or the group holds no yarn element.
 */
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.DataObject.ExtensionMethods;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.DependencyInjection;
using Phx.Components.UI.FabricView.ViewModels;

namespace Phx.Components.UI.FabricView.ViewModels.Modules;

public class DropHandler(FabricViewViewModel fabricViewViewModel)
{
    public FabricViewViewModel FabricViewViewModel { get; } = fabricViewViewModel;

    public void HandleDrop(IPatternProjectGroupDescriptor patternProjectGroupDescriptor)
    {
        var tableYarnToColorAssignmentViewModel = FabricViewViewModel.PatternProjectDataViewModel.TableYarnToColorAssignmentViewModel;
        var colorKey = FabricViewViewModel.MouseOverStateDataViewModel.ColorDisplayKey;
        
        // Null when no assignment item carries the mouse-over color key.
        var colorItem = tableYarnToColorAssignmentViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(colorKey));

        //OK, wir haben eine Einheit und ein Farbelement unter dem Mauscursor
        if (colorItem == null)
        {
            return;
        }
        
        patternProjectGroupDescriptor.GetYarnTypeElements(out var map);
        patternProjectGroupDescriptor.GetYarnTextureElements(out var map2);
        var yarnTypeElements = map.ToList();
        var yarnTextureElements = map2.ToList();

        IYarnBaseElementData? yarnElement2 = null;

        // Yarn types take precedence over textures, and only the first element of either list is
        // used.
        if (yarnTypeElements.Any())
        {
            yarnElement2 = yarnTypeElements.First().YarnType;
        }
        else if (yarnTextureElements.Any())
        {
            yarnElement2 = yarnTextureElements.First().YarnTexture;
        }

        if (yarnElement2 == null)
        {
            return;
        }
        
        var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
        // The reference key is built from the localized element returned here, not from the
        // dropped element.
        localizer.LocalizeYarnElement(yarnElement2, FabricViewViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel.YarnElementCollection, out var newElement2, true);

        if (newElement2 is IYarnTypeData yarnTypeData)
        {
            colorItem.YarnReferenceKey = new YarnKey(newElement2.Key, newElement2.ElementKind, yarnTypeData.YarnColorCollectionData.SelectedColorVariant);
        }
        else if (newElement2 is IYarnTextureData yarnType2Data)
        {
            colorItem.YarnReferenceKey = new YarnKey(newElement2.Key, newElement2.ElementKind, yarnType2Data.YarnColorCollectionData.SelectedColorVariant);
        }
        // Texture display is switched on whenever a yarn element was found, even when the
        // localized element is neither a type nor a texture and no key was set.
        FabricViewViewModel.OptionViewModel.FabricViewOptionViewModel.ShowYarnTexture = true;
    }
}
