/*
 * Exposes a pattern project's metadata to binding. Id and LoadedSchemaVersion are read straight
 * from the wrapped metadata object on each access, so this class keeps no copies of them. The view
 * model subscribes to the metadata's Changed event when it is built and drops that subscription in
 * Cleanup. A language switch raises a change notification for Translation.
 */
using System;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.PatternProject
{
    public class PatternProjectMetaDataViewModel : RepositoryBindingBase, IPatternProjectMetaDataViewModel
    {
        #region Constructors

        /// <summary>
        /// The Changed handler is attached before the constructor returns and stays attached until
        /// Cleanup is called.
        /// </summary>
        public PatternProjectMetaDataViewModel(PatternProjectDataViewModel parentViewModel, IPatternProjectMetaData metaData)
        {
            ParentViewModel = parentViewModel;
            MetaData = metaData;
            MetaData.Changed += OnMetaDataChanged;
        }

        #endregion

        #region Public

        public Guid Id
        {
            get { return MetaData.Id; }
        }

        public string LoadedSchemaVersion
        {
            get { return MetaData.LoadedSchemaVersion; }
        }

        #region Helpers for Changing one Element

        public IPatternProjectMetaData MetaData { get; }

        public PatternProjectDataViewModel ParentViewModel { get; }

        #endregion

        #region Clean up

        public override void Cleanup()
        {
            MetaData.Changed -= OnMetaDataChanged;
        }

        #endregion

        #region Language changed

        public override void ChangeLanguage()
        {
            // Only Translation is announced; Id and LoadedSchemaVersion raise no notification
            // here.
            OnPropertyChanged(() => Translation);
        }

        #endregion

        #region Private Methods

        private void OnMetaDataChanged(object sender, EventArgs<PatternProjectMetaDataProperties> e)
        {
            PatternProjectMetaDataProperties property = e.Argument;

            if (false /* property == PatternProjectMetaDataProperties.None: other version */)
                return;
        }
        #endregion
    }
    #endregion
}
