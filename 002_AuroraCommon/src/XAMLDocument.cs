/*
 * Holds one editable XAML document: its root object tree, file name, dirty flag and a registry of
 * element names. SerializerHelper fills the root, the preserve flag and a list of skipped nodes on
 * load, and the same three are handed back to it on save. Every path that brings objects into the
 * tree (load, root assignment, AddElement) walks the new branch with PrepNewBranch, which gives
 * elements unique names and records parents for non-Visual objects. Name changes and removals keep
 * the name registry in step with the elements' Name values.
 */
using Aurora.Interfaces;
using System.Windows;
using System.Windows.Media;
using System;
using Aurora.Tools.Utility;
using System.Collections.Generic;
using System.Windows.Controls;
using Aurora.Common.Services;

namespace Aurora.Common
{
    public class XAMLDocument : IXAMLDocument
    {
        private string _fileName = "";
        /// <summary>
        /// Set by SerializerHelper on load and passed back unchanged on save; exposed read-only as
        /// IsPreserveFlagSet.
        /// </summary>
        private bool _bXmlSpace = false;
        private DependencyObject _documentRoot = null;
        private NameCreationService _NameCreationService = new NameCreationService();
        private bool _isDirty = false;
        /// <summary>
        /// Nodes SerializerHelper returned separately from the object tree on load; kept so
        /// SaveDocument can give them back to the serializer.
        /// </summary>
        List<XMLDataNode> _SkippedNodes = new List<XMLDataNode>();

        #region IXamlDocument Members

        public virtual string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        public bool IsPreserveFlagSet
        {
            get { return _bXmlSpace; }
        }

        public virtual DependencyObject DocumentRoot
        {
            get { return _documentRoot; }

            // Replacing the root prepares the whole new tree with no parent; a null root is
            // accepted because PrepNewBranch returns at once on null.
            set
            {
                _documentRoot = value;
                PrepNewBranch(_documentRoot, null);
                IsDirty = true;
            }
        }

        public INameCreationService NameCreationService
        {
            get { return _NameCreationService; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }

            set { _isDirty = value; }
        }

        /// <summary>
        /// Only the skipped nodes and registered names are cleared; the root, file name and dirty
        /// flag keep their values.
        /// </summary>
        public virtual void CloseDocument()
        {
            _SkippedNodes.Clear();
            _NameCreationService.Clear();
        }

        public virtual bool LoadDocument(string filename)
        {
            bool aRet = SerializerHelper.LoadDocument(filename, ref _documentRoot, ref _bXmlSpace,ref _SkippedNodes);
            if (!aRet)
            {
                return false;
            }

            // Runs before PrepNewBranch so the class name is already registered when elements are
            // named. An element whose Name equals it is then given a generated name by
            // SetupElementName.
            foreach( XMLDataNode data in _SkippedNodes)
            {
                // Drops any namespace prefix, so "x:Class" gives "Class"; a name without ':' gives
                // LastIndexOf -1 and Substring(0), the whole name.
                string AttName = data.node.Name.Substring(data.node.Name.LastIndexOf(':') + 1);
                if ((data.node.Name == "Class") || (AttName == "Class"))
                {
                    // Keeps only the last dotted segment, so a value "App.Views.MainWindow"
                    // registers "MainWindow".
                    String ClassName = data.node.Value.Substring(data.node.Value.LastIndexOf('.') + 1);
                    if (!_NameCreationService.Contains(ClassName))
                    {
                        _NameCreationService.Add(ClassName, null);
                    }
                }
            }
            PrepNewBranch(_documentRoot, null);

            return true;
        }

        public bool RemoveElement(DependencyObject dependencyObject)
        {
            // The parent comes from the Aurora parent record, not from the WPF tree.
            DependencyObject parent = AuroraParent.GetAuroraParent(dependencyObject);
            bool bRemove = HeirarchyHelper.RemoveChild(parent, dependencyObject);
            // On a failed removal the document is neither marked dirty nor is the name released.
            if (!bRemove)
                return bRemove;

            IsDirty = true;


            if (dependencyObject is FrameworkElement)
            {
                _NameCreationService.Remove((dependencyObject as FrameworkElement).Name);
            }

            return true;
        }

        public bool AddElement(DependencyObject parentObject, DependencyObject newObject)
        {
            // The dirty flag is set before the add, so it stays true even when AddChild fails.
            IsDirty = true;
            if (!HeirarchyHelper.AddChild(parentObject, newObject))
            {
                return false;
            }
            // Names and parent links are set up only after the object is in the tree, for the new
            // object and all its descendants.
            PrepNewBranch(newObject, parentObject);
            return true;
        }

