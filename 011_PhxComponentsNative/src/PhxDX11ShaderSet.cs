/*
 * Groups an input layout with vertex, hull, domain, geometry and pixel shader wrappers so they
 * travel as one pipeline configuration. Dispose and the finalizer only drop the references and do
 * not release the shaders, so one shader object can sit in several sets.
 */
using Phx.Components.Native.DirectX.Direct3D11;

namespace Phx.Components.Native
{
    public class PhxDX11ShaderSet
    {
        internal PhxDX11InputLayout il;
        internal PhxDX11VertexShader vs;
        internal PhxDX11HullShader hs;
        internal PhxDX11DomainShader ds;
        internal PhxDX11GeometryShader gs;
        internal PhxDX11PixelShader ps;

        bool disposed = false;

        public PhxDX11ShaderSet(PhxDX11InputLayout il, PhxDX11VertexShader vs, PhxDX11HullShader hs, PhxDX11DomainShader ds, PhxDX11GeometryShader gs, PhxDX11PixelShader ps)
        {
            this.il = il;
            this.vs = vs;
            this.hs = hs;
            this.ds = ds;
            this.gs = gs;
            this.ps = ps;
        }

        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            this.ps = null;
            this.gs = null;
            this.ds = null;
            this.hs = null;
            this.vs = null;
            this.il = null;
        }

        ~PhxDX11ShaderSet()
        {
            Dispose();
        }

        /// <summary>
        /// The private parameterless constructor means every set is created through the
        /// six-argument constructor.
        /// </summary>
        private PhxDX11ShaderSet()
        {
        }
    }
}
