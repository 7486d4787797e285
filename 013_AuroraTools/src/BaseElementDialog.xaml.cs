/*
 * A picker window that lists the instantiable, public element types exported by an assembly, files
 * each one under a group, and creates an instance of the type the user selects. PopulateTypeList
 * runs first and fills a sorted list of ItemType entries. PopulateGroupListBox then builds the
 * group list from that sorted list. Choosing groups refills the element list, and choosing an
 * element creates the instance that BaseElement exposes once OK closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Reflection;
using Aurora.Tools.Utility;

namespace Aurora.Tools
{
    /// <summary>
    /// One listed type: the group label it was filed under, its BaseGroup flag and the Type itself.
    /// </summary>
    internal class ItemType
    {
        public string _name;
        public BaseGroup _group;
        public Type _type;

        public ItemType(string name, BaseGroup group, Type type)
        {
            _name = name;
            _group = group;
            _type = type;
        }
        /// <summary>
        /// The element list box shows this text, so entries appear by short type name without
        /// namespace.
        /// </summary>
        public override string ToString()
        {
            return _type.Name;
        }
    }


    public partial class BaseElementDialog : System.Windows.Window
    {
        #region Variables
        /// <summary>
        /// Keyed by Type.Name, so values come back in alphabetical type-name order; two exported
        /// types with the same short name would make Add throw.
        /// </summary>
        private SortedList list = new System.Collections.SortedList();
        private FrameworkElement _baseElement = null;
        BaseGroup _baseGroups = BaseGroup.AllGroups;
        /// <summary>
        /// The assembly whose element types are listed: the framework's, unless a subclass (the
        /// 3rd party plug-in's TypeExplorer) names another before the window loads.
        /// </summary>
        protected Assembly _assembly = Assembly.GetAssembly(typeof(FrameworkElement));
        #endregion

        #region Constructors
        public BaseElementDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        public FrameworkElement BaseElement
        {
            get
            {
                return _baseElement;
            }
            set
            {
                _baseElement = value;
            }
        }
        public BaseGroup BaseGroups
        {
            get
            {
                return _baseGroups;
            }
            set
            {
                _baseGroups = value;
            }
         }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Types are gathered before groups because the group list is built from the collected
        /// types. The Canvas assigned at the end replaces any BaseElement set before loading and is
        /// the result if the user presses OK without picking an element.
        /// </summary>
        private void WindowLoaded(object sender, EventArgs e)
        {
            this.lstGroup.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstGroup_SelectionChanged);
            this.lstElement.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstElement_SelectionChanged);
            this.btnOk.Click += new RoutedEventHandler(btnOk_Click);
            this.btnCancel.Click += new RoutedEventHandler(btnCancel_Click);

            PopulateTypeList();
            PopulateGroupListBox();

            _baseElement = new System.Windows.Controls.Canvas();
        }
        /// <summary>
        /// Rebuilds the element list from scratch for every group currently selected, matching on
        /// the ItemType's group label. Within a group, entries keep the sorted list's type-name
        /// order.
        /// </summary>
        private void lstGroup_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.lstElement.Items.Clear();

            for (int j = 0; j < lstGroup.SelectedItems.Count; j++)
            {
                string selected = lstGroup.SelectedItems[j] as string;
                foreach (ItemType item in list.GetValueList())
                {
                    if (item._name == selected) this.lstElement.Items.Add(item);
                }
            }
        }
        /// <summary>
        /// The result is reset first, so a failed or empty selection leaves BaseElement null rather
        /// than holding the previous choice.
        /// </summary>
        private void lstElement_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _baseElement = null;
            if( this.lstElement.SelectedItem != null )
            {
                ItemType item = this.lstElement.SelectedItem as ItemType;
                Type type = item._type;

                try 
                { 
                    // Needs a public parameterless constructor; a type that is not a
                    // FrameworkElement yields null through the cast instead of throwing.
                    _baseElement = type.Assembly.CreateInstance(type.FullName) as FrameworkElement; 
                } 
                catch 
                { 
                    MessageBox.Show(type.Name + " is not yet fully supported by WinFX. Please select another base element.");
                }
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
           DialogResult = true;
           this.Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
           DialogResult = false;
           this.Close();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Collects each distinct group label once and sorts it alphabetically, so group order does
        /// not depend on the order types were found.
        /// </summary>
        private void PopulateGroupListBox()
        {
            ArrayList groups = new ArrayList();

            foreach (ItemType item in list.GetValueList())
            {
                if (groups.Contains(item._name)) continue;
                groups.Add(item._name);
            }
 
            groups.Sort();

            for (int j = 0; j < groups.Count; j++)
            {
                this.lstGroup.Items.Add(groups[j]);
            }
        }

        /// <summary>
        /// Reads _assembly at call time, so a subclass must set it before the window loads for its
        /// types to be listed.
        /// </summary>
        private void PopulateTypeList()
        {
            Assembly asm = _assembly;
            Type[] array = asm.GetExportedTypes();

            for (int i = 0; i < array.Length; i++)
            {
                Type type = array[i];

                // Abstract types, enums and open generic definitions cannot be created by name, so
                // they are never offered.
                if (type.IsAbstract || type.IsEnum || type.IsGenericTypeDefinition) continue;
                if (type.IsPublic == false) continue;

                // The first matching branch wins, so a type that matches several base names lands
                // in the earliest group, and Control and FrameworkElement act as catch-alls after
                // the specific ones. Types that match none of the names are left out.
                if (Functions.IsTypeOf(type, "ContentControl"))
                {
                    AddItemType(new ItemType("ContentControl", BaseGroup.ContentControls, type));
                }
                else if (Functions.IsTypeOf(type, "Panel"))
                {
                    AddItemType(new ItemType("Panels", BaseGroup.Panels, type));
                }
                else if (Functions.IsTypeOf(type, "ItemsControl"))
                {
                    AddItemType(new ItemType("Items Controls", BaseGroup.ItemsControls, type));
                }
                else if (Functions.IsTypeOf(type, "Window"))
                {
                    AddItemType(new ItemType("Windows", BaseGroup.Windows, type));
                }
                else if (Functions.IsTypeOf(type, "Decorator"))
                {
                    AddItemType(new ItemType("Decorators", BaseGroup.Decorators, type));
                }
                else if (Functions.IsTypeOf(type, "Shape"))
                {
                    AddItemType(new ItemType("Shapes", BaseGroup.Shapes, type));
                }    
                else if (Functions.IsTypeOf(type, "Control"))
                {
                    AddItemType(new ItemType("Other Controls", BaseGroup.OtherControls, type));
                }
                else if (Functions.IsTypeOf(type, "FrameworkElement"))
                {
                    AddItemType(new ItemType("Other Elements", BaseGroup.OtherElements, type));
                }
            }
        }

        private void AddItemType(ItemType item)
        {
            list.Add(item._type.Name, item);
        }
        #endregion
    }

}
