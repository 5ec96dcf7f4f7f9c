using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.StatisticPage;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FadeOutRef;
using Phx.Components.ViewModelFactory.StaticRepositories.CaAll;
using Phx.Components.ViewModelFactory.StaticRepositories.Direction;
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
    public interface IBindOffRefViewModel : IFillingKnittingElement, IRepositoryBindingBase
    {
        /// <summary>
        /// Will be raised if something inside of the <see cref="IBindOffRef"/> changed.
        /// </summary>
        event EventHandler<EventArgs<BindOffRefProperties>> ItemChanged;
    }
}
