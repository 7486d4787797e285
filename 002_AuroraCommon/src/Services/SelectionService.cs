using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using Aurora.Interfaces;
using Aurora.Interfaces.Services;

namespace Aurora.Common.Services
{
    /// <summary>
    /// The element editors selected in an edit window; the first one added is the reference of
    /// the align and size commands. An element that cannot be seen on its own (see
    /// IsElementInvisible) stays registered, with its handles, after it is deselected, until
    /// ClearInvisible; other deselected elements are detached.
    /// </summary>
    public class SelectionService : ISelectionService
    {
        private List<IAuroraElement> _Selection = new List<IAuroraElement>();
        private Hashtable _InvisibleElements = new Hashtable();

        public event SelectionServiceChangedEventHandler SelectionChanged;
        public event SelectionServiceRevisedEventHandler SelectionRevised;

        public IAuroraElement this[int index]
        {
            get { return _Selection[index]; }
        }

        public int Count
        {
            get { return _Selection.Count; }
        }

        /// <summary>Invisible document objects and their element editors.</summary>
        public Hashtable InvisibleElements
        {
            get { return _InvisibleElements; }
        }

        public IEnumerator GetEnumerator()
        {
            return _Selection.GetEnumerator();
        }

        public void Add(IAuroraElement element)
        {
            _Selection.Add(element);
            if (IsElementInvisible(element.DocumentObject))
                _InvisibleElements[element.DocumentObject] = element;
            OnChanged(new List<IAuroraElement>(new IAuroraElement[] { element }), ChangeType.Select);
        }

        public void Remove(IAuroraElement element)
        {
            if (!_Selection.Remove(element))
                return;
            if (!_InvisibleElements.Contains(element.DocumentObject))
                element.Detach();
            OnChanged(new List<IAuroraElement>(new IAuroraElement[] { element }), _Selection.Count == 0 ? ChangeType.Deselect : ChangeType.Select);
        }

        public void Clear()
        {
            List<IAuroraElement> removed = new List<IAuroraElement>(_Selection);
            _Selection.Clear();
            foreach (IAuroraElement element in removed)
            {
                if (!_InvisibleElements.Contains(element.DocumentObject))
                    element.Detach();
            }
            OnChanged(removed, ChangeType.Deselect);
        }

        public bool Contains(DependencyObject dependencyObject)
        {
            foreach (IAuroraElement element in _Selection)
            {
                if (element.DocumentObject == dependencyObject)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The editor of a selected or invisible object, or null.
        /// </summary>
        public IAuroraElement FindElement(DependencyObject dependencyObject)
        {
            foreach (IAuroraElement element in _Selection)
            {
                if (element.DocumentObject == dependencyObject)
                    return element;
            }
            return _InvisibleElements[dependencyObject] as IAuroraElement;
        }

        /// <summary>
        /// An object taken out of the document leaves the selection and loses its handles.
        /// </summary>
        public void DocumentObjectRemoved(DependencyObject dependencyObject)
        {
            IAuroraElement element = FindElement(dependencyObject);
            if (element == null)
                return;
            _InvisibleElements.Remove(dependencyObject);
            if (_Selection.Remove(element))
                OnChanged(new List<IAuroraElement>(new IAuroraElement[] { element }), _Selection.Count == 0 ? ChangeType.Deselect : ChangeType.Select);
            element.Detach();
        }

        /// <summary>
        /// Lays out every other selected element against the rectangle of the first one, and
        /// returns that rectangle.
        /// </summary>
        public Rect SetLayout(LayoutItem layoutItem)
        {
            if (_Selection.Count == 0)
                return Rect.Empty;
            Rect masterRect = _Selection[0].GetRectangle();
            for (int i = 1; i < _Selection.Count; i++)
            {
                _Selection[i].SetLayout(layoutItem, masterRect);
            }
            return masterRect;
        }

        /// <summary>
        /// The selected elements were moved; listeners refresh what they show of them.
        /// </summary>
        public void Moved()
        {
            OnChanged(new List<IAuroraElement>(_Selection), ChangeType.Select);
        }

        /// <summary>
        /// Drops the invisible elements that are not selected, with their handles.
        /// </summary>
        public void ClearInvisible()
        {
            foreach (IAuroraElement element in _InvisibleElements.Values)
            {
                if (!_Selection.Contains(element))
                    element.Detach();
            }
            _InvisibleElements.Clear();
        }

        /// <summary>
        /// True for an element that draws nothing of its own: a shape with neither fill nor stroke,
        /// a panel, border or control without a background.
        /// </summary>
        public static bool IsElementInvisible(DependencyObject element)
        {
            if (element is Shape)
                return (element as Shape).Fill == null && (element as Shape).Stroke == null;
            if (element is Panel)
                return (element as Panel).Background == null;
            if (element is Border)
                return (element as Border).Background == null && (element as Border).BorderBrush == null;
            if (element is Control)
                return (element as Control).Background == null;
            return false;
        }

        private void OnChanged(List<IAuroraElement> affectedElements, ChangeType changeType)
        {
            if (SelectionRevised != null)
                SelectionRevised(affectedElements, changeType);
            if (SelectionChanged != null)
            {
                List<DependencyObject> objects = new List<DependencyObject>();
                foreach (IAuroraElement element in affectedElements)
                    objects.Add(element.DocumentObject);
                SelectionChanged(objects, changeType);
            }
        }
    }
}
