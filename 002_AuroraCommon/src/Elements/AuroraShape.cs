using System.Windows;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Editor of a shape laid out by a bounding box (rectangle, ellipse); it is moved and sized
	/// like any control.
	/// </summary>
	public class AuroraShape : AuroraControl
	{
		public AuroraShape(DependencyObject dep) :
			base(dep)
		{
		}
	}
}
