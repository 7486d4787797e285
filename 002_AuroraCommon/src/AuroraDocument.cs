using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using Aurora.Interfaces;
using Aurora.Common.Commands;
using Aurora.Tools.Utility;

namespace Aurora.Common
{
    /// <summary>
    /// The open document behind a designer tab. Its data is held by a XAMLDocument; this adds the
    /// designer, the current editor, the document tree and the events the editors follow. In the
    /// long forms of the element calls the two flags are "raise the events" and "go through a
    /// command"; the short forms do both.
    /// </summary>
    public class AuroraDocument : IAuroraDocument, IDisposable
    {
        private XAMLDocument _XAMLDocument = new XAMLDocument();
        private IAuroraDesigner _DesignerPanel = null;
        private IAuroraEditor _CurrentEditor = null;
        private AuroraDocumentTree _DocumentTree = null;
        private DependencyObject _EditableRoot = null;
        private bool _bEditableRootLowered = false;

        public event DependencyObjectsEventHandler ObjectAdded;
        public event DependencyObjectsEventHandler ObjectRemoved;
        public event DependencyObjectPropertyChangedEventHandler ObjectPropertyChanged;
        public event DependencyObjectPropertyClearedEventHandler ObjectPropertyCleared;
        public event DependencyObjectOrderChangedEventHandler ObjectOrderChanged;
        public event DocumentEventHandler DocumentAltered;
        public event DocumentEventHandler DocumentFilenameChanging;
        public event DocumentEventHandler EditorSerializationBegin;
        public event DocumentEventHandler EditorSerializationEnd;

        public AuroraDocument(IAuroraDesigner designerPanel)
        {
            _DesignerPanel = designerPanel;
        }

        #region Properties

        /// <summary>
        /// Replacing the data (View Source's Apply) builds the document tree for the new root and
        /// lowers its editable root again when the old one was lowered.
        /// </summary>
        public XAMLDocument XAMLDocument
        {
            get { return _XAMLDocument; }
            set
            {
                _XAMLDocument = value;
                if (_bEditableRootLowered)
                    LowerEditableRoot();
                BuildDocumentTree();
            }
        }

        public IAuroraDesigner DesignerPanel
        {
            get { return _DesignerPanel; }
        }

        public IAuroraEditor CurrentEditor
        {
            get { return _CurrentEditor; }
            set { _CurrentEditor = value; }
        }

        /// <summary>
        /// Setting a new root builds a new document tree for it; setting the root it already holds
        /// (the flow document editor does on every edit) keeps the tree the explorer shows.
        /// </summary>
        public DependencyObject DocumentRoot
        {
            get { return _XAMLDocument.DocumentRoot; }
            set
            {
                bool bNewRoot = value != _XAMLDocument.DocumentRoot;
                _XAMLDocument.DocumentRoot = value;
                if (bNewRoot)
                    BuildDocumentTree();
            }
        }

        /// <summary>
        /// The root the editors work in: the content of a Window or Page root once it has been
        /// lowered, otherwise the document root itself.
        /// </summary>
        public DependencyObject EditableRoot
        {
            get { return _bEditableRootLowered ? _EditableRoot : DocumentRoot; }
        }

        public bool IsEditableRootLowered
        {
            get { return _bEditableRootLowered; }
        }

        public IAuroraDocumentTree DocumentTree
        {
            get { return _DocumentTree; }
        }

        public string FileName
        {
            get { return _XAMLDocument.FileName; }
            set
            {
                _XAMLDocument.FileName = value;
                if (DocumentFilenameChanging != null)
                    DocumentFilenameChanging(this);
            }
        }

        public bool IsDirty
        {
            get { return _XAMLDocument.IsDirty; }
            set
            {
                _XAMLDocument.IsDirty = value;
                if (DocumentAltered != null)
                    DocumentAltered(this);
            }
        }

        public bool IsPreserveFlagSet
        {
            get { return _XAMLDocument.IsPreserveFlagSet; }
        }

        public INameCreationService NameCreationService
        {
            get { return _XAMLDocument.NameCreationService; }
        }

        #endregion

        /// <summary>
        /// The tab and caption text: the file name without its folder, or "Untitled".
        /// </summary>
        public string GetDisplayString()
        {
            if (FileName == null || FileName.Length == 0)
                return "Untitled";
            return Path.GetFileName(FileName);
        }

        /// <summary>
        /// For a Window or Page root, its content becomes the editable root. It is taken out of the
        /// root, so that its editor can show it; SaveDocument puts it back for the save.
        /// </summary>
        public void LowerEditableRoot()
        {
            if (DocumentRoot is ContentControl)
            {
                _EditableRoot = (DocumentRoot as ContentControl).Content as DependencyObject;
                (DocumentRoot as ContentControl).Content = null;
            }
            else if (DocumentRoot is Page)
            {
                _EditableRoot = (DocumentRoot as Page).Content as DependencyObject;
                (DocumentRoot as Page).Content = null;
            }
            _bEditableRootLowered = true;
        }

