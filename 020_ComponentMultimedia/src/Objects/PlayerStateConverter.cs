using System;
using System.ComponentModel;
using System.Globalization;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Converts a PlayerState enumeration value to its name and vice versa
    /// </summary>
    public class PlayerStateConverter : TypeConverter
    {
        /// <summary>
        /// Matches the text exactly against the names of the states.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string sText = (string)value;

            PlayerState oPlayerState = PlayerState.Stopped;

            if (sText.Equals(PlayerState.Playing.ToString()))
                oPlayerState = PlayerState.Playing;
            else if (sText.Equals(PlayerState.Paused.ToString()))
                oPlayerState = PlayerState.Paused;
            else if (sText.Equals(PlayerState.Stopped.ToString()))
                oPlayerState = PlayerState.Stopped;
            else throw new ArgumentException("Unknown type to convert from string");

            return oPlayerState;
        }

        /// <summary>
        /// Ignores destinationType and always returns the name as a string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            PlayerState playerState = (PlayerState)value;

            string sPlayerState = string.Empty;
            switch (playerState)
            {
                case PlayerState.Playing: sPlayerState = PlayerState.Playing.ToString(); break;
                case PlayerState.Paused: sPlayerState = PlayerState.Paused.ToString(); break;
                case PlayerState.Stopped: sPlayerState = PlayerState.Stopped.ToString(); break;
                default: throw new ArgumentException("Unknown type to convert to string");
            }

            return sPlayerState;
        }
    }
}
