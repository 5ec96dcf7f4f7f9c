/*
 * Pairs a settable Key16 Color with an int Number as the plain data object behind IColorNumber.
 */
using Phx.Components.Data;


namespace Phx.Components.Technic {
    internal class ColorNumber : IColorNumber {
        public Key16 Color { get => color; set => color = value; }
        public int Number { get => number; set => number = value; }

        private Key16 color;
        private int number;
    }
}
