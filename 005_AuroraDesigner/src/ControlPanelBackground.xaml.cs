using System.Windows.Controls;
using System.Windows;

namespace Aurora.Designer
{
	/// <summary>
	/// Interaction logic for ControlPanelBackground.xaml
	/// </summary>

	public partial class ControlPanelBackground : Canvas
	{
		/// <summary>
		/// Only code in this assembly creates it. The control panel uses it as the source of a
		/// VisualBrush.
		/// </summary>
		internal ControlPanelBackground()
		{
			InitializeComponent();
		}
	}
}