        private void SetRootContent(object content)
        {
            if (DocumentRoot is ContentControl)
                (DocumentRoot as ContentControl).Content = content;
            else if (DocumentRoot is Page)
                (DocumentRoot as Page).Content = content;
        }

        public bool LoadDocument(string filename)
        {
            if (!_XAMLDocument.LoadDocument(filename))
                return false;
            _XAMLDocument.FileName = filename;
            BuildDocumentTree();
            return true;
        }

        public bool SaveDocument()
        {
            return SaveDocument(FileName);
        }

        /// <summary>
        /// The 3D editor is told before and after, so it can put its scene into the document for
        /// the save.
        /// </summary>
        public bool SaveDocument(string file)
        {
            if (EditorSerializationBegin != null)
                EditorSerializationBegin(this);
            bool bRet = false;
            WriteDocumentRoot(delegate(DependencyObject root) { bRet = _XAMLDocument.SaveDocument(file); });
            if (EditorSerializationEnd != null)
                EditorSerializationEnd(this);
            return bRet;
        }

        /// <summary>
        /// Writes the document root, for the save and for the editors' export. A lowered editable
        /// root stands in its editor's panel: it is the root's content again only while the root
        /// is written.
        /// </summary>
        public void WriteDocumentRoot(Action<DependencyObject> write)
        {
            Panel host = null;
            int index = 0;
            if (_bEditableRootLowered && _EditableRoot is FrameworkElement)
            {
                host = (_EditableRoot as FrameworkElement).Parent as Panel;
                if (host != null)
                {
                    index = host.Children.IndexOf(_EditableRoot as UIElement);
                    host.Children.RemoveAt(index);
                }
                SetRootContent(_EditableRoot);
            }
            write(DocumentRoot);
            if (_bEditableRootLowered && _EditableRoot is FrameworkElement)
            {
                SetRootContent(null);
                if (host != null)
                    host.Children.Insert(index, _EditableRoot as UIElement);
            }
        }

        public void Dispose()
        {
            if (_DocumentTree != null)
                _DocumentTree.Dispose();
            _DocumentTree = null;
            _XAMLDocument.CloseDocument();
            _CurrentEditor = null;
        }

        private void BuildDocumentTree()
        {
            if (_DocumentTree != null)
                _DocumentTree.Dispose();
            _DocumentTree = new AuroraDocumentTree(this);
            _DocumentTree.SelectItemFromTree += new DependencyObjectEventHandler(DocumentTree_SelectItemFromTree);
            _DocumentTree.CurrentRootChanged += new RootChangingEventHandler(DocumentTree_CurrentRootChanged);
        }

        /// <summary>
        /// An element clicked in the tree is selected in the editor.
        /// </summary>
        private void DocumentTree_SelectItemFromTree(object sender, DependencyObject dependencyObject)
        {
            if (_CurrentEditor != null)
                _CurrentEditor.SelectElement(dependencyObject);
        }

        /// <summary>
        /// An element double-clicked in the tree is edited; the tree marks it only when the
        /// designer could launch an editor for it.
        /// </summary>
        private void DocumentTree_CurrentRootChanged(DependencyObject newRoot, ref bool canBeLowered)
        {
            canBeLowered = _DesignerPanel.LaunchEditorForElement(newRoot);
        }

        #region Element calls

        public bool AddElement(DependencyObject parentObject, DependencyObject newObject)
        {
            return AddElement(parentObject, newObject, true, true);
        }

        public bool AddElement(DependencyObject parentObject, DependencyObject newObject, bool bUseEvents, bool bUseCommands)
        {
            if (bUseCommands && _CurrentEditor != null)
                return _CurrentEditor.CommandManager.ExecuteCommand(new AddObjectCommand(parentObject, newObject, bUseEvents, this));

            if (!_XAMLDocument.AddElement(parentObject, newObject))
                return false;
            if (bUseEvents)
            {
                if (ObjectAdded != null)
                    ObjectAdded(this, new List<DependencyObject>(new DependencyObject[] { newObject }));
                if (DocumentAltered != null)
                    DocumentAltered(this);
            }
            return true;
        }

        public bool RemoveElement(DependencyObject dependencyObject)
        {
            return RemoveElement(dependencyObject, true, true);
        }

        public bool RemoveElement(DependencyObject dependencyObject, bool bUseEvents, bool bUseCommands)
        {
            if (bUseCommands && _CurrentEditor != null)
                return _CurrentEditor.CommandManager.ExecuteCommand(new RemoveObjectCommand(dependencyObject, bUseEvents, this));

            if (!_XAMLDocument.RemoveElement(dependencyObject))
                return false;
            if (bUseEvents)
            {
                if (ObjectRemoved != null)
                    ObjectRemoved(this, new List<DependencyObject>(new DependencyObject[] { dependencyObject }));
                if (DocumentAltered != null)
                    DocumentAltered(this);
            }
            return true;
        }

