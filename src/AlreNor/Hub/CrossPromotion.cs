/*
 * An empty internal class in the hub namespace, with no members.
 */
namespace AlreNor.Hub
{
    internal class CrossPromotion
    {
    }
}
