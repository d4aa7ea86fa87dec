/*
 * Client type enumeration with a single member.
 */
namespace LorlaDex.Entities.Utility
{
    public enum EnumClientType
    {
        小区收费箱,
    }

}
