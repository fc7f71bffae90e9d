using System;

namespace Source.BibleData
{
    /// <summary>
    /// A named group of books of a translation (a testament). Books join a group through their
    /// GroupTypeName, which holds the group's TypeName.
    /// </summary>
    [Serializable()]
    public class BibleBookGroup
    {
        public const string OldTestamentGroupTypeName = "OldTestament";
        public const string NewTestamentGroupTypeName = "NewTestament";
        public const string ApocryphaGroupTypeName = "Apocrypha";

        /// <summary>
        /// The name shown for the group, in the translation's language.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The kind of group, one of the type name constants; each type appears once per
        /// translation.
        /// </summary>
        public string TypeName { get; set; }

        public BibleBookGroup(string name, string typeName)
        {
            Name = name;
            TypeName = typeName;
        }
    }
}
