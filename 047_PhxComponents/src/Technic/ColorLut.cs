/*
 * Holds two settable Key16 values, ColorSet and ColoNew, as the plain data object behind
 * IColorLut.
 */
using Phx.Components.Data;


namespace Phx.Components.Technic {
    internal class ColorLut : IColorLut {
        public Key16 ColorSet { get => colorSet; set => colorSet = value; }
        public Key16 ColoNew { get => coloNew; set => coloNew = value; }

        private Key16 colorSet;
        private Key16 coloNew;
    }
}
