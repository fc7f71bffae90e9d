/*
 * Holds the fonts and the selection colour used by the book view, and makes deep copies of itself.
 * The constructor derives every font from one base size, scaled per role. DeepCopy walks the
 * object graph by reflection through Process, which rebuilds arrays and class instances field by
 * field. A dictionary maps each original reference to its copy, so references that are shared or
 * circular in the original stay shared in the copy. Value types and strings are returned as they
 * are.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using Bible.Module.Common;

namespace Component.BookView.Configuration
{
    /// <summary>
    /// Handlers receive the new configuration through e.
    /// </summary>
    internal delegate void DisplayConfigurationChangedEventHandler(object sender, DisplayConfigurationChangedEventArgs e);

    [Serializable]
    public class DisplayConfiguration
    {
        public ExFont StandardTextFont { get; set; }
        public ExFont QuoteFont { get; set; }
        public ExFont ChapterInfoTextFont { get; set; }
        public ExFont ChapterTitleFont { get; set; }
        public ExFont ChapterHeaderFont { get; set; }
        public ExFont ChapterFooterFont { get; set; }
        public ExFont ParagraphTitleLevel1Font { get; set; }
        public ExFont ParagraphTitleLevel2Font { get; set; }

        public ExFont SelectedTextFont { get; set; }
        public Color SelectionColour { get; set; }

        public DisplayConfiguration()
        {
            // Worked sizes: title 12.03 × 1.4 = 16.842, paragraph level 1 × 1.2 = 14.436, level 2
            // × 1.1 = 13.233, header and footer × 0.95 = 11.4285.
            Double baseFontSize = 12.03;
            Color blackColor = Colors.Black;

            StandardTextFont = new ExFont(
                baseFontSize,
                blackColor,
                null,
                "Segoe UI",
                FontWeights.Normal,
                FontStyles.Normal);

            QuoteFont = new ExFont(
                baseFontSize,
                Colors.Black,
                null,
                "Segoe UI",
                FontWeights.Normal,
                FontStyles.Italic);

            ChapterInfoTextFont = new ExFont(
                baseFontSize,
                Colors.Brown,
                null,
                "Segoe UI",
                FontWeights.Normal,
                FontStyles.Italic);

            ChapterTitleFont = new ExFont(
                baseFontSize * 1.4,
                blackColor,
                null,
                "Segoe UI",
                FontWeights.DemiBold,
                FontStyles.Normal);

            ChapterHeaderFont = new ExFont(
                baseFontSize * 0.95,
                Colors.Gray,
                null,
                "Segoe UI",
                FontWeights.Normal,
                FontStyles.Normal);

            ChapterFooterFont = new ExFont(
                baseFontSize * 0.95,
                Colors.Gray,
                null,
                "Segoe UI",
                FontWeights.Normal,
                FontStyles.Normal);

            SelectedTextFont = new ExFont(
                baseFontSize,
                Colors.Black,
                null,
                "Segoe UI",
                FontWeights.Heavy,
                FontStyles.Normal);

            ParagraphTitleLevel1Font = new ExFont(
                baseFontSize * 1.2,
                Colors.MidnightBlue,
                null,
                "Segoe UI",
                FontWeights.Bold,
                FontStyles.Normal);

            ParagraphTitleLevel2Font = new ExFont(
                baseFontSize * 1.1,
                Colors.MidnightBlue,
                null,
                "Segoe UI",
                FontWeights.Bold,
                FontStyles.Italic);

            SelectionColour = Colors.Yellow;
        }

        /// <summary>
        /// A fresh dictionary per call means two copies never share instances with each other, only
        /// with nothing.
        /// </summary>
        public DisplayConfiguration DeepCopy()
        {
            return (DisplayConfiguration)Process(this, new Dictionary<Object, Object>());
        }

        /// <summary>
        /// circular maps each original reference already visited to its copy; it is passed down
        /// every recursive call so the whole graph uses one map.
        /// </summary>
        private static Object Process(Object obj, Dictionary<Object, Object> circular)
        {
            if (obj == null)
                return null;

            Type type = obj.GetType();

            // Boxed structs such as Color are returned as they are, so a struct's own reference
            // fields are not walked; strings are immutable and shared.
            if (type.IsValueType || type == typeof(string))
            {
                return obj;
            }
            else if (type.IsArray)
            {
                if (circular.ContainsKey(obj))
                    return circular[obj];

                // The element type comes from the array's name, e.g. "System.Int32[]" becomes
                // "System.Int32", resolved in the array type's assembly.
                string typeName = type.FullName.Replace("[]", string.Empty);
                Type elementType = Type.GetType(typeName + ", " + type.Assembly.FullName);
                Array array = obj as Array;
                Array copied = Array.CreateInstance(elementType, array.Length);
                // Registered before the elements are copied, so an element that refers back to
                // this array gets the copy instead of recursing forever.
                circular[obj] = copied;
                for(int i = 0; i < array.Length; i++)
                {
                    Object element = array.GetValue(i);
                    Object value = null;

                    if (element != null && circular.ContainsKey(element))
                        value = circular[element];
                    else
                        value = Process(element, circular);
                    copied.SetValue(value, i);
                }
                return Convert.ChangeType(copied, obj.GetType());
            }
            else if (type.IsClass)
            {
                if (circular.ContainsKey(obj))
                    return circular[obj];

                // Any class reached needs a public parameterless constructor, or CreateInstance
                // throws; whatever that constructor sets is then overwritten field by field.
                object toRet = Activator.CreateInstance(obj.GetType());
                // Registered before the fields are filled, so a cycle back to this object resolves
                // to the half-built copy.
                circular[obj] = toRet;
                // Reflection on the runtime type does not return private fields declared in base
                // classes, so those keep the values the constructor gave them.
                var fieldInfos = type.GetFields(System.Reflection.BindingFlags.Instance |
                                                System.Reflection.BindingFlags.Public   |
                                                System.Reflection.BindingFlags.NonPublic);

                foreach (var fieldInfo in fieldInfos)
                {
                    var objValue = fieldInfo.GetValue(obj);

                    // Null fields stay null in the copy, whatever the new instance's constructor
                    // set.
                    if (objValue == null)
                    {
                        fieldInfo.SetValue(toRet, null);
                        continue;
                    }

                    Object value = circular.ContainsKey(objValue) ? circular[objValue] : Process(objValue, circular);
                    fieldInfo.SetValue(toRet, value);
                }
                return toRet;
            }
            else
                throw new ArgumentException(Properties.Resources.UnknownTypeTextError);
        }
    }
}
