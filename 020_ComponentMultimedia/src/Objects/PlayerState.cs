/*
 * Playback states; the attribute makes PlayerStateConverter their designated type converter.
 */
namespace Component.Multimedia.Objects
{
    [System.ComponentModel.TypeConverter(typeof(PlayerStateConverter))]
    public enum PlayerState
    {
        Playing,
        Paused,
        Stopped
    }
}
