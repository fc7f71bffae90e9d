using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Collections.Specialized;
using System.IO;

namespace Bible.Data.Common
{
    /// <summary>
    /// Splits and joins delimited text with one quote character, and collects the numbers of lines
    /// that failed to parse.
    /// </summary>
    public class CsvOperation
    {
        private char QuoteChar = '"';
        private List<int> lineErrors = new List<int>();

        /// <summary>
        /// Extracts a Quoted string (with support for embedded quotes).
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string extractQuotedStr(string value, Char QuoteChar)
        {
            string pureStr = "";    // Extracted Quoted String (pure format, no quotes, escaped quotes.
            int quoteCount = 0;   // count of adjacent quotes.

            // Unquoted fields come back as they are; an empty field goes on to the loop, which
            // adds nothing and so returns an empty string.
            if (value != "" && value[0] != QuoteChar)
            {
                return value;
            }

            // The first and last characters are taken to be the enclosing quotes and are skipped;
            // a doubled quote inside becomes one, so a field holding a, two quotes, b gives a, one
            // quote, b.
            for (int i = 1; i < value.Length - 1; i++)
            {
                if (value[i] == QuoteChar)
                {
                    quoteCount++;
                    if (quoteCount == 2)
                    {
                        pureStr += QuoteChar;
                        quoteCount = 0;
                    }
                }
                else
                    pureStr += value[i];
            }
            return pureStr;
        }

        /// <summary>
        /// Parse and Quote a String according to Csv rules.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string QuoteStr(string value, Char QuoteChar, Char Delimiter)
        {
            string quotedStr;
            // Only values with a space, the delimiter or the quote character get wrapped, and each
            // embedded quote is doubled so that extractQuotedStr can undo it.
            if (value.Contains(" ") || value.Contains(Delimiter) || value.Contains(QuoteChar))
            {
                quotedStr = QuoteChar.ToString();

                for (int i = 0; i < value.Length; i++)
                {
                    if (value[i] == QuoteChar)
                    {
                        quotedStr += QuoteChar;
                    }
                    quotedStr += value[i];
                }
                return quotedStr + QuoteChar;
            }
            else
                return value;
        }

        /// <summary>
        /// Returns a String Collection of Text seperated by the delimiters (and qualified) 
        /// </summary>
        /// <param name="toPerse">string to analyze</param>
        /// <returns>a collection of strings analyzed out</returns>
        public StringCollection ParseQuotedStrings(string toPerse, Char QuoteChar, Char Delimiter, int line)
        {
            StringCollection quotedTextCollection = new StringCollection();
            string tempString = "";
            // While set, delimiters are kept as text because they lie inside a quoted field.
            bool hasQuote = false;  // did we find an opening ' first.

            try
            {
                for (int i = 0; i < toPerse.Length; i++)
                {
                    if (toPerse[i] != QuoteChar && toPerse[i] != Delimiter)
                    {
                        tempString += toPerse[i];
                    }
                    else if (toPerse[i] == Delimiter)
                    {
                        if (hasQuote == false)
                        {
                            string tmpStr = extractQuotedStr(tempString, QuoteChar);
                            quotedTextCollection.Add(tmpStr);
                            tempString = "";
                        }
                        else
                            tempString += toPerse[i];
                    }
                    else if (toPerse[i] == QuoteChar && (i == 0 || toPerse[i - 1] == Delimiter))
                    {
                        hasQuote = true;
                        tempString += toPerse[i];
                    }
                    else if (toPerse[i] == QuoteChar && i == (toPerse.Length - 1))
                    {
                        tempString += toPerse[i];
                    }
                    else if ((toPerse[i] == QuoteChar && toPerse[i + 1] == Delimiter))
                    {
                        hasQuote = false;
                        tempString += toPerse[i];
                    }
                    else if (toPerse[i] == QuoteChar)
                    {
                        tempString += toPerse[i];
                    }
                    else if (toPerse[i] == Delimiter)
                    {
                        tempString += toPerse[i];
                    }
                }  // end forloop;
            }
            catch
            {
                // Any exception stops the line and records its number; the partly built field is
                // still added below.
                lineErrors.Add(line);
            }

            // The last field has no trailing delimiter, so it is flushed here; an empty input
            // yields one empty string.
            quotedTextCollection.Add(extractQuotedStr(tempString, QuoteChar));
            tempString = "";

            return quotedTextCollection;
        }

        public string[] fromCSV(string csvList, char QuoteChar, char Delimiter)
        {
            StringCollection scol = new StringCollection();
            scol = ParseQuotedStrings(csvList, QuoteChar, Delimiter, 0);
            string[] arr = new string[scol.Count];
            scol.CopyTo(arr, 0);

            return arr;
        }

        /// <summary>
        /// Performs a CSV Parse on A TextReader Stream. Returning a list of String Collections (one per line)
        /// </summary>
        /// <param name="CsvStream"></param>
        /// <param name="QuoteChar">" or '</param>
        /// <param name="Delimiter">, ; \t</param>
        /// <returns></returns>
        public List<StringCollection> fromCSV(StreamReader CsvStream, Char QuoteChar, Char Delimiter)
        {
            string lineStr;
            int line = 0;
            List<StringCollection> resultList = new List<StringCollection>();
            while ((lineStr = CsvStream.ReadLine()) != null)
            {
                line++;
                resultList.Add(ParseQuotedStrings(lineStr, QuoteChar, Delimiter, line));
            }

            return resultList;
        }
        public string toCSV(string[] textlines, char QuoteChar, char Delimiter)
        {
            string csvStr = "";
            foreach (string s in textlines)
            {
                // Every value gets a delimiter after it, and the final one is removed below.
                csvStr += QuoteStr(s, QuoteChar, Delimiter) + Delimiter;
            }
            if (csvStr.Length > 0)
                csvStr = csvStr.Remove(csvStr.Length - 1);  // trim off endline delimiter.

            return csvStr;
        }

        public static string[] ParseString(string searchString)
        {
            CsvOperation csvOp = new CsvOperation();
            string[] sList = csvOp.fromCSV(searchString, '"', ' ');
            return sList;
        }
    }
}
