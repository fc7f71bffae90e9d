using System;
using System.Reflection;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Bible.Module.Common;
using Component.BibleView.Properties;

namespace Component.BibleView.Configuration
{
    /// <summary>
    /// Serializable so the settings can be saved. DeepCopy gives a copy whose fonts are not shared
    /// with the source.
    /// </summary>
    [Serializable]
    public class DisplayConfiguration
    {
        public DisplayConfiguration()
        {
            // Every font size comes from this base. Headers use 12.03 * 1.4 = 16.842 and
            // translation names use 12.03 * 0.9 = 10.827, so changing it scales every font.
            var baseSize = 12.03;

            TextFont = new ExFont(baseSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            QuoteFont = new ExFont(baseSize, Colors.Black, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);
            ExtraInfoFont = new ExFont(baseSize, Colors.Brown, null, "Segoe UI", FontWeights.Normal, FontStyles.Italic);

            HeaderFont = new ExFont(baseSize * 1.4, Colors.Black, null, "Segoe UI", FontWeights.DemiBold, FontStyles.Normal);
            NumberingFont = new ExFont(baseSize, Colors.Black, null, "Segoe UI", FontWeights.DemiBold, FontStyles.Normal);
            TranslationFont = new ExFont(baseSize * 0.9, Colors.Gray, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);
            SelectedVerseFont = new ExFont(baseSize, Colors.Black, null, "Segoe UI", FontWeights.Heavy, FontStyles.Normal);

            MidTextTitleFont = new ExFont(baseSize, Colors.Black, null, "Segoe UI", FontWeights.Bold, FontStyles.Normal);

            JesusWordFont = new ExFont(baseSize, Colors.Red, null, "Segoe UI", FontWeights.Normal, FontStyles.Normal);

            SelectionColour = Colors.Yellow;
            
        }
        public ExFont TextFont { get; set; }
        public ExFont QuoteFont { get; set; }
        public ExFont ExtraInfoFont { get; set; }
        public ExFont HeaderFont { get; set; }
        public ExFont NumberingFont { get; set; }
        public ExFont TranslationFont{ get; set; }
        public ExFont SelectedVerseFont { get; set; }
        public ExFont MidTextTitleFont { get; set; }
        public ExFont JesusWordFont { get; set; }
        
        public Color SelectionColour { get; set; }

        #region "Cloning routine"

        /// <summary>
        /// Copies every field, public and private, by reflection. A reference shared by two fields
        /// stays shared in the copy.
        /// </summary>
        public DisplayConfiguration DeepCopy()
        {
            return (DisplayConfiguration)Process(this, new Dictionary<object, object>());
        }

        static private object Process(object obj, Dictionary<object, object> circular)
        {
            // A null source gives null. The field loop never gets here with null, because it copies
            // null fields itself.
            if (obj == null)
                return null;
            Type type = obj.GetType();

            // value types and string types we can just return the object without cloning
            if (type.IsValueType || type == typeof(string))
            {
                // Boxed value types are returned as they are, and reading them gives copies.
                // Strings are immutable, so sharing them is harmless.
                return obj;
            }
            else if (type.IsArray)
            {
                if (circular.ContainsKey(obj)) // if the array is in the circular, then return the mapped value
                    return circular[obj];

                // get the array type element i.e Integer[] - int, string[] - string
                string arrayType = type.FullName.Replace("[]", string.Empty);
                Type elementType = Type.GetType(arrayType + ", " + type.Assembly.FullName);

                // get the array from the cloning object
                Array array = obj as Array;
                Array arrCopied = Array.CreateInstance(elementType, array.Length);

                // store the array object to handle circular reference
                circular[obj] = arrCopied;

                // Get the each value from the array and clone it
                // If the array object contains primitive or 
                // string value, then just set it 
                // If not, then iterate the reference by calling this method
                for (int i = 0; i < array.Length; i++)
                {
                    object element = array.GetValue(i);
                    object objCopy = null;
                    if (element != null && circular.ContainsKey(element))
                        objCopy = circular[element];
                    else
                        objCopy = Process(element, circular);

                    arrCopied.SetValue(objCopy, i);
                }

                return Convert.ChangeType(arrCopied, obj.GetType());
            }
            else if (type.IsClass)
            {
                if (circular.ContainsKey(obj)) // if the object reference already in the circular, return it
                    return circular[obj];

                // otherwise, clone a new object
                object toRet = Activator.CreateInstance(obj.GetType());

                // The copy is registered before its fields are processed. A cycle that leads back
                // to this object then returns the copy instead of recursing forever.
                circular[obj] = toRet; // store the object in the circular queue

                // get the type fields and iterate
                FieldInfo[] fields = type.GetFields(BindingFlags.Public |
                     BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (FieldInfo field in fields)
                {
                    // get the field value 
                    object fieldValue = field.GetValue(obj);
                    // A null field is copied as null, whatever the new instance's constructor made.
                    if (fieldValue == null)
                    {
                        field.SetValue(toRet, null);
                        continue;
                    }

                    // clone the value, it will perform recursively
                    object objCopy = (circular.ContainsKey(fieldValue)
                                ? circular[fieldValue] : Process(fieldValue, circular));

                    // now, set it 
                    field.SetValue(toRet, objCopy);
                }

                return toRet;
            }
            else
                throw new ArgumentException(Resources.UnknownTypeTextError);
        }


        #endregion
    }
}
