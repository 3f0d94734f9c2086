/*
 * Holds one ZList of strings, created empty on construction.
 */
namespace ZalriRel
{
    public class StringPool
    {
        public ZList<string> Strings;

        public StringPool()
        {
            Strings = new ZList<string>();
        }
    }
}
