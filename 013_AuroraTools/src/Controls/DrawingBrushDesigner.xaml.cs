/*
 * Builds a DrawingBrush from a XAML file the user picks. GetImageFile limits the file dialog to
 * XAML files. CreateTileBrush reads the file named in txtSource, turns each Path on its root
 * Canvas into a GeometryDrawing, and passes the finished brush to SetBrush. OnInitialize makes
 * sure a DrawingBrush exists, and Refresh enables the layout controls once that brush holds a
 * Drawing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace Aurora.Tools.Controls
{
    public class DrawingBrushDesigner : TileBrushDesigner
    {
        public DrawingBrushDesigner()
        {
            InitializeComponent();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            //Set the label it be Drawing source
            lblSource.Content = "Drawing Source";

            //Always create a DrawingBrush
            if (TileBrush == null)
            {
                TileBrush = new DrawingBrush();
            }
        }

        public override void Refresh()
        {
            if (TileBrush is DrawingBrush)
            {
                SetDefaults();

                // The alignment, stretch, tile-mode and viewport controls are enabled only when a
                // Drawing is loaded, and returning here skips base.Refresh for that case.
                if ((TileBrush as DrawingBrush).Drawing != null)
                {
                    gridAlignment.IsEnabled = true;
                    lstStretch.IsEnabled = true;
                    lstTileMode.IsEnabled = true;
                    sliderViewportX.IsEnabled = true;
                    sliderViewportY.IsEnabled = true;

                    return;
                }
            }

            base.Refresh();
        }

        protected override bool GetImageFile(string dlgFilter)
        {
            // The incoming filter is always replaced, and the dialog starts in InitialDirectory
            // only when that folder exists.
            dlgFilter = "XAML Files,*.xaml,All Files,*.*";
            string LocalDirectory = this.InitialDirectory;

            if (Directory.Exists(LocalDirectory))
                return base.GetImageFile(dlgFilter, LocalDirectory);


            return base.GetImageFile(dlgFilter, null);
        }

        protected override void CreateTileBrush()
        {
            TileBrush br = ConvertXAMLToDrawingBrush(txtSource.Text);
            // A null result means loading failed and the message was already shown, so the current
            // brush stays as it was.
            if (br != null)
            {
                SetBrush(br);
            }
        }


        //*******************************************************************************

        //It seems we have to convert from XAML to DrawingBrush
        private TileBrush ConvertXAMLToDrawingBrush(string fileName)
        {
            //Create a DrawingBrush
            DrawingBrush br = new DrawingBrush();
            DrawingGroup dg = new DrawingGroup();

            try
            {
                //Convert XAML into DrawingGroup
                FileStream str = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // The root element must be a Canvas; any other root ends in the catch below, which
                // shows the message.
                Canvas c = XamlReader.Load(str) as Canvas;

                for (int i = 0; i < c.Children.Count; i++)
                {
                    System.Windows.Shapes.Path child = c.Children[i] as System.Windows.Shapes.Path;

                    // Only Path children carry over into the drawing, and other elements are
                    // skipped.
                    if (child == null)
                        continue;


                    //Create a GeometryDrawing matching the current Path
                    GeometryDrawing GD = new GeometryDrawing();
                    GD.Brush = child.Fill;
                    // A Pen is added only when a stroke is set, and its width comes from
                    // StrokeThickness.
                    if (child.Stroke != null)
                        GD.Pen = new Pen(child.Stroke, child.StrokeThickness);
                    GD.Geometry = child.Data;

                    //Add it to the DrawingGroup
                    dg.Children.Add(GD);
                }

                //Now attach the Drawing
                br.Drawing = dg;
                str.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
            return br;
        }
    }
}
