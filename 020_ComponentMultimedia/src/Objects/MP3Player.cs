using System;
using System.IO;
using System.Windows.Media;

using Bible.Common;

namespace Component.Multimedia.Objects
{
    /// <summary>
    /// Plays a sound file through WPF's MediaPlayer. Positions and lengths are in milliseconds.
    /// The player belongs to the thread that created it (the panel's UI thread): its members are
    /// called there, and MediaPlayer raises its own events there, so OpenFile, PlayFile, PauseFile
    /// and StopFile all reach the handlers on the UI thread.
    /// </summary>
    public class MP3Player
    {
        private MediaPlayer _player;

        /// <summary>True once the opened file's length is known (MediaOpened).</summary>
        private bool _isOpen;

        /// <summary>Play was called before the file had been opened; it plays once it is.</summary>
        private bool _playRequested;

        private bool _isPlaying;
        private bool _isPaused;

        public event EventHandler<OpenFileEventArgs> OpenFile;
        public event EventHandler<PlayFileEventArgs> PlayFile;
        public event EventHandler<PauseFileEventArgs> PauseFile;
        public event EventHandler<StopFileEventArgs> StopFile;

        /// <summary>
        /// When set, the file starts again from the beginning at its end instead of stopping.
        /// </summary>
        public bool Looping { get; set; }

        /// <summary>
        /// Length of the opened file in milliseconds; 0 until OpenFile has been raised.
        /// </summary>
        public UInt64 AudioLength { get; private set; }

        /// <summary>
        /// Position in the opened file in milliseconds.
        /// </summary>
        public UInt64 CurrentPosition
        {
            get { return (UInt64)_player.Position.TotalMilliseconds; }
        }

        public MP3Player()
        {
            _player = new MediaPlayer();
            _player.MediaOpened += Player_MediaOpened;
            _player.MediaEnded += Player_MediaEnded;
        }

        /// <summary>
        /// Opens the file; a relative location is taken from the application root folder. The file
        /// opens in the background: OpenFile is raised when its length is known.
        /// </summary>
        public void Open(string location)
        {
            _isOpen = false;
            _playRequested = false;
            _isPlaying = false;
            _isPaused = false;
            AudioLength = 0;

            string file = Path.Combine(CommonFunctions.GetApplicationRootFolder(), location);
            _player.Open(new Uri(file, UriKind.Absolute));
        }

        /// <summary>
        /// Plays the opened file from its position; called before the file has opened, it plays as
        /// soon as it has (after OpenFile).
        /// </summary>
        public void Play()
        {
            if (!_isOpen)
            {
                _playRequested = true;
                return;
            }

            _player.Play();
            _isPlaying = true;
            _isPaused = false;

            if (PlayFile != null)
                PlayFile(this, new PlayFileEventArgs());
        }

        /// <summary>
        /// Pauses a playing file; called again on the paused file, it resumes playing.
        /// </summary>
        public void Pause()
        {
            if (_isPaused)
            {
                Play();
            }
            else if (_isPlaying)
            {
                _player.Pause();
                _isPlaying = false;
                _isPaused = true;

                if (PauseFile != null)
                    PauseFile(this, new PauseFileEventArgs());
            }
        }

        /// <summary>
        /// Stops playing and goes back to the beginning of the file.
        /// </summary>
        public void Stop()
        {
            _playRequested = false;
            if (_isOpen)
            {
                _player.Stop();
            }
            _isPlaying = false;
            _isPaused = false;

            if (StopFile != null)
                StopFile(this, new StopFileEventArgs());
        }

        /// <summary>
        /// Moves to the position, in milliseconds, in the opened file.
        /// </summary>
        public void Seek(UInt64 milliseconds)
        {
            if (_isOpen)
            {
                _player.Position = TimeSpan.FromMilliseconds(milliseconds);
            }
        }

        private void Player_MediaOpened(object sender, EventArgs e)
        {
            AudioLength = _player.NaturalDuration.HasTimeSpan ? (UInt64)_player.NaturalDuration.TimeSpan.TotalMilliseconds : 0;
            _isOpen = true;

            if (OpenFile != null)
                OpenFile(this, new OpenFileEventArgs());

            if (_playRequested)
            {
                _playRequested = false;
                Play();
            }
        }

        private void Player_MediaEnded(object sender, EventArgs e)
        {
            if (Looping)
            {
                _player.Position = TimeSpan.Zero;
                _player.Play();
            }
            else
            {
                Stop();
            }
        }
    }
}
