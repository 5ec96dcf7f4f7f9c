using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.ApplicationService.Services.TransactionManager;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

namespace Phx.Components.UI.MainWindow.View.Resources.UndoRedo;

/// <summary>
/// Template selector for Undo Redo undostack entry
/// </summary>
public class DataContextTemplateSelector : DataTemplateSelector
{
  #region Properties

  /// <summary>
  /// Data Template for <see cref="ISinglePatternDataViewModel"/>
  /// </summary>
  public DataTemplate SinglePatternDataTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for <see cref="IModuleLocalViewModel"/>
  /// </summary>
  public DataTemplate KnittingElementDataTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for <see cref="IPatternElementLocalViewModel"/>
  /// </summary>
  public DataTemplate PatternElementDataTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for <see cref="SimpleTransactionContextInfoViewModel"/>
  /// </summary>
  public DataTemplate SimpleTransactionContextInfoDataTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for Not Implemented types
  /// </summary>
  public DataTemplate NotImplementedTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for IColorArrangementLocalViewModel entries.
  /// </summary>
  public DataTemplate ColorArrangementDataTemplate
  {
    get;
    set;
  }

  /// <summary>
  /// Data Template for IModuleArrangementLocalViewModel entries.
  /// </summary>
  public DataTemplate ModuleArrangementDataTemplate
  {
    get;
    set;
  }

  #endregion

  #region Methods

  /// <summary>
  /// Selects a Datatemplate for an given entry in an undo redo stack
  /// </summary>
  /// <param name="item">The dataContext for which a DataTemplate shall be selected</param>
  /// <param name="container">The container item</param>
  /// <returns></returns>
  public override DataTemplate SelectTemplate(object item, DependencyObject container)
  {
    // Cases are tested top to bottom, so an item implementing several of these interfaces gets the
    // first match, and reordering changes the template. A null item matches no type pattern and
    // falls to NotImplementedTemplate. A template property left unset yields null.
    switch (item)
    {
      case ISinglePatternDataViewModel:
        return this.SinglePatternDataTemplate;

      case IModuleLocalViewModel:
        return this.KnittingElementDataTemplate;

      case IPatternElementLocalViewModel:
        return this.PatternElementDataTemplate;

      case SimpleTransactionContextInfoViewModel:
        return this.SimpleTransactionContextInfoDataTemplate;
      case IColorArrangementLocalViewModel:
        return this.ColorArrangementDataTemplate;
      case IModuleArrangementLocalViewModel:
        return this.ModuleArrangementDataTemplate;

      default:
        return this.NotImplementedTemplate;
    }
  }

  #endregion
}
