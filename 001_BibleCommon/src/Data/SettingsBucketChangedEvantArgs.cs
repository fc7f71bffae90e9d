using System;

namespace Bible.Common.Data
{
    /// <summary>
    /// Names the settings bucket entry that changed and how.
    /// </summary>
    public class SettingsBucketChangedEvantArgs : EventArgs
    {
        public string Key { get; private set; }
        public SettingsBucketActionType ActionType { get; private set; }

        public SettingsBucketChangedEvantArgs(string key, SettingsBucketActionType actionType)
        {
            Key = key;
            ActionType = actionType;
        }
    }
}
