// Stand-ins for SlimDX namespaces that the project names only in using directives.
namespace SlimDX.Direct3D9
{
    /// <summary>
    /// Has no members, unlike the SlimDX class of this name.
    /// </summary>
    public class Direct3D
    {
    }
}

namespace SlimDX.DXGI
{
    public class Device1
    {
    }
}
