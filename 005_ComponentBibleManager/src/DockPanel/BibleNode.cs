/*
 * Models a node in the books tree, built either from a whole book or from a verse code with its
 * own label, each holding an icon and a child list. Selection, expansion and name changes raise
 * PropertyChanged so a bound view updates, and nodes sort by their verse codes.
 */
using System;
using System.ComponentModel;
using Source.BibleData;
using Bible.Common;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Component.BibleManager.DockPanel
{
    public class BibleNode : INotifyPropertyChanged, IComparable
    {
        bool _isSelected;
        bool _isExpanded;
        string _name;
        BitmapImage theImage;
        VerseNumber verseCode;
        ObservableCollection<BibleNode> children;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }
        [XmlIgnore]
        public string Name
        {
            get { return _name; }
            set
            {
                // Renaming is refused for any node carrying a verse code, which includes every
                // node whose constructor received a non-null code.
                if (VerseCode != null)
                {
                    throw new ArgumentException("Name of the book node can not be changed");
                }

                _name = value;
                NotifyPropertyChanged("Name");
            }
        }
        [XmlIgnore]
        public BitmapImage TheImage
        {
            get { return theImage; }
            private set { theImage = value; }
        }
        public VerseNumber VerseCode
        {
            get { return verseCode; }
            private set { verseCode = value; }
        }
        public ObservableCollection<BibleNode> Children
        {
            get { return children; }
            private set { children = value; }
        }

        /// <summary>
        /// Name and code come from the book; the name is written to the field directly, which skips
        /// the setter's check and the change notice.
        /// </summary>
        public BibleNode(BibleBook book, BitmapImage image)
        {
            TheImage = image;
            Children = new ObservableCollection<BibleNode>();
            _name = book.FullName;
            VerseCode = book.Code;
        }

        public BibleNode(VerseNumber verseCode, string name, BitmapImage image)
        {
            _name = name;
            Children = new ObservableCollection<BibleNode>();
            TheImage = image;
            this.VerseCode = verseCode;
        }

        private void NotifyPropertyChanged(string propName)
        {
            // take a copy to prevent thread issues
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propName));
            }
        }

        /// <summary>
        /// Orders nodes by verse code; passing anything other than a BibleNode throws
        /// InvalidCastException, and a null argument or this node lacking a code throws
        /// NullReferenceException.
        /// </summary>
        public int CompareTo(object b2)
        {
            return this.VerseCode.CompareTo(((BibleNode)b2).VerseCode);
        }
    }
}
