using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Phx.Components.UI.VmControls.Shape.NewGradingShape
{
    /// <summary>
    /// A shape type of the grading shape template: its thumbnails, the order in which the template
    /// parts are loaded and the controls that set its values.
    /// </summary>
    public class GksTemplateShapeType : GksTemplateItem
    {
        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        public BitmapSource ImageSource { get; set; }

        /// <summary>
        /// Gets or sets the thumbnail shown while the type is selected.
        /// </summary>
        public BitmapSource ImageSourceSelected { get; set; }

        /// <summary>
        /// Gets or sets the guids of the template parts in the order they are loaded.
        /// </summary>
        public List<Guid> SortOrder { get; set; }

        /// <summary>
        /// Gets the controls of the type.
        /// </summary>
        public ObservableCollection<GksControlTypeBase> ControlTypes { get; } = new ObservableCollection<GksControlTypeBase>();

        /// <summary>
        /// Passes a language change on to the controls (the label follows by itself).
        /// </summary>
        public void ChangeLanguage()
        {
            foreach (var controlType in ControlTypes)
            {
                controlType.ChangeLanguage();
            }
        }

        /// <summary>
        /// Cleans up the controls too.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            foreach (var controlType in ControlTypes)
            {
                controlType.Cleanup();
            }
        }
    }
}
