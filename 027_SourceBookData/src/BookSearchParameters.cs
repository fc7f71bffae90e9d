/*
 * Holds the inputs for a text search: the books to search, the text to find and whether case must
 * match. Set the properties after the empty constructor or pass all three together.
 */
using System.Collections.ObjectModel;


namespace Source.BookData
{
    public class BookSearchParameters
    {
        public Collection<BookInfo> BooksToSearch { get; set; }
        public string FindWhat { get; set; }
        public bool CaseSensitiveSearch { get; set; }

        public BookSearchParameters()
        { }
        
        public BookSearchParameters(Collection<BookInfo> booksToSearch, string findWhat, bool caseSensitiveSearch): this()
        {
            this.BooksToSearch = booksToSearch;
            this.FindWhat = findWhat;
            this.CaseSensitiveSearch = caseSensitiveSearch; ;
        }
    }
}
