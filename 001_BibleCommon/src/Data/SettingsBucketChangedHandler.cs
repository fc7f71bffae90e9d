/*
 * Defines the callback signature that receives a sender and settings-bucket change arguments.
 */
using System;

namespace Bible.Common.Data
{
    public delegate void SettingsBucketChangedHandler(Object sender, SettingsBucketChangedEvantArgs e);
}
