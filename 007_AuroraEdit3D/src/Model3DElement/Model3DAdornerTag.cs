/*
 * Records which adorner owns a picked handle model and which handle it is.
 */
using System.Windows.Controls;

namespace Aurora.Edit3D.Model3DElement
{
    using System.Windows.Media.Media3D;

    internal class Model3DAdornerTag
    {
        public Model3DAdorner _Owner;
        public Model3DAdorner.HandleType _HandleType;
    }
}
