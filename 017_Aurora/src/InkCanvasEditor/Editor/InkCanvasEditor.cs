using System;
using System.Linq;
using Aurora.Interfaces;
using System.Windows.Input;
using Aurora.Edit2D.Editors;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using Aurora.Common.ControlPanel;
using System.Windows.Markup;
using Aurora.Tools;

namespace Aurora.InkCanvasEditor.Editor
{
    /// <summary>
    /// Editor that drives an existing InkCanvas: the canvas does the inking and this class supplies
    /// the toolbar and clipboard calls.
    /// </summary>
    public class InkCanvasEditor : EditWindow2D
    {
        private InkCanvas _inkCanvas;
        private Button inkButton;
        private Button inkAndGestureButton;
        private Button gestureOnlyButton;
        private Button deselectButton;
        private Button selectButton;
        private Button strokeColorButton;
        private Button eraseByPointButton;
        private Button eraseByStrokeButton;
        private TextBox strokeThicknessTextBox = new TextBox();
        private CheckBox fitToCurve = new CheckBox();
        private CheckBox isHighlighter = new CheckBox();
        private ComboBox stylusTipCombo = new ComboBox();
        private Label strokeThicknessLabel = new Label();
        private Label stylusTipLabel = new Label();

        public InkCanvasEditor(IAuroraDocument document)
            : base(document)
        {
            EditorType = AuroraEditorType.EventMenu | AuroraEditorType.EventProperty | AuroraEditorType.IsInk;

            // The inherited toolbar is emptied first so that only the ink controls added below
            // appear, in the order they are added.
            toolbarControls.Clear();

            //Setup the different Editing Mode Buttons
            inkButton = CreateChangeEditButton("Ink", "Ink.xaml", InkCanvasEditingMode.Ink);
            inkAndGestureButton = CreateChangeEditButton("Ink and Gesture", "InkAndGesture.xaml", InkCanvasEditingMode.InkAndGesture);
            gestureOnlyButton = CreateChangeEditButton("Gesture Only", "Gesture.xaml", InkCanvasEditingMode.GestureOnly);
            // Deselect works by switching to InkCanvasEditingMode.None, which leaves the current
            // mode without selecting anything.
            deselectButton = CreateChangeEditButton("Deselect", "DeSelect.xaml", InkCanvasEditingMode.None);
            selectButton = CreateChangeEditButton("Select", "Select.xaml", InkCanvasEditingMode.Select);
            eraseByPointButton = CreateChangeEditButton("Erase By Point", "EraseByPoint.xaml", InkCanvasEditingMode.EraseByPoint);
            eraseByStrokeButton = CreateChangeEditButton("Erase By Stroke", "EraseByStroke.xaml", InkCanvasEditingMode.EraseByStroke);
            
            //Set up the color button, thin size stuff
            strokeColorButton = AuroraButton.CreateAuroraButton("Stroke Color", "StrokeColor.xaml", InkCanvasEditingMode.EraseByStroke);
            strokeColorButton.Click += new RoutedEventHandler(strokeColorButton_Click);
            toolbarControls.Add(strokeColorButton);
            
            strokeThicknessLabel.Content = "Thickness";
            strokeThicknessLabel.VerticalContentAlignment = VerticalAlignment.Center;
            toolbarControls.Add(strokeThicknessLabel);
            strokeThicknessTextBox.TextChanged += new TextChangedEventHandler(strokeThicknessTextBox_TextChanged);
            strokeThicknessTextBox.Width = 40;
            strokeThicknessTextBox.Height = 25;
            toolbarControls.Add(strokeThicknessTextBox);
            fitToCurve.Content = "Fit to Curve";
            fitToCurve.VerticalAlignment = VerticalAlignment.Center;
            fitToCurve.Click += new RoutedEventHandler(fitToCurve_Click);
            fitToCurve.Margin = new Thickness(5);
            toolbarControls.Add(fitToCurve);
            isHighlighter.Content = "Is Highlighter";
            isHighlighter.Click += new RoutedEventHandler(isHighlighter_Click);
            isHighlighter.Margin = new Thickness(5);
            isHighlighter.VerticalAlignment = VerticalAlignment.Center;
            toolbarControls.Add(isHighlighter);
            stylusTipLabel.Content = "   Stylus Tip";
            stylusTipLabel.VerticalContentAlignment = VerticalAlignment.Center;
            toolbarControls.Add(stylusTipLabel);
            // Each item's Tag carries the StylusTip value that stylusTipCombo_SelectionChanged
            // casts back, so every item added must carry a StylusTip tag.
            ComboBoxItem item = new ComboBoxItem();
            item.Content = "Ellipse";
            item.Tag = StylusTip.Ellipse;
            stylusTipCombo.Items.Add(item);
            item = new ComboBoxItem();
            item.Content = "Rectangle";
            item.Tag = StylusTip.Rectangle;
            stylusTipCombo.Items.Add(item);
            stylusTipCombo.Width = 75;
            stylusTipCombo.Height = 25;
            toolbarControls.Add(stylusTipCombo);
        }

