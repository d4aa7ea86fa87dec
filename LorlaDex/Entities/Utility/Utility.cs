
/*
 * Key/value setting contract: read a value by key and write one.
 */
namespace LorlaDex.Entities.Utility
{
    public interface ISetting
    {
        string Get(string text);
        void Set(string text, string text2);
    }

}
