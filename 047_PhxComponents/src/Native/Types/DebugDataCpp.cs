using Phx.Components.UI.BasicControls.BaseClasses;
using System.Linq;
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Types
{
	/// <summary>
	/// Debug data.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
    public class DebugDataCpp : BindingBase
    {

        /// <summary>
        /// Gets or sets the kei index to return.
        /// </summary>
        /// <value>
        /// The kei index to return.
        /// </value>
        public int KeIndexToReturn
        {
            // The "ToReturn" values are inputs that choose what is captured. The "Returned" values
            // hold what came back, so set the first group and read the second.
            get { return keIndexToReturn; }
            set
            {
                keIndexToReturn = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the x pixel to return.
        /// </summary>
        /// <value>
        /// The x pixel to return.
        /// </value>
        public int XPixelToReturn
        {
            get { return xPixelToReturn; }
            set
            {
                xPixelToReturn = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the y pixel to return.
        /// </summary>
        /// <value>
        /// The y pixel to return.
        /// </value>
        public int YPixelToReturn
        {
            get { return yPixelToReturn; }
            set
            {
                yPixelToReturn = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the x pixel returned.
        /// </summary>
        /// <value>
        /// The x pixel returned.
        /// </value>
        public int XPixelReturned
        {
            // These are written back after a capture. Setting them from this side has no effect on
            // what is selected.
            get { return xPixelReturned; }
            set
            {
                xPixelReturned = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the y pixel returned.
        /// </summary>
        /// <value>
        /// The y pixel returned.
        /// </value>
        public int YPixelReturned
        {
            get { return yPixelReturned; }
            set
            {
                yPixelReturned = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the height of the texture.
        /// </summary>
        /// <value>
        /// The height of the texture.
        /// </value>
        public int TextureHeight
        {
            // This is an int, unlike the float TextureHeight in ConstantBufferCpp.
            get { return textureHeight; }
            set
            {
                textureHeight = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the bogenlaenge128.
        /// </summary>
        /// <value>
        /// The bogenlaenge128.
        /// </value>
        public int Bogenlaenge128
        {
            // Bogenlaenge128 is an int and Bogenlaenge is a float. They are separate fields that
            // are not derived from each other here.
            get { return bogenlaenge128; }
            set
            {
                bogenlaenge128 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the bogenlaenge.
        /// </summary>
        /// <value>
        /// The bogenlaenge.
        /// </value>
        public float Bogenlaenge
        {
            get { return bogenlaenge; }
            set
            {
                bogenlaenge = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the bogenlaenge gesamt.
        /// </summary>
        /// <value>
        /// The bogenlaenge gesamt.
        /// </value>
        public float BogenlaengeGesamt
        {
            get { return bogenlaengeGesamt; }
            set
            {
                bogenlaengeGesamt = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the textur link rechts.
        /// </summary>
        /// <value>
        /// The textur link rechts.
        /// </value>
        public float TexturLinkRechts
        {
            get { return texturLinkRechts; }
            set
            {
                texturLinkRechts = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the textur bogenlaenge.
        /// </summary>
        /// <value>
        /// The textur bogenlaenge.
        /// </value>
        public float TexturBogenlaenge
        {
            get { return texturBogenlaenge; }
            set
            {
                texturBogenlaenge = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the base1.
        /// </summary>
        /// <value>
        /// The base1.
        /// </value>
        public int Base1
        {
            get { return base1; }
            set
            {
                base1 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the base2.
        /// </summary>
        /// <value>
        /// The base2.
        /// </value>
        public int Base2
        {
            get { return base2; }
            set
            {
                base2 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the base3.
        /// </summary>
        /// <value>
        /// The base3.
        /// </value>
        public int Base3
        {
            get { return base3; }
            set
            {
                base3 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the base4.
        /// </summary>
        /// <value>
        /// The base4.
        /// </value>
        public int Base4
        {
            get { return base4; }
            set
            {
                base4 = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the n x.
        /// </summary>
        /// <value>
        /// The n x.
        /// </value>
        public float NX
        {
            // NX, NY, NZ and NLen are four separate stored values. NLen is not computed from the
            // other three here.
            get { return nX; }
            set
            {
                nX = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the n y.
        /// </summary>
        /// <value>
        /// The n y.
        /// </value>
        public float NY
        {
            get { return nY; }
            set
            {
                nY = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the n z.
        /// </summary>
        /// <value>
        /// The n z.
        /// </value>
        public float NZ
        {
            get { return nZ; }
            set
            {
                nZ = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the n length.
        /// </summary>
        /// <value>
        /// The n length.
        /// </value>
        public float NLen
        {
            get { return nLen; }
            set
            {
                nLen = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the r.
        /// </summary>
        /// <value>
        /// The r.
        /// </value>
        public float R
        {
            // R, G, B and A are four consecutive floats in field order. Keep them together when
            // editing.
            get { return r; }
            set
            {
                r = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the g.
        /// </summary>
        /// <value>
        /// The g.
        /// </value>
        public float G
        {
            get { return g; }
            set
            {
                g = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the b.
        /// </summary>
        /// <value>
        /// The b.
        /// </value>
        public float B
        {
            get { return b; }
            set
            {
                b = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the a.
        /// </summary>
        /// <value>
        /// The a.
        /// </value>
        public float A
        {
            get { return a; }
            set
            {
                a = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the TX.
        /// </summary>
        /// <value>
        /// The TX.
        /// </value>
        public float Tx
        {
            get { return tx; }
            set
            {
                tx = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the Ty.
        /// </summary>
        /// <value>
        /// The Ty.
        /// </value>
        public float Ty
        {
            get { return ty; }
            set
            {
                ty = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the nX from texture.
        /// </summary>
        /// <value>
        /// The nX from texture.
        /// </value>
        public float NXFromTexture
        {
            // These three values come from the texture path. The matching NX, NY and NZ are stored
            // separately, and nothing here compares them.
            get { return nXFromTexture; }
            set
            {
                nXFromTexture = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the nY from texture.
        /// </summary>
        /// <value>
        /// The nY from texture.
        /// </value>
        public float NYFromTexture
        {
            get { return nYFromTexture; }
            set
            {
                nYFromTexture = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the NZ from texture.
        /// </summary>
        /// <value>
        /// The NZ from texture.
        /// </value>
        public float NZFromTexture
        {
            get { return nZFromTexture; }
            set
            {
                nZFromTexture = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the normal was zero.
        /// </summary>
        /// <value>
        /// The normal was zero.
        /// </value>
        public int NormalWasZero
        {
            // This is an int used as a flag, which keeps it at four bytes like its neighbours.
            get { return normalWasZero; }
            set
            {
                normalWasZero = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// The order of these fields sets the layout of the debug record. All fields are four
        /// bytes: int or float, no wider types. Insert new fields only where the reader expects
        /// them.
        /// </summary>
        private int keIndexToReturn;
		private int xPixelToReturn;
		private int yPixelToReturn;
		private int xPixelReturned;
		private int yPixelReturned;
		private int textureHeight;
		private int bogenlaenge128;
		private float bogenlaenge;
		private float bogenlaengeGesamt;
		private float texturLinkRechts;
		private float texturBogenlaenge;
		private int base1;
		private int base2;
		private int base3;
		private int base4;
		private float nX;
		private float nY;
		private float nZ;
		private float nLen;
		private float r;
		private float g;
		private float b;
		private float a;
		private float tx;
		private float ty;
		private float nXFromTexture;
		private float nYFromTexture;
		private float nZFromTexture;
		private int normalWasZero;
	}
}
