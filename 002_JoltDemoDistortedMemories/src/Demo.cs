/*
 * Creates the Direct3D 11 device, swap chain, render states, models, effects and scenes, then runs
 * a per-frame loop that renders the demo in step with a music timeline. Engine.Instance and its
 * Settings must be ready and RenderForm assigned before Run is called. Each frame reads the timer,
 * turns it into a rocket row, and uses that row to pick which scenes draw into a multisampled
 * 1920x1080 offscreen target. That target is then downsampled, blurred and merged onto the screen.
 * Long-lived resources go to the caller's Disposer, and per-frame temporaries go to a frame
 * disposer that is emptied at the start of the next frame.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SlimDX;
using SlimDX.Direct3D11;
using SlimDX.DXGI;
using SlimDX.Windows;
using Jolt.Demo.DistortedMemories.Models;
using Jolt.Demo.DistortedMemories.Scenes;
using SlimDX.D3DCompiler;
using Device = SlimDX.Direct3D11.Device;
using Buffer = SlimDX.Direct3D11.Buffer;
using Resource = SlimDX.Direct3D11.Resource;
using Viewport = SlimDX.Direct3D11.Viewport;


namespace Jolt.Demo.DistortedMemories
{
    /// <summary>
    /// Owns the form and timeline for one run of the demo; Dispose tears down the shared Engine
    /// singleton, so nothing may use Engine.Instance afterwards.
    /// </summary>
    public class Demo : IDisposable
    {
        /// <summary>
        /// Must be set before Run: its Handle is used for the swap chain and window association,
        /// and the message loop runs on it.
        /// </summary>
        public Form RenderForm { get; set; }
        /// <summary>
        /// Assigned inside Run once the rocket data exists; each frame asks it for the camera view
        /// matrix.
        /// </summary>
        public TimeLine TimeLine { get; set; }

        public Demo()
        {

        }

        /// <summary>
        /// Closing the form ends the message loop started in Run, which also ends the Run call.
        /// </summary>
        public void Exit()
        {
            RenderForm.Close();
        }

        /// <summary>
        /// Clearing the singleton after disposing it means a second Dispose would fail on a null
        /// Instance.
        /// </summary>
        public void Dispose()
        {
            Engine.Instance.Dispose();
            Engine.Instance = null;
        }

        /// <summary>
        /// Blocks until the form closes. Every long-lived GPU object created here is registered
        /// with Disposer, so the caller decides when they are released.
        /// </summary>
        public void Run(Disposer Disposer)
        {
            IAudioDevice audio = null;
            // Tempo of the track, used both for rocket rows per second and for the beat counter
            // passed to scenes.
            double bpm = 138;
            // Start time in seconds; it seeds both the audio play position and the timer, so
            // changing it starts the whole demo from another point.
            double dtime = default(double);
            var s = Engine.Instance.Settings;

            var msaa = new SampleDescription(s.MultiSampleCount, s.MultiSampleQuality);
            // Scenes always render at this fixed size regardless of display mode; the final merge
            // pass stretches the result to the display viewport.
            int bufferWidth = 1920;
            int bufferHeight = 1080;
            int displayWidth = s.Mode.Width;
            int displayHeight = s.Mode.Height;

            // Eight rows per beat: 138 * 8 / 60 = 18.4 rows per second, so row 128 (the end of the
            // pre-intro) is reached after about 6.96 seconds.
            JoltRocketClient.RowsPerSecond = bpm * 8 / 60;

            s.Factory.SetWindowAssociation(RenderForm.Handle, WindowAssociationFlags.None);
            // The debug layer is requested only when the settings ask for it.
            Engine.Instance.Device = new Device(s.Adapter, s.DeviceDebugMode ? DeviceCreationFlags.Debug : DeviceCreationFlags.None, s.FeatureLevel);

            if (s.FullScreen)
            {
                Cursor.Hide();
            }

            var d = Engine.Instance.Device;

            // The back buffer itself is not multisampled; antialiasing happens on baseTarget and
            // is resolved through the post-process passes.
            var swapChainDescription = new SwapChainDescription
            {
                BufferCount = 1,
                ModeDescription = s.Mode,
                IsWindowed = !s.FullScreen,
                OutputHandle = RenderForm.Handle,
                SampleDescription = new SampleDescription(1, 0),
                SwapEffect = SwapEffect.Discard,
                Usage = Usage.RenderTargetOutput
            };

            var swap = new SwapChain(s.Factory, d, swapChainDescription);
            // The back buffer texture becomes the engine's ScreenRenderTarget, the destination of
            // the final merge pass.
            var texture = Disposer.Add(Resource.FromSwapChain<Texture2D>(swap, 0));
            var renderTargetView = new RenderTargetView(d, texture);
            Engine.Instance.SwapChain = swap;
            Engine.Instance.ScreenRenderTarget = renderTargetView;

            // Used for scene geometry: back faces are culled, with counterclockwise triangles
            // treated as front-facing.
            var modelRenderRasterizerState = Disposer.Add(RasterizerState.FromDescription(Engine.Instance.Device, new RasterizerStateDescription
            {
                IsAntialiasedLineEnabled = true,
                CullMode = CullMode.Back,
                FillMode = FillMode.Solid,
                IsFrontCounterclockwise = true,
                IsMultisampleEnabled = true
            }));

            // Culling is off here so full-screen quads draw whatever their winding.
            var postProcessRasterizerState = Disposer.Add(RasterizerState.FromDescription(Engine.Instance.Device, new RasterizerStateDescription
            {
                IsAntialiasedLineEnabled = true,
                CullMode = CullMode.None,
                FillMode = FillMode.Solid,
                IsFrontCounterclockwise = true,
                IsMultisampleEnabled = true
            }));


            // Matches baseTarget in both size and MSAA settings, which is required for the two to
            // be bound together each frame.
            var depthBuffer = Disposer.Add(new DepthBuffer().Init(new Size(bufferWidth, bufferHeight), msaa));

            // Used by the post-process passes, which must not be depth-tested against scene
            // geometry.
            var disabledDepthStencilState = Disposer.Add(DepthStencilState.FromDescription(Engine.Instance.Device,
                                                            new DepthStencilStateDescription
                                                                {
                                                                    IsDepthEnabled = false,
                                                                    IsStencilEnabled = false,
                                                                }));

            // Depth is tested with LessEqual but not written by default; the cluster and end
            // scenes switch to this state before drawing.
            var particleDepthStencilState = Disposer.Add(DepthStencilState.FromDescription(Engine.Instance.Device,
                                                                new DepthStencilStateDescription
                                                                    {
                                                                        IsDepthEnabled = true,
                                                                        IsStencilEnabled = false,
                                                                        DepthComparison = Comparison.LessEqual,
                                                                    }));

            var fluxModel = (FluxModel)Disposer.Add(new FluxModel().Init());
            Disposer.Add(new ClusterModel().Init());
            var cubeFieldModel = Disposer.Add(new CubeFieldModel().Init());

            // Groups the compiled effects; both the shader bytecode and the Effect built from it
            // are registered for disposal.
            var effects = new
            {
                Flux = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("oldflux.fx")))),
                Standard = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("standard.fx")))),
                Cubes = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("cubes.fx")))),
                Cluster = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("cluster.fx")))),
                Blitt = Disposer.Add(new Effect(Engine.Instance.Device, Disposer.Add(Resources.CompileShader("blitt.fx"))))
            };

            // A structured buffer of 32-byte elements: 20 * 32 * 500 = 320,000 bytes, which is
            // 10,000 elements. Compute passes write it and draw passes read it.
            var fluxBuffer = Disposer.Add(new Buffer
                (Engine.Instance.Device, new BufferDescription
                                            {
                                                BindFlags = BindFlags.UnorderedAccess | BindFlags.ShaderResource,
                                                CpuAccessFlags = CpuAccessFlags.None,
                                                OptionFlags = ResourceOptionFlags.StructuredBuffer,
                                                SizeInBytes = 20 * 32 * 500,
                                                StructureByteStride = 32,
                                                Usage = ResourceUsage.Default
                                            }));

            // Two views of the same buffer: compute writes through the UAV, and the flux draw pass
            // reads through the SRV.
            var fluxBufferUAV = Disposer.Add(new UnorderedAccessView(Engine.Instance.Device, fluxBuffer));
            var fluxBufferSRV = Disposer.Add(new ShaderResourceView(Engine.Instance.Device, fluxBuffer));

            {
                var texturePath = "particle.png";
                var texture1 = Disposer.Add(Resources.OpenTexture(texturePath));
                var shaderResourceView = new ShaderResourceView(Engine.Instance.Device, texture1);
                Disposer.Add(shaderResourceView);
            }          

            // baseTarget holds the full multisampled scene. The two blur targets are 1/16 size
            // without MSAA: 120 by 67, since 1080 / 16 truncates to 67. They ping-pong during the
            // blur.
            RenderTarget baseTarget = Disposer.Add(new RenderTarget(bufferWidth, bufferHeight, msaa.Count, msaa.Quality)),
                         blurTarget0 = Disposer.Add(new RenderTarget(bufferWidth/16,bufferHeight/16,1,0)),
                         blurTarget1 = Disposer.Add(new RenderTarget(bufferWidth/16,bufferHeight/16,1,0));

            //Start with the preintro
            var PreIntroScene = Disposer.Add(new PreIntroScene().Init());

            //Then intro
            var IntroScene = Disposer.Add(new IntroScene().Init());
  
            //Tunnels on steroids
            var RingTunnelScene = Disposer.Add(new RingTunnelScene().Init());

            //Tunnels on LSD
            var HexagonScene = Disposer.Add(new HexagonScene().Init());

            //Tunnels on side effects
            var BlinkScene = Disposer.Add(new BlinkTunnelScene().Init());

            //Intermediate before cluster
            var GreetingsScene = Disposer.Add(new GreetingsScene().Init());

            //cluster
            var ClusterScene = Disposer.Add(new ClusterScene().Init());

            //Background
            var BackgroundScene = Disposer.Add(new BackgroundScene().Init());
            //end
            var EndScene = Disposer.Add(new EndScene().Init());

            //To align the cams please excuse my shamelessness
            RingTunnelScene.CirclePositions[0] = HexagonScene.HexagonModel.HexPositions[2080] - new Vector3(0, 0, 5.0f);
            // Each entry is a hexagon cell position moved 5 units toward negative z. Indices 0 and
            // 1 share cell 2080, so HexPositions needs at least 2406 entries and CirclePositions
            // at least 6.
            RingTunnelScene.CirclePositions[1] = HexagonScene.HexagonModel.HexPositions[2080] - new Vector3(0, 0, 5.0f);
            RingTunnelScene.CirclePositions[2] = HexagonScene.HexagonModel.HexPositions[1765] - new Vector3(0, 0, 5.0f);
            RingTunnelScene.CirclePositions[3] = HexagonScene.HexagonModel.HexPositions[2405] - new Vector3(0, 0, 5.0f);
            RingTunnelScene.CirclePositions[4] = HexagonScene.HexagonModel.HexPositions[1755] - new Vector3(0, 0, 5.0f);
            RingTunnelScene.CirclePositions[5] = HexagonScene.HexagonModel.HexPositions[2395] - new Vector3(0, 0, 5.0f);

            // With audio on, the Bass device both plays the track and provides the clock, so the
            // visuals follow the real playback position. Otherwise a silent device and a simple
            // timer stand in.
            if (s.UseAudio)
            {
                audio = new BassAudioDevice();
                audio.Init();
                audio.Load(Resources.OpenAudioStream("Composer One & Composer Two - Distorted Memories (FINAL).mp3"));
                audio.PlayPosition = dtime;
                Engine.Instance.AudioDevice = audio;
                Engine.Instance.TimerDevice = audio;
            }
            else
            {                
                audio = new SilentAudioDevice();
                Engine.Instance.AudioDevice = new SilentAudioDevice();
                Engine.Instance.TimerDevice = new NaiveTimerDevice();
            }

            // The rocket client reads time from the same timer device that drives the frame loop,
            // so track values and scene timing stay in step.
            Engine.Instance.Rocket = new JoltRocketClient
            {
                TimerDevice = Engine.Instance.TimerDevice,
            }.Init(s.RocketDebugMode);

            // Dynamic, so track values are looked up by member name at runtime; the same object is
            // shared with the timeline, the shader constants and several scenes.
            dynamic rocket = Engine.Instance.Rocket.Data;
            TimeLine = new TimeLine { Rocket = rocket };

            //Temporary resources created while rendering a frame are added to the frame disposer,
            //which is emptied at the start of the next frame.
            var frameDisposer = new Disposer();

            Engine.Instance.TimerDevice.Time = dtime;
            ShaderConstants.Rocket = rocket;

            // Playback is started here only outside rocket debug mode.
            if (!s.RocketDebugMode)
                Engine.Instance.AudioDevice.StartPlaying();


            // Runs once per frame until the form closes. Present shows the frame finished in the
            // previous iteration before this one is built.
            MessagePump.Run(RenderForm, () =>
            {
                //Tick
                Engine.Instance.Present();
                dtime = Engine.Instance.TimerDevice.Time;
                Engine.Instance.Rocket.Update(dtime);
                // Every scene window below is chosen by comparing this integer row against
                // half-open ranges.
                int r = Engine.Instance.Rocket.RowIndex;                 //Current rocket row
                var time = (float)dtime;                    //Current shader time
                // For example, at 10 seconds: 10 * 138 / 60 = 23 beats.
                double beat = dtime * bpm / 60.0d;       //Beat ticker
                float fracTime = JoltRocketClient.ConvertTimeToRow(dtime); //Non-integer row offset
                
                //Render
                Device device = Engine.Instance.Device;
                DeviceContext context = device.ImmediateContext;
                // This runs only after the previous frame has been presented, so resources that
                // frame created are no longer needed.
                frameDisposer.DisposeAll();    //Dispose all temporary resources
                // Rasterizer, viewport, depth and targets are set again every frame because the
                // post-process passes at the end of the previous frame replaced them.
                context.Rasterizer.State = modelRenderRasterizerState;
                context.Rasterizer.SetViewports(new Viewport(0, 0, bufferWidth, bufferHeight));
                context.OutputMerger.DepthStencilState = depthBuffer.State;
                context.OutputMerger.SetTargets(depthBuffer.View, baseTarget.RenderTargetView);

                ShaderConstants.View = this.TimeLine.CreateViewMatrix(time);
                ShaderConstants.Time = time;

                // Rows 0 to 0x87F (2175) place the light at the flux model's origin (UnitW carries
                // only the translation). Rows 0xA80 to 0xC7F (2688 to 3199) circle it. Outside
                // these ranges Lights[0] keeps its last value.
                if (0x0000 <= r && r < 0x0880)
                {
                    ShaderConstants.Lights[0] = Vector4.Transform(Vector4.UnitW, fluxModel.CreateWorldMatrix(time));
                }
                else if (0x0A80 <= r && r < 0x0C80)
                {
                    // Radius 4 around the z axis, advancing 0.01 radian per row; at row 2700 the
                    // angle is 27 radians.
                    float x = 4f * (float)Math.Cos(0.01 * r);
                    float y = 4f * (float)Math.Sin(0.01 * r);
                    int z = 35; // Light should always be at z=35
                    ShaderConstants.Lights[0] = new Vector4(x,y,z, 1f);
                }

                baseTarget.Clear(context, Color.FromArgb( 255,10,3,3));
                depthBuffer.Clear(context);

                // Rows 0 to 127. Then: intro 128 to 1151; ring tunnel, hexagons and flux together
                // 1152 to 2175; blink 2124 to 2687; greetings 2576 to 3199; cubes 3200 to 3711;
                // cluster 3712 to 4223; end 4224 up to and including 4736.
                if (r < 128)
                {
                    PreIntroScene.Draw(context);
                }

                if (128 <= r && r < 1152)
                    IntroScene.Draw(context, dtime, fracTime);

                if (1152 <= r && r < 2176)
                    RingTunnelScene.Draw(context, r, rocket);

                if (1152 <= r && r < 2176)
                    HexagonScene.Draw(context, frameDisposer, dtime, fracTime, rocket);

                
                // Passes 0 and 1 advance the particle simulation with 100 thread groups each, but
                // only while the timer is playing; when paused, the last state is still drawn. The
                // UAV is unbound after each dispatch so the buffer is not still bound for writing
                // when pass 2 reads it through the SRV.
                if (1152 <= r && r < 2176)
                {
                    var model = fluxModel;
                    var effect = effects.Flux;
                    ShaderConstants.World = model.CreateWorldMatrix(dtime);
                    ShaderConstants.Save(effect);

                    if (Engine.Instance.TimerDevice.IsPlaying)
                    {
                        effect.GetTechniqueByIndex(0).GetPassByIndex(0).Apply(context);
                        context.ComputeShader.SetUnorderedAccessView(fluxBufferUAV, 0);
                        context.Dispatch(1000/10, 1, 1);
                        context.ComputeShader.SetUnorderedAccessView(null, 0);
                        effect.GetTechniqueByIndex(0).GetPassByIndex(1).Apply(context);
                        context.ComputeShader.SetUnorderedAccessView(fluxBufferUAV, 0);
                        context.Dispatch(1000/10, 1, 1);
                        context.ComputeShader.SetUnorderedAccessView(null, 0);
                    }

                    // One hundred draws with FlexOffset 0, 10, ..., 990; each draws the model's
                    // vertices as points, reading cell data from the structured buffer.
                    for (int i = 0; i < 1000; i += 10)
                    {
                        var techniquePass = effect.GetTechniqueByIndex(0).GetPassByIndex(2);
                        effect.GetVariableByName("FlexOffset").AsScalar().Set((uint)i);
                        effect.GetVariableByName("ReadCells").AsResource().SetResource(fluxBufferSRV);
                        techniquePass.Apply(context);
                        // Re-set after each Apply so the depth buffer's own state is in effect
                        // when drawing, whatever the pass applied.
                        context.OutputMerger.DepthStencilState = depthBuffer.State;
                        context.InputAssembler.PrimitiveTopology = PrimitiveTopology.PointList;
                        context.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(model.Buffer, model.VertexSize, 0));
                        context.InputAssembler.InputLayout = model.GetInputLayout(techniquePass.Description.Signature);
                        context.Draw(model.VertexCount, 0);
                    }

                    effect.GetTechniqueByIndex(0).GetPassByIndex(3).Apply(context);
                    context.OutputMerger.DepthStencilState = depthBuffer.State;
                }
                
                // Begins at row 2124, 52 rows before the tunnel block ends, so the two overlap
                // briefly.
                if (2124 <= r && r < 0x0A80)
                {                   
                    BlinkScene.Draw(context, depthBuffer, frameDisposer, rocket, dtime, r);
                }

                

                if (2576 <= r && r < 3200)
                    GreetingsScene.Draw(context, dtime, fracTime);

                if (3200 <= r && r < 3712)
                {
                    var effect = effects.Cubes;
                    var model = cubeFieldModel;
                    var techniquePass = effect.GetTechniqueByIndex(0).GetPassByIndex(0);

                    // Time is written to the cube effect directly, alongside the shared constants
                    // saved next.
                    effect.GetVariableByName("Time").AsScalar().Set((float)dtime);
                    ShaderConstants.World = model.CreateWorldMatrix(dtime);
                    ShaderConstants.Save(effect);
                    techniquePass.Apply(context);
                    context.OutputMerger.DepthStencilState = depthBuffer.State;

                    // Draws 4096 vertices with whatever input-assembler state is current, since
                    // none is bound here.
                    context.Draw(4096, 0);
                }

                // The same row range also draws the background after the final merge.
                if (0xE80 <= r && r < 0x1080)
                {
                    context.OutputMerger.DepthStencilState = particleDepthStencilState;
                    ClusterScene.Draw(context, beat);
                }

                if (0x1080 <= r && r <= 0x1280)
                {
                    context.OutputMerger.DepthStencilState = particleDepthStencilState;
                    // progress is derived from the fractional row relative to the end scene's
                    // range 0x1080 to 0x1280.
                    var progress = Scalar.AntiLerp(0x1080, 0x1280, fracTime);
                    EndScene.Draw(context, progress);
                }


                // Exit only closes the form; the rest of this frame, including post-processing,
                // still runs.
                if (0x1280 <= r) // End
                {
                    this.Exit();
                }

                // Post process magic 
                var postEffect = effects.Blitt;
                // Post-processing draws full-screen quads without culling or depth testing.
                context.Rasterizer.State = postProcessRasterizerState;
                context.OutputMerger.DepthStencilState = disabledDepthStencilState;

                // Apply blur
                {
                    // First the multisampled scene is downsampled into blurTarget0. A horizontal
                    // blur then writes into blurTarget1, and a vertical blur writes back into
                    // blurTarget0. Alternating targets means no pass reads the texture it is
                    // writing.
                    context.OutputMerger.SetTargets(blurTarget0.RenderTargetView);
                    context.Rasterizer.SetViewports(blurTarget0.Viewport);
                    postEffect.GetVariableByName("Texture0").AsResource().SetResource(baseTarget.ShaderResourceView);
                    postEffect.GetTechniqueByIndex(0).GetPassByName("Blitt").Apply(context);
                    context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    context.Draw(4, 0);
                    context.OutputMerger.SetTargets(blurTarget1.RenderTargetView);
                    context.Rasterizer.SetViewports(blurTarget1.Viewport);
                    postEffect.GetVariableByName("Texture0").AsResource().SetResource(blurTarget0.ShaderResourceView);
                    // Texel size follows the source target, e.g. 1/120 by 1/67 for the 1/16-size
                    // buffers.
                    postEffect.GetVariableByName("TexelSize").AsVector().Set(new Vector2(1f / blurTarget0.Width, 1f / blurTarget0.Height));
                    postEffect.GetTechniqueByIndex(0).GetPassByName("HBlur").Apply(context);
                    context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    context.Draw(4, 0);
                    context.OutputMerger.SetTargets(blurTarget0.RenderTargetView);
                    context.Rasterizer.SetViewports(blurTarget0.Viewport);
                    ShaderConstants.Save(postEffect);
                    postEffect.GetVariableByName("Texture0").AsResource().SetResource(blurTarget1.ShaderResourceView);
                    postEffect.GetVariableByName("TexelSize").AsVector().Set(new Vector2(1f / blurTarget1.Width, 1f / blurTarget1.Height));
                    postEffect.GetTechniqueByIndex(0).GetPassByName("VBlur").Apply(context);
                    context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                    context.Draw(4, 0);
                }

                // The Merge pass combines the sharp base image with the blurred result, drawing to
                // the screen at display size.
                context.Rasterizer.State = postProcessRasterizerState;
                context.OutputMerger.DepthStencilState = disabledDepthStencilState;
                context.OutputMerger.SetTargets(Engine.Instance.ScreenRenderTarget);
                context.Rasterizer.SetViewports(new Viewport(0, 0, displayWidth, displayHeight));

                postEffect.GetVariableByName("Texture0").AsResource().SetResource(baseTarget.ShaderResourceView);
                postEffect.GetVariableByName("Texture1").AsResource().SetResource(blurTarget0.ShaderResourceView);
                postEffect.GetTechniqueByIndex(0).GetPassByName("Merge").Apply(context);
                context.InputAssembler.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
                context.Draw(4, 0);
                // Drawn after the merge straight onto the screen target, so the background is
                // neither blurred nor depth-tested. It uses the model rasterizer state during the
                // cluster rows.
                if (0xE80 <= r && r < 0x1080)
                {
                    context.Rasterizer.State = modelRenderRasterizerState;
                    context.OutputMerger.DepthStencilState = disabledDepthStencilState;
                    BackgroundScene.Draw(context, beat);
                }
            });
        }
    }
}
