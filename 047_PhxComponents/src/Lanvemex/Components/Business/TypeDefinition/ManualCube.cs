/*
 * Pairs a fixed cube color with the color and count entries supplied by the caller; Split hands
 * back two nulls, so this cube is never subdivided.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace Phx.Components.Business.TypeDefinition
{
    public class ManualCube : ICube
    {
        #region Fields

        private readonly Color cubeColor;

        private List<KeyValuePair<Color, int>> colorInfos;

        #endregion

        #region Public Properties

        public IList<KeyValuePair<Color, int>> ColorInfos
        {
            get { return this.colorInfos; }
        }

        public Color CubeColor
        {
            get { return this.cubeColor; }
        }

        #endregion

        #region Constructors and Destructors

        public ManualCube(Color color, IList<KeyValuePair<Color, int>> colorInfos)
        {
            // The cast throws InvalidCastException unless the argument is a List; that list is
            // kept by reference, so changes the caller makes show through ColorInfos.
            this.colorInfos = (List<KeyValuePair<Color, int>>)colorInfos;
            this.cubeColor = color;
        }

        #endregion

        #region Public Methods and Operators

        public void Split(out ICube cube1, out ICube cube2)
        {
            cube1 = null;
            cube2 = null;
        }
        #endregion
    }
}
