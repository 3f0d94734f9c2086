/*
 * Keeps one string pool per language, fills the pools from keyed entries in an XML file, and looks
 * strings up by language and key. The constructor creates all five pools before it loads, so Load
 * always finds a pool for each language. GetString without a language and GetTail both use
 * Default, which starts as English and can be changed at any time.
 */
namespace ZalriRel
{
        public enum Languages
        {
            English, Spanish, French, German, Italian
        }

        public class Locales
        {
            /// <summary>
            /// One pool per Languages member, indexed by the member's integer value: English 0,
            /// Spanish 1, French 2, German 3, Italian 4.
            /// </summary>
            private StringPool[] _pools;
            private Languages _default;
            private string _filename;        

            public Languages Default
            {
                get { return _default; }
                set { _default = value; }
            }

            public Locales(string filename)
            {
                // The size 5 must match the number of Languages members, or GetPool and GetString
                // index past the end of the array.
                _pools = new StringPool[5];
                for (int i = 0; i < 5; i++ )
                {
                    _pools[i] = new StringPool();
                }
                _default = Languages.English;
                _filename = filename;
                Load(filename);
            }

            /// <summary>
            /// Reads the file into an XMLContainer and hands it to the overload below, which adds
            /// to the current pools rather than recreating them.
            /// </summary>
            public void Load(string filename)
            {
                XMLContainer locales = new XMLContainer(filename);
                Load(locales); 
            }

            /// <summary>
            /// Each "key" node fills the pools for english, spanish, italian, french and german.
            /// </summary>
            public void Load(XMLContainer locales)
            {
                XMLContainerNode node = locales.GetChild("strings");
                XMLContainerNode keynode;
                while ((keynode = node.GetChild("key")) != null)
                {
                    // The key's name attribute is the id that all of its translations share.
                    string id = keynode.GetStringAttribute("name");
                    XMLContainerNode english_node = keynode.GetFirstChild("english");
                    XMLContainerNode spanish_node = keynode.GetFirstChild("spanish");
                    XMLContainerNode italian_node = keynode.GetFirstChild("italian");
                    XMLContainerNode french_node = keynode.GetFirstChild("french");
                    XMLContainerNode german_node = keynode.GetFirstChild("german");
                    // A language with no child under this key gets no entry, so GetString for that
                    // language returns the id itself.
                    if (english_node != null)
                        GetPool(Languages.English).Strings.Add(id, english_node.GetStringAttribute("value"));
                    if (spanish_node != null)
                        GetPool(Languages.Spanish).Strings.Add(id, spanish_node.GetStringAttribute("value"));
                    if (italian_node != null)
                        GetPool(Languages.Italian).Strings.Add(id, italian_node.GetStringAttribute("value"));
                    if (french_node != null)
                        GetPool(Languages.French).Strings.Add(id, french_node.GetStringAttribute("value"));
                    if (german_node != null)
                        GetPool(Languages.German).Strings.Add(id, german_node.GetStringAttribute("value"));
                }
            }

            private StringPool GetPool(Languages lang)
            {
                return _pools[(int)lang];
            }

            /// <summary>
            /// Falls back to the id when the pool has no entry, so a missing translation shows its
            /// key: GetString(Languages.French, "title") returns "title" if no French value was
            /// loaded.
            /// </summary>
            public string GetString(Languages lang, string id)
            {
                if (_pools[(int)lang].Strings.ContainsKey(id))
                    return _pools[(int)lang].Strings[id];
                else
                    return id;
            }

            public string GetString(string id)
            {
                return GetString(_default, id);
            }

            /// <summary>
            /// Maps Default to a suffix, such as "_ES" for Spanish; the empty string comes back
            /// only for a value outside the five members.
            /// </summary>
            public string GetTail()
            {
                switch (Default)
                {
                    case Languages.English:
                        return "_EN";
                    case Languages.French:
                        return "_FR";
                    case Languages.German:
                        return "_GER";
                    case Languages.Italian:
                        return "_IT";
                    case Languages.Spanish:
                        return "_ES";
                    default:
                        return "";
                }
            }
        }

}
