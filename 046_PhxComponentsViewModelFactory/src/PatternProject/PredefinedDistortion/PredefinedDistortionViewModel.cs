/*
 * Wraps one predefined distortion data object for binding, reading Thumbnail and Id straight from
 * it on each get. The constructor subscribes to the data's Changed event, and the handler raises
 * PropertyChanged for Thumbnail only when the data reports a Thumbnail change. No change
 * notification is raised for Id.
 */
using System.ComponentModel;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion
{
    public class PredefinedDistortionViewModel : BindingBase, IPredefinedDistortionViewModel, INotifyPropertyChanged
    {
        public PredefinedDistortionViewModel(PredefinedDistortionCollectionViewModel parentViewModel, IPredefinedDistortionData predefinedDistortionData)
        {
            ParentViewModel = parentViewModel;
            PredefinedDistortionData = predefinedDistortionData;
            PredefinedDistortionData.Changed += OnDataChanged;
        }

        public byte[] Thumbnail => PredefinedDistortionData.Thumbnail;

        public Guid Id => PredefinedDistortionData.Id;

        public IPredefinedDistortionData PredefinedDistortionData { get; }

        public PredefinedDistortionCollectionViewModel ParentViewModel { get; }

        /// <summary>
        /// Other reported properties are ignored, because no other view model property depends on
        /// them.
        /// </summary>
        private void OnDataChanged(object sender, EventArgs<PredefinedDistortionDataProperties> e)
        {
            switch (e.Argument)
            {
                case PredefinedDistortionDataProperties.Thumbnail:
                    OnPropertyChanged(() => Thumbnail);
                    break;
            }
        }
    }
}
