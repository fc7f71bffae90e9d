/*
 * Carries a document, its title, text, language, type and source, along with the kind of command
 * to extend. These values are set once through the constructor, since every setter is private. It
 * also gathers groups of extension commands that are added through AddCommands.
 */
using System.Collections.ObjectModel;

namespace Bible.Common.Actions
{
    public class ExtendCommandEventArgs
    {

        public object DocumentSource { get; private set; }
        public object Document { get; private set; }
        public string Text { get; private set; }
        public string DocumentLanguage { get; private set; }
        public string DocumentTitle { get; private set; }
        public DocumentType DocumentType { get; private set; }

    public CommandToExtendType CommandTypeToExtend { get; private set; }

  public Collection<Collection<object>> ExtensionCommands { get; private set; }
        /// <summary>
        /// Leaves every property at its default, so the document fields and ExtensionCommands stay
        /// null.
        /// </summary>
        public ExtendCommandEventArgs() { }

    public ExtendCommandEventArgs(object document, string documentTitle, string text, DocumentType documentType, string documentLanguage, object documentSource, CommandToExtendType commandTypeToExtend)
        {
           Document = document;
           DocumentTitle= documentTitle;
           DocumentType = documentType;
           CommandTypeToExtend = commandTypeToExtend;
           DocumentLanguage = documentLanguage;
           DocumentSource = documentSource;
           Text = text;
        }

        public void AddCommands(Collection<object> commandsToAdd)
        {
            // ExtensionCommands is created lazily and stays null until the first AddCommands call,
            // so readers must check for null; each call appends its collection as one group
            // without checking for duplicates.
            if (ExtensionCommands == null)
            {
                ExtensionCommands = new Collection<Collection<object>>();
            }
            ExtensionCommands.Add(commandsToAdd);
        }
    }
}
