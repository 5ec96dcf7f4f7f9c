/*
 * Holds one item per shape element type and gives named access to particular items. The
 * constructor enumerates every ShapeElementType member and fills the collection through
 * CreateNewItem. Each named property finds its item in that collection when it is read, and
 * SetBaseInformation sets DisplayName from ToString.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.BasicControls.BaseClasses;
using System;
using System.ComponentModel;
using System.Linq;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType
{
    public class ShapeElementTypeViewModel : StaticRepository<IShapeElementTypeItemViewModel, Data.PatternData.Shape.ShapeElementType>, IShapeElementTypeViewModel
    {
        #region Constructors

        public ShapeElementTypeViewModel()
        {
            InternalItems = new AsyncObservableCollection<IShapeElementTypeItemViewModel>();
            
            // One item per member, in ascending underlying value, so each named property below
            // finds a match while the collection is left as built.
            foreach (var val in Enum.GetValues(typeof(Data.PatternData.Shape.ShapeElementType)))
            {
                InternalItems.Add(CreateNewItem((Data.PatternData.Shape.ShapeElementType)val));
            }
        }

        #endregion


        #region Public Properties

        /// <summary>
        /// Gets BaseItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel BaseItemViewModel
        {
            // Each read scans InternalItems from the start with FirstOrDefault and compares Value
            // by Equals; nothing is cached, so a replaced collection is picked up on the next
            // read. If no item has this value, the property returns null.
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Base)); }
        }

        /// <summary>
        /// Gets NeckItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel NeckItemViewModel
        {
            // Same lookup as BaseItemViewModel, only with a different enum member; the other
            // properties follow the same pattern.
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Neck)); }
        }



        /// <summary>
        /// Gets ImitatedNeckItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel ImitatedNeckItemViewModel
        {
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.ImitatedNeck)); }
        }

        /// <summary>
        /// Gets GoreItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel GoreItemViewModel
        {
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Gore)); }
        }

        /// <summary>
        /// Gets HoleItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel HoleItemViewModel
        {
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Hole)); }
        }

        /// <summary>
        /// Gets DartItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel DartItemViewModel
        {
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Dart)); }
        }
        
        /// <summary>
        /// Gets InsideItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel InsideItemViewModel
        {
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.Inside)); }
        }

        /// <summary>
        /// Gets GoreInvers ItemViewModel
        /// </summary>
        public IShapeElementTypeItemViewModel GoreInversItemViewModel
        {
            // GoreInvers is spelled as the enum member is, so the property name matches that
            // member.
            get { return InternalItems.FirstOrDefault(m => m.Value.Equals(Data.PatternData.Shape.ShapeElementType.GoreInvers)); }
        }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Called once per enum member by the constructor; sealed, so derived repositories cannot
        /// change the item type.
        /// </summary>
        internal sealed override IShapeElementTypeItemViewModel CreateNewItem(Data.PatternData.Shape.ShapeElementType value)
        {
            return new ShapeElementTypeItemViewModel(value);
        }

        protected override void SetBaseInformation()
        {
            // This is the only repository among these that fills DisplayName, and it uses this
            // object's own ToString result.
            DisplayName = ToString();
        }


        #endregion Methods
    }
}
