/*
 * Adds three connector kinds to the designer. Initialize stores the designer and then registers
 * each connector type with its editing element. It also adds one toolbox entry per connector, and
 * a click on an entry prepares the current edit window to draw that connector. After every
 * document change it walks the logical tree and gives each connector the current document.
 * Initialize must run before anything else, because every handler reads the stored designer.
 */
using System.IO;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Resources;
using Aurora.Tools;
using Aurora.Resources;


using Aurora.Common.Adorners;
using Aurora.Interfaces;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace Aurora.ConnectableObjects
{
    public class AuroraConnectableObjectsPlugin : IAuroraPlugin
    {       
        /// <summary>
        /// Null until Initialize runs; every other method here dereferences it.
        /// </summary>
        private IAuroraDesigner AuroraDesigner;

        public AuroraConnectableObjectsPlugin()
        {

        }

        public void Initialize(IAuroraDesigner designer)
        {
            this.AuroraDesigner = designer;
            OnInitialize();
        }

        protected void OnInitialize()
        {
            //Register the new UI Element          
            AuroraDesigner.ElementRegistrationService.RegisterElement(typeof(AuroraLineConnector), typeof(AuroraLineConnectorElement), false);
            // The registrations use a false flag, as the first one does.
            AuroraDesigner.ElementRegistrationService.RegisterElement(typeof(AuroraPolylineConnector), typeof(AuroraPolylineConnectorElement), false);
            AuroraDesigner.ElementRegistrationService.RegisterElement(typeof(StickyPolylineConnector), typeof(StickyPolylineConnectorElement), false);
       

            // The toolbox is fetched once and used for all three entries below.
            IToolbox toolbox = AuroraDesigner.SolutionExplorer.Toolbox;

            //Register the Toolbox entry - Line
            IToolboxEntry entry;

            // All three entries share one click handler, which decides what to draw from
            // entry.ItemType.
            entry = toolbox.RegisterToolboxEntry("Aurora Controls", typeof(AuroraLineConnector), "Connectable Line", "Line.xaml", AuroraEditorType.Logical);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry__ToolboxItemClicked);

            //Register the Toolbox entry - Polyline
            entry = toolbox.RegisterToolboxEntry("Aurora Controls", typeof(AuroraPolylineConnector), "Connectable Polyline", "Polyline.xaml", AuroraEditorType.Logical);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry__ToolboxItemClicked);

            // The sticky entry reuses the Polyline.xaml preview image.
            entry = toolbox.RegisterToolboxEntry("Aurora Controls", typeof(StickyPolylineConnector), "Sticky Connectable Polyline", "Polyline.xaml", AuroraEditorType.Logical);
            entry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(entry__ToolboxItemClicked);

            // Connectors read from a file follow their shapes from the start, not only once their
            // editing element has attached.
            AuroraDesigner.DocumentChanged += new DocumentChangedEventHandler(AuroraDesigner_DocumentChanged);
        }

        /// <summary>
        /// A null document, for example when no document is open, is ignored.
        /// </summary>
        void AuroraDesigner_DocumentChanged(object sender, IAuroraDocument document)
        {
            if (document != null)
                JoinConnectors(document, document.EditableRoot);
        }

        /// <summary>
        /// Walks depth-first through LogicalTreeHelper. Recursion stops at any child that is not a
        /// DependencyObject, such as plain text content. A connector's own children are also
        /// visited.
        /// </summary>
        void JoinConnectors(IAuroraDocument document, object node)
        {
            if (node is IAuroraConnector)
                (node as IAuroraConnector).AuroraDocument = document;
            if (node is DependencyObject)
                foreach (object child in LogicalTreeHelper.GetChildren(node as DependencyObject))
                    JoinConnectors(document, child);
        }

        void entry__ToolboxItemClicked(IToolboxEntry entry)
        {
            // The type check runs on ActiveLayer, but the message names the type of ContentCanvas.
            // The method returns before any element is armed.
            if (this.AuroraDesigner.CurrentEditWindow.ActiveLayer is Canvas == false)
            {
                Tools.MessageBox.Show("Aurora only allows drawing of a connectable objects on a Canvas", "Can't Draw on " + this.AuroraDesigner.CurrentEditWindow.ContentCanvas.GetType().Name);
                return;
            }

            // An entry whose ItemType matches none of the three branches does nothing. Each branch
            // pairs the model type with its editing element, a preview and a display name.
            if(entry.ItemType == typeof(AuroraLineConnector))
            {
                FrameworkElement img = AuroraResources.GetXamlFromResource("Line.xaml");
                AuroraDesigner.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, typeof(AuroraLineConnectorElement), img, "Connectable Line");
            }

            else if (entry.ItemType == typeof(AuroraPolylineConnector))
            {
                FrameworkElement img = AuroraResources.GetXamlFromResource("Polyline.xaml");
                AuroraDesigner.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, typeof(AuroraPolylineConnectorElement), img, "Connectable Polyline");
            }

            else if (entry.ItemType == typeof(StickyPolylineConnector))
            {
                FrameworkElement img = AuroraResources.GetXamlFromResource("Polyline.xaml");
                AuroraDesigner.CurrentEditWindow.SetElementToBeCreated(entry.ItemType, typeof(StickyPolylineConnectorElement), img, "Sticky Connectable Polyline");
            }            
        }
    }
}
