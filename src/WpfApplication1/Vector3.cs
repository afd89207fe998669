/*
 * Declares an empty Vector3 class with no fields or methods.
 */
namespace WpfApplication1
{
    class Vector3
    {
    }
}
