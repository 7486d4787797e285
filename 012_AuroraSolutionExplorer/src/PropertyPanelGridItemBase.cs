using System;
using System.Windows.Media;
using Aurora;
using Aurora.Tools;
using System.Windows.Controls;
using System.Reflection;
using System.Windows;
using Aurora.Tools.Utility;

namespace Aurora.SolutionExplorer
{
    #region PropertyPanelGridItemBase

    /// <summary>
    /// This is a base class for a PropertyGridItem in a PropertyPanel.
    /// </summary>
    public abstract class PropertyPanelGridItemBase : IDisposable
    {
        #region Fields

        /// <summary>
        /// Property Changed Event Handler delegate which gets fired when the PropertyValue is changed.
        /// </summary>
        /// <param name="memberInfo">The propert MemberInfo we have inside the datagrid.</param>
        /// <param name="newValue">The new value for the property.</param>
        public delegate void PropertyChangedEventHandler(MemberInfo memberInfo, object newValue);
        /// <summary>
        /// Property Changing Event Handler delegate which gets fired when the property is being changed.
        /// </summary>
        /// <param name="memberInfo">The property MemberInfo we have inside the datagrid.</param>
        /// <param name="newValue">The new value for the Property.</param>
        /// <param name="oldValue">The current property value, as the new value hasn't been assigned yet.</param>
        public delegate bool PropertyChangingEventHandler(MemberInfo memberInfo, object newValue, object oldValue);
        /// <summary>
        /// Property Cleared Event Handler delegate which gets fired when the Property Value is cleared.
        /// </summary>
        /// <param name="memberInfo">The property MemberInfo we have inside the datagrid.</param>
        public delegate void PropertyClearedEventHandler(MemberInfo memberInfo);

        /// <summary>
        /// Holds the Grid which the PropertyGridItem exists on
        /// </summary>
        public Grid PropertyGrid;

        /// <summary>
        /// The Row inside the Grid that the PropertyGridItem is set on.
        /// </summary>
        protected int rowNumber;

        /// <summary>
        /// The DependencyObject represents the selected object which has been selected by the user.
        /// </summary>
        protected DependencyObject d;

        /// <summary>
        /// If the user selects multiple objects, then this holds an array of those objects.
        /// </summary>
        protected object[] _selectedObjects;

        /// <summary>
        /// Holds the Property value.
        /// </summary>
        protected object _propertyValue;

        /// <summary>
        /// Property Changed Event which fires when the PropertyValue is changed.
        /// </summary>
        private PropertyChangedEventHandler m_eventHandlerPropertyChanged;
        /// <summary>
        /// Property Changing Event which fires when the PropertyValue is changing.
        /// </summary>
        private PropertyChangingEventHandler m_eventHandlerPropertyChanging;
        /// <summary>
        /// Property Changed Event which fires when the PropertyValue is Cleared.
        /// </summary>
        private PropertyClearedEventHandler m_eventHandlerPropertyCleared;

        /// <summary>
        /// Holds the label of the datagrid item which hold the property name.
        /// </summary>
        private Label textPropertyName = new Label();

        /// <summary>
        /// Represents a reflection field or property   
        /// </summary>
        public MemberInfo _MemberInfo;

        /// <summary>
        /// Holds the reflection DependencyProperty
        /// </summary>
        public DependencyProperty DependencyProperty;

        /// <summary>
        /// Holds the CurrentDesigner.
        /// </summary>
        public Aurora.Interfaces.IAuroraDesigner AuroraDesigner;

        /// <summary>
        /// Holds a tag for free use.
        /// </summary>
        public Object Tag;
        #endregion

        #region Constructor

