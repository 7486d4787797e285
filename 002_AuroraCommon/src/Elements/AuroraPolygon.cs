using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Edits a polygon point by point like a polyline; its points are kept in
	/// Polygon.PointsProperty.
	/// </summary>
	public class AuroraPolygon : AuroraPolyline
	{
		public AuroraPolygon(DependencyObject dep) :
			base(dep)
		{
		}
		protected override PointCollection GetPointsProperty()
		{
			return GetValue(Polygon.PointsProperty) as PointCollection;
		}
		protected override void SetPointsProperty(PointCollection points)
		{
			SetValue(Polygon.PointsProperty, points);
		}
	}
}
