/*
 * Names the four kinds of item: folder, film, music and soundtrack.
 */
namespace Component.Multimedia.Objects
{
    public enum ItemType
    {
        Folder,

        Film,

        Music,

        SoundTrack
    }
}
