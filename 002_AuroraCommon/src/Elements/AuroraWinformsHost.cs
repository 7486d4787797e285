using System.Windows;
using System.Windows.Controls;

using Aurora.Common.Adorners;
using Aurora.Interfaces;
using Aurora.Tools;

namespace Aurora.Common.Elements
{
	/// <summary>
	/// Designer element for a hosted Windows Forms control. It places its resize handles in a frame
	/// 10 pixels outside the element on every side.
	/// </summary>
	public class AuroraWinformsHost: AuroraControl
	{
		public AuroraWinformsHost(DependencyObject dep) :
			base(dep)
		{
		}
		protected override void OnAttach(System.Windows.Point ptContentCanvas)
		{
			base.OnAttach(ptContentCanvas);
		}
		protected override void OnUpdateAdorners()
		{
			// Example: Left 50, Top 40, Width 100, Height 60 gives origin (40, 30) and a frame of
			// 120 by 80. Topright is then at (160, 30) and bottomcenter at (100, 110).
			double x1 = this.Left - 10;
			double y1 = this.Top - 10;
			double widthAdorner = this.Width + 20;
			double heightAdorner = this.Height + 20;

			// If the content canvas is not a Canvas, the origin becomes the element's top-left
			// corner translated into that canvas, with no 10-pixel offset.
			if (!(AuroraDesigner.CurrentEditWindow.ContentCanvas is Canvas))
			{
				if (EditorFrameworkElement != null)
				{
					System.Windows.Point pointRelativeToTop = EditorFrameworkElement.TranslatePoint(new System.Windows.Point(0, 0), AuroraDesigner.CurrentEditWindow.ContentCanvas);
					x1 = pointRelativeToTop.X;
					y1 = pointRelativeToTop.Y;
				}
			}

			// As an active layer the frame starts at (0, 0), whatever the element's position is.
			if (IsActiveLayer)
			{
				x1 = 0;
				y1 = 0;
			}

			topcenter.CenterX = x1 + (widthAdorner / 2);
			topcenter.CenterY = y1;

			topright.CenterX = x1 + (widthAdorner);
			topright.CenterY = y1;

			rightcenter.CenterX = x1 + (widthAdorner);
			rightcenter.CenterY = y1 + (heightAdorner / 2);

			bottomright.CenterX = x1 + (widthAdorner);
			bottomright.CenterY = y1 + (heightAdorner);

			bottomcenter.CenterX = x1 + (widthAdorner / 2);
			bottomcenter.CenterY = y1 + (heightAdorner);

			bottomleft.CenterX = x1;
			bottomleft.CenterY = y1 + (heightAdorner);

			leftcenter.CenterX = x1;
			leftcenter.CenterY = y1 + (heightAdorner / 2);

			// The base update runs after this method has positioned the handles.
			base.OnUpdateAdorners();
		}
	}
}