        public bool SetValueOnElement(DependencyObject dependencyObject, DependencyProperty dp, object value)
        {
            return SetValueOnElement(dependencyObject, dp, value, true, true);
        }

        public bool SetValueOnElement(DependencyObject dependencyObject, DependencyProperty dp, object value, bool bUseEvents, bool bUseCommands)
        {
            if (bUseCommands && _CurrentEditor != null)
                return _CurrentEditor.CommandManager.ExecuteCommand(new SetPropertyValueCommand(dependencyObject, dp, value, bUseEvents, this));

            object oldValue = dependencyObject.GetValue(dp);
            if (!_XAMLDocument.SetValueOnElement(dependencyObject, dp, value))
                return false;
            if (bUseEvents)
            {
                if (ObjectPropertyChanged != null)
                    ObjectPropertyChanged(this, dependencyObject, dp, oldValue, value);
                if (DocumentAltered != null)
                    DocumentAltered(this);
            }
            return true;
        }

        public bool ClearValueOnElement(DependencyObject dependencyObject, DependencyProperty dp)
        {
            return ClearValueOnElement(dependencyObject, dp, true, true);
        }

        public bool ClearValueOnElement(DependencyObject dependencyObject, DependencyProperty dp, bool bUseEvents, bool bUseCommands)
        {
            if (bUseCommands && _CurrentEditor != null)
                return _CurrentEditor.CommandManager.ExecuteCommand(new ClearPropertyValueCommand(dependencyObject, dp, bUseEvents, this));

            object oldValue = dependencyObject.GetValue(dp);
            if (!_XAMLDocument.ClearValueOnElement(dependencyObject, dp))
                return false;
            if (bUseEvents)
            {
                if (ObjectPropertyCleared != null)
                    ObjectPropertyCleared(this, dependencyObject, dp, oldValue);
                if (DocumentAltered != null)
                    DocumentAltered(this);
            }
            return true;
        }

        public object GetValueOnElement(DependencyObject dependencyObject, DependencyProperty dp)
        {
            return dependencyObject.GetValue(dp);
        }

        /// <summary>
        /// Moves the object among its parent's children and returns its index from before the
        /// move; To moves it to toIndex.
        /// </summary>
        public int ChangeElementOrder(DependencyObject dependencyObject, MoveType moveType, int toIndex)
        {
            DependencyObject parent = AuroraParent.GetAuroraParent(dependencyObject);
            int oldIndex = HeirarchyHelper.FindChildIndex(parent, dependencyObject);
            int lastIndex = HeirarchyHelper.GetImmediateChildren(parent).Count - 1;
            int newIndex = toIndex;
            switch (moveType)
            {
                case MoveType.Front:
                    newIndex = lastIndex;
                    break;
                case MoveType.Forward:
                    newIndex = Math.Min(oldIndex + 1, lastIndex);
                    break;
                case MoveType.Backward:
                    newIndex = Math.Max(oldIndex - 1, 0);
                    break;
                case MoveType.Back:
                    newIndex = 0;
                    break;
            }
            if (oldIndex < 0 || newIndex == oldIndex)
                return oldIndex;

            HeirarchyHelper.RemoveChild(parent, dependencyObject);
            HeirarchyHelper.InsertChild(parent, dependencyObject, newIndex);
            _XAMLDocument.IsDirty = true;
            if (ObjectOrderChanged != null)
                ObjectOrderChanged(this, dependencyObject, moveType, oldIndex, newIndex);
            // Reinserting a PathGeometry clones its figures (HeirarchyHelper.InsertChild), whose
            // segments still name the figures they were cloned from.
            if (dependencyObject is System.Windows.Media.PathGeometry)
                foreach (System.Windows.Media.PathFigure figure in (dependencyObject as System.Windows.Media.PathGeometry).Figures)
                    foreach (System.Windows.Media.PathSegment segment in figure.Segments)
                        AuroraParent.AssignAuroraParent(segment, figure);
            if (DocumentAltered != null)
                DocumentAltered(this);
            return oldIndex;
        }

        /// <summary>
        /// A deep copy made through XAML; the copy is given parent as its Aurora parent.
        /// </summary>
        public DependencyObject CreateCloneFromDependencyObject(DependencyObject source, DependencyObject parent)
        {
            DependencyObject clone = SerializerHelper.CloneDependencyObject(source, IsPreserveFlagSet);
            if (clone != null && parent != null)
                AuroraParent.AssignAuroraParent(clone, parent);
            return clone;
        }

        #endregion
    }
}
