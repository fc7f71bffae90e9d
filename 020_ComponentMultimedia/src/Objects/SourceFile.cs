/*
 * Leaf tree item adding a file location and a description.
 */
using System;

namespace Component.Multimedia.Objects
{
    [Serializable]
    public class SourceFile : BaseFileItem
    {
        public string FileLocation { get; set; }
        public string Description { get; set; }
    }
}
