// Stand-in for Fluent.RibbonControlSize of the Fluent Ribbon library.
namespace Fluent
{
    /// <summary>
    /// How much of a ribbon button is shown: Small the icon only, Middle the icon and the
    /// header side by side, Large the large icon above the header.
    /// </summary>
    public enum RibbonControlSize
    {
        Small,
        Middle,
        Large
    }
}