        public bool ClearValueOnElement(DependencyObject dependencyObject, DependencyProperty dp)
        {
            IsDirty = true;
            if (dp == FrameworkElement.NameProperty)
            {
                // The registered name is released before the value is cleared, while Name still
                // holds it.
                _NameCreationService.Remove((dependencyObject as FrameworkElement).Name);
            }


            dependencyObject.ClearValue(dp);
            return true;
        }


        public bool SetValueOnElement(DependencyObject dependencyObject, DependencyProperty dp, object value)
        {
            IsDirty = true;

            try
            {
                object oldDpValue = dependencyObject.GetValue(dp);

                if (dp == FrameworkElement.NameProperty)
                {
                    if (value != null)
                    {
                        string cValue = value.ToString();
                        // Renaming to a name already registered is refused unless the registry
                        // maps that name to this same object; the method returns false with the
                        // value untouched.
                        if (_NameCreationService.Contains(cValue))
                        {
                            object objName = _NameCreationService.GetObjectFromName(cValue);
                            if (dependencyObject != objName)
                                return false;
                        }
                    }

                    // The old name is released before the new one is added, so a rename frees the
                    // previous name.
                    if ((dependencyObject as FrameworkElement).Name != null)
                        _NameCreationService.Remove((dependencyObject as FrameworkElement).Name);

                    if (value != null)
                    {
                        if (!_NameCreationService.Add(value, dependencyObject as FrameworkElement))
                            return false;
                    }
                }

                FrameworkElement fe = dependencyObject as FrameworkElement;
                if (fe != null)
                {
                    // Width and Height go through the CLR setters and require a boxed double; any
                    // other type throws InvalidCastException, which the catch below logs and turns
                    // into false.
                    if (dp == FrameworkElement.WidthProperty)
                    {
                        fe.Width = (double)value;
                    }
                    else if (dp == FrameworkElement.HeightProperty)
                    {
                        fe.Height = (double)value;
                    }
                    else
                    {
                        dependencyObject.SetValue(dp, value);
                    }
                }
                else
                {
                    dependencyObject.SetValue(dp, value);
                }
            }
            catch (Exception exp)
            {
                AuroraResultHelper.LogAuroraResult( AuroraResult.Failed, "SetValueOnElement - " + exp.Message);
                return false;
            }

            return true;
        }

        public bool SaveDocument()
        {
            return SaveDocument(FileName);
        }

        /// <summary>
        /// IsDirty is cleared only when the serializer reports success; an exception becomes false
        /// and leaves the flag set.
        /// </summary>
        public bool SaveDocument(string file)
        {
            bool bRet = false;

            try
            {
                bRet = SerializerHelper.SaveDocument(file, _documentRoot, _bXmlSpace, _SkippedNodes);
                if (bRet)
                {
                    IsDirty = false;
                }
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }


        #endregion

        /// <summary>
        /// Recursive walk over GetImmediateChildren, passing each object as the parent of its
        /// children.
        /// </summary>
        protected void PrepNewBranch(DependencyObject childObject, DependencyObject Parent)
        {
            if (childObject == null)
                return;

            if (childObject is FrameworkElement)
            {
                SetupElementName((childObject as FrameworkElement));
            }

            if (!(childObject is Visual))
            {
                // Freezable.Clone returns an unfrozen copy, so the geometry gets its own
                // modifiable figure collection.
                if (childObject is PathGeometry)
                {
                    (childObject as PathGeometry).Figures = (childObject as PathGeometry).Figures.Clone();
                }

                // Only non-Visual objects get an Aurora parent record here.
                AuroraParent.AssignAuroraParent(childObject, Parent);

            }

            List<DependencyObject> childs = HeirarchyHelper.GetImmediateChildren(childObject);

            for (int i = 0; i < childs.Count; i++)
            {
                PrepNewBranch(childs[i], childObject);
            }




        }

        /// <summary>
        /// A name already in the registry is discarded, so a second element named "button1" gets a
        /// generated name instead.
        /// </summary>
        private void SetupElementName(FrameworkElement element)
        {
            if (_NameCreationService.Contains(element.Name))
            {
                element.Name = null;
            }

            if ((element.Name == null) || (element.Name.Length == 0))
            {
                // Shapes left without a name stay unnamed; other elements get a name created from
                // their type.
                if(!(element is System.Windows.Shapes.Shape))
                    element.Name = _NameCreationService.CreateName(element.GetType()); 

            }

            // Whatever name remains, given or generated, is registered with no object attached.
            if ((element.Name != null) && (element.Name != ""))
            {
                _NameCreationService.Add(element.Name, null);
            }

        }
    }
}
