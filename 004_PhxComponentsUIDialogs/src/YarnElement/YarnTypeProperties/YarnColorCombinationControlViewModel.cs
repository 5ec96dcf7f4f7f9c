using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using System.Linq;
using System.Windows.Media;

namespace Phx.Components.UI.Dialogs.YarnElement.YarnTypeProperties;

/// <summary>
/// Defines the <see cref="YarnColorCombinationControlViewModel" /> class.
/// </summary>
public class YarnColorCombinationControlViewModel : BindingBase
{
    #region Fields

    private int selectedColorIndex;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="YarnColorCombinationControlViewModel" /> class.
    /// </summary>
    /// <param name="yarnColorCollectionControlViewModel">The yarnColorCollectionControlViewModel.</param>
    /// <param name="yarnColorCombinationViewModel">The yarnColorCombinationViewModel.</param>
    public YarnColorCombinationControlViewModel(YarnColorCollectionControlViewModel yarnColorCollectionControlViewModel, IYarnColorCombinationViewModel yarnColorCombinationViewModel)
    {
        ParentViewModel = yarnColorCollectionControlViewModel;
        YarnColorCombinationViewModel = yarnColorCombinationViewModel;
        AddColorCommand = new ActionCommand(OnAddColorCommandExecute);
        RemoveColorCommand = new ActionCommand<IYarnColorParameterViewModel>(OnRemoveColorCommandExecute, OnRemoveColorCommandCanExecute);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the value of the YarnColorCombinationViewModel property.
    /// </summary>
    public IYarnColorCombinationViewModel YarnColorCombinationViewModel { get; }

    /// <summary>
    /// Gets or sets the value of the selectedColorIndex property.
    /// </summary>
    public int SelectedColorIndex
    {
        get
        {
            return selectedColorIndex;
        }

        set
        {
            if (SelectedColorIndex != value)
            {
                selectedColorIndex = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the value of the ParentViewModel property.
    /// </summary>
    public YarnColorCollectionControlViewModel ParentViewModel { get; }

    #endregion

    #region Commands

    #region AddCommand

    /// <summary>
    /// Gets the value of the add yarn color combination command property.
    /// </summary>
    public ActionCommand AddColorCommand { get; }

    #endregion

    #region RemoveCommand

    /// <summary>
    /// Gets the value of the remove color command property.
    /// </summary>
    public ActionCommand<IYarnColorParameterViewModel> RemoveColorCommand { get; }
    #endregion

    #endregion

    #region Helper
    /// <summary>
    /// Checks if the color can be removed or not 
    /// </summary>
    /// <param name="obj">The obj.[YarnColorParameterViewModel] The item to remove</param>
    /// <returns>if[true] the color can be removed, if[false] it can't</returns>
    private bool OnRemoveColorCommandCanExecute(IYarnColorParameterViewModel obj)
    {
        if (obj == null)
        {
            return false;
        }
        // At least one colour must stay in each combination.
        return YarnColorCombinationViewModel.YarnColorCollection.Count > 1;
    }

    /// <summary>
    /// Removes the selected color .
    /// </summary>
    /// <param name="obj">The obj.[YarnColorParameterViewModel]</param>
    private void OnRemoveColorCommandExecute(IYarnColorParameterViewModel obj)
    {
        // Removing the data rebuilds the colour list and loses the selection, so the index is
        // saved first.
        var val = SelectedColorIndex; // Retain selected item because selection is lost when data is updated
        YarnColorCombinationViewModel.YarnColorCombinationData.RemoveYarnColorData(obj.YarnColorParameter);
        SelectedColorIndex = val;
        // Keeps the selection within range after the removal; removing the last colour selects the
        // new last one.
        if (SelectedColorIndex >= YarnColorCombinationViewModel.YarnColorCollection.Count)
        {
            SelectedColorIndex = YarnColorCombinationViewModel.YarnColorCollection.Count - 1;
        }
    }

    /// <summary>
    /// adds a new color to the model and to the colorcollection
    /// </summary>
    private void OnAddColorCommandExecute()
    {
        // Last() throws on an empty collection; removal keeps at least one colour, so the new
        // colour copies the last colour's ambient colour.
        Color color = YarnColorCombinationViewModel.YarnColorCollection.Last().AmbientColor;
        var yarnColorData = YarnColorCombinationViewModel.YarnColorCombinationData.CreateNewYarnColorData();
        yarnColorData.InitDefaults();
        yarnColorData.AmbientColor = new(color);
        yarnColorData.DiffuseColor = new(color);
        if (false /* YarnColorCombinationViewModel.YarnColorCollectionViewModel.YarnElementViewModel.ElementKind == YarnElementKind.VisualEffectElement: other version, YarnElementKind holds no visual effect element */)
        {
            yarnColorData.Ka = 1;
        }
        YarnColorCombinationViewModel.YarnColorCombinationData.AddYarnColorData(yarnColorData);
        // Selects the colour just added, which AddYarnColorData places at the end.
        SelectedColorIndex = YarnColorCombinationViewModel.YarnColorCollection.Count - 1;
    }
    #endregion
}
