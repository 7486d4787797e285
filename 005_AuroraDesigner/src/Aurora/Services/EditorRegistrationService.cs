using System;
using System.Collections.Generic;

using Aurora.Tools.Utility;
using Aurora.Interfaces.Services;
using Aurora.Interfaces;
using Aurora.Designer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Aurora.Services
{
    //Manages all the available editors
    public class EditorRegistrationService : Aurora.Interfaces.Services.IEditorRegistrationService
    {
        /// <summary>
        /// Editor entry class, holds info about the editor
        /// </summary>
        public class EditorRegistrationEntry
        {
            //Our Designer
            public Type _EditorType;
            //Our editors toolbar
            public TabControl _EditorToolbar;
            //Our editors display name
            public String _EditorName;
            //What the editor can edit
            public List<Type> _AvailableContentTypes;
            //Whether an editor can initialize the file
            public bool _CanBeRoot;
        }

        /// <summary>
        /// With the flag false only the exact type is ignored; with it true every type deriving
        /// from it is ignored too.
        /// </summary>
        public struct IgnoredType
        {
            public IgnoredType(Type ignoredTypem, bool bIgnoreAllDerived)
            {
                _IgnoredType = ignoredTypem;
                _bIgnoreAllDerivedTypes = bIgnoreAllDerived;
            }

            public Type _IgnoredType;
            public bool _bIgnoreAllDerivedTypes;
        }

        //Designer panel
        private DesignerPanel _DesignerPanel = null;

        //Our registered editors
        private List<EditorRegistrationEntry> _EditorList = new List<EditorRegistrationEntry>();

        //Additional elements
        private List<Type> _AdditionalElements = new List<Type>();

        //Ignored Types List
        private List<IgnoredType> _TypeIgnoreList = new List<IgnoredType>();

        //C'tor
        public EditorRegistrationService(DesignerPanel designerPanel)
        {
            _DesignerPanel = designerPanel;
            // The panel is needed later for its assembly list, so construction fails at once
            // without one.
            if (_DesignerPanel == null) throw new NullReferenceException();

            //Add ignored
            _TypeIgnoreList.Add(new IgnoredType(typeof(System.Windows.Controls.Panel), false));
        }

        //Creates a new instance of an editor
        public IAuroraEditor CreateEditorForType(Type contentType, IAuroraDocument document)
        {
            // The first registered editor, in registration order, whose content types match wins.
            IAuroraEditor createdEditor = null;

            //Iterate through our types
            foreach (EditorRegistrationEntry ere in this._EditorList)
            {
                //Iterate through our available content types
                foreach (Type type in ere._AvailableContentTypes)
                {
                    //Is the content type a valid type?
                    if (Functions.IsTypeOf(contentType, type))
                    {
                        //Initialize an instance of the editor, using our
                        //Construction parameters
                        Object[] initParams = new Object[1];
                        initParams[0] = document;

                        // The editor type needs a public constructor taking the document as its
                        // only argument; otherwise CreateInstance fails instead of returning null.
                        createdEditor = ere._EditorType.Assembly.CreateInstance(
                                        ere._EditorType.FullName,
                                        false,
                                        System.Reflection.BindingFlags.InvokeMethod,
                                        null,
                                        initParams,
                                        null, null)
                                        as IAuroraEditor;

                        return createdEditor;
                    }
                }
            }

            //Nothing found - return null
            return createdEditor;
        }

        //Get the editors toolbar
        public System.Windows.Controls.TabControl GetEditorToolbar(System.Type editorType)
        {
            System.Windows.Controls.TabControl toolbar = null;
            EditorRegistrationEntry ere = this.FindEditorEntry(editorType);

            if (ere != null)
            {
                toolbar = ere._EditorToolbar;
            }

            return toolbar;
        }

        //Sets the editors toolbar
        public bool SetEditorToolbar(System.Type editorType, System.Windows.Controls.TabControl toolbar)
        {
            bool bSuccess = false;
            EditorRegistrationEntry ere = this.FindEditorEntry(editorType);

            // A toolbar can be set only once per editor; later calls return false and keep the
            // first toolbar.
            if (ere != null && ere._EditorToolbar==null)
            {
                ere._EditorToolbar = toolbar;
                bSuccess = true;
            }

            return bSuccess;
        }

        //Register an editor in the editor list
        public bool RegisterEditor(Type editorType, string displayName, List<Type> availableContentTypes, bool canBeRoot)
        {
            //Send back success status
            bool bSuccess = false;

            //Check if IAuroraEditorType
            Type inter = editorType.GetInterface("IAuroraEditor");

            // GetInterface matches by the simple name, so any interface called IAuroraEditor
            // passes this check.
            if (inter != null)
            {
                //Create new editor entry
                EditorRegistrationEntry newEditorEntry = new EditorRegistrationEntry();

                //Add initial editor entry settings
                newEditorEntry._EditorType = editorType;
                newEditorEntry._EditorToolbar = null;
                newEditorEntry._AvailableContentTypes = availableContentTypes;
                newEditorEntry._EditorName = displayName;
                newEditorEntry._CanBeRoot = canBeRoot;

                // Duplicate registrations are not rejected; the lookups then only ever find the
                // first entry.
                this._EditorList.Add(newEditorEntry);

                bSuccess = true;
            }
            else
            {
                // A non-editor type throws rather than returning false, so false is never returned
                // from here.
                throw (new ArgumentException("RegisterEditor : Provided editor type was not derived from IAuroraEditor"));
            }

            return bSuccess;
        }

        //Unregister the editor from the editor list
        public bool UnregisterEditor(Type editorType)
        {
            bool bSuccess = false;

            //Check if IAuroraEditorType
            Type inter = editorType.GetInterface("IAuroraEditor");

            if (inter != null)
            {
                //Check if in list
                EditorRegistrationEntry ere = this.FindEditorEntry(editorType);

                //If so, unregister
                if (ere != null)
                {
                    this._EditorList.Remove(ere);
                    bSuccess = true;
                }
            }
            else
            {
                // The message names RegisterEditor although this is the unregister path.
                throw (new ArgumentException("RegisterEditor : Provided editor type was not derived from IAuroraEditor"));
            }

            return bSuccess;
        }

        //Find Editor Entry with the given editor type
        public EditorRegistrationEntry FindEditorEntry(Type editorType)
        {
            EditorRegistrationEntry ere = null;

            //Find editor with the given editor type
            for (int i = 0; i < this._EditorList.Count; i++)
            {
                EditorRegistrationEntry addedEre = this._EditorList[i];

                if (addedEre._EditorType == editorType)
                {
                    ere = addedEre;
                    break;
                }
            }

            return ere;
        }

        //Find a editor that can handle the given content type
        public Type FindEditorType(Type contentType)
        {
            Type returnedType = null;

            foreach (EditorRegistrationEntry ere in this._EditorList)
            {
                //Iterate through our available content types
                foreach (Type type in ere._AvailableContentTypes)
                {
                    //Is the content type a valid type?
                    if (Functions.IsTypeOf(contentType, type))
                    {
                        // No break here, so the last matching editor in the list is returned,
                        // unlike CreateEditorForType which takes the first.
                        returnedType = ere._EditorType;
                    }
                }
            }

            return returnedType;
        }

        //Find Editor Entry with the given editor name
        public EditorRegistrationEntry FindEditorEntry(string editorName)
        {
            EditorRegistrationEntry ere = null;

            //Find editor with the given editor name
            for (int i = 0; i < this._EditorList.Count; i++)
            {
                EditorRegistrationEntry addedEre = this._EditorList[i];

                // Names are compared case-sensitively and exactly; a null name matches only an
                // entry registered with a null name.
                if (addedEre._EditorName == editorName)
                {
                    ere = addedEre;
                    break;
                }
            }

            return ere;
        }

        //Get the number of registered editors
        public int RegisteredEditorCount()
        {
            return this._EditorList.Count;
        }

        //Get an EditorRegistrationEntry by index
        public EditorRegistrationEntry this[int editorIndex]
        {
            get
            {
                return this._EditorList[editorIndex];
            }
        }

        //Clear the registered editors
        public void Clear()
        {
            this._EditorList.Clear();
        }

        private bool IsIgnoredUIType(Type type)
        {
            bool bIs = false;

            // The whole list is scanned even after a match; the result is true if any entry
            // matches.
            foreach (IgnoredType iT in _TypeIgnoreList)
            {
                if (iT._bIgnoreAllDerivedTypes)
                {
                    if (Functions.IsTypeOf(type, iT._IgnoredType))
                    {
                        bIs = true;
                    }
                }
                else
                {
                    if (iT._IgnoredType == type)
                    {
                        bIs = true;
                    }
                }
            }

            return bIs;
        }

        //Get a list of types that the editor can use
        public List<Type> GetUsableTypesForEditor(EditorRegistrationEntry ere)
        {
            //Usable types list
            List<Type> usableTypes = new List<Type>();

            //Get available types
            foreach (System.Reflection.Assembly assembly in this._DesignerPanel.AssemblyList)
            {
                Type[] types = assembly.GetExportedTypes();

                for (int i = 0; i < types.Length; i++)
                {
                    //Check to see if availble
                    Type checkType = types[i];

                    foreach (Type contentType in ere._AvailableContentTypes)
                    {
                        // Matching here is by the content type's name rather than the Type, and a
                        // type that matches several content types is added once per match.
                        if (Functions.IsTypeOf(checkType, contentType.Name) && !IsIgnoredUIType(checkType))
                        {
                            usableTypes.Add(checkType);
                        }
                    }
                }
            }

            //Additional elements
            foreach (Type type in _AdditionalElements)
            {
                foreach (Type contentType in ere._AvailableContentTypes)
                {
                    if (Functions.IsTypeOf(type, contentType.Name) && !IsIgnoredUIType(type))
                    {
                        usableTypes.Add(type);
                    }
                }
            }

            return usableTypes;
        }
    }
}
