namespace Bible.Common.Data
{
    //Permitted changes that can be made to elements of the settings bucket
    public enum SettingsBucketActionType
    {
        /// <summary>
        /// clearAll empties the whole bucket, so a handler receiving it should not expect one
        /// particular element to be named.
        /// </summary>
        add, change, remove, clearAll
    }
}
