/*
 * Builds and owns a depth-only buffer for Direct3D 11 drawing on the device held by
 * Engine.Instance. Init creates a 32-bit float depth texture, a depth-stencil view onto it and a
 * depth-test state. Init must run before Clear or any use of View and State, which stay null until
 * then. Clear resets every pixel to the far depth, and Dispose releases the three objects.
 */
using System;
using System.Drawing;
using System.Linq;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using Device = SlimDX.Direct3D11.Device;
using Resource = SlimDX.Direct3D11.Resource;

namespace Jolt.Demo.DistortedMemories
{
    public class DepthBuffer : IDisposable
    {
        /// <summary>
        /// Returns this so creation and setup fit in one expression, such as new
        /// DepthBuffer().Init(size, desc).
        /// </summary>
        public DepthBuffer Init(Size size, SampleDescription sampleDescription)
        {
            var device = Engine.Instance.Device;
            // A count of 1 means one sample per pixel. Only counts above 1 need the multisampled
            // view dimension, which has to match the texture built from the same
            // sampleDescription.
            var isMultisampled = sampleDescription.Count > 1;
            var dsViewDimension = isMultisampled
                                      ? DepthStencilViewDimension.Texture2DMultisampled
                                      : DepthStencilViewDimension.Texture2D;

            // D32_Float holds depth alone with no stencil bits, which is why the state below turns
            // stencil off.
            Texture = new Texture2D(device,
                                    new Texture2DDescription
                                        {
                                            ArraySize = 1,
                                            BindFlags = BindFlags.DepthStencil,
                                            CpuAccessFlags = CpuAccessFlags.None,
                                            Format = Format.D32_Float,
                                            Height = size.Height,
                                            MipLevels = 1,
                                            OptionFlags = ResourceOptionFlags.None,
                                            SampleDescription = sampleDescription,
                                            Usage = ResourceUsage.Default,
                                            Width = size.Width
                                        });

            View = new DepthStencilView(device,
                                        Texture,
                                        new DepthStencilViewDescription
                                            {
                                                Dimension = dsViewDimension,
                                                FirstArraySlice = 0,
                                                Flags = DepthStencilViewFlags.None,
                                                Format = Format.D32_Float,
                                                MipSlice = 0
                                            });

            State = DepthStencilState.FromDescription(device,
                                                      new DepthStencilStateDescription
                                                          {
                                                              IsDepthEnabled = true,
                                                              IsStencilEnabled = false,
                                                              DepthWriteMask = DepthWriteMask.All,
                                                              DepthComparison = Comparison.Less
                                                          });

            return this;
        }

        public void Clear(DeviceContext context)
        {
            // Clearing to 1.0 pairs with Comparison.Less, so a fragment with any depth below 1.0
            // passes against a cleared pixel. The stencil value 0 has no effect, since only the
            // depth flag is set.
            context.ClearDepthStencilView(View, DepthStencilClearFlags.Depth, 1.0f, 0);
        }

        public Texture2D Texture { get; set; }

        public DepthStencilView View { get; set; }

        public DepthStencilState State { get; set; }

        /// <summary>
        /// Releases state, view and texture in reverse order of creation and sets each to null, so
        /// a second call, or a call before Init, does nothing.
        /// </summary>
        public void Dispose()
        {
            if (State != null)
            {
                State.Dispose();
                State = null;
            }

            if (View != null)
            {
                View.Dispose();
                View = null;
            }

            if (Texture != null)
            {
                Texture.Dispose();
                Texture = null;
            }
        }
    }
}
