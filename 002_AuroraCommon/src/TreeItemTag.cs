/*
 * Bundles an internal flag, a WPF dependency object and a Label, all unset initially.
 */
using System.Windows;
using System.Windows.Controls;

namespace Aurora.Common
{
	public class TreeItemTag
	{
		internal bool	bIsVisual				= false;
		public DependencyObject	DocumentObject	= null;
		public Label			_label			= null;
	}
}
