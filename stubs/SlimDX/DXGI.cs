// Stand-in for SlimDX.DXGI: a renderer's plumbing that draws nothing and keeps what it is handed.
using System;

namespace SlimDX.DXGI
{
    public enum Format
    {
        Unknown,
        R32G32B32A32_Float,
        R32G32B32_Float,
        R32G32_Float,
        R32G8X24_Typeless,
        R8G8B8A8_UNorm,
        R32_Typeless,
        D32_Float,
        R32_Float,
        D24_UNorm_S8_UInt,
        R16_UInt,
        B8G8R8A8_UNorm
    }

    [Flags]
    public enum Usage
    {
        RenderTargetOutput = 32,
        BackBuffer = 64
    }

    public enum SwapEffect
    {
        Discard
    }

    public enum PresentFlags
    {
        None
    }

    public enum SwapChainFlags
    {
        None
    }

    public struct Rational
    {
        public int Numerator;
        public int Denominator;

        public Rational(int numerator, int denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }
    }

    public struct ModeDescription
    {
        public int Width;
        public int Height;
        public Rational RefreshRate;
        public Format Format;

        public ModeDescription(int width, int height, Rational refreshRate, Format format)
        {
            Width = width;
            Height = height;
            RefreshRate = refreshRate;
            Format = format;
        }
    }

    public struct SampleDescription
    {
        public int Count;
        public int Quality;

        public SampleDescription(int count, int quality)
        {
            Count = count;
            Quality = quality;
        }
    }

    public struct SwapChainDescription
    {
        public int BufferCount;
        public Usage Usage;
        public ModeDescription ModeDescription;
        public SampleDescription SampleDescription;
        public IntPtr OutputHandle;
        public bool IsWindowed;
        public SwapEffect SwapEffect;
    }

    public class SwapChain : ComObject
    {
        public SwapChainDescription Description;

        public SwapChain(SwapChainDescription description)
        {
            Description = description;
        }

        public void Present(int syncInterval, PresentFlags flags)
        {
        }

        /// <summary>
        /// Stores the arguments as given. DXGI keeps the current buffer count for a count of zero
        /// and the current format for Format.Unknown, and takes a zero width or height from the
        /// window's client area.
        /// </summary>
        public void ResizeBuffers(int count, int width, int height, Format format, SwapChainFlags flags)
        {
            Description.BufferCount = count;
            Description.ModeDescription = new ModeDescription(width, height, Description.ModeDescription.RefreshRate, format);
        }
    }

    public class Adapter1 : ComObject
    {
    }

    public class Factory1 : ComObject
    {
        /// <summary>
        /// Any index gives a new adapter here, whereas DXGI fails once the index passes the last
        /// adapter.
        /// </summary>
        public Adapter1 GetAdapter1(int index)
        {
            return new Adapter1();
        }
    }

    public class Surface : ComObject
    {
    }

    public class Resource : ComObject
    {
        public ComObject Shared;

        public Resource(ComObject resource)
        {
            Shared = resource;
        }

        /// <summary>
        /// Always zero here, even for a resource that was created shared.
        /// </summary>
        public IntPtr SharedHandle
        {
            get { return IntPtr.Zero; }
        }
    }

    public class KeyedMutex : ComObject
    {
        public ComObject Resource;

        public KeyedMutex(ComObject resource)
        {
            Resource = resource;
        }

        public void Acquire(long key, int milliseconds)
        {
        }

        public void Release(long key)
        {
        }
    }
}
