// Stand-in for SlimDX.Direct3D10 and Direct3D10_1: the device that shares the text texture; it draws nothing.
using System;

namespace SlimDX.Direct3D10
{
    public enum DriverType
    {
        Hardware
    }

    [Flags]
    public enum DeviceCreationFlags
    {
        None = 0,
        Debug = 2,
        BgraSupport = 32
    }

    public class Resource : ComObject
    {
    }

    public class Texture2D : Resource
    {
        public SlimDX.DXGI.Surface AsSurface()
        {
            return new SlimDX.DXGI.Surface();
        }
    }
}

namespace SlimDX.Direct3D10_1
{
    public enum FeatureLevel
    {
        Level_10_0
    }

    public class Device1 : ComObject
    {
        public SlimDX.DXGI.Adapter1 Adapter;

        public Device1(SlimDX.DXGI.Adapter1 adapter, SlimDX.Direct3D10.DriverType driverType,
            SlimDX.Direct3D10.DeviceCreationFlags flags, FeatureLevel featureLevel)
        {
            // As on a machine without the Direct3D SDK layers, a device asked for the debug layer fails.
            if ((flags & SlimDX.Direct3D10.DeviceCreationFlags.Debug) != 0)
            {
                throw new InvalidOperationException("The Direct3D debug layer is not installed.");
            }
            Adapter = adapter;
        }

        /// <summary>
        /// Ignores the handle and returns a new resource; SlimDX opens the shared one.
        /// </summary>
        public T OpenSharedResource<T>(IntPtr handle) where T : SlimDX.Direct3D10.Resource, new()
        {
            return new T();
        }
    }
}