        /// <summary>
        /// If selectedObject is neither a DependencyObject nor an object array, both d and
        /// _selectedObjects stay null. Later lookups that depend on either of them then find
        /// nothing.
        /// </summary>
        public PropertyPanelGridItemBase(MemberInfo memberInfo, object selectedObject)
        {
            _MemberInfo = memberInfo;
            d = selectedObject as DependencyObject;

            if (d == null)
            {
                _selectedObjects = selectedObject as object[];
            }
            
            textPropertyName.Height = 25;
            textPropertyName.Focusable = true;


            // The label drops every occurrence of "Property", not just the suffix. For example,
            // "TopProperty" becomes "Top".
            if (memberInfo.Name.EndsWith("Property"))
            {
                textPropertyName.Content = memberInfo.Name.Replace("Property", "");
            }
            else
            {
                textPropertyName.Content = memberInfo.Name;
            }
        }

        #endregion

        /// <summary>
        /// Disposes the class.
        /// </summary>
        public virtual void Dispose()
        {
            _propertyValue = null;
            d = null;
            _MemberInfo = null;
        }

        #region Public Interface

        /// <summary>
        /// The AuroraDocument that the PropertyGridItem represents.
        /// </summary>
        public Aurora.Interfaces.IAuroraDocument AuroraDocument
        {
            get
            {
                // This returns null when no edit window is open, so callers must check before
                // using the document.
                if (this.AuroraDesigner.CurrentEditWindow == null) return null;
                return this.AuroraDesigner.CurrentEditWindow.AuroraDocument;
            }
        }

        /// <summary>
        /// Gets the row number on which the property grid item is set.
        /// </summary>
        public int RowNumber
        {
            get
            { return rowNumber; }
            // Setting the row is what adds this item's controls to PropertyGrid. PropertyGrid must
            // be assigned before the row is set. Setting the row a second time adds the same label
            // again.
            set
            {
                rowNumber = value;
                OnRowNumberSet();
            }
        }

        /// <summary>
        /// Adds an edit item to the Grid
        /// </summary>
        /// <param name="elem">The UIElement to add</param>
        protected void AddEditItemToGrid(UIElement elem)
        {
            this.PropertyGrid.Children.Add(elem);
            Grid.SetColumn(elem, 1);
            Grid.SetRow(elem, this.rowNumber);
        }

        /// <summary>
        /// Called when the Row number is set. This method adds the PropertyName label to the Grid.
        /// </summary>
        protected virtual void OnRowNumberSet()
        {
            Grid.SetRow(this.textPropertyName, this.rowNumber);
            // The label gets no column, so it stays in column 0. Edit controls go to column 1.
            this.PropertyGrid.Children.Add(this.textPropertyName);
        }

        #endregion

        #region PropertyPanel Events

        /// <summary>
        /// Gets the PropertyValue for the Item. When set, fires an event notifying the system that the value has changed.
        /// </summary>
        public object PropertyValue
        {
            get { return _propertyValue; }
            set
            {
                if (value != null)
                {
                    // Infinite doubles are dropped before listeners are asked. No change or
                    // highlight happens for them.
                    if (value.GetType() == typeof(double) && Double.IsInfinity((double)value)) return;
                }

                // A veto from a PropertyChanging listener keeps the old value. The name is still
                // re-highlighted against that old value.
                if (FirePropertyChangingEvent(value))
                {
                    _propertyValue = value;
                    this.PropertyValueChanged();
                    FirePropertyChangedEvent();
                }

                HighlightActiveValue();
            }
        }

        /// <summary>
        /// Fires when the property value has changed.
        /// </summary>
        protected virtual void PropertyValueChanged() { }

        /// <summary>
        /// Unlike the PropertyValue setter, this sets the value without raising the changing or
        /// changed events. It is meant for loading the current value into the editor.
        /// </summary>
        internal void SetInitialValue(object value)
        {
            _propertyValue = value;
            this.PropertyValueChanged();

            HighlightActiveValue();
        }

        protected virtual void HighlightActiveValue(bool IsDefaultValue) { }

