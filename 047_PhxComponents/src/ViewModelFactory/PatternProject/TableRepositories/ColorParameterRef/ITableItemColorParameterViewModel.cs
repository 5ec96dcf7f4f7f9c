using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef
{
    /// <summary>
    /// Unterstützt das Data-Binding für ein Tabellen-Daten-Element der Tabelle <b>Farbparameter(ColorParameterRef)</b>.
    /// </summary>
    public interface ITableItemColorParameterViewModel : ITableItemRefBaseViewModel<ITableItemRefColorParameter>
    {
        /// <summary>
        /// Gets the additional parameter.
        /// </summary>
        [NotNull]
        IAdditionalParameterRef AdditionalParameter { get; }

        /// <summary>
        /// Gets the additional view model.
        /// </summary>
        [NotNull]
        IAdditionalParameterViewModel AdditionalViewModel { get; }

        /// <summary>
        /// Gets the border processing parameter.
        /// </summary>
        [NotNull]
        IBorderProcessingParameterRef BorderProcessingParameter { get; }

        /// <summary>
        /// Gets the border processing ViewModel.
        /// </summary>
        [NotNull]
        IBorderProcessingParameterViewModel BorderProcessingViewModel { get; }

        /// <summary>
        /// Gets the clamp parameter.
        /// </summary>
        [NotNull]
        IClampParameterRef ClampParameter { get; }

        /// <summary>
        /// Gets the clamp view model.
        /// </summary>
        [NotNull]
        IClampParameterViewModel ClampViewModel { get; }

        /// <summary>
        /// Gets the intarsia binding parameter.
        /// </summary>
        [NotNull]
        IIntarsiaBindingParameterRef IntarsiaBindingParameter { get; }

        /// <summary>
        /// Gets the intarsia view model.
        /// </summary>
        [NotNull]
        IIntarsiaBindingParameterViewModel IntarsiaBindingViewModel { get; }

        /// <summary>
        /// Determines if the item is a main item.
        /// </summary>
        bool IsMainItem { get; }

        /// <summary>
        /// Determines if the item is a sub item.
        /// </summary>
        bool IsSubItem { get; }

        /// <summary>
        /// Gets the knit in parameter.
        /// </summary>
        [NotNull]
        IKnitInParameterRef KnitInParameter { get; }

        /// <summary>
        /// Gets the knit in view model.
        /// </summary>
        [NotNull]
        IKnitInParameterViewModel KnitInViewModel { get; }

        /// <summary>
        /// Gets the knit out parameter.
        /// </summary>
        [NotNull]
        IKnitOutParameterRef KnitOutParameter { get; }

        /// <summary>
        /// Gets the knit out view model.
        /// </summary>
        [NotNull]
        IKnitOutParameterViewModel KnitOutViewModel { get; }

        /// <summary>
        /// The main index.
        /// </summary>
        ushort MainIndex { get; }

        /// <summary>
        /// The sub index.
        /// </summary>
        ushort SubIndex { get; }

        /// <summary>
        /// Gets the table item color view model.
        /// </summary>
        /// <value>The table item color view model.</value>
        ITableItemColorViewModel? TableItemColorViewModel { get; }

        /// <summary>
        /// Gets the yarn carrier parameter.
        /// </summary>
        [NotNull]
        IYarnCarrierParameterRef YarnCarrierParameter { get; }

        /// <summary>
        /// Gets the yarn carrier view model.
        /// </summary>
        [NotNull]
        IYarnCarrierParameterViewModel YarnCarrierViewModel { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty.
        /// </summary>
        /// <value><c>true</c> if this instance is empty; otherwise, <c>false</c>.</value>
        bool IsEmpty { get; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is default item.
        /// </summary>
        /// <value><c>true</c> if this instance is default item; otherwise, <c>false</c>.</value>
        bool IsDefault { get; }

        /// <summary>
        /// Gets the table color parameter view model.
        /// </summary>
        ITableColorParameterViewModel? TableColorParameterViewModel { get; }
    } // interface ITableItemColorParameterViewModel
} // namespace
