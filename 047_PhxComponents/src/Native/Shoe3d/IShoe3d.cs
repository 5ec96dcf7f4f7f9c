/*
 * Declares the contract of a 3D shoe view, tagged with a fixed Guid: it loads a model, takes
 * texture data from a native pointer with size and format, hands back a rendered bitmap as width,
 * height and bytes, and loads or saves files.
 */
using System.Runtime.InteropServices;

namespace Phx.Components.Native.Shoe3d
{
    /// <summary>
    /// 3D shoe view.
    /// </summary>
    [Guid("9D331464-120F-4F88-9169-A9C77E237DE2")]
    public interface IShoe3d
    {
        bool LoadModel(string name);

        bool GetBitmap(out int width, out int height, out byte[] bytes);

        void DestroyWindow();

        void SetTextureAreaOfInterest(float xmin, float ymin, float xmax, float ymax);

        void SetTexture(nint buffer, uint width, uint height, uint format);

        bool IsValid();

        bool GetBitmapSize(out int width, out int height);

        void LoadSaveFile(string name);

        void SaveToFile(string name);

        void ShowUi();

        bool WantsTextureData();

        bool HasData();

        bool UiIsRunning();

        void SetUdpCallbackPort(int port);
    }
}
