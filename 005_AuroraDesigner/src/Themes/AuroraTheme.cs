using System.Windows;

namespace Aurora.Resources.Themes
{
    /// <summary>
    /// One theme loaded by the ThemeManager: the resource dictionary read from a theme file and the
    /// name it is listed under.
    /// </summary>
    public class AuroraTheme : Aurora.Interfaces.IAuroraTheme
    {
        private ResourceDictionary _resourceDictionary = null;
        private string _name = "";

        public AuroraTheme(ResourceDictionary resourceDictionary, string name)
        {
            _resourceDictionary = resourceDictionary;
            _name = name;
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public ResourceDictionary ResourceDictionary
        {
            get { return _resourceDictionary; }
        }
    }
}
