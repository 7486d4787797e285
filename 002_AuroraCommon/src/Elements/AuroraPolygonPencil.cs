using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

using Aurora.Interfaces;
using System.Windows.Controls;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Polygon version of the polyline pencil. It marks itself as a pencil and uses the
	/// PolygonPencil drawing mode.
	/// </summary>
	public class AuroraPolygonPencil : AuroraPolylinePencil
	{
		public AuroraPolygonPencil(DependencyObject dep) :
			base(dep)
		{
			IsPencil = true;
			this.ElementDrawingMode = DrawingMode.PolygonPencil;
		}
		protected override void OnStartDrawing(System.Windows.Point ptContentCanvas)
		{
			base.OnStartDrawing(ptContentCanvas);
		}
		/// <summary>
		/// Reads the points from Polygon.PointsProperty instead of the polyline's property. The
		/// result is null if the stored value is not a PointCollection.
		/// </summary>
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
