using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Aurora.Edit3D
{
    /// <summary>
    /// Pairs each editor marker model (the controller) with the scene object it stands for (the
    /// target), such as a light. The markers live in the editor's own model group: Add puts a
    /// marker into it, Remove and Clear take markers out again.
    /// </summary>
    public class UIObjectMap
    {
        public enum UIOMapType
        {
            AMBIENT_LIGHT,
            DIRECTIONAL_LIGHT,
            POINT_LIGHT,
            SPOT_LIGHT
        }

        private class UIObjectMapEntry
        {
            public GeometryModel3D _Controller;
            public Model3D _Target;
            public UIOMapType _Type;
        }

        private Model3DGroup _ControllerGroup;
        private List<UIObjectMapEntry> _Entries = new List<UIObjectMapEntry>();

        public UIObjectMap(Model3DGroup controllerGroup)
        {
            _ControllerGroup = controllerGroup;
        }

        public void Add(GeometryModel3D controller, Model3D target, UIOMapType type)
        {
            UIObjectMapEntry entry = new UIObjectMapEntry();
            entry._Controller = controller;
            entry._Target = target;
            entry._Type = type;
            _Entries.Add(entry);
            _ControllerGroup.Children.Add(controller);
        }

        /// <summary>
        /// Removes the marker of target; nothing happens when target has none.
        /// </summary>
        public void Remove(Model3D target)
        {
            int index = FindControllerIndex(target);
            if (index == -1)
                return;

            _ControllerGroup.Children.Remove(_Entries[index]._Controller);
            _Entries.RemoveAt(index);
        }

        public void Clear()
        {
            foreach (UIObjectMapEntry entry in _Entries)
            {
                _ControllerGroup.Children.Remove(entry._Controller);
            }
            _Entries.Clear();
        }

        /// <summary>
        /// The index of target's entry, or -1.
        /// </summary>
        public int FindControllerIndex(Model3D target)
        {
            for (int i = 0; i < _Entries.Count; i++)
            {
                if (_Entries[i]._Target == target)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The marker standing for target, or null.
        /// </summary>
        public Model3D FindController(Model3D target)
        {
            int index = FindControllerIndex(target);
            return index == -1 ? null : _Entries[index]._Controller;
        }

        /// <summary>
        /// The object controller stands for, or null when it is no marker (or null).
        /// </summary>
        public Model3D FindTarget(GeometryModel3D controller)
        {
            foreach (UIObjectMapEntry entry in _Entries)
            {
                if (entry._Controller == controller && controller != null)
                    return entry._Target;
            }
            return null;
        }

        /// <summary>
        /// How many lights have a marker (every entry is a light), that is how many the scene has.
        /// </summary>
        public int LightMapCount()
        {
            return _Entries.Count;
        }
    }
}
