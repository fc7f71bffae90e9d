/*
 * Shows a tree of the audio files under the application's Multimedia folder and plays the selected
 * one. On first load each subfolder's catalogue is read from a culture-specific .mdia XML file, or
 * is built by scanning the folder and renaming its files. Each catalogue becomes a chain of folder
 * groups, and ReadFiles merges these chains by name into MultimediaGroups, which the tree
 * displays. The play, pause and stop buttons and the progress slider call into MP3Player. The
 * player's Open/Play/Pause/Stop events then set the buttons and PlayerStateValue, and a one-second
 * timer moves the slider. SaveConfiguration writes back only the catalogues that were built by
 * scanning.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

using Bible.Common;
using Bible.Common.XML;

using Component.Multimedia.Objects;

namespace Component.Multimedia.DockPanels
{
    public partial class MultimediaManagerPanel : UserControl
    {
        const string MULTIMEDIA_FOLDER = @"Multimedia\";
        const string DEFAULT_FILE = "Default";
        const string MULTIMEDIA_CONFIG_EXT = ".mdia";

        public object DocumentToShowCommentFor { get; set; }

        public System.Collections.ObjectModel.Collection<BaseFileItem> MultimediaGroups { get; set; }
        Collection<SourceFileLocation> LocalFiles { get; set; }
        MP3Player SoundPlayer { get; set; }
        PlayerState PlayerStateValue { get; set; }

        bool _isLoaded = false;
        /// <summary>
        /// Fires on a thread-pool thread, so _timer_Elapsed passes its work to the Dispatcher
        /// before touching controls.
        /// </summary>
        System.Timers.Timer Timer;

        /// <summary>
        /// Set while the timer moves the slider, so PlayProgress_ValueChanged can tell that change
        /// from a user drag and does not seek.
        /// </summary>
        bool _timerUpdatingProgrss = false;

        public MultimediaManagerPanel()
        {
            InitializeComponent();

            MultimediaGroups = new Collection<BaseFileItem>();
            LocalFiles = new Collection<SourceFileLocation>();

            PlayerStateValue = PlayerState.Stopped;
            PlayerStateMessage.Text = PlayerStateValue.ToString();

            SoundPlayer = new MP3Player();
            SoundPlayer.OpenFile += SoundPlayer_OpenFile;
            SoundPlayer.PlayFile += SoundPlayer_PlayFile;
            SoundPlayer.StopFile += SoundPlayer_StopFile;
            SoundPlayer.PauseFile += SoundPlayer_PauseFile;

            Timer = new System.Timers.Timer();
            Timer.Interval = 1000;
            Timer.Elapsed += _timer_Elapsed;

            MultimediaButtonPlay.IsEnabled = false;
            MultimediaButtonPause.IsEnabled = false;
            MultimediaButtonStop.IsEnabled = false;

            // Play and Pause share one spot: the player event handlers show one of them and
            // collapse the other.
            MultimediaButtonPause.Visibility = Visibility.Collapsed;

            PlayProgress.IsEnabled = false;
        }

        /// <summary>
        /// Picks the catalogue for a folder by culture, most specific first: under culture "de-CH"
        /// it tries "de-CH.mdia", then the parent's "de.mdia", then "Default.mdia". The Default
        /// path is returned even if that file does not exist, so SaveConfiguration later creates it
        /// there.
        /// </summary>
        string GetMultimediaConfigFile(string multimediaPath)
        {
            string fileName = Thread.CurrentThread.CurrentCulture.Name;

            string configFile = Path.Combine(multimediaPath, fileName + MULTIMEDIA_CONFIG_EXT);
            if (File.Exists(configFile))
            {
                return configFile;
            }
            fileName = Thread.CurrentThread.CurrentCulture.Parent.IetfLanguageTag;
            configFile = Path.Combine(multimediaPath, fileName + MULTIMEDIA_CONFIG_EXT);
            if (File.Exists(configFile))
            {
                return configFile;
            }
            fileName = DEFAULT_FILE;
            configFile = Path.Combine(multimediaPath, fileName + MULTIMEDIA_CONFIG_EXT);

            return configFile;
        }

        /// <summary>
        /// Children are merged level by level, so a folder group built by one location and the same
        /// name built by another show as one tree node.
        /// </summary>
        void ReadFiles()
        {
            string multimediaPath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), MULTIMEDIA_FOLDER);
            GetMultimediaFiles(multimediaPath);

            foreach (SourceFileLocation sfl in LocalFiles)
            {
                foreach (BaseFileItem gi in sfl.LocalMultimediaGroups)
                {
                    MergeGroups(MultimediaGroups, gi);
                }
            }
            // Display Sources

            MultimediaTreeItems.ItemsSource = MultimediaGroups;

            // Set only after the tree is bound; UserControl_Loaded and SaveConfiguration both
            // check it.
            _isLoaded = true;
        }

        /// <summary>
        /// Depth-first over the subfolders. Each subfolder's catalogue is read from its .mdia file
        /// if one exists, otherwise built from its files. The recursive call runs before the
        /// folder's own catalogue is added, so LocalFiles holds deeper folders before their
        /// parents.
        /// </summary>
        void GetMultimediaFiles(string directory)
        {
            if (!Directory.Exists(directory))
            {
                return;
            }
            IEnumerable<string> directories = Directory.EnumerateDirectories(directory);
            foreach (string subDirectory in directories)
            {
                string fileName = GetMultimediaConfigFile(subDirectory);

                SourceFileLocation configuration = new SourceFileLocation();
                configuration.Location = fileName;
                if (File.Exists(fileName))
                {
                    configuration.LocalMultimediaGroups = Serialization.XmlDeserialize<Collection<BaseFileItem>>(fileName);
                    // Marks this catalogue as read from disk, so SaveConfiguration does not write
                    // it back.
                    configuration.LoadedFromConfiguration = true;
                }
                else
                {
                    // get files
                    IEnumerable<string> files = Directory.GetFiles(subDirectory);
                    Group baseGroup = null;
                    if (files.Count() > 0)
                    {
                        // Create base group 
                        // Get Multimedia Folder
                        string multimediaPath = Path.Combine(CommonFunctions.GetApplicationRootFolder(), MULTIMEDIA_FOLDER);
                        // MULTIMEDIA_FOLDER ends in a separator, so the relative path has no
                        // leading one. For example, "<root>Multimedia\Music\Ch1" gives
                        // "Music\Ch1", and the parts "Music" and "Ch1" become a group Music
                        // holding a group Ch1.
                        string currentMultimediaPath = subDirectory.Substring(multimediaPath.Length); // remove the top that is not relative
                        string[] parts = currentMultimediaPath.Split('\\', '/');
                        baseGroup = new Group() { ItemType = ItemType.Folder, Name = parts[0] };
                        configuration.LocalMultimediaGroups.Add(baseGroup);
                        // Get subgroups
                        for (int index = 1; index < parts.Length; index++)
                        {
                            Group subgroup = new Group() { ItemType = ItemType.Folder, Name = parts[index] };
                            baseGroup.ChildGroups.Add(subgroup);
                            // After the loop baseGroup is the deepest folder group, and the files
                            // below are added to it.
                            baseGroup = subgroup;
                        }
                    }

                    int index2 = 1;
                    foreach (string file in files)
                    {
                        string ext = Path.GetExtension(file);
                        // A catalogue file is never listed or renamed as a track; this compare is
                        // case-sensitive.
                        if (ext.Equals(MULTIMEDIA_CONFIG_EXT))
                        {
                            continue;
                        }
                        string parentPath = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(file));
                        // Each file is renamed on disk to its folder name plus a six-digit counter
                        // in enumeration order. For example, the third file "intro.mp3" in folder
                        // "Ch1" becomes "Ch1000003.mp3". Name and Description keep the old file
                        // name, and FileLocation is stored relative to the application root.
                        // Counters whose name is already taken, e.g. by an earlier rename, are skipped.
                        string newPath;
                        while (File.Exists(newPath = Path.Combine(Path.GetDirectoryName(file), String.Format("{0}{1:d6}{2}", parentPath, index2, ext))))
                            index2++;
                        File.Move(file, newPath);
                        SourceFile newFile = new SourceFile()
                        {
                            Description = Path.GetFileNameWithoutExtension(file),
                            Name = Path.GetFileNameWithoutExtension(file),
                            ItemType = ItemType.Music,
                            FileLocation = newPath.Substring(CommonFunctions.GetApplicationRootFolder().Length)
                        };
                        // Each file becomes a Music item, whatever its extension.
                        baseGroup.ChildGroups.Add(newFile);

                        index2++;
                    }
                }
                // Recursive for subdirectories, whether this folder's catalogue was read or built
                GetMultimediaFiles(subDirectory);
                if (configuration.LocalMultimediaGroups != null &&
                    configuration.LocalMultimediaGroups.Count > 0)
                {
                    LocalFiles.Add(configuration);
                }
            }
        }

        /// <summary>
        /// Merges by Name at a single tree level. A name not yet present is added whole. When both
        /// items are groups, their children are merged recursively. A file whose name matches an
        /// existing group is added inside that group. When the existing item is not a Group, the
        /// incoming item is dropped. A null target collection does nothing.
        /// </summary>
        void MergeGroups(Collection<BaseFileItem> multimediaGroups, BaseFileItem mediaItem)
        {
            if (multimediaGroups != null)
            {
                BaseFileItem bfi = multimediaGroups.FirstOrDefault(i => i.Name.Equals(mediaItem.Name));
                if (bfi == null)
                {
                    multimediaGroups.Add(mediaItem);
                }
                else
                {
                    Group groupBfi = bfi as Group;
                    if (groupBfi != null)
                    {
                        Group groupMediaItem = mediaItem as Group;
                        if (groupMediaItem != null)
                        {
                            foreach (BaseFileItem child in groupMediaItem.ChildGroups)
                            {
                                MergeGroups(groupBfi.ChildGroups, child);
                            }
                        }
                        else
                        {
                            SourceFile fileMediaItem = mediaItem as SourceFile;
                            if (fileMediaItem != null)
                            {
                                groupBfi.ChildGroups.Add(fileMediaItem);
                            }
                        }
                    }
                }
            }
        }

        #region Event Handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only fill the tree after the control has loaded
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(delegate()
                {
                    // Loaded again each time the panel is shown; the folders are scanned once.
                    if (!_isLoaded) ReadFiles();
                }));
        }

        private void MultimediaTreeItems_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (MultimediaTreeItems.SelectedItem != null)
            {
                BaseFileItem folderwork = MultimediaTreeItems.SelectedItem as BaseFileItem;
                // Play is enabled only for a playable type while nothing is playing. Pause, Stop
                // and the slider follow the player state for any selection.
                switch (folderwork.ItemType)
                {
                    case ItemType.Film:
                    case ItemType.Music:
                    case ItemType.SoundTrack:
                        MultimediaButtonPlay.IsEnabled = (PlayerStateValue != PlayerState.Playing);
                        MultimediaButtonPause.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        MultimediaButtonStop.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        PlayProgress.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        break;
                    default:
                        MultimediaButtonPlay.IsEnabled = false;
                        MultimediaButtonPause.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        MultimediaButtonStop.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        PlayProgress.IsEnabled = (PlayerStateValue != PlayerState.Stopped);
                        break;
                }
            }
        }

        private void MultimediaButtonPlay_Click(object sender, RoutedEventArgs e)
        {
            if (PlayerStateValue != PlayerState.Playing)
            {
                if (MultimediaTreeItems.SelectedItem != null)
                {
                    SourceFile fItem = MultimediaTreeItems.SelectedItem as SourceFile;
                    if (fItem != null && fItem.ItemType != ItemType.Folder)
                    {
                        // The same file that is paused is sent to the player's Pause rather than
                        // opened again. Any other file is opened from its stored FileLocation, set
                        // not to loop, and played.
                        if (PlayerMessage.Text == fItem.Name &&
                            PlayerStateValue == PlayerState.Paused)
                        {
                            SoundPlayer.Pause();
                        }
                        else
                        {
                            PlayerMessage.Text = fItem.Name;
                            SoundPlayer.Open(fItem.FileLocation);
                            SoundPlayer.Looping = false;
                            SoundPlayer.Play();
                        }
                    }
                }
            }
            else
            {
                // Reached only while a file is playing.
                SoundPlayer.Play();
            }
        }

        private void MultimediaButtonPause_Click(object sender, RoutedEventArgs e)
        {
            if (SoundPlayer != null && PlayerStateValue != PlayerState.Stopped)
            {
                SoundPlayer.Pause();
            }
        }

        private void MultimediaButtonStop_Click(object sender, RoutedEventArgs e)
        {
            if (SoundPlayer != null && PlayerStateValue != PlayerState.Stopped)
            {
                SoundPlayer.Stop();
            }
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                new Action(delegate()
                {
                    _timerUpdatingProgrss = true;
                    // The player reports positions in milliseconds and the slider works in whole
                    // seconds: 95,500 ms shows as 95.
                    PlayProgress.Value = (int)(SoundPlayer.CurrentPosition/1000);
                    // When the position reaches the full length, Stop is called, which resets the
                    // slider and buttons through SoundPlayer_StopFile.
                    if (SoundPlayer.AudioLength == SoundPlayer.CurrentPosition)
                    {
                        SoundPlayer.Stop();
                    }
                    _timerUpdatingProgrss = false;
                }));
        }

        private void PlayProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (! _timerUpdatingProgrss)
            {
                // A user drag to 42 on the slider seeks to 42,000 ms.
                SoundPlayer.Seek((UInt64)(PlayProgress.Value * 1000));
            }
        }

        #region PlayerFunctions
        /// <summary>
        /// Stops the timer so the slider stays still. Play is shown again and stays enabled, so the
        /// paused file can be played again.
        /// </summary>
        void SoundPlayer_PauseFile(object sender, PauseFileEventArgs paea)
        {
            Timer.Enabled = false;
            MultimediaButtonPlay.IsEnabled = true;
            MultimediaButtonPause.IsEnabled = true;
            MultimediaButtonStop.IsEnabled = true;
            MultimediaButtonPlay.Visibility = Visibility.Visible;
            MultimediaButtonPause.Visibility = Visibility.Collapsed;
            PlayProgress.IsEnabled = true;

            PlayerStateValue = PlayerState.Paused;
            PlayerStateMessage.Text = Enum.GetName(PlayerStateValue.GetType(), PlayerStateValue);
        }

        /// <summary>
        /// Resets the slider to zero and leaves only Play enabled until something is played again.
        /// </summary>
        void SoundPlayer_StopFile(object sender, StopFileEventArgs sea)
        {
            Timer.Enabled = false;
            PlayProgress.Value = 0;
            MultimediaButtonPlay.IsEnabled = true;
            MultimediaButtonPause.IsEnabled = false;
            MultimediaButtonStop.IsEnabled = false;
            MultimediaButtonPlay.Visibility = Visibility.Visible;
            MultimediaButtonPause.Visibility = Visibility.Collapsed;
            PlayProgress.IsEnabled = false;

            PlayerStateValue = PlayerState.Stopped;
            PlayerStateMessage.Text = PlayerStateValue.ToString();
        }

        void SoundPlayer_PlayFile(object sender, PlayFileEventArgs pea)
        {
            // Sets the slider range in seconds, the same unit the timer writes, before the timer
            // is started.
            PlayProgress.Maximum = (int)(SoundPlayer.AudioLength / 1000);
            Timer.Enabled = true;
            MultimediaButtonPlay.IsEnabled = false;
            MultimediaButtonPause.IsEnabled = true;
            MultimediaButtonStop.IsEnabled = true;
            MultimediaButtonPlay.Visibility = Visibility.Collapsed;
            MultimediaButtonPause.Visibility = Visibility.Visible;
            PlayProgress.IsEnabled = true;

            PlayerStateValue = PlayerState.Playing;
            PlayerStateMessage.Text = PlayerStateValue.ToString();
        }

        /// <summary>
        /// A freshly opened file counts as Stopped: the slider range is set, but only Play is
        /// enabled.
        /// </summary>
        void SoundPlayer_OpenFile(object sender, OpenFileEventArgs oea)
        {
            PlayProgress.Maximum = (int)(SoundPlayer.AudioLength / 1000);
            PlayProgress.Value = 0;
            Timer.Enabled = false;
            MultimediaButtonPlay.IsEnabled = true;
            MultimediaButtonPause.IsEnabled = false;
            MultimediaButtonStop.IsEnabled = false;
            MultimediaButtonPlay.Visibility = Visibility.Visible;
            MultimediaButtonPause.Visibility = Visibility.Collapsed;
            PlayProgress.IsEnabled = false;

            PlayerStateValue = PlayerState.Stopped;
            PlayerStateMessage.Text = PlayerStateValue.ToString();
        }
        #endregion

        /// <summary>
        /// Stops the player first. Each built catalogue is then written to the path chosen by
        /// GetMultimediaConfigFile, so the next run reads it instead of scanning and renaming the
        /// folder again. Nothing is saved if the folders were never scanned.
        /// </summary>
        public void SaveConfiguration()
        {
            // Save Settings
            if (_isLoaded)
            {
                SoundPlayer.Stop();
                foreach (SourceFileLocation sfl in LocalFiles)
                {
                    // No need to perist user values because it is all automatic                                                
                    if (! sfl.LoadedFromConfiguration)
                    {
                        Serialization.XmlSerialize(sfl.LocalMultimediaGroups, sfl.Location);
                    }
                }
            }
        }
        #endregion

    }
}