        private void HighlightActiveValue()
        {
            if (DependencyProperty != null)
            {
                // Only items with a DependencyProperty assigned get bold or normal styling.
                // Otherwise HighlightActiveValue(bool) is never called.
                if (Tools.Utility.Functions.AreSameValue(DependencyProperty.DefaultMetadata.DefaultValue, this._propertyValue))
                {
                    this.textPropertyName.FontWeight = System.Windows.FontWeights.Normal;
                    HighlightActiveValue(true);
                }
                else
                {
                    this.textPropertyName.FontWeight = System.Windows.FontWeights.Bold;
                    HighlightActiveValue(false);
                }
            }
        }

        /// <summary>
        /// This method raises the Property Changed event when called.
        /// </summary>
        private void FirePropertyChangedEvent()
        {
            if (this.m_eventHandlerPropertyChanged != null)
                this.m_eventHandlerPropertyChanged(_MemberInfo, this.PropertyValue);
        }

        /// <summary>
        /// This method raises the Property Changing event when called. This allows the user to
        /// cancel property changes.
        /// </summary>
        /// <param name="newValue">The new value which the Property is just about to change to.</param>
        /// <returns>Returns true if no one has attached an event. If someone has attached an event, then this event returns whether
        /// or not they allow the property to actually proceed in changing.</returns>
        private bool FirePropertyChangingEvent(Object newValue)
        {
            if (this.m_eventHandlerPropertyChanging != null)
            {
                // Only the last handler's return value decides whether the change goes ahead,
                // because a multicast delegate returns its final result. That is why more than one
                // handler is reported.
                if (m_eventHandlerPropertyChanging.GetInvocationList().Length > 1)
                {
                    Aurora.Tools.MessageBox.Show("The grid item property changing event has multiple events attached which could cause problems.", "Debug Message");
                }
                // The old value is read before the new value is stored, so listeners see both
                // values.
                bool bAllow = m_eventHandlerPropertyChanging(_MemberInfo, newValue, this.PropertyValue);
                return bAllow;
            }
            return true;
        }

        /// <summary>
        /// This method raises the Property Cleared event when called. This allows the user to clear the property
        /// value.
        /// </summary>
        protected void FirePropertyClearedEvent()
        {
            if (this.m_eventHandlerPropertyCleared != null)
                this.m_eventHandlerPropertyCleared(_MemberInfo);
        }

