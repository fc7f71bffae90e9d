using System.Collections.Generic;
using System.Windows.Documents;

namespace Bible.Controls
{
    /// <summary>
    /// Maps an offset in the plain text of a FlowDocument (the text of a TextRange over the whole
    /// document, as BibleRichTextBox.GetText returns it) to a TextPointer in the document. The
    /// document's text must not change while the translator is used; elements may be added
    /// around it (ApplyBibleReferenceLinks wraps matches in Hyperlinks between calls).
    /// </summary>
    public class TextPointerTranslator
    {
        private readonly FlowDocument _document;

        /// <summary>
        /// Start pointer, plain-text offset and length of every text run, in document order; built
        /// anew on each call, since an added element splits a run and shifts the positions after it.
        /// </summary>
        private List<TextPointer> _runStarts;
        private List<int> _runOffsets;
        private List<int> _runLengths;

        public TextPointerTranslator(FlowDocument document)
        {
            _document = document;
        }

        /// <summary>
        /// Returns the position before the character at plainTextOffset, or null when the offset
        /// lies outside the document's text or on text that belongs to no run (a paragraph or
        /// line break). Where one run ends exactly where the next begins, preferNextRun chooses
        /// the start of the next run over the end of the earlier one.
        /// </summary>
        public TextPointer GetTextPointer(int plainTextOffset, bool preferNextRun)
        {
            BuildRunMap();

            TextPointer found = null;
            for (int i = 0; i < _runStarts.Count; i++)
            {
                int runOffset = _runOffsets[i];
                if (plainTextOffset < runOffset)
                    break;

                if (plainTextOffset <= runOffset + _runLengths[i])
                {
                    found = _runStarts[i].GetPositionAtOffset(plainTextOffset - runOffset);
                    // An offset at the very end of this run may also be the start of the next one.
                    if (!preferNextRun || plainTextOffset < runOffset + _runLengths[i])
                        break;
                }
            }

            return found;
        }

        /// <summary>
        /// The offset of each run is measured with TextRange.Text over the stretch from the
        /// previous run, so paragraph breaks, line breaks and other elements count exactly as
        /// they do in the document's plain text.
        /// </summary>
        private void BuildRunMap()
        {
            _runStarts = new List<TextPointer>();
            _runOffsets = new List<int>();
            _runLengths = new List<int>();

            TextPointer previous = _document.ContentStart;
            int offset = 0;

            for (TextPointer position = _document.ContentStart; position != null; position = position.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    offset += new TextRange(previous, position).Text.Length;
                    previous = position;

                    _runStarts.Add(position);
                    _runOffsets.Add(offset);
                    _runLengths.Add(position.GetTextRunLength(LogicalDirection.Forward));
                }
            }
        }
    }
}
