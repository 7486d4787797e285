/*
 * Hosts a FlowDocument in a RichTextBox subclass placed on a canvas, with a toolbar of formatting
 * buttons, a font family list and a font size box. Every toolbar action reads the current
 * selection's formatting through AuroraTextEdit's paired get and set helpers and writes the new
 * value back through them. NewDocument calls Initialize before assigning the document, which
 * places the text box, subscribes its events and sizes the editor to the zoom. Edits are pushed
 * back to the hosted document, and each selection change refreshes the font list and size box to
 * match the text under the selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using Aurora.Tools;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Data;
using Aurora.Interfaces;
using Aurora.Resources;
using Aurora.Common.ControlPanel;
using Aurora.Common;

namespace Aurora.FlowDocumentEditor.Editor
{
    public class FlowDocumentEditor : EditWindowBase
    {

        ComboBox cboFontFamily;
        TextBox txtFontSize;
        Label lblFontSize;
        
        /// <summary>
        /// The text box that holds the FlowDocument; every formatting change goes through its
        /// Selection helpers.
        /// </summary>
        AuroraTextEdit _auroraTextEditor = new AuroraTextEdit();
        /// <summary>
        /// A Canvas holding the text box; it becomes ContentCanvas and is the element scaled on
        /// zoom.
        /// </summary>
        Canvas _auroraDockPanel = new Canvas();

        /// <summary>
        /// Maps each system font family's Source to the index of its item in cboFontFamily, filled
        /// by LoadComboBox; for example, the third family loaded maps to 2.
        /// </summary>
        Hashtable fonts = new Hashtable();

        public FlowDocumentEditor(IAuroraDocument document)
            : base(document)
        {
            EditorType = AuroraEditorType.FlowDocumentEditor;

            // Each button's click handler only forwards to the public method for the same action.
            Button btn = AuroraButton.CreateAuroraButton("Bold","Bold.xaml",null);
            btn.Click += BoldClicked;
            toolbarControls.Add(btn);

            btn = AuroraButton.CreateAuroraButton("Italic", "Italic.xaml", null);
            btn.Click += ItalicClicked;
            toolbarControls.Add(btn);

            btn = AuroraButton.CreateAuroraButton("Stretch", "Stretch.xaml", null);
            btn.Click += StretchClicked;
            toolbarControls.Add(btn);

            btn = AuroraButton.CreateAuroraButton("Foreground", "Foreground.xaml", null);
            btn.Click += ForegroundClicked;
            toolbarControls.Add(btn);
            
            btn = AuroraButton.CreateAuroraButton("Background", "Background.xaml", null);
            btn.Click += BackgroundClicked;
            toolbarControls.Add(btn);

            btn = AuroraButton.CreateAuroraButton("Highlight", "Highlight.xaml", null);
            btn.Click += HighlightClicked;
            toolbarControls.Add(btn);
            
            // These 800 by 600 figures are what the zoom formula in Initialize and
            // FlowDocumentEditor_ZoomChanged multiplies.
            _auroraDockPanel.Height = 800;
            _auroraDockPanel.Width = 600;
            
            cboFontFamily = new ComboBox();
            cboFontFamily.Height = 30;
            cboFontFamily.Width = 200;
            cboFontFamily.SelectionChanged += cboFontFamily_SelectionChanged;

            // LoadComboBox also sets the width to 120, replacing the 200 set above.
            LoadComboBox(cboFontFamily);

            toolbarControls.Add(cboFontFamily);

            lblFontSize = new Label();
            lblFontSize.Content = "Font Size";
            lblFontSize.VerticalAlignment = VerticalAlignment.Center;
            
            toolbarControls.Add(lblFontSize);

            txtFontSize = new TextBox();
            txtFontSize.Height = 30;
            txtFontSize.Width = 50;
            // GotFocus fills the box with the selection's size, and KeyUp applies the box on every
            // key release, so typing 14 first applies 1 and then 14.
            txtFontSize.GotFocus += new RoutedEventHandler(txtFontSize_GotFocus);
            txtFontSize.KeyUp += new KeyEventHandler(txtFontSize_KeyUp);

            toolbarControls.Add(txtFontSize);

        }

        private void HighlightClicked(object sender, RoutedEventArgs e)
        {
            HighlightSelectedText();
        }

        private void BackgroundClicked(object sender, RoutedEventArgs e)
        {
            SetBackground();
        }

        private void ForegroundClicked(object sender, RoutedEventArgs e)
        {
            SetForeground();
        }

        private void StretchClicked(object sender, RoutedEventArgs e)
        {
            StretchSelectedText();
        }

        private void ItalicClicked(object sender, RoutedEventArgs e)
        {
            ItalicSelectedText();
        }

        private void BoldClicked(object sender, RoutedEventArgs e)
        {
            BoldSelectedText();
        }


        protected override void Initialize()
        {
            // Puts the text box 50 units below the top of the canvas.
            Canvas.SetTop(_auroraTextEditor, 50);
            _auroraTextEditor.Height = 800;
            _auroraTextEditor.Width = 600;
            
            _auroraDockPanel.Children.Add(_auroraTextEditor);
            ContentCanvas = _auroraDockPanel;

            _auroraTextEditor.Document.DataContextChanged += Document_DataContextChanged;
            _auroraTextEditor.Document.GiveFeedback += Document_GiveFeedback;
            _auroraTextEditor.Document.PreviewTextInput += Document_PreviewTextInput;
            _auroraTextEditor.Document.SourceUpdated += Document_SourceUpdated;
            _auroraTextEditor.Document.TargetUpdated += Document_TargetUpdated;
            _auroraTextEditor.Document.TextInput += Document_TextInput;
            
            
            _auroraTextEditor.DataContextChanged += _auroraTextEditor_DataContextChanged;
            _auroraTextEditor.TextChanged += _auroraTextEditor_TextChanged;
            _auroraTextEditor.SelectionChanged += _auroraTextEditor_SelectionChanged;

            // Gives the text box a reference back to this editor.
            _auroraTextEditor.FlowDocumentEditor = this;


            base.Initialize();
            rootCanvas = new Canvas();

            rootCanvas.Name = "rootCanvas";

            // The new root canvas shares this editor's resources.
            this.rootCanvas.Resources = this.Resources;
            
            this.Children.Add(this.rootCanvas);

            

            this.RootCanvas.Height = 800;
            this.RootCanvas.Width = 600;
            
            ZoomChanged += new EventHandler(FlowDocumentEditor_ZoomChanged);

            // With a zoom of 1.5 the editor becomes 50 + 600 * 1.5 = 950 wide and 50 + 800 * 1.5 =
            // 1250 high.
            this.Width = 50 + this.ContentCanvas.Width * _Zoom;
            this.Height = 50 + this.ContentCanvas.Height * _Zoom;
        }

        void FlowDocumentEditor_ZoomChanged(object sender, EventArgs e)
        {
            // A RenderTransform does not affect WPF layout, so the editor's own Width and Height
            // are recomputed by the same formula as in Initialize.
            this._auroraDockPanel.RenderTransform = new ScaleTransform(_Zoom, _Zoom);
            this.Width = 50 + this.ContentCanvas.Width * _Zoom;
            this.Height = 50 + this.ContentCanvas.Height * _Zoom;
        }

        public void HighlightSelectedText()
        {
            // Like every setter of AuroraTextEdit, this changes nothing when the selection is only
            // a caret.
            _auroraTextEditor.SelectionSetBackground(Brushes.Yellow);
        }

        void txtFontSize_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            txt.Text = _auroraTextEditor.SelectionGetFontSize().ToString();
        }

        void txtFontSize_KeyUp(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;
            try
            {
                double size = Convert.ToDouble(txt.Text);
                _auroraTextEditor.SelectionSetFontSize(size);

            }
            catch
            {


            }
        }

        void cboFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbo = sender as ComboBox;

            // Items are Labels whose Tag holds the family's Source, as LoadComboBox builds them,
            // so the FontFamily is rebuilt from that string.
            Label lbl = cbo.SelectedItem as Label;
            FontFamily family = new FontFamily(lbl.Tag.ToString());
            _auroraTextEditor.SelectionSetFontFamily(family);
            
        }

        public void SetBackground()
        {
            // The dialog starts from the selection's background, which is White when unset or
            // mixed; Cancel leaves the text as it is, and OK with no brush applies White.
            CompactBrushDialog dlg = new CompactBrushDialog(AuroraDocument.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary);
            dlg.NewBrush = _auroraTextEditor.SelectionGetBackground();
            dlg.AuroraDocumentRoot = _auroraDocument.EditableRoot;

            dlg.InitialDirectory = AuroraDocument.DesignerPanel.SupportingFilesFolder;

            dlg.Owner = AuroraDocument.DesignerPanel.Owner;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.NewBrush == null)
                {
                    _auroraTextEditor.SelectionSetBackground(Brushes.White);
                    return;
                }
                _auroraTextEditor.SelectionSetBackground(dlg.NewBrush);
            }
        }


        public void SetForeground()
        {
            // Same flow as SetBackground, with Black as both the starting fallback and the value
            // applied when OK returns no brush.
            CompactBrushDialog dlg = new CompactBrushDialog(AuroraDocument.DesignerPanel.ThemeManager.ApplicationTheme.ResourceDictionary);
            dlg.NewBrush = _auroraTextEditor.SelectionGetForeground();
            dlg.AuroraDocumentRoot = _auroraDocument.EditableRoot;

            dlg.InitialDirectory = AuroraDocument.DesignerPanel.SupportingFilesFolder;

            dlg.Owner = AuroraDocument.DesignerPanel.Owner;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                if (dlg.NewBrush == null)
                {
                    _auroraTextEditor.SelectionSetForeground(Brushes.Black);
                    return;
                }
                _auroraTextEditor.SelectionSetForeground(dlg.NewBrush);
            }
        }


        public void StretchSelectedText()
        {
            // A mixed selection reads as Normal, so the first click makes all of it expanded.
            if (_auroraTextEditor.SelectionGetFontStretch() == FontStretches.Normal)
            {
                _auroraTextEditor.SelectionSetFontStretch(FontStretches.Expanded);
                return;
            }
            _auroraTextEditor.SelectionSetFontStretch(FontStretches.Normal);
        }

        public void ItalicSelectedText()
        {
            // SelectionGetFontStyle reports a mixed selection as Normal, so the first click makes
            // the whole selection italic, and a second click returns it to Normal.
            if (_auroraTextEditor.SelectionGetFontStyle() == FontStyles.Normal)
            {
                _auroraTextEditor.SelectionSetFontStyle(FontStyles.Italic);
                return;
            }
            _auroraTextEditor.SelectionSetFontStyle(FontStyles.Normal);
        }


        public void BoldSelectedText()
        {
            // Only an exact Normal weight switches to Bold; any other weight, such as SemiBold,
            // switches back to Normal.
            if (_auroraTextEditor.SelectionGetFontWeightBold() == FontWeights.Normal)
            {
                _auroraTextEditor.SelectionSetFontWeightBold(FontWeights.Bold);
                return;
            }
            _auroraTextEditor.SelectionSetFontWeightBold(FontWeights.Normal);
        }


        void _auroraTextEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            FontFamily family = _auroraTextEditor.SelectionGetFontFamily();

            // family is null when the selection mixes fonts, and a family missing from the table
            // leaves the list as it is; changing SelectedIndex raises
            // cboFontFamily_SelectionChanged, which applies the same family back to the selection.
            if (family != null && fonts.ContainsKey(family.Source))
            {
                int i = Convert.ToInt32(fonts[family.Source]);
                cboFontFamily.SelectedIndex = i;
            }

            // For mixed sizes this shows the size at the selection's start.
            txtFontSize.Text = _auroraTextEditor.SelectionGetFontSize().ToString();
        }

        void _auroraTextEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void Document_TextInput(object sender, TextCompositionEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void Document_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void Document_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void Document_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        void Document_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
           throw new Exception("The method or operation is not implemented.");
        }
   
        void Document_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
           throw new Exception("The method or operation is not implemented.");
        }
  
        void _auroraTextEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit sets the document root again, so the host always holds the live
            // FlowDocument, and marks the document changed, so its tab shows the change. Giving the
            // text box its document (UndoAction.Clear) is no edit.
            if (e.UndoAction == UndoAction.Clear)
                return;
            AuroraDocument.DocumentRoot = _auroraTextEditor.Document;
            AuroraDocument.IsDirty = true;
        }

        
        public override bool NewDocument(object objectToEdit)
        {
            // The designer keeps this editor when its own document is chosen again, and the text
            // box is already set up for it.
            if (_auroraTextEditor.Document == objectToEdit)
                return true;
            // Initialize runs before the document is assigned, so the TextChanged handler is
            // attached by the time the text box takes the document.
            this.Initialize();
            // In WPF a null Background leaves a panel's empty areas out of hit testing.
            this.HittestCanvas.Background = null;
            // Any object that is not a FlowDocument gives null here through the as cast.
            _auroraTextEditor.Document = objectToEdit as System.Windows.Documents.FlowDocument;

            Aurora.Tools.MessageBox.Show("Flow document is only partially implemented at this time");
            return true;
        }

        public override IAuroraElement SelectElement(DependencyObject dependencyObject)
        {
            // Only passes the object to the property panel; returns null, with no IAuroraElement
            // for it.
            AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = dependencyObject;
            return null;
        }


        private void LoadComboBox(ComboBox cbo)
        {
            // i counts items as they are added, so each table entry equals its item's index in the
            // list.
            int i = 0;
            cbo.Width = 120;

            Label lbl;

            foreach (FontFamily family in System.Windows.Media.Fonts.SystemFontFamilies)
            {
                lbl = new Label();
                lbl.Content = family.Source;
                lbl.Tag = family.Source;
                // Each item is drawn in its own font.
                lbl.FontFamily = family;
                lbl.FontSize = 12;
                cbo.Items.Add(lbl);
                fonts.Add(family.Source, i);
                i++;
            }

        }
    }




    /// <summary>
    /// RichTextBox with get and set helpers per text property. Setters act only on a non-empty
    /// selection. Getters return a fallback when GetPropertyValue gives no value of the expected
    /// type, as with DependencyProperty.UnsetValue for mixed formatting.
    /// </summary>
    public class AuroraTextEdit : RichTextBox
    {
        /// <summary>
        /// Set by FlowDocumentEditor.Initialize.
        /// </summary>
        public FlowDocumentEditor FlowDocumentEditor;
        ContextMenu contextMenu = new ContextMenu();

        public AuroraTextEdit()
        {

        }

        void MakeSelectionBold(object sender, RoutedEventArgs e)
		{
            SelectionSetHyperlink();
		}

		public void SelectionSetFontWeightBold(FontWeight fontWeight)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.FontWeightProperty, fontWeight);
			}
		}

		public FontWeight SelectionGetFontWeightBold()
		{
			// A selection with mixed weights yields a value that is not a FontWeight, so it reads
			// as Normal.
			object obj = Selection.GetPropertyValue(TextElement.FontWeightProperty);
			if (obj is FontWeight)
			{
				return (FontWeight)obj;
			}
			return FontWeights.Normal;
		}

		public void SelectionSetFontStyle(FontStyle fontStyle)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.FontStyleProperty, fontStyle);
			}
		}

		public FontStyle SelectionGetFontStyle()
		{
			object obj = Selection.GetPropertyValue(TextElement.FontStyleProperty);
			if (obj is FontStyle)
			{
				return (FontStyle)obj;
			}
			return FontStyles.Normal;
		}

		public void SelectionSetBackground(Brush background)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.BackgroundProperty, background);
			}
		}

		public Brush SelectionGetBackground()
		{
			// Both a null background (none set) and a mixed one fall through to White.
			object obj = Selection.GetPropertyValue(TextElement.BackgroundProperty);
			if (obj is Brush)
			{
				return (Brush)obj;
			}
			return Brushes.White;
		}

		public void SelectionSetFontFamily(FontFamily family)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.FontFamilyProperty, family);
			}
		}

		/// <summary>
		/// Returns null for mixed families; FlowDocumentEditor checks for null before using the
		/// result.
		/// </summary>
		public FontFamily SelectionGetFontFamily()
		{
			object obj = Selection.GetPropertyValue(TextElement.FontFamilyProperty);
			if (obj is FontFamily)
			{
				return (FontFamily)obj;                
			}
            return null;            
		}

        public void SelectionSetFontSize(double fontSize)
        {
            TextPointer start = Selection.Start;
            TextPointer end = Selection.End;

           
            if (!Selection.IsEmpty)
            {
                        Selection.ApplyPropertyValue(TextElement.FontSizeProperty, fontSize);
            }

        }

        /// <summary>
        /// When sizes are mixed, the size is read from an empty range at Selection.Start; a
        /// selection running from 12-point into 16-point text returns 12.
        /// </summary>
        public double SelectionGetFontSize()
        {
            object obj = Selection.GetPropertyValue(TextElement.FontSizeProperty);
            if (obj is double)
            {
                return (double)obj;
            }
            TextRange tr = new TextRange(Selection.Start, Selection.Start);
            obj = tr.GetPropertyValue(TextElement.FontSizeProperty);
            return (double)obj;                
        }

		public void SelectionSetFontStretch(FontStretch stretch)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.FontStretchProperty, stretch);
			}
		}

		public FontStretch SelectionGetFontStretch()
		{
			// Mixed or missing stretch reads as Normal, which StretchSelectedText relies on.
			object obj = Selection.GetPropertyValue(TextElement.FontStretchProperty);
			if (obj is FontStretch)
			{
				return (FontStretch)obj;
			}
			return FontStretches.Normal;
		}

		public void SelectionSetForeground(Brush foreground)
		{
			TextPointer start = Selection.Start;
			TextPointer end = Selection.End;

			if (!Selection.IsEmpty)
			{
				Selection.ApplyPropertyValue(TextElement.ForegroundProperty, foreground);
			}
		}

		public Brush SelectionGetForeground()
		{
			// Mixed or unset foreground falls back to Black, matching the reset colour in
			// SetForeground.
			object obj = Selection.GetPropertyValue(TextElement.ForegroundProperty);
			if (obj is Brush)
			{
				return (Brush)obj;
			}
			return Brushes.Black;
		}

        /// <summary>
        /// Splits the Run that contains the selection start into the text before the selection, a
        /// Hyperlink holding the selected text, and the text after it. The selection must lie
        /// inside one Run whose parent is a Paragraph; otherwise the as casts give null.
        /// </summary>
        public void SelectionSetHyperlink()
        {

            TextPointer start = Selection.Start;
            TextPointer end = Selection.End;

            Run currentRun = start.Parent as Run;
            Run firstHalf = new Run();
            Run NextHalf = new Run();

            // The offset back to ElementStart counts the characters before the start plus the
            // Run's opening tag: 5 characters in gives -6, so i is 5 and Remove(5) keeps those 5
            // characters.
            int i = start.GetOffsetToPosition(currentRun.ElementStart) * -1 - 1;
            firstHalf.Text = currentRun.Text.Remove(i);



            Hyperlink link = new Hyperlink();
            link.NavigateUri = new System.Uri("http://www.sample-site.example");
            link.Inlines.Add(Selection.Text);
            link.IsEnabled = true;

            Run run = new Run();
            // The offset to ElementEnd counts the characters after the end plus the closing tag:
            // in a 20-character Run with 4 characters after the selection, i is 5 and Remove(0,
            // 16) keeps the last 4.
            i = end.GetOffsetToPosition(currentRun.ElementEnd);
            run.Text = currentRun.Text.Remove(0, currentRun.Text.Length - i + 1);

            Paragraph p = currentRun.Parent as Paragraph;
            // The three pieces are inserted in order after the original Run, which is removed only
            // after that, so they take its place.
            p.Inlines.InsertAfter(currentRun, firstHalf);
            p.Inlines.InsertAfter(firstHalf, link);
            p.Inlines.InsertAfter(link, run);
            p.Inlines.Remove(currentRun);
        }

    }
}
