/*
 * Adds nothing to Bunny, so Bunny's constructor builds its data.
 */
namespace LittleBigTable
{
    class Model2 : Bunny
    {
    }
}
