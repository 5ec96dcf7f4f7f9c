using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// Properties for <see cref="IBindOffRefViewModel"/>
    /// </summary>
    public enum BindOffRefProperties
    {
        /// <summary>
        /// see <see cref="IBindOffRefViewModel.FillingUnionKeyOrId"/>
        /// </summary>
        FillingUnionKeyOrId
    }

    /// <summary>
    /// View model of the <see cref="IBindOffRef"/>
    /// </summary>
    public partial interface IBindOffRefViewModel : IFillingKnittingElement, IRepositoryBindingBase
    {
        // ItemChanged stands in the piece beside the class (046 BindOffRefViewModel.cs).
    }
}
