namespace Source.BookData
{
    /// <summary>
    /// A book element that can tell where in its book it is.
    /// </summary>
    public interface IBookLocalizable
    {
        BookLocation ResourceLocation { get; }
    }
}
