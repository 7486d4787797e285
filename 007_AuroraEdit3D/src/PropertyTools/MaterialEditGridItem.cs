using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Aurora.SolutionExplorer;
using Aurora.Tools;

namespace Aurora.Edit3D.PropertyTools
{
    /// <summary>
    /// Property panel item for a Material, such as GeometryModel3D.Material: a button painted with
    /// the material's brush that opens the brush dialog; the brush chosen there becomes a
    /// DiffuseMaterial.
    /// </summary>
    public class MaterialEditGridItem : PropertyPanelGridItemBase
    {
        Button launchEditorButton = new Button();

        public MaterialEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
            launchEditorButton.Width = 25;
            launchEditorButton.HorizontalAlignment = HorizontalAlignment.Left;

            launchEditorButton.Click += new RoutedEventHandler(launchEditorButton_Click);
        }

        public override void Dispose()
        {
            launchEditorButton.Click -= new RoutedEventHandler(launchEditorButton_Click);
        }

        protected override void OnRowNumberSet()
        {
            base.OnRowNumberSet();
            Grid.SetColumn(this.launchEditorButton, 1);
            Grid.SetRow(this.launchEditorButton, this.rowNumber);

            this.PropertyGrid.Children.Add(this.launchEditorButton);
        }

        /// <summary>
        /// The brush of a diffuse, specular or emissive material; null for other materials.
        /// </summary>
        private static Brush MaterialBrush(Material material)
        {
            if (material is DiffuseMaterial)
                return (material as DiffuseMaterial).Brush;
            if (material is SpecularMaterial)
                return (material as SpecularMaterial).Brush;
            if (material is EmissiveMaterial)
                return (material as EmissiveMaterial).Brush;
            return null;
        }

        void launchEditorButton_Click(object sender, RoutedEventArgs e)
        {
            CompactBrushDialog brushEditor = new CompactBrushDialog(AuroraDesigner.ThemeManager.ApplicationTheme.ResourceDictionary);
            brushEditor.Owner = AuroraDesigner.Owner;
            brushEditor.NewBrush = MaterialBrush(PropertyValue as Material);
            if (AuroraDocument != null)
            {
                brushEditor.AuroraDocumentRoot = AuroraDocument.EditableRoot;
                brushEditor.InitialDirectory = AuroraDocument.DesignerPanel.SupportingFilesFolder;
            }

            // The dialog previews on the model itself only for GeometryModel3D.Material, the one
            // material property it knows to wrap the brush for.
            Object OldMaterial = PropertyValue;
            DependencyProperty dp = DependencyPropertyFromMemberInfo(_MemberInfo);
            if (dp == GeometryModel3D.MaterialProperty)
            {
                brushEditor.TargetObject = d;
                brushEditor.TargetDependencyProperty = dp;
            }
            brushEditor.ShowDialog();
            if (brushEditor.DialogResult != null && brushEditor.DialogResult.Value == true)
            {
                if (brushEditor.NewBrush == null)
                {
                    FirePropertyClearedEvent();
                }
                else
                {
                    // The old material is put back first, so the change is recorded from the real
                    // prior state.
                    if (brushEditor.TargetObject != null)
                    {
                        brushEditor.TargetObject.SetValue(dp, OldMaterial);
                    }
                    PropertyValue = new DiffuseMaterial(brushEditor.NewBrush);
                }
            }
            else if (brushEditor.TargetObject != null)
            {
                // A cancelled dialog takes back its preview.
                if (OldMaterial == null)
                    FirePropertyClearedEvent();
                else
                    brushEditor.TargetObject.SetValue(dp, OldMaterial);
            }
        }

        protected override void PropertyValueChanged()
        {
            Brush brush = MaterialBrush(PropertyValue as Material);
            launchEditorButton.Background = brush != null ? brush : Brushes.White;
        }
    }
}
