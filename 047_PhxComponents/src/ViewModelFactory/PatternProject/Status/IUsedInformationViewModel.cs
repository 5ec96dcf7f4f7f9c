using System.Collections.Generic;
using System.ComponentModel;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.Status
{
    /// <summary>
    /// Class collecting all information used in modules, color arrangements, module arrangements,
    /// yarn injection yarns, pattern elements, shapes including all lines, pieces and PSheets.
    /// </summary>
    public interface IUsedInformationViewModel : IRepositoryBindingBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="colorArrangementLocalViewModel">The <see cref="IColorArrangementLocalViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(IColorArrangementLocalViewModel colorArrangementLocalViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="moduleArrangementLocalViewModel">The <see cref="IModuleArrangementLocalViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(IModuleArrangementLocalViewModel moduleArrangementLocalViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="moduleLocalViewModel">The <see cref="IModuleLocalViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(IModuleLocalViewModel moduleLocalViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="yarnElementViewModel">The <see cref="IYarnElementViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(IYarnElementViewModel yarnElementViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="patternElementLocalViewModel">The <see cref="IPatternElementLocalViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(IPatternElementLocalViewModel patternElementLocalViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="singleShapeDataViewModel">The <see cref="ISingleShapeDataViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(ISingleShapeDataViewModel singleShapeDataViewModel);

        /// <summary>
        /// Provide consistent handling for getting the <see cref="IRepositoryBindingBase"/> used by
        /// the given parameter, regardless of any direct search function.
        /// </summary>
        /// <param name="tableItemRefBaseViewModel">The <see cref="ITableItemRefBaseViewModel"/> to search.</param>
        /// <returns>An enumeration of all <see cref="IRepositoryBindingBase"/>.</returns>
        IEnumerable<IRepositoryBindingBase> GetUsedReferences(ITableItemRefBaseViewModel tableItemRefBaseViewModel);
    }
}
