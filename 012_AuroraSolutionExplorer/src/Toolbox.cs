using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Aurora.Interfaces;
using Aurora.Tools.Utility;
using System.Windows.Input;
using Aurora.Common;
using Aurora.Resources;

namespace Aurora.SolutionExplorer
{
	public partial class Toolbox : DockPanel, IToolbox
	{
		#region Internal classes

		/// <summary>
		/// One registered toolbox item. It keeps the editor kind it belongs to, its section, icon
		/// and caption, plus the list item built for it on the most recent populate.
		/// </summary>
		public class ToolboxEntry : IToolboxEntry
		{
			#region Variables

			protected System.Type _ItemType;
			protected AuroraEditorType _EditorType;
			protected FrameworkElement _Image;
			protected String _ItemString;
			protected String _SectionString;
			protected MyListItem _ListItem;

			// ToolboxItemClicked
			public event ToolboxItemClickedEventHandler _ToolboxItemClicked;

			/// <summary>
			/// Check if the click event handler is hooked up to any events.
			/// </summary>
			/// <returns>True if the event handler has any subscribers</returns>
			internal bool HasClickEventHandler()
			{
				return (_ToolboxItemClicked != null);
			}

			/// <summary>
			/// Fires the toolbox item clicked event
			/// </summary>
			/// <param name="itemType"></param>
			internal void FireClickedEvent(System.Type itemType)
			{
				if (_ToolboxItemClicked != null)
				{
					// Subscribers receive the entry itself, so they can read ItemType and the
					// other properties from it.
					_ToolboxItemClicked(this);
				}
			}
			#endregion

			#region Public properties

			public Type ItemType
			{
				get { return _ItemType;  }
				set { _ItemType = value; }
			}

			public AuroraEditorType EditorType
			{
				get { return _EditorType;  }
				set { _EditorType = value; }
			}

			public FrameworkElement Image
			{
				get { return _Image;  }
				set { _Image = value; }
			}

			public String ItemString
			{
				get { return _ItemString; }
				set { _ItemString = value; }
			}

			public string SectionString
			{
				get { return _SectionString;  }
				set { _SectionString = value; }
			}

			public MyListItem ListItem
			{
				get { return _ListItem; }
				set { _ListItem = value; }
			}

			#endregion
		}

		#endregion

		#region Variables

		SolutionExplorer _SolutionExplorer;

		/// <summary>
		/// Every registration for every editor kind is kept here. Only the entries matching the
		/// current editor's type are shown, and they appear in registration order.
		/// </summary>
		List<ToolboxEntry> _RegisteredToolboxEntries = new List<ToolboxEntry>();
		/// <summary>
		/// Holds only the expanders of the current populate. It is cleared together with the panel
		/// so that sections are rebuilt from scratch.
		/// </summary>
		List<Expander> _SectionExpanders = new List<Expander>();

		AuroraEditorType editorType;

		#endregion

		#region Public methods

		/// <summary>
		/// Constructor
		/// </summary>
		public Toolbox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets the solution explorer reference
		/// </summary>
		public SolutionExplorer SolutionExplorer
		{
			set
			{
				_SolutionExplorer = value;

				// An editor may already be open when this is set, so its items are shown right
				// away instead of waiting for the next editor change.
				_SolutionExplorer.DesignerPanel.EditorChanged += DesignerPanel_EditorChanged;

				if (_SolutionExplorer.DesignerPanel.CurrentEditWindow != null)
				{
					PopulateToolbox(_SolutionExplorer.DesignerPanel.CurrentEditWindow);
				}
			}
		}

		void DesignerPanel_EditorChanged(IAuroraDocument document, IAuroraEditor editor)
		{
			this.UpdateToolbox(document);
		}

		/// <summary>
		/// Update the document with the new edit window
		/// </summary>
		/// <param name="document"></param>
		void UpdateToolbox(IAuroraDocument document)
		{
			if (_SolutionExplorer.DesignerPanel.CurrentEditWindow != null)
			{
				// Repopulating only when the editor kind differs keeps the same items and
				// expanders when switching between editors of the same type.
				if (_SolutionExplorer.DesignerPanel.CurrentEditWindow.EditorType != editorType)
				{
					PopulateToolbox(_SolutionExplorer.DesignerPanel.CurrentEditWindow);
					editorType = _SolutionExplorer.DesignerPanel.CurrentEditWindow.EditorType;
				}
			}

			// With no document the panel is emptied. The type is reset to its default, so the next
			// editor whose type differs from that default triggers a populate.
			if (document == null)
			{
				PopulateToolbox(null);
				this.editorType = 0;
			}
		}

		/// <summary>
		/// Handles the window loaded event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WindowLoaded(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Refreshes the toolbox.
		/// </summary>
		public void Refresh()
		{
			IAuroraEditor editWindow = _SolutionExplorer.DesignerPanel.CurrentEditWindow;

			if (editWindow != null)
			{
				PopulateToolbox(editWindow);
			}
		}

		/// <summary>
		/// Register a toolbox entry
		/// </summary>
		/// <param name="sectionName"></param>
		/// <param name="controlType"></param>
		/// <param name="displayText"></param>
		/// <param name="image"></param>
		/// <param name="editorType"></param>
		public IToolboxEntry RegisterToolboxEntry(String sectionName, Type controlType, String displayText, FrameworkElement image, AuroraEditorType editorType)
		{
			ToolboxEntry entry = new ToolboxEntry();

			entry.ItemType = controlType;
			entry.EditorType = editorType;
			entry.Image = image;
			entry.ItemString = displayText;
			entry.SectionString = sectionName;

			// Registration does not touch the visible panel. A new entry appears only after the
			// next populate, for example through Refresh. Duplicate registrations are not filtered
			// out and each one shows as its own item.
			_RegisteredToolboxEntries.Add(entry);

			return entry;
		}

