// A stand-in for SlimDX written for this project: the math is real, Direct3D a plain stand-in.
// DXGI here is one adapter with one output and a few display modes; presents do nothing.
using System;
using System.Collections.ObjectModel;
using SlimDX.Direct3D11;

namespace SlimDX.DXGI
{
    public class Factory : ComObject
    {
        private readonly Adapter _adapter = new Adapter();

        /// <summary>
        /// Does nothing here, where DXGI would start or stop watching the window for keys such as
        /// Alt+Enter.
        /// </summary>
        public void SetWindowAssociation(IntPtr handle, WindowAssociationFlags flags)
        {
        }

        /// <summary>
        /// Always one adapter here, where SlimDX counts the machine's adapters.
        /// </summary>
        public int GetAdapterCount() => 1;

        public Adapter GetAdapter(int index) => index == 0 ? _adapter : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public class Adapter : ComObject
    {
        private readonly Output _output = new Output();

        internal Adapter()
        {
        }

        public AdapterDescription Description => new AdapterDescription("SlimDX stand-in adapter");

        public Output GetOutput(int index) => index == 0 ? _output : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public struct AdapterDescription
    {
        internal AdapterDescription(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public class Output : ComObject
    {
        internal Output()
        {
        }

        /// <summary>
        /// 800x600, 1024x768, 1280x720 and 1920x1080, each at 60 Hz, in the format asked for.
        /// </summary>
        public ReadOnlyCollection<ModeDescription> GetDisplayModeList(Format format, DisplayModeEnumerationFlags flags)
        {
            // The list is fixed and ignores the flags, where SlimDX asks the monitor for its
            // modes.
            var rate = new Rational(60, 1);
            return Array.AsReadOnly(new[]
            {
                new ModeDescription(800, 600, rate, format),
                new ModeDescription(1024, 768, rate, format),
                new ModeDescription(1280, 720, rate, format),
                new ModeDescription(1920, 1080, rate, format)
            });
        }
    }

    public struct ModeDescription
    {
        public ModeDescription(int width, int height, Rational refreshRate, Format format)
        {
            Width = width;
            Height = height;
            RefreshRate = refreshRate;
            Format = format;
        }

        public int Width { get; }
        public int Height { get; }
        public Rational RefreshRate { get; }
        public Format Format { get; }
    }

    public struct Rational
    {
        public Rational(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public int Numerator { get; }
        public int Denominator { get; }
    }

    public struct SampleDescription
    {
        public SampleDescription(int count, int quality)
        {
            Count = count;
            Quality = quality;
        }

        public int Count { get; }
        public int Quality { get; }
    }

    public class SwapChain : ComObject
    {
        public SwapChain(Factory factory, Device device, SwapChainDescription description)
        {
            Device = device;
            Description = description;
        }

        public SwapChainDescription Description { get; }

        internal Device Device { get; }

        /// <summary>
        /// Shows nothing here, where SlimDX puts the back buffer on screen after syncInterval
        /// vertical blanks.
        /// </summary>
        public void Present(int syncInterval, PresentFlags flags)
        {
        }
    }

    public struct SwapChainDescription
    {
        public int BufferCount { get; set; }
        public ModeDescription ModeDescription { get; set; }
        public bool IsWindowed { get; set; }
        public IntPtr OutputHandle { get; set; }
        public SampleDescription SampleDescription { get; set; }
        public SwapEffect SwapEffect { get; set; }
        public Usage Usage { get; set; }
    }

    public enum Format
    {
        Unknown = 0,
        R32G32B32A32_Float = 2,
        R32G32B32_Float = 6,
        R32G32_Float = 16,
        R8G8B8A8_UNorm = 28,
        D32_Float = 40,
        R32_Float = 41,
        B8G8R8A8_UNorm = 87
    }

    [Flags]
    public enum Usage
    {
        ShaderInput = 0x10,
        RenderTargetOutput = 0x20
    }

    public enum SwapEffect
    {
        Discard = 0,
        Sequential = 1
    }

    [Flags]
    public enum WindowAssociationFlags
    {
        None = 0,
        IgnoreAll = 0x1,
        IgnoreAltEnter = 0x2,
        IgnorePrintScreen = 0x4
    }

    [Flags]
    public enum PresentFlags
    {
        None = 0,
        Test = 0x1,
        DoNotSequence = 0x2,
        Restart = 0x4
    }

    [Flags]
    public enum DisplayModeEnumerationFlags
    {
        None = 0,
        Interlaced = 0x1,
        Scaling = 0x2
    }
}
