using System.Collections.Generic;

namespace Bible.Common.Data
{
    /// <summary>
    /// Settings shared by every part of the program; each change is announced through
    /// SettingsBucketChanged.
    /// </summary>
    public class SettingsBucket
    {
        private static readonly SettingsBucket _dataBucket = new SettingsBucket();
        private readonly Dictionary<string, object> _items = new Dictionary<string, object>();

        public static SettingsBucket DataBucket
        {
            get { return _dataBucket; }
        }

        public event SettingsBucketChangedHandler SettingsBucketChanged;

        public object this[string key]
        {
            get { return _items[key]; }
            set
            {
                _items[key] = value;
                OnChanged(key, SettingsBucketActionType.change);
            }
        }

        public void Add(string key, object value)
        {
            _items[key] = value;
            OnChanged(key, SettingsBucketActionType.add);
        }

        public bool ContainsKey(string key)
        {
            return _items.ContainsKey(key);
        }

        private void OnChanged(string key, SettingsBucketActionType actionType)
        {
            if (SettingsBucketChanged != null)
                SettingsBucketChanged(this, new SettingsBucketChangedEvantArgs(key, actionType));
        }
    }
}
