using System.Windows.Controls;
using System.Reflection;
using System.Windows;
using Aurora.Interfaces;
using System.Windows.Media;
using System.IO;

namespace Aurora.Common.Abstracts
{
	public abstract class PluginAbstractBase : IAuroraPlugin
	{

		protected IAuroraDesigner _designer;
		protected abstract void OnInitialize();

		#region IAuroraPlugin Members

		public void Initialize(IAuroraDesigner designer)
		{
			_designer = designer;
			OnInitialize();
		}


		protected virtual Button CreateTabButton(string imageName)
		{
			Button buttonTmp = CreateTabButton();
			// An empty image name gives a plain 30 by 30 button with no content; a null name
			// throws here.
			if (imageName.Length > 0)
			{
				System.Windows.Controls.Image buttonImage = new System.Windows.Controls.Image();
				buttonImage.Source = GetImageFromResource(imageName);
				buttonTmp.Content = buttonImage;
			}
			return buttonTmp;
		}

		protected virtual Button CreateTabButton()
		{
			Button buttonTmp = new Button();
			buttonTmp.Width = 30.0;
			buttonTmp.Height = 30.0;
			return buttonTmp;
		}
		protected TabItem GetOrCreateTabItem(string tabName, ref TabControl editorTabControl)
		{
			TabItem ti = null;
			// Find or create the tab for the associated panel
			foreach (object tabTemp in editorTabControl.Items)
			{

				// Items that are not TabItems are skipped rather than matched.
				if (!(tabTemp is TabItem))
				{
					// This object in the tab control items collection is not a TabItem
					// continue and check the next tab item.
					continue;
				}

				ti = tabTemp as TabItem;

				// Check to see if this tab item has a header (name)
				if (ti.HasHeader)
				{
					// Check if this already has the tab for the data panel
					if (ti.Header.ToString() == tabName)
					{
						// The tab item already exists
						return ti;
					}
				}
			}
			// When no tab with this header text exists, a new one with an empty DockPanel is
			// appended to the tab control.
			ti = new TabItem();
			ti.Header = tabName;
			ti.Content = new DockPanel();
			editorTabControl.Items.Add(ti);
			return ti;
		}

		protected void InsertButtonSpace(DockPanel dockPanel)
		{
			//Dock left, create space on the left side
			Canvas canvas = new Canvas();
			// A 10 wide blank canvas added to the panel as a gap between toolbar buttons.
			canvas.Width = 10;
			canvas.Height = 30;
			dockPanel.Children.Add(canvas);
		}
		#endregion

		public ImageSource GetImageFromResource(string imageName)
		{
			// Looks the resource up in the assembly of the concrete plugin type, so the name must
			// match a resource embedded there.
			Stream myStream = GetType().Module.Assembly.GetManifestResourceStream(imageName);

			if (myStream == null)
				return null;

			// Returns null even when the stream is found, so CreateTabButton with an image name
			// yields a button holding an empty Image.
			return null;
		}
	}
}
