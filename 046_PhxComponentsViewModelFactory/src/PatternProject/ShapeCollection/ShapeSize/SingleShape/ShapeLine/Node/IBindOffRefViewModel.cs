using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.Node
{
    /// <summary>
    /// Bind-off node of a shape line. Its filling action and pattern element are either set on the
    /// line or inherited.
    /// </summary>
    public partial interface IBindOffRefViewModel: IFillingKnittingElement
    {
        UnionKeyOrId DefaultPatternElementKeyOrId { get; }
        UnionKeyOrId? FillingPatternElementKeyOrId { get; set; }
                
        /// <summary>
        /// Gets the default filling knitting action view model.
        /// </summary>
        IKnittingActionViewModelBase DefaultFillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets the filling knitting action identifier with inheritance view model.
        /// </summary>
        IKnittingActionIdentifierWithInheritanceAndPatternElementViewModel FillingKnittingActionIdentifierWithInheritanceViewModel { get; }
        
         /// <summary>
        /// Gets the default filling union key or identifier.
        /// </summary>
        UnionKeKeyOrId DefaultFillingUnionKeyOrId { get; }

        /// <summary>
        /// Gets the filling knitting action view model.
        /// </summary>
        IKnittingActionViewModelBase FillingKnittingActionViewModel { get; }

        /// <summary>
        /// Gets or sets the filling union key or identifier.
        /// </summary>
        UnionKeKeyOrId? FillingUnionKeyOrId { get; set; }

        /// <summary>
        /// Raised with the name of the changed part so dependent views can update.
        /// </summary>
        event EventHandler<EventArgs<BindOffRefProperties>> ItemChanged;
    }
}