        /// <summary>
        /// Represents a EventHandler for when the Property is Changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyChanged -= value;
                }
            }
        }
        /// <summary>
        /// Represents an EventHandler for when the Property is Changing.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyChanging += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyChanging -= value;
                }
            }
        }
        /// <summary>
        /// Represents an EventHandler for when the Property is Cleared.
        /// </summary>
        public event PropertyClearedEventHandler PropertyCleared
        {
            add
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyCleared += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.m_eventHandlerPropertyCleared -= value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the DependencyProperty object instance from the supplied member info
        /// </summary>
        /// <param name="memberInfo">The member info of the expected dependency property</param>
        /// <returns>The dependency property from the selected object</returns>
        protected DependencyProperty DependencyPropertyFromMemberInfo(MemberInfo memberInfo)
        {
            DependencyProperty dependencyProperty = null;

            FieldInfo depField = memberInfo as FieldInfo;

            // For a CLR property, the code looks for a public static field named Name + "Property"
            // on the selected object's type and its base types. For example, Width is matched to
            // WidthProperty.
            if (depField == null && memberInfo is PropertyInfo)
            {
                // its not a DependencyProperty so find the matching one
                PropertyInfo propInfo = (PropertyInfo)memberInfo;
                Type objType = null;

                if (d != null)
                    objType = d.GetType();
                else if (_selectedObjects != null)
                    objType = _selectedObjects[0].GetType();

                while (objType != null && depField == null)
                {
                    depField = objType.GetField(propInfo.Name + "Property");
                    objType = objType.BaseType; // work up the hierarchy!
                }
            }

            // if still null then there is no dependency property
            if (depField != null)
            {
                // The field is static, so the instance passed to GetValue only satisfies the
                // reflection call.
                if (d != null)
                    dependencyProperty = (DependencyProperty)depField.GetValue(d);
                else if (_selectedObjects != null)
                    dependencyProperty = (DependencyProperty)depField.GetValue(_selectedObjects[0]);
            }

            return dependencyProperty;
        }
    }
    #endregion

    #region BrushEditGridItem

    /// <summary>
    /// This brush editor displays a button that allows use of the BrushEditor.
    /// </summary>
    public class BrushEditGridItem : PropertyPanelGridItemBase
    {
        Button launchEditorButton = new Button();

        public BrushEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
            launchEditorButton.Width = 25;
            launchEditorButton.HorizontalAlignment = HorizontalAlignment.Left;

            launchEditorButton.Click += new RoutedEventHandler(launchEditorButton_Click);
        }

        public override void Dispose()
        {
            // This override does not call base.Dispose, so the base fields are not cleared.
            launchEditorButton.Click -= new RoutedEventHandler(launchEditorButton_Click);
        }

        protected override void OnRowNumberSet()
        {
            base.OnRowNumberSet();
            Grid.SetColumn(this.launchEditorButton, 1);
            Grid.SetRow(this.launchEditorButton, this.rowNumber);

            this.PropertyGrid.Children.Add(this.launchEditorButton);
        }

        void launchEditorButton_Click(object sender, RoutedEventArgs e)
        {
            CompactBrushDialog brushEditor = new CompactBrushDialog(AuroraDesigner.ThemeManager.ApplicationTheme.ResourceDictionary);
            brushEditor.Owner = AuroraDesigner.Owner;
            brushEditor.NewBrush = PropertyValue as Brush;
            if (AuroraDocument != null)
            {
                brushEditor.AuroraDocumentRoot = AuroraDocument.EditableRoot;
                brushEditor.InitialDirectory = AuroraDocument.DesignerPanel.SupportingFilesFolder;
            }

            // The dialog is given the target object and property, which it may change directly
            // while it is open. OldBrush keeps the value from before the dialog opened so it can
            // be put back.
            Object OldBrush = PropertyValue;
            brushEditor.TargetObject = d;
            brushEditor.TargetDependencyProperty = DependencyPropertyFromMemberInfo(_MemberInfo);
            brushEditor.ShowDialog();
            if (brushEditor.DialogResult != null && brushEditor.DialogResult.Value == true)
            {
                if (brushEditor.NewBrush == null)
                {
                    FirePropertyClearedEvent();
                }
                else
                {
                    // Before going through PropertyValue, the old brush is written back onto the
                    // target. This makes the changing and changed events run from the real prior
                    // state.
                    if (brushEditor.TargetObject != null)
                    {
                        brushEditor.TargetObject.SetValue(brushEditor.TargetDependencyProperty, OldBrush);
                    }
                    PropertyValue = brushEditor.NewBrush;
                }
            }
            else
            {
                // When the dialog is cancelled, any preview the dialog applied is undone. A single
                // target that had no value is cleared; otherwise the old brush is restored.
                if (OldBrush == null && brushEditor.TargetObject != null)
                    FirePropertyClearedEvent();
                else
                {
                    try
                    {
                        brushEditor.TargetObject.SetValue(brushEditor.TargetDependencyProperty, OldBrush);
                    }
                    catch { }
                }
            }
        }

        protected override void PropertyValueChanged()
        {
            if (PropertyValue != null)
            {
                launchEditorButton.Background = PropertyValue as Brush;
            }
            else
            {
                launchEditorButton.Background = Brushes.White;
            }
        }
    }
    #endregion

    #region PrimitveEdit
    /// <summary>
    /// Edits a primitive value through a text box.
    /// </summary>
    public class PrimitiveEditGridItem : PropertyPanelGridItemBase
    {
        public delegate void StoppedEditingEventHandler();

        private StoppedEditingEventHandler m_eventHander;

        public event StoppedEditingEventHandler StoppedEditingEvent
        {
            add
            {
                lock (this)
                {
                    this.m_eventHander += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.m_eventHander -= value;
                }
            }
        }

        public PrimitiveEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
            // At this point Tag has not been set yet, so this usually yields "". The unit is
            // looked up again when the value is converted or changed.
            _lengthUnit = _getLengthUnit();
        }

        protected override void HighlightActiveValue(bool IsDefaultValue)
        {
            if (_textBox != null)
            {
                if (IsDefaultValue)
                {
                    this._textBox.FontWeight = System.Windows.FontWeights.Normal;
                }
                else
                {
                    this._textBox.FontWeight = System.Windows.FontWeights.Bold;
                }
            }
        }


        private string _lengthUnit = "";

        TextBox _textBox = new TextBox();


        public override void Dispose()
        {
            _textBox.LostFocus -= new RoutedEventHandler(_textBox_LostFocus);
            _textBox.KeyDown -= new System.Windows.Input.KeyEventHandler(_textBox_KeyDown);
        }

        protected override void OnRowNumberSet()
        {
            base.OnRowNumberSet();
            _textBox.HorizontalAlignment = HorizontalAlignment.Left;
            _textBox.MinWidth = 60;
            this._textBox.Focusable = true;

            this._textBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            this._textBox.Height = 23;
            this._textBox.Padding = new Thickness(3);
            _textBox.LostFocus += new RoutedEventHandler(_textBox_LostFocus);
            _textBox.KeyDown += new System.Windows.Input.KeyEventHandler(_textBox_KeyDown);

            // NaN is shown as "Auto", which matches how WPF treats NaN for Width and Height.
            if (PropertyValue is Double && Double.IsNaN((Double)PropertyValue))
            {
                _textBox.Text = "Auto";
            }
            else if (PropertyValue is Double && Double.IsInfinity((Double)PropertyValue))
            {
                _textBox.Text = "Infinity";
            }
            else if (_lengthUnit.Length > 0)
                _textBox.Text = Tools.Toolkit.PixelsToLengthUnit((Double)PropertyValue, _lengthUnit);
            else
                _textBox.Text = Convert.ToString(PropertyValue);

            AddEditItemToGrid(_textBox);
        }

        private string _getLengthUnit()
        {
            bool bIsLengthUnitRequired = false;
            try
            {
                PropertyInfo propInfo = _MemberInfo as PropertyInfo;
                if (propInfo != null)
                {
                    bIsLengthUnitRequired = PropertyLengthConversion.GetSingleton().IsLengthUnitRequired(propInfo.Name, propInfo.PropertyType);
                }
                FieldInfo fieldInfo = _MemberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    bIsLengthUnitRequired = PropertyLengthConversion.GetSingleton().IsLengthUnitRequired(fieldInfo.Name, fieldInfo.FieldType);
                }
            }
            catch
            {
                return "";
            }

            if (bIsLengthUnitRequired)
            {
                // The unit is known only when Tag holds the property panel. Without the panel no
                // unit is applied, even for length properties.
                Aurora.Interfaces.IPropertyPanel pp = this.Tag as Aurora.Interfaces.IPropertyPanel;
                if (pp != null)
                {
                    return (Toolkit.DrawingUnitToLengthUnit(pp.DrawingUnit));
                }

            }

            return "";
        }


        /// <summary>
        /// The value is committed on lost focus only if a key was pressed. Just clicking in and out
        /// commits nothing.
        /// </summary>
        void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (bIsDirty)
            {
                this._textBox_SetValue(this._textBox.Text);
                this.StopEditing();
            }
        }

        /// <summary>
        /// Converts the string value and assigns it to the PropertyGridItem.
        /// </summary>
        /// <param name="stringValue">The string value which is entered in the text box.</param>
        public virtual void ConvertValue(string stringValue)
        {
            //This just gets the lengthUnit if the property requires it (Like Top/Left etc).
            _lengthUnit = _getLengthUnit();

            try
            {
                bool bNeedLenghtUnit = false;
                PropertyInfo propInfo = _MemberInfo as PropertyInfo;
                if (propInfo != null)
                {
                    if (PropertyLengthConversion.GetSingleton().IsLengthUnitRequired(propInfo.Name, propInfo.PropertyType))
                    {
                        bNeedLenghtUnit = true;
                    }
                    else
                    {
                        PropertyValue = Convert.ChangeType(stringValue, propInfo.PropertyType);
                    }
                }
                FieldInfo fieldInfo = _MemberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    if (PropertyLengthConversion.GetSingleton().IsLengthUnitRequired(fieldInfo.Name, fieldInfo.FieldType))
                    {
                        bNeedLenghtUnit = true;
                    }
                    else
                    {
                        DependencyProperty d1 = (DependencyProperty)fieldInfo.GetValue(d);
                        PropertyValue = Convert.ChangeType(stringValue, d1.PropertyType);
                    }
                }

                // Length properties are parsed with units. A bare number gets the panel's current
                // unit added first. For example, "10" becomes "10" followed by that unit, and is
                // then converted to pixels.
                if (bNeedLenghtUnit == true)
                {
                    if (Toolkit.IsDoubleOnly(stringValue))
                    {
                        stringValue = stringValue.Trim() + _lengthUnit;
                    }

                    // Conversion or parse errors are ignored, so the old value and old text stay
                    // in place.
                    PropertyValue = Toolkit.LengthUnitToPixels(stringValue);
                }
            }
            catch (Exception)
            {
            }
        }

        private void _textBox_SetValue(string entered)
        {
            ConvertValue(entered);
            bIsDirty = false;
        }

        protected override void PropertyValueChanged()
        {
            _lengthUnit = _getLengthUnit();
            if (PropertyValue is Double && Double.IsNaN((Double)PropertyValue))
            {
                _textBox.Text = "Auto";
                return;
            }


            if (this._lengthUnit.Length > 0)
                this._textBox.Text = Tools.Toolkit.PixelsToLengthUnit((Double)PropertyValue, _lengthUnit);
            else
                _textBox.Text = Convert.ToString(PropertyValue);
        }

        bool bIsDirty;
        void _textBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bIsDirty = true;
            if (e.Key == System.Windows.Input.Key.Return)
            {
                this._textBox_SetValue(this._textBox.Text);
                this.StopEditing();
            }
        }

        private void StopEditing()
        {
            if (m_eventHander != null)
                m_eventHander();
        }
    }
    #endregion

    #region Thickness
    /// <summary>
    /// This class is a Primitive Edit item which converts a string of 4 or less Lengths (Double)
    /// into a CornerRadius for the PropertyGridItem.
    /// </summary>
    public class CornerRadiusEditGridItem : PrimitiveEditGridItem
    {
        private CornerRadiusConverter thicknessConverter =
            new CornerRadiusConverter();

        public CornerRadiusEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
        }

        /// <summary>
        /// CornerRadiusConverter accepts one value or four comma-separated values. Invalid text is
        /// ignored. The checks against PropertyInfo and FieldInfo only make sure the member is one
        /// of those kinds.
        /// </summary>
        public override void ConvertValue(string stringValue)
        {
            try
            {
                PropertyInfo propInfo = _MemberInfo as PropertyInfo;
                if (propInfo != null)
                {
                    PropertyValue = thicknessConverter.ConvertFromString(stringValue);
                }
                FieldInfo fieldInfo = _MemberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    PropertyValue = thicknessConverter.ConvertFromString(stringValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }
    /// <summary>
    /// This class is a Primitive Edit item which converts a string of 4 Lengths (Double)
    /// into a Thickness for the PropertyGridItem.
    /// </summary>
    public class ThicknessEditGridItem : PrimitiveEditGridItem
    {
        private ThicknessConverter thicknessConverter =
            new ThicknessConverter();

        public ThicknessEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
        }

        /// <summary>
        /// ThicknessConverter accepts one, two or four values. For example, "1,2" gives a left and
        /// right of 1 and a top and bottom of 2. Invalid text leaves the value unchanged.
        /// </summary>
        public override void ConvertValue(string stringValue)
        {
            try
            {
                PropertyInfo propInfo = _MemberInfo as PropertyInfo;
                if (propInfo != null)
                {
                    PropertyValue = thicknessConverter.ConvertFromString(stringValue);
                }

                FieldInfo fieldInfo = _MemberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    PropertyValue = thicknessConverter.ConvertFromString(stringValue);
                }
            }
            catch (Exception)
            {
            }
        }
    }
    #endregion

    #region BooleanEdit

    /// <summary>
    /// Represents a boolean value for Booleans (CheckBoxes)
    /// </summary>
    public class BoolEditGridItem : PropertyPanelGridItemBase
    {
        CheckBox _check;

        public BoolEditGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
            _check = new System.Windows.Controls.CheckBox();
            _check.Click += new RoutedEventHandler(_check_Click);
            _check.VerticalAlignment = VerticalAlignment.Center;
        }


        protected override void HighlightActiveValue(bool IsDefaultValue)
        {
            if (IsDefaultValue)
            {
                this._check.FontWeight = System.Windows.FontWeights.Normal;
            }
            else
            {
                this._check.FontWeight = System.Windows.FontWeights.Bold;
            }
        }

        public override void Dispose()
        {
            _check.Click -= new RoutedEventHandler(_check_Click);
        }

        protected override void OnRowNumberSet()
        {
            base.OnRowNumberSet();

            Grid.SetColumn(this._check, 1);
            Grid.SetRow(this._check, this.rowNumber);

            this.PropertyGrid.Children.Add(this._check);
        }

        protected override void PropertyValueChanged()
        {
            try
            {
                // Convert.ToBoolean(null) returns false, so a null value shows as unchecked rather
                // than as the indeterminate state.
                bool b = Convert.ToBoolean(PropertyValue);
                if (b)
                {
                    this._check.IsChecked = true;
                }
                else
                {
                    this._check.IsChecked = false;
                }
            }
            catch
            {
                // If the value cannot be converted, the check box switches to three-state mode and
                // the value is treated as a bool?. A non-bool value would throw from this cast.
                this._check.IsThreeState = true;
                this._check.IsChecked = (Nullable<bool>)PropertyValue;
            }
        }

        private void _check_Click(object sender, RoutedEventArgs e)
        {
            if (_check.IsThreeState)
            {
                // In three-state mode the check box passes on its own value, which may be null, so
                // listeners can receive an indeterminate value.
                PropertyValue = _check.IsChecked;
            }
            else if (_check.IsChecked != null && _check.IsChecked.Value == true)
            {
                PropertyValue = true;
            }
            else
            {
                PropertyValue = false;
            }
        }
    }
    #endregion

    #region BitmapEffectGridItem

    /// <summary>
    /// Lets the user pick a bitmap effect for the property from a ComboBox.
    /// </summary>
    public class BitmapEffectGridItem : PropertyPanelGridItemBase
    {
        protected ComboBox _comboBox = new ComboBox();
        /// <summary>
        /// Stays false until LoadComboBox has filled the list, and while PropertyValueChanged
        /// shows a value, so a selection made by the code does not replace the effect.
        /// </summary>
        private bool _loaded = false;

        public BitmapEffectGridItem(MemberInfo memberInfo, object selectedObject)
            : base(memberInfo, selectedObject)
        {
            _comboBox.IsEditable = true;
            _comboBox.Height = 25;
            _comboBox.SelectionChanged += new SelectionChangedEventHandler(_comboBox_SelectionChanged);
            _comboBox.HorizontalAlignment = HorizontalAlignment.Left;
        }

        protected override void HighlightActiveValue(bool IsDefaultValue)
        {
            if (IsDefaultValue)
            {
                _comboBox.FontWeight = System.Windows.FontWeights.Normal;
            }
            else
            {
                _comboBox.FontWeight = System.Windows.FontWeights.Bold;
            }
        }

        public override void Dispose()
        {
            _comboBox.SelectionChanged -= new SelectionChangedEventHandler(_comboBox_SelectionChanged);
        }

        protected override void OnRowNumberSet()
        {
            base.OnRowNumberSet();
            // The items are loaded only once for this combo box.
            if (_comboBox.Items.Count == 0)
            {
                LoadComboBox();
            }
            _comboBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            _comboBox.MinWidth = 50;
            Grid.SetColumn(_comboBox, 1);
            Grid.SetRow(_comboBox, this.rowNumber);
            this.PropertyGrid.Children.Add(_comboBox);
        }

        protected override void PropertyValueChanged()
        {
            try
            {
                if (!_loaded) return;
                _loaded = false;
                // The same selection is applied once for each item in the list. When the list is
                // empty, nothing is selected.
                foreach (Object obj in _comboBox.Items)
                {

                    if (this.PropertyValue == null)
                    {
                        _comboBox.SelectedIndex = 0;
                    }
                    else if (this.PropertyValue is System.Windows.Media.Effects.BlurBitmapEffect)
                    {
                        _comboBox.SelectedIndex = 1;
                    }
                    else if (this.PropertyValue is System.Windows.Media.Effects.DropShadowBitmapEffect)
                    {
                        _comboBox.SelectedIndex = 2;
                    }
                    else
                    {
                        _comboBox.SelectedIndex = 3;
                    }
                }
            }
            catch { }
            _loaded = true;
        }

        private void LoadComboBox()
        {
            // The order of these items sets the indexes used elsewhere: None is 0, Blur is 1, Drop
            // Shadow is 2 and Outer Glow is 3.
            AddComboBoxItem(null, "None");
            AddComboBoxItem(typeof(System.Windows.Media.Effects.BlurBitmapEffect), "Blur");
            AddComboBoxItem(typeof(System.Windows.Media.Effects.DropShadowBitmapEffect), "Drop Shadow");
            AddComboBoxItem(typeof(System.Windows.Media.Effects.OuterGlowBitmapEffect), "Outer Glow");

            if (PropertyValue != null)
            {
                if (this.PropertyValue is System.Windows.Media.Effects.BlurBitmapEffect)
                {
                    _comboBox.SelectedIndex = 1;
                }
                else if (this.PropertyValue is System.Windows.Media.Effects.DropShadowBitmapEffect)
                {
                    _comboBox.SelectedIndex = 2;
                }
                else if (this.PropertyValue is System.Windows.Media.Effects.OuterGlowBitmapEffect)
                {
                    _comboBox.SelectedIndex = 3;
                }
            }
            _loaded = true;
        }

        private void AddComboBoxItem(Type effect, string Name)
        {
            Label lbl = new Label();
            lbl.Height = 25;
            lbl.Content = Name;
            lbl.Tag = effect;

            _comboBox.Items.Add(lbl);
        }

        void _comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!_loaded) return;
                // Each label's Tag holds the effect type. A null Tag, which is the "None" item,
                // clears the value. Any other item creates a new instance with default settings.
                Label label = e.AddedItems[0] as Label;
                Type type = label.Tag as Type;
                if (type == null)
                {
                    PropertyValue = null;
                    return;
                }

                PropertyValue = type.Assembly.CreateInstance(type.FullName);
            }
            catch
            {
            }
        }
    }
    #endregion
}
