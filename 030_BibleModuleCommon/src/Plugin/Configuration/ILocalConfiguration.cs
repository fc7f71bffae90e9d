namespace Bible.Module.Common.Plugin.Configuration
{
    /// <summary>
    /// A plug-in with a configuration dialog that the host opens from one of its Home groups.
    /// </summary>
    public interface ILocalConfiguration
    {
        LocalConfigurationDefinition LocalConfiguration { get; }
    }
}
