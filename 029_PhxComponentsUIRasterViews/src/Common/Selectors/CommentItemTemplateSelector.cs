/*
 * Maps a comment view model to its data template by testing which comment interface it implements,
 * in the order pin, text, image, so the first match wins; a null item gets no template.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.UI.RasterViews.Common.Selectors {
	internal class CommentItemTemplateSelector : DataTemplateSelector {
		public DataTemplate CommentImageItemDataTemplate { get; set; }
 
		public DataTemplate CommentPinItemDataTemplate { get; set; }
 
		public DataTemplate CommentTextItemDataTemplate { get; set; }

		public override DataTemplate? SelectTemplate(object? item, DependencyObject? container) {
			if(item == null) {
				return null;
			}
			if(item is ICommentItemPinViewModel) {
				return CommentPinItemDataTemplate;
			}
			if(item is ICommentItemTextViewModel) {
				return CommentTextItemDataTemplate;
			}
			if(item is ICommentItemImageViewModel) {
				return CommentImageItemDataTemplate;
			}
			// Objects that implement none of the three comment interfaces are left to the base
			// DataTemplateSelector.
			return base.SelectTemplate(item, container);
		}
	}
}
