/*
 * Declares an empty internal class that holds no data or behaviour.
 */
namespace Assets.Scripts.SpineTest
{
    internal class Marissa
    {
    }
}
