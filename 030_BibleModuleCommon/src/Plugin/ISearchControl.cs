using Bible.Module.Common.Controls;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// A plug-in that gives the search dialog a search page.
    /// </summary>
    public interface ISearchControl
    {
        BaseSearchControl SearchControl { get; }
    }
}
