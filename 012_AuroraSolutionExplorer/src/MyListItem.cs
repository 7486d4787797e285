using System.Windows.Controls;
using System.Windows.Input;

namespace Aurora.SolutionExplorer
{
	/// <summary>
	/// The list item each toolbox entry shows. A left click raises ItemClicked with the item
	/// itself as sender, so the handler finds the entry through the item's Tag.
	/// </summary>
	public class MyListItem : ListBoxItem
	{
		public event MouseButtonEventHandler ItemClicked;

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
			if (ItemClicked != null)
			{
				ItemClicked(this, e);
			}
		}
	}
}
