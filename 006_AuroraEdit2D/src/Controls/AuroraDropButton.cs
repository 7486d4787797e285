using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Aurora.Resources;

namespace Aurora.Common.Controls
{
    /// <summary>
    /// Gives a toolbar button a drop-down menu that opens below it when the button is clicked.
    /// Each entry holds in its Tag the command type the editor runs when the entry is clicked.
    /// </summary>
    public class AuroraDropButton
    {
        private Button _Button;
        private ContextMenu _Menu = new ContextMenu();

        public AuroraDropButton(Button button)
        {
            _Button = button;
            _Menu.PlacementTarget = button;
            _Menu.Placement = PlacementMode.Bottom;
            _Button.Click += new RoutedEventHandler(Button_Click);
        }

        public MenuItem CreateSubMenuEntry(string text, string resource, Type commandType)
        {
            MenuItem entry = new MenuItem();
            entry.Header = text;
            entry.Icon = AuroraResources.GetXamlFromResource(resource);
            entry.Tag = commandType;
            _Menu.Items.Add(entry);
            return entry;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _Menu.IsOpen = true;
        }
    }
}
