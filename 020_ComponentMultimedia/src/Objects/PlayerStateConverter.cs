using System.ComponentModel;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// The converter that the TypeConverter attribute of PlayerState names.
    /// </summary>
    public class PlayerStateConverter : TypeConverter
    {
    }
}
