using System.Windows;
using System.Windows.Controls;

using Aurora.Common.Adorners;
using Aurora.Interfaces;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Rectangle element that adds no behaviour of its own; its drawing start only calls
	/// AuroraShape's.
	/// </summary>
	public class AuroraRectangle : AuroraShape
	{
		public AuroraRectangle(DependencyObject dep) :
			base(dep)
		{
		}
		protected override void OnStartDrawing(System.Windows.Point ptContentCanvas)
		{
			base.OnStartDrawing(ptContentCanvas);
		}
	}
}
