/*
 * Wraps a geometry as an editor element and, when attached, caches the geometry and its parent
 * Path shape.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using Aurora.Common;
using Aurora.Common.Abstracts;

namespace Aurora.PathEditor.GeometryElements
{
    public class GeometryElement : AbstractElement
    {
        protected Path _ParentPath;
        protected Geometry _Geometry;
        public GeometryElement(DependencyObject dep) : base(dep) 
        {
            this._bIsFrameworkElement = false; 
        }
        protected override void OnAttach(Point ptContentCanvas)
        {
            base.OnAttach(ptContentCanvas);
            // Both casts use as, so a field is set to null rather than throwing when the type does
            // not match.
            this._ParentPath = this.DocumentObject.GetAuroraParent() as System.Windows.Shapes.Path;
            this._Geometry = this.DocumentObject as Geometry;
        }
    }
}
