/*
 * Registers the pie chart and pie slice element types with the designer and adds three entries to
 * the "Aurora Controls" toolbox group. The "Add Pie Slice" entry gets a click handler. When
 * exactly one pie chart is selected in the current edit window, that handler appends a 20 percent
 * slice with a random solid fill. The handler is only subscribed in OnInitialize, so clicks do
 * nothing before it runs.
 */
using System;
using Aurora.Common.Abstracts;
using Aurora.Common.Elements;
using Aurora.Interfaces;
using Aurora.Tools.FolderExplorer;
using AuroraChartController.Properties;

namespace AuroraChartController
{
    public class AuroraControlController : PluginAbstractBase
    {
        #region InitializeBase
        protected override void OnInitialize()
        {
            _designer.ElementRegistrationService.RegisterElement(typeof(PriveTo.AuroraPieChart), typeof(AuroraControl), false);
            _designer.ElementRegistrationService.RegisterElement(typeof(PriveTo.AuroraPieSlice), typeof(AuroraControl), false);

            IToolbox tb = _designer.SolutionExplorer.Toolbox;
            tb.RegisterToolboxEntry("Aurora Controls", typeof(PriveTo.AuroraPieChart), "Pie Chart", "PieChart.xaml",AuroraEditorType.Graphical);
            // The returned entry is kept so its click event can be hooked; the other registrations
            // discard theirs.
            IToolboxEntry toolboxEntry = tb.RegisterToolboxEntry("Aurora Controls", typeof(PriveTo.AuroraPieChart), "Add Pie Slice", "PieSlice.xaml",AuroraEditorType.Graphical);
            toolboxEntry._ToolboxItemClicked += new ToolboxItemClickedEventHandler(AddPieSlice);
            tb.RegisterToolboxEntry("Aurora Controls", typeof(Aurora.Tools.FolderExplorer.AuroraFileControl), "File Control", "FileControl.xaml", AuroraEditorType.Graphical);
        }

        private void AddPieSlice(IToolboxEntry entry) 
        {
            Type t = entry.ItemType;
            // Zero or several selected elements add nothing.
            if (_designer.CurrentEditWindow.SelectionService.Count != 1) return;

            IAuroraElement el = _designer.CurrentEditWindow.SelectionService[0];

            PriveTo.AuroraPieChart pie = el.DocumentObject as PriveTo.AuroraPieChart;
            // A single selection that is not a pie chart is ignored.
            if (pie == null) return;

            PriveTo.AuroraPieSlice newSlice = new PriveTo.AuroraPieSlice();
            newSlice.Percent = 20;
            newSlice.Fill = new System.Windows.Media.SolidColorBrush(GetRandomColor());

            // The slice becomes a child of the selected chart's document object.
            _designer.CurrentEditWindow.AuroraDocument.AddElement(el.DocumentObject, newSlice);
        }

        private System.Windows.Media.Color GetRandomColor()
        {
            Random rnd = new Random(Environment.TickCount);
            // Next(255) yields 0 to 254, so each channel fits in a byte and never reaches 255.
            System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(Convert.ToByte(rnd.Next(255)), Convert.ToByte(rnd.Next(255)), Convert.ToByte(rnd.Next(255)));
            return color;
        }
        #endregion

      
    }
}