        public override bool NewDocument(object objectToEdit)
        {
            // When objectToEdit is not an InkCanvas, _inkCanvas becomes null, and the handlers
            // that dereference it will throw once they run.
            _inkCanvas = objectToEdit as InkCanvas;

            return base.NewDocument(objectToEdit);
        }

        /// <summary>
        /// Since ink canvases don't have useful elements to select, we won't return anything. Normally
        /// in this function you would take the DependencyObject passed from the PropertyPanel and return a 
        /// layerElement, which is a representation of that object that the Editor understands.
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <returns>Null</returns>
        public override IAuroraElement SelectElement(DependencyObject dependencyObject)
        {
            return null;
        }

        /// <summary>
        /// Inking is being handled by the InkCanvas, we just provide the UI
        /// for it, so we pass mouse and keyboard events along.
        /// </summary>
        protected override void Initialize()
        {
            // Seeds the box from the canvas's current pen width, which raises TextChanged and
            // writes that same width straight back.
            strokeThicknessTextBox.Text = _inkCanvas.DefaultDrawingAttributes.Width.ToString();
            // This is attached here rather than in the constructor because the handler needs
            // _inkCanvas, which only exists after NewDocument.
            stylusTipCombo.SelectionChanged += new SelectionChangedEventHandler(stylusTipCombo_SelectionChanged);
            // A mouse release and a stylus release both end a stroke, so both lead to
            // StrokesChanged.
            _inkCanvas.MouseLeftButtonUp += new MouseButtonEventHandler(StrokesChanged);
            _inkCanvas.StylusUp += new System.Windows.Input.StylusEventHandler(_inkCanvas_StylusUp);
            
            base.Initialize();
        }

        /// <summary>
        /// Button to set the custom stroke color
        /// </summary>
        private void strokeColorButton_Click(object sender, RoutedEventArgs e)
        {
            SetStrokeColor();
        }

        /// <summary>
        /// This function create each of the buttons to change the editing mode of the InkCanvas. The tag proprty for
        /// each button is a diferent enum InkCanvasEditingMode
        /// </summary>
        /// <param name="tooltip">The text displayed when you mouse over the button</param>
        /// <param name="resource">The location of the Image Resource</param>
        /// <param name="tag">The object proprty assigned to this button</param>
        private Button CreateChangeEditButton(string tooltip, string resource, object tag)
        {
            Button button = AuroraButton.CreateAuroraButton(tooltip, resource, tag);
            
            toolbarControls.Add(button);
            button.Click += new RoutedEventHandler(ChangeEditMode);

            return button;
        }

        /// <summary>
        /// This changes the editing mode of the ink canvas when pressed
        /// </summary>
        private void ChangeEditMode(object sender, RoutedEventArgs e)
        {
            // This relies on every button wired here carrying an InkCanvasEditingMode in its Tag,
            // as CreateChangeEditButton sets it.
            EditingMode = (InkCanvasEditingMode)((FrameworkElement)sender).Tag;
        }

        private void _inkCanvas_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            StrokesChanged();
        }

