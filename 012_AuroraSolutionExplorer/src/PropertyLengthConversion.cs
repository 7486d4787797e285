/*
 * Keeps one shared list of name and type pairs that marks which editor properties are shown with a
 * length unit. The list is filled at construction and can be extended with AddProperty.
 * IsLengthUnitRequired answers true only when both the name and the type match a stored pair.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Aurora.SolutionExplorer
{
    /// <summary>
    /// This struct defines properties that need units in the Editor.
    /// </summary>
    internal struct LengthConversion
    {
        public string _PropertyName;
        public Type _PropertyType;
        public LengthConversion(string name, Type type)
        {
            this._PropertyName = name;
            this._PropertyType = type;
        }
    }

    /// <summary>
    /// Determines whether a property requires a Length Unit in EditGridItem.
    /// </summary>
    public class PropertyLengthConversion
    {
        private List<LengthConversion> LengthConversionList = new List<LengthConversion>();
        /// <summary>
        /// Built by the static initializer, so the default pairs are already listed when
        /// GetSingleton is first called.
        /// </summary>
        private static PropertyLengthConversion _singleton = new PropertyLengthConversion();
        public static PropertyLengthConversion GetSingleton()
        {
            return _singleton;
        }
        private PropertyLengthConversion()
        {
            this.InitializeList();
        }
        private void InitializeList()
        {
            // Fields such as TopProperty are stored with the DependencyProperty type, so they
            // match a FieldInfo whose FieldType is DependencyProperty.
            LengthConversionList.Add(new LengthConversion("TopProperty", typeof(DependencyProperty)));
            LengthConversionList.Add(new LengthConversion("LeftProperty", typeof(DependencyProperty)));
            LengthConversionList.Add(new LengthConversion("BottomProperty", typeof(DependencyProperty)));
            LengthConversionList.Add(new LengthConversion("RightProperty", typeof(DependencyProperty)));
            // These match properties typed double; ("Width", double) matches a Width property of
            // type double, but not an int one.
            LengthConversionList.Add(new LengthConversion("Height", typeof(double)));
            LengthConversionList.Add(new LengthConversion("Width", typeof(double)));
            LengthConversionList.Add(new LengthConversion("MinHeight", typeof(double)));
            LengthConversionList.Add(new LengthConversion("MinWidth", typeof(double)));
            LengthConversionList.Add(new LengthConversion("MaxHeight", typeof(double)));
            LengthConversionList.Add(new LengthConversion("MaxWidth", typeof(double)));
            LengthConversionList.Add(new LengthConversion("GridSpacing", typeof(double)));
        }

        /// <summary>
        /// Duplicates are not checked, but a lookup stops at the first match, so an extra copy only
        /// adds scan length.
        /// </summary>
        public void AddProperty(string name, Type type)
        {
            LengthConversion conv = new LengthConversion(name, type);
            LengthConversionList.Add(conv);
        }

        public bool IsLengthUnitRequired(string propertyName, Type propertyType)
        {
            // Linear scan with case-sensitive string equality; "width" does not match "Width".
            foreach (LengthConversion lenConv in LengthConversionList)
                if (lenConv._PropertyName == propertyName && lenConv._PropertyType == propertyType) return true;
            return false;
        }
    }
}
