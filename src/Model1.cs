/*
 * A Bunny subclass with no members; Bunny's constructor builds it.
 */
namespace LittleBigTable
{
    class Model1 : Bunny
    {
    }
}