        /// <summary>
        /// Called on MouseUp and StylusUp we will get the changed strokes
        /// </summary>
        private void StrokesChanged(object sender, MouseButtonEventArgs e)
        {
            StrokesChanged();
        }

        /// <summary>
        /// This function reassigns the strokes of the ink canvas.
        /// </summary>
        private void StrokesChanged()
        {
            DependencyObject obj = _inkCanvas;
            if (obj == null)
                return;

            // canvas and _inkCanvas are the same object, so the assignment below puts the canvas's
            // own collection back onto itself.
            InkCanvas canvas = obj as InkCanvas;
            if (canvas == null)
                return;

            canvas.Strokes = _inkCanvas.Strokes;
        }

        /// <summary>
        /// Sets the Tip to different strokes.
        /// </summary>
        private void stylusTipCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null if the selection is cleared, and this line would then throw.
            _inkCanvas.DefaultDrawingAttributes.StylusTip = (StylusTip)((ComboBoxItem)stylusTipCombo.SelectedItem).Tag;
        }

        private void isHighlighter_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read with .Value, which holds only while the check boxes stay
            // two-state, because a third state would be null.
            _inkCanvas.DefaultDrawingAttributes.IsHighlighter = isHighlighter.IsChecked.Value;
        }

        private void fitToCurve_Click(object sender, RoutedEventArgs e)
        {
            _inkCanvas.DefaultDrawingAttributes.FitToCurve = fitToCurve.IsChecked.Value;
        }

        /// <summary>
        /// This sets up the pen thickness, sometimes the value is incorrect
        /// and we end up with a thickness of zero, so the ink disapears.
        /// </summary>
        private void strokeThicknessTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Text that does not parse, such as an empty box or a half-typed entry like "-", is
            // ignored and the previous width is kept. A typed 0 does parse and is still applied.
            try
            {
                _inkCanvas.DefaultDrawingAttributes.Width = Convert.ToDouble(strokeThicknessTextBox.Text);
            }
            catch { }
        }

        /// <summary>
        /// We make the Ink Canvas the same size as the actual draw area. 
        /// </summary>
        protected override void MakeCanvasSameSize()
        {
            base.MakeCanvasSameSize();
            // The backgrounds are cleared so the InkCanvas underneath stays visible through the
            // layers drawn over it.
            base.ActiveLayerCanvas.Background = null;
            base.HittestCanvas.Background = null;
        }

        public void SetStrokeColor()
        {
            ResourceDictionary res = base.AuroraDocument.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary;

            CompactColorDialog dialog = new CompactColorDialog(res);
            dialog.NewColor = _inkCanvas.DefaultDrawingAttributes.Color;
            // Giving the dialog the designer's window as its owner makes it modal to that window.
            dialog.Owner = base.AuroraDocument.DesignerPanel.Owner;

            bool? result = dialog.ShowDialog();
            // Cancel or close leaves the current colour unchanged, and only an explicit true
            // applies the new one.
            if (result != true)
            {
                return;
            }

            _inkCanvas.DefaultDrawingAttributes.Color = dialog.NewColor;
        }

        /// <summary>
        /// Helper property to get and set the editing mode of the InkCanvas.
        /// </summary>
        public InkCanvasEditingMode EditingMode
        {
            get
            {
                return _inkCanvas.EditingMode;
            }
            set
            {
                _inkCanvas.EditingMode = value;
            }
        }

        /// <summary>
        /// Cuts the selections from the ink canvas
        /// </summary>
        public override void Cut()
        {
            // The selected strokes are removed and placed on the clipboard, and nothing happens
            // when no strokes are selected.
            _inkCanvas.CutSelection(); ;
        }

        /// <summary>
        /// Auto calls the method for canvas copy
        /// </summary>
        public override void Copy()
        {
            _inkCanvas.CopySelection();
        }

        /// <summary>
        /// Auto calls the method for canvas paste
        /// </summary>
        public override bool Paste()
        {
            _inkCanvas.Paste();
            // This always reports success whether or not anything was pasted.
            return true;
        }
    }
}