		public IToolboxEntry RegisterToolboxEntry(String sectionName, Type controlType, String displayText, String XAMLResourceName, AuroraEditorType editorType)
		{
			FrameworkElement image = AuroraResources.GetXamlFromResource(XAMLResourceName);

			return RegisterToolboxEntry(sectionName, controlType, displayText, image, editorType);
		}

		public IToolboxEntry RegisterToolboxEntry(string sectionName, Type controlType, string displayText, AuroraEditorType editorType)
		{
			FrameworkElement image = AuroraResources.GetImageForType(controlType);

			return RegisterToolboxEntry(sectionName, controlType, displayText, image, editorType);
		}

		/// <summary>
		/// Fills the toolbox with items based on the editor
		/// </summary>
		/// <param name="editor"></param>
		private void PopulateToolbox(IAuroraEditor editor)
		{
			// Both collections are cleared before adding. If the expander list kept its old items,
			// GetSectionExpander would return expanders that are no longer in the panel.
			_ToolboxPanel.Children.Clear();
			_SectionExpanders.Clear();

			// Clear and populate
			if (editor != null)
			{
				foreach (ToolboxEntry entry in _RegisteredToolboxEntries)
				{
					bool visible = false;

					if ((editor.EditorType & entry.EditorType) != 0)
					{
						visible = true;
					}

					if (visible)
					{
						AddToolboxEntry(entry);
					}
				}
			}
		}

		/// <summary>
		/// Returns expander by name. It creates new expander if one doesnt exist with the same name
		/// </summary>
		/// <param name="Name">Name of the expander</param>
		/// <returns>Section expander</returns>
		Expander GetSectionExpander(string name)
		{
			foreach (Expander exp in _SectionExpanders)
			{
				// Sections are matched by exact, case-sensitive string on Tag. Entries with the
				// same section name share one expander. Expanders appear in the order their first
				// entry is added.
				if ((exp.Tag as string) == name)
				{
					return exp;
				}
			}

			// If it does not exist then lets create a new one

			Expander newSectionExpander = new Expander();
			newSectionExpander.Tag = name;
			newSectionExpander.Content = new ListBox();
			newSectionExpander.Header = name;
			// The list box's width is set from the expander's width, so it must follow every
			// resize.
			newSectionExpander.SizeChanged += new SizeChangedEventHandler(newSectionExpander_SizeChanged);

			_SectionExpanders.Add(newSectionExpander);

			_ToolboxPanel.Children.Add(newSectionExpander);

			return newSectionExpander;
		}

		/// <summary>
		/// Keeps section expander' width in sync with main toolbox panel.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void newSectionExpander_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			Expander exp = sender as Expander;

			ListBox listbox = exp.Content as ListBox;

			// Need to keep listbox' width in sync with expander, 4 is for the left and right margins
			listbox.Width = exp.ActualWidth - 4;
		}

		/// <summary>
		/// Adds a toolbox entry
		/// </summary>
		/// <param name="entry">Entry to add</param>
		private void AddToolboxEntry(ToolboxEntry entry)
		{
			Expander expander = GetSectionExpander(entry.SectionString);
			ListBox parentListBox = expander.Content as ListBox;

			Canvas newItemPanel = new Canvas();
			newItemPanel.FlowDirection = FlowDirection.LeftToRight;
			newItemPanel.Height = 25;

			Viewbox viewBox = new Viewbox();

			viewBox.Width = 25;
			viewBox.Height = 25;
			viewBox.ClipToBounds = true;

			// A WPF element can have only one parent. Each populate reuses the entry's same Image
			// object, so it is detached from the Viewbox built last time before being placed in
			// the new one.
			if (entry.Image != null && entry.Image.Parent != null)
			{
				(entry.Image.Parent as Viewbox).Child = null;
			}
			viewBox.Child = entry.Image;
			viewBox.Tag = entry;

			newItemPanel.Children.Add(viewBox);

			// Text thingy
			TextBlock textBlock = new TextBlock();

			textBlock.Height = 25;
			textBlock.Text = entry.ItemString;
			textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
			textBlock.Tag = entry;

			// The caption starts at x = 32 so it clears the 25-pixel icon with a 7-pixel gap. Top
			// = 4 roughly centres it within the 25-pixel row.
			Canvas.SetLeft(textBlock, 32);
			Canvas.SetTop(textBlock, 4);

			newItemPanel.Children.Add(textBlock);
			entry.ListItem = new MyListItem();
			entry.ListItem.Content = newItemPanel;
			// The click handler finds the entry through this Tag.
			entry.ListItem.Tag = entry;
			entry.ListItem.ItemClicked += entry_ClickHandler;

			parentListBox.Items.Add(entry.ListItem);
		}

		/// <summary>
		/// Event handler for clicking on a toolbox item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void entry_ClickHandler(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement temp = sender as FrameworkElement;

			if (temp != null)
			{
				ToolboxEntry entry = temp.Tag as ToolboxEntry;

				// Check to see if this item is a toolbox entry
				if (entry != null)
				{
					// Check to see if we have an event handler hooked up to this event
					if (entry.HasClickEventHandler())
					{
						entry.FireClickedEvent(entry.ItemType);
					}
					else if (entry.ItemType != null)
					{
						// Tell the designer to draw the requested control
						_SolutionExplorer.DesignerPanel.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, entry.Image, entry.ItemString);
					}
				}
			}
		}

		#endregion

		#region Delegates and Events

		#endregion
	}
}
