/*
 * Declares an empty class, Defines, with no members.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    class Defines
    {
    }
}
