/*
 * Extends the open/save dialog, forwarding a resource dictionary to the base constructor and
 * declaring a private Image field.
 */
using System.Windows;
using System.Windows.Controls;
using Aurora.Tools.FolderExplorer;

namespace Aurora.Tools.FolderExplorer
{
    public class AuroraOpenSaveImageDialog : AuroraOpenSaveDialog
    {
        private Image image = null;

        public AuroraOpenSaveImageDialog(ResourceDictionary resources)
            : base(resources)
        {
        }
    }
}
