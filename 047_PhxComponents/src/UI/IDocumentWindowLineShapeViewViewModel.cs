using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System.Windows.Ink;
using System.Windows;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;

namespace Phx.Components.UI
{
	/// <summary>
	/// Contract for LineShapeView VM.
	/// </summary>
	public interface IDocumentWindowLineShapeViewViewModel : IDocumentWindowViewModelBase
	{
		/// <summary>
		/// Gets the shape data view model.
		/// </summary>
		/// <value>The shape data view model.</value>
		ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

		/// <summary>
		/// Gets the shape data.
		/// </summary>
		/// <value>The shape data.</value>
		ISingleShapeData SingleShapeData { get; }

		/// <summary>
		/// Gets the open view parameter.
		/// </summary>
		/// <value>The open view parameter.</value>
		OpenLineShapeViewParameter OpenViewParameter { get; }

		/// <summary>
		/// Gets the shape view option view model.
		/// </summary>
		/// <value>The shape view option view model.</value>
		ILineShapeViewOptionViewModel LineShapeViewOptionViewModel { get; }
	}
}
