/*
 * An ellipse is edited exactly like any AuroraShape, through its bounding box.
 */
using System.Windows;

namespace Aurora.Common.Elements
{
	public class AuroraEllipse : AuroraShape
	{
		public AuroraEllipse(DependencyObject dep) :
			base(dep)
		{
		}
	}
}
