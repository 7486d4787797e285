/*
 * Runs the 3D editor on top of the 2D edit window. An overlay viewport placed over the edited
 * Viewport3D draws the handles, and an Editor3DManager, updated by a 25 ms timer, does picking,
 * scene editing and camera control. Mouse input goes first to an active 3D command, then to a held
 * handle or a camera drag, and otherwise selects the picked model. Scene editing is ended and the
 * editor camera is written into the document's Viewport3D on deactivation, export and document
 * serialization, then begun again afterwards. While the window is active, property changes
 * reported by the document are applied to the live objects.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Aurora.Common;
using Aurora.Edit2D.Editors;
using Aurora.Edit3D.Abstracts;
using Aurora.Edit3D.Commands;
using Aurora.Edit3D.Dialogs;
using Aurora.Edit3D.Model3DElement;
using Aurora.Interfaces;
using Aurora.Interfaces.Services;
using Aurora.Tools;
using MessageBox = Aurora.Tools.MessageBox;

namespace Aurora.Edit3D
{
    public class EditWindow3D : EditWindow2D
    {
        public Viewport3D GetAdornerViewport()
        {
            return _AdornerViewport;
        }

        public Model3DGroup GetAdornerModelGroup()
        {
            return _AdornerModelGroup;
        }

        public Editor3DManager GetEditor3DManager()
        {
            return _Editor3DManager;
        }

        #region Properties

        /// <summary>
        /// Overlay viewport that holds only a white ambient light and _AdornerModelGroup.
        /// MakeCanvasSameSize keeps it aligned with the edited viewport, so handles line up with
        /// the scene.
        /// </summary>
        private Viewport3D _AdornerViewport = new Viewport3D();
        /// <summary>
        /// Everything in this group is drawn in the overlay. GetAdornerModelGroup hands it out, and
        /// Dispose does not null it.
        /// </summary>
        private Model3DGroup _AdornerModelGroup = new Model3DGroup();
        private Editor3DManager _Editor3DManager = new Editor3DManager();
        /// <summary>
        /// Calls Editor3DManager.Update every 25 ms. It is started by Initialize, by activation and
        /// by leaving design mode, and stopped by deactivation and by entering design mode.
        /// </summary>
        private DispatcherTimer _RenderTimer = new DispatcherTimer();
        /// <summary>
        /// True from a left press on empty space until its release. While it is set, mouse moves go
        /// to the camera controller.
        /// </summary>
        private bool _bCameraDragging = false;
        /// <summary>
        /// Handle that is currently pressed. While it is non-null, mouse moves go to its owner and
        /// hover tracking pauses.
        /// </summary>
        private Model3DAdornerTag _ActiveAdorner = null;
        /// <summary>
        /// Handle under the pointer. Enter and leave notices are sent only when this changes.
        /// </summary>
        private GeometryModel3D _MouseOverAdorner = null;
        private TransformMode _TransformMode = TransformMode.TRANSLATE;
        /// <summary>
        /// Set by CommandManager_CommandAdded for a 3D command that is still active. While it is
        /// set, that command gets all mouse input and the camera controller is disabled.
        /// </summary>
        private AbstractCommand3D _CurrentActive3DCommand = null;
        /// <summary>
        /// Editor camera saved by EditorSerializationBegin and put back by EditorSerializationEnd.
        /// </summary>
        private PerspectiveCamera cameraHolderForSerialization = null;

        #endregion //Properties

        #region Constructors and Destructor

        /// <summary>
        /// The command handler is hooked for the life of the window and removed in Dispose. The
        /// document serialization handlers are hooked later, in NewDocument.
        /// </summary>
        public EditWindow3D(IAuroraDocument document) : base(document)
        {
            CommandManager.CommandAdded += new CommandAddedEventHandler(CommandManager_CommandAdded);
            EditorType = AuroraEditorType.Editor3D;
        }

        ~EditWindow3D()
        {
            try
            {
                Console.WriteLine("3D Editor finalized");
            }
            catch (Exception ex)
            {
                //This is caused by the Garbage Collector collecting the last instance of the WPF 
                //framework when the application is terminating.  It is safe to just eat this
                //exception
            }
        }

        /// <summary>
        /// Removes the command, serialization and timer handlers this class added, then drops its
        /// references. The four document change handlers are removed only by Activate(false).
        /// </summary>
        public override void Dispose()
        {
            // A new delegate for the same method on the same instance compares equal, so this
            // removes the one added in the constructor.
            CommandManager.CommandAdded -= new CommandAddedEventHandler(CommandManager_CommandAdded);
            AuroraDocument.EditorSerializationBegin -=
                new DocumentEventHandler(AuroraDocument_EditorSerializationBegin);
            AuroraDocument.EditorSerializationEnd -=
                new DocumentEventHandler(AuroraDocument_EditorSerializationEnd);
            _RenderTimer.Tick -= new EventHandler(_RenderTimer_Tick);
            _RenderTimer = null;
            ActiveLayer = null;
            // The viewport and manager are nulled after the manager is disposed, so
            // GetAdornerViewport and GetEditor3DManager return null after this.
            _AdornerViewport = null;
            _Editor3DManager.Dispose();
            _Editor3DManager = null;
            base.Dispose();
        }

        #endregion //Constructors and Destructor

        #region Toolbar
        /// <summary>
        /// Use this to create custom toolbar entries per editor.
        /// </summary>
        protected override void OnCreateToolbarEntries()
        {
            // Move, Rotate and Scale only switch TransformMode. Import runs an
            // ImportGeometryCommand through the command manager.
            Button moveButton = Aurora.Common.ControlPanel.AuroraButton.CreateAuroraButton("Move", "Move3D.xaml", null);
            toolbarControls.Add(moveButton);
            moveButton.Click += new RoutedEventHandler(moveButton_Click);

            Button rotateButton = Aurora.Common.ControlPanel.AuroraButton.CreateAuroraButton("Rotate", "Rotate.xaml", null);
            toolbarControls.Add(rotateButton);
            rotateButton.Click += new RoutedEventHandler(rotateButton_Click);

            Button scaleButton = Aurora.Common.ControlPanel.AuroraButton.CreateAuroraButton("Scale", "Scale.xaml", null);
            toolbarControls.Add(scaleButton);
            scaleButton.Click += new RoutedEventHandler(scaleButton_Click);

            Button toolbarButton = Aurora.Common.ControlPanel.AuroraButton.CreateAuroraButton("Import", "Import.xaml", null);
            toolbarControls.Add(toolbarButton);
            toolbarButton.Click += new RoutedEventHandler(importButton_Click);
        }

        private void moveButton_Click(object sender, RoutedEventArgs e)
        {
            TransformMode = TransformMode.TRANSLATE;
        }

        private void rotateButton_Click(object sender, RoutedEventArgs e)
        {
            TransformMode = TransformMode.ROTATE;
        }

        private void scaleButton_Click(object sender, RoutedEventArgs e)
        {
            TransformMode = TransformMode.SCALE;
        }

        private void importButton_Click(object sender, RoutedEventArgs e)
        {
            // TargetModel stays null because the command's Do fills its own model from the import
            // dialog.
            ImportGeometryCommand command = new ImportGeometryCommand();
            command.EditWindow3D = this;
            command.TargetModel = null;
            CommandManager.ExecuteCommand(command);
        }

        #endregion //Toolbar

        #region Overrides



        /// <summary>
        /// Anything that is not a Viewport3D leaves ActiveLayer null. Each call adds one
        /// subscription per serialization event, and Dispose removes one.
        /// </summary>
        public override bool NewDocument(object objectToEdit)
        {
            ActiveLayer = objectToEdit as Viewport3D;
            Viewport3D description = ActiveLayer as Viewport3D;
            AuroraDocument.EditorSerializationBegin +=
                new DocumentEventHandler(AuroraDocument_EditorSerializationBegin);
            AuroraDocument.EditorSerializationEnd +=
                new DocumentEventHandler(AuroraDocument_EditorSerializationEnd);
            base.NewDocument(objectToEdit);
            return true;
        }

        /// <summary>
        /// RootCanvas is replaced before base.Initialize runs. The overlay is then rebuilt and
        /// added last, so it draws above any children RootCanvas already has.
        /// </summary>
        protected override void Initialize()
        {
            RootCanvas = new Canvas();
            base.Initialize();
            // Clearing first stops repeated Initialize calls from piling up lights and model
            // groups in the overlay.
            _AdornerViewport.Children.Clear();
            ModelVisual3D ambientModel = new ModelVisual3D();
            // A white ambient light alone lights the handles evenly, whatever lights the scene
            // has.
            ambientModel.Content = new AmbientLight(Colors.White);
            _AdornerViewport.Children.Add(ambientModel);
            ModelVisual3D modelVisual = new ModelVisual3D();
            modelVisual.Content = _AdornerModelGroup;
            _AdornerViewport.Children.Add(modelVisual);
            RootCanvas.Children.Add(_AdornerViewport);
            _RenderTimer.Tick += new EventHandler(_RenderTimer_Tick);
            // 25 ms gives about 40 updates per second.
            _RenderTimer.Interval = TimeSpan.FromMilliseconds(25);
            _RenderTimer.Start();
            // With a null background the layer canvas paints nothing and catches no clicks in its
            // empty areas.
            ActiveLayerCanvas.Background = null;
        }

        /// <summary>
        /// Copies the active layer's size, render transform, canvas position, margin and grid cell
        /// onto the overlay, so handles line up with the edited viewport in either a Canvas or a
        /// Grid host. Every line reads ActiveLayer, so it must already be set.
        /// </summary>
        protected override void MakeCanvasSameSize()
        {
            base.MakeCanvasSameSize();
            _AdornerViewport.Width = ActiveLayer.Width;
            _AdornerViewport.Height = ActiveLayer.Height;
            _AdornerViewport.RenderTransform = ActiveLayer.RenderTransform;
            _AdornerViewport.UpdateLayout();
            Canvas.SetLeft(_AdornerViewport, Canvas.GetLeft(ActiveLayer));
            Canvas.SetTop(_AdornerViewport, Canvas.GetTop(ActiveLayer));
            _AdornerViewport.SetValue(Viewport3D.MarginProperty, ActiveLayer.GetValue(Viewport3D.MarginProperty));
            Grid.SetColumn(_AdornerViewport, Grid.GetColumn(ActiveLayer));
            Grid.SetRow(_AdornerViewport, Grid.GetRow(ActiveLayer));
            Grid.SetColumnSpan(_AdornerViewport, Grid.GetColumnSpan(ActiveLayer));
            Grid.SetRowSpan(_AdornerViewport, Grid.GetRowSpan(ActiveLayer));
        }

        /// <summary>
        /// Null when no command is active. OnMouseMove then sets the window back to the default
        /// cursor on every move.
        /// </summary>
        private Cursor MousePointer
        {
            get
            {
                Cursor current = null;
                if (_CurrentActive3DCommand != null)
                {
                    current = _CurrentActive3DCommand.MousePointer();
                }
                return current;
            }
        }

        public override void Export(System.IO.FileStream fileStream)
        {
            PerspectiveCamera editorCamera = _Editor3DManager.PerspectiveCamera.Clone();
            _Editor3DManager.EndSceneEditing();
            // The scene is taken out of editing mode first so the export does not carry editor
            // objects, and the camera is stored as a clone so later camera moves do not change the
            // saved file. Editing then begins again with the editor's camera, as after a save.
            AuroraDocument.SetValueOnElement(ActiveLayer, Viewport3D.CameraProperty, _Editor3DManager.PerspectiveCamera.Clone());
            base.Export(fileStream);
            _Editor3DManager.BeginSceneEditing(this, ActiveLayer as Viewport3D);
            // Assigned after BeginSceneEditing, so whatever camera that call sets up is replaced
            // by the saved view.
            _Editor3DManager.PerspectiveCamera = editorCamera;
        }

        //Cache these values so that we can restore our editor's camera and scene once the doc is done saving
        void AuroraDocument_EditorSerializationBegin(IAuroraDocument document)
        {
            // EditorSerializationEnd reads this field back, so it depends on this handler having
            // run for the same save. Before the first Begin the field is still null.
            cameraHolderForSerialization = _Editor3DManager.PerspectiveCamera.Clone();
            _Editor3DManager.EndSceneEditing();
            AuroraDocument.SetValueOnElement(ActiveLayer, Viewport3D.CameraProperty, _Editor3DManager.PerspectiveCamera.Clone());
        }

        //Restore our editor's scene and camera after the document is done saving
        void AuroraDocument_EditorSerializationEnd(IAuroraDocument document)
        {
            _Editor3DManager.BeginSceneEditing(this, ActiveLayer as Viewport3D);
            _Editor3DManager.PerspectiveCamera = cameraHolderForSerialization;
        }

        private bool _bDesignMode = false;

        /// <summary>
        /// Entering design mode clears the selection, ends scene editing, and stops the timer and
        /// the camera controller. Leaving it begins editing again and restarts both, but does not
        /// restore the selection.
        /// </summary>
        public override bool DesignMode
        {
            get { return _bDesignMode; }
            set
            {
                _bDesignMode = value;
                if (_bDesignMode)
                {
                    SelectionService.Clear();
                    GetEditor3DManager().EndSceneEditing();
                    _RenderTimer.Stop();
                    _Editor3DManager.CameraController.Enable = false;
                }
                else
                {
                    GetEditor3DManager().BeginSceneEditing(this, ActiveLayer as Viewport3D);
                    _RenderTimer.Start();
                    _Editor3DManager.CameraController.Enable = true;
                }
            }
        }

        #endregion

        #region Abstract Member Implementations

        /// <summary>
        /// Activation begins scene editing only when a layer exists, hooks the four document
        /// handlers and starts the timer. Deactivation unhooks them, ends editing, writes a clone
        /// of the editor camera into the layer through the document, and stops the timer. Calls are
        /// expected to alternate, since two activations in a row subscribe each handler twice.
        /// base.Activate runs last in both cases.
        /// </summary>
        public override void Activate(bool bActivate)
        {
            if (bActivate)
            {
                if (ActiveLayer != null)
                {
                    _Editor3DManager.BeginSceneEditing(this, ActiveLayer as Viewport3D);
                }
                _auroraDocument.ObjectPropertyChanged += new DependencyObjectPropertyChangedEventHandler(_auroraDocument_ObjectPropertyChanged);
                _auroraDocument.ObjectRemoved += new DependencyObjectsEventHandler(_auroraDocument_ObjectRemoved);
                _auroraDocument.ObjectAdded += new DependencyObjectsEventHandler(_auroraDocument_ObjectAdded);
                _auroraDocument.ObjectPropertyCleared += new DependencyObjectPropertyClearedEventHandler(_auroraDocument_ObjectPropertyCleared);
                _RenderTimer.Start();
            }
            else
            {
                _auroraDocument.ObjectPropertyChanged -= new DependencyObjectPropertyChangedEventHandler(_auroraDocument_ObjectPropertyChanged);
                _auroraDocument.ObjectRemoved -= new DependencyObjectsEventHandler(_auroraDocument_ObjectRemoved);
                _auroraDocument.ObjectAdded -= new DependencyObjectsEventHandler(_auroraDocument_ObjectAdded);
                _auroraDocument.ObjectPropertyCleared -= new DependencyObjectPropertyClearedEventHandler(_auroraDocument_ObjectPropertyCleared);

                _Editor3DManager.EndSceneEditing();
                AuroraDocument.SetValueOnElement(ActiveLayer, Viewport3D.CameraProperty, _Editor3DManager.PerspectiveCamera.Clone()); 
                _RenderTimer.Stop();
            }
            base.Activate(bActivate);
        }

        /// <summary>
        /// Applies the document's new value to the changed object itself, so the live scene follows
        /// property edits made through the document. Null objects are ignored, and oldValue is not
        /// used.
        /// </summary>
        private void _auroraDocument_ObjectPropertyChanged(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue, object newValue)
        {
            if (objectChanged != null)
            {
                objectChanged.SetValue(dp, newValue);
            }
        }

        /// <summary>
        /// The selection is cleared first so no handle stays on a removed model. Then each removed
        /// model's entry is dropped from the UI object map. Objects that are not Model3D, and
        /// models with no entry (index -1), are skipped.
        /// </summary>
        private void _auroraDocument_ObjectRemoved(object sender, List<DependencyObject> dependencyObjects)
        {
            SelectionService.Clear();
            foreach (DependencyObject dependencyObject in dependencyObjects)
            {
                Model3D model3D = dependencyObject as Model3D;
                if (model3D != null)
                {
                    int index = GetEditor3DManager().UIObjectMap.FindControllerIndex(model3D);
                    if (index != -1)
                    {
                        GetEditor3DManager().UIObjectMap.Remove(model3D);
                    }
                }
            }
        }

        /// <summary>
        /// Gives each added light a controller of its kind (ambient, directional, point or spot) in
        /// the manager. Geometry and other models get nothing here.
        /// </summary>
        private void _auroraDocument_ObjectAdded(object sender, List<DependencyObject> dependencyObjects)
        {
            foreach (DependencyObject dependencyObject in dependencyObjects)
            {
                Model3D model3D = dependencyObject as Model3D;
                if (model3D != null)
                {
                    if (model3D is AmbientLight)
                    {
                        GetEditor3DManager().AddAmbientLightController(model3D as AmbientLight);
                    }
                    else if (model3D is DirectionalLight)
                    {
                        GetEditor3DManager().AddDirectionalLightController(model3D as DirectionalLight);
                    }
                    else if (model3D is PointLight)
                    {
                        GetEditor3DManager().AddPointLightController(model3D as PointLight);
                    }
                    else if (model3D is SpotLight)
                    {
                        GetEditor3DManager().AddSpotLightController(model3D as SpotLight);
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of the property-changed handler: clearing the local value makes the property
        /// fall back to its default or inherited value.
        /// </summary>
        private void _auroraDocument_ObjectPropertyCleared(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue)
        {
            if (objectChanged != null)
            {
                objectChanged.ClearValue(dp);
            }
        }
            
        #endregion //Abstract Member Implementations

        #region Public Properties

        /// <summary>
        /// Only a real change of mode with something selected detaches the first selected element
        /// and attaches it again to the designer panel, so it picks up the new mode. Otherwise the
        /// value is just stored. Every selection this class makes clears first, so there is at most
        /// one element.
        /// </summary>
        public TransformMode TransformMode
        {
            set
            {
                TransformMode prevValue = _TransformMode;
                _TransformMode = value;

                if (SelectionService.Count > 0 && prevValue != _TransformMode)
                {
                    SelectionService[0].Detach();
                    SelectionService[0].Attach(_auroraDocument.DesignerPanel);
                }
            }
            get
            {
                return _TransformMode;
            }
        }

        #endregion //Public Properties

        #region Private Methods

        void _RenderTimer_Tick(object sender, EventArgs e)
        {
            _Editor3DManager.Update();
        }

        /// <summary>
        /// A right press only takes keyboard focus, so the camera keys reach OnKeyDown.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Capturing the mouse keeps move and release events coming here while the button is held,
        /// even outside the window. With no active command, the order is: a handle starts a handle
        /// drag, then a model under the point is selected, then empty space starts a camera drag. A
        /// handle wins even when a model is under the same point.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Focus();
            CaptureMouse();
            Point location = e.GetPosition(ActiveLayer);
            if (_CurrentActive3DCommand == null)
            {
                Model3D model3D = _Editor3DManager.FindClosestObjectUnderScreenPoint
                                  (location);

                GeometryModel3D adornerModel =
                        _Editor3DManager.FindClosestAdornerUnderScreenPoint(location) as GeometryModel3D;

                // Non-null when the picked model is a controller standing in for another scene
                // object, such as a light. That object, not the controller, is shown in the
                // property panel.
                Model3D target = 
                        _Editor3DManager.UIObjectMap.FindTarget(model3D as GeometryModel3D);

                if (adornerModel != null)
                {
                    Model3DAdornerTag modelTag = Aurora3D.GetTag3D(adornerModel) as Model3DAdornerTag;
                    // The owning adorner gets the press together with the handle type.
                    // _ActiveAdorner then sends later moves and the release to it.
                    modelTag._Owner.HandleMouseLeftButtonDown(location, modelTag._HandleType);
                    _ActiveAdorner = modelTag;
                }
                else if (model3D != null)
                {
                    if (model3D is GeometryModel3D)
                    {
                        SelectionService.Clear();
                        Model3DElement.Model3DElement model3DElement = new Model3DElement.Model3DElement(model3D);
                        model3DElement.Attach(_auroraDocument.DesignerPanel);
                        SelectionService.Add(model3DElement);

                        if (target != null)
                        {
                            AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = target;
                        }
                        else if (model3D == _Editor3DManager._CameraControllerModel)
                        {
                            AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = (ActiveLayer as Viewport3D).Camera;
                        }
                    }
                }
                else
                {
                    // Start camera drag;
                    _Editor3DManager.CameraController.HandleMouseLButtonDown((int)location.X, (int)location.Y);
                    // The flag sends later moves and the release to the camera controller.
                    // Coordinates passed to it are truncated, so 120.7 becomes 120.
                    _bCameraDragging = true;
                }
            }
            else
            {
                // An active command takes every press itself, together with the editor camera.
                _CurrentActive3DCommand.MouseDown(_Editor3DManager.PerspectiveCamera, location);
            }
        }

        /// <summary>
        /// Capture is released first. A handle drag ends by telling its adorner, and a camera drag
        /// ends by telling the controller. A release with neither active does nothing more.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            Point location = e.GetPosition(ActiveLayer);
            if (_CurrentActive3DCommand != null)
            {
                _CurrentActive3DCommand.MouseUp(_Editor3DManager.PerspectiveCamera, location);
            }
            else
            {
                if (_ActiveAdorner != null)
                {
                    _ActiveAdorner._Owner.HandleMouseLeftButtonUp(location, _ActiveAdorner._HandleType);
                    _ActiveAdorner = null;

                    // Hover tracking was paused while the handle was held, so the hovered handle
                    // gets a leave here. The next move sends a fresh enter if the pointer is still
                    // over it.
                    if (_MouseOverAdorner != null)
                    {
                        Model3DAdornerTag tag = Aurora3D.GetTag3D(_MouseOverAdorner) as Model3DAdornerTag;
                        tag._Owner.HandleMouseLeave(_MouseOverAdorner);
                        _MouseOverAdorner = null;
                    }
                }
                else if (_bCameraDragging)
                {
                    _Editor3DManager.CameraController.HandleMouseLButtonUp((int)location.X, (int)location.Y);
                    _bCameraDragging = false;
                }
            }
        }

        /// <summary>
        /// Every move takes focus and sets the cursor from the active command. Moves are routed in
        /// the same order as presses: command, then camera drag, then hover tracking or the held
        /// handle.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Focus();
            Point location = e.GetPosition(ActiveLayer);
            Cursor = MousePointer;
            if (_CurrentActive3DCommand != null)
            {
                _CurrentActive3DCommand.MouseMove(_Editor3DManager.PerspectiveCamera, location);
            }
            else if (_bCameraDragging)
            {
                _Editor3DManager.CameraController.HandleMouseMove((int)location.X, (int)location.Y);
            }
            else
            {
                // Hover is tracked only while something is selected and no handle is held. With no
                // selection and no held handle, the move is ignored.
                if (SelectionService.Count > 0 && _ActiveAdorner == null)
                {

                    GeometryModel3D adornerModel =
                        _Editor3DManager.FindClosestAdornerUnderScreenPoint(location) as GeometryModel3D;

                    // Notices fire only when the handle under the pointer changes. Moving from
                    // handle A to handle B sends A a leave and then B an enter; moving within A
                    // sends nothing.
                    if (adornerModel != _MouseOverAdorner)
                    {
                        if (_MouseOverAdorner != null)
                        {
                            Model3DAdornerTag tag = Aurora3D.GetTag3D(_MouseOverAdorner) as Model3DAdornerTag;
                            tag._Owner.HandleMouseLeave(_MouseOverAdorner);
                        }
                        if (adornerModel != null)
                        {
                            Model3DAdornerTag tag = Aurora3D.GetTag3D(adornerModel) as Model3DAdornerTag;
                            if (tag != null)
                            {
                                tag._Owner.HandleMouseEnter(adornerModel);
                            }
                        }
                        _MouseOverAdorner = adornerModel;
                    }
                }
                else
                {
                    if (_ActiveAdorner != null)
                    {
                        _ActiveAdorner._Owner.HandleMouseMove(location, _ActiveAdorner._HandleType);
                    }
                }
                
            }
        }

        /// <summary>
        /// Escape ends the active command and resets the cursor, and Delete removes the selection.
        /// Every key, these two included, also goes to the camera controller.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                CompleteCurrentCommand();
                Cursor = null;
            }
            if (e.Key == Key.Delete)
            {
               DeleteSelected();
            }
            _Editor3DManager.CameraController.HandleKeyInput(e.Key, e.IsDown, false);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releases reach the camera controller as well, with IsDown false.
            _Editor3DManager.CameraController.HandleKeyInput(e.Key, e.IsDown, false);
        }

        #endregion //Private Methods

        /// <summary>
        /// Geometry is wrapped and selected directly. Any other Model3D, such as a light, is
        /// selected through its controller model, and the object itself goes to the property panel.
        /// If there is no controller, or the object is not a Model3D, the selection is left
        /// unchanged and null is returned.
        /// </summary>
        public override IAuroraElement SelectElement(DependencyObject dependencyObject)
        {
            IAuroraElement selectedElement = null;
            if (dependencyObject is GeometryModel3D)
            {
                SelectionService.Clear();
                selectedElement = new Model3DElement.Model3DElement(dependencyObject as GeometryModel3D);
                selectedElement.Attach(_auroraDocument.DesignerPanel);
                SelectionService.Add(selectedElement);
            }
            else if (dependencyObject is Model3D)
            {
                Model3D lightController = _Editor3DManager.UIObjectMap.FindController
                                          (dependencyObject as Model3D);
                if (lightController != null)
                {
                    SelectionService.Clear();
                    selectedElement = new Model3DElement.Model3DElement(lightController);
                    selectedElement.Attach(_auroraDocument.DesignerPanel);
                    SelectionService.Add(selectedElement);
                    AuroraDesigner.SolutionExplorer.PropertyPanel.SelectedObject = dependencyObject;
                }
            }
            return selectedElement;
        }

        #region Command Handling

        /// <summary>
        /// Only a 3D command that is still active after being added takes over input. The camera
        /// controller is disabled and the window waits for the command to complete.
        /// </summary>
        internal void CommandManager_CommandAdded(IAuroraCommand command)
        {
            AbstractCommand3D currentCommand = command as AbstractCommand3D;
            if (currentCommand != null && currentCommand.IsActive)
            {
                _Editor3DManager.CameraController.Enable = false;
                // The delegate is kept in a field so CompleteCurrentCommand can remove exactly
                // this one.
                _CurrentEvenHandler = new EventHandler(_CurrentCommand_CommandCompletedEvent);
                currentCommand._CommandCompletedEvent += _CurrentEvenHandler;
                _CurrentActive3DCommand = currentCommand;
            }
        }

        /// <summary>
        /// Does nothing when no command is active. The completion handler is removed before
        /// IsActive is set to false. Then the camera controller is enabled again and the waiting
        /// element is cleared before the field is reset.
        /// </summary>
        public void CompleteCurrentCommand()
        {
            if (_CurrentActive3DCommand != null)
            {
                _CurrentActive3DCommand._CommandCompletedEvent -= _CurrentEvenHandler;
                _CurrentEvenHandler = null;
                _CurrentActive3DCommand.IsActive = false;
                _Editor3DManager.CameraController.Enable = true;
                ClearWaitingElement();
                _CurrentActive3DCommand = null;
            }
        }

        private EventHandler _CurrentEvenHandler = null;

        private void _CurrentCommand_CommandCompletedEvent(object sender, EventArgs e)
        {
            CompleteCurrentCommand();
        }

        #endregion //Command Handling

        #region Editing

        /// <summary>
        /// Deletes the selected model through a DeleteObjectCommand, or the scene object it stands
        /// for when it is a controller. This path refuses to delete the only light and shows a
        /// message instead.
        /// </summary>
        public override void DeleteSelected()
        {
            if (SelectionService.Count > 0)
            {
                // Every element this class selects is a Model3DElement.
                GeometryModel3D targetModel = (SelectionService[0] as Model3DElement.Model3DElement).TargetModel;

                Model3D modelDeleteObjects = targetModel;

                Model3D targetObject =
                    _Editor3DManager.UIObjectMap.FindTarget(targetModel);

                if (targetObject != null)
                {
                    if (targetObject is Light && _Editor3DManager.UIObjectMap.LightMapCount() == 1)
                    {
                        MessageBox.Show("You cannot delete the last light, having no lights mean you will not see anything.");
                        return;
                    }
                    modelDeleteObjects = targetObject;
                }

                // The selection is cleared before the command runs, so no handle stays attached to
                // the deleted model.
                SelectionService.Clear();

                DeleteObjectCommand command = new DeleteObjectCommand();
                command.EditWindow3D = this;
                Model3D model = modelDeleteObjects;
                command.TargetModel = model;
                CommandManager.ExecuteCommand(command);
            }
        }

        /// <summary>
        /// Copy runs first, while the selection still exists, because DeleteSelected clears it.
        /// </summary>
        public override void Cut()
        {
            if (SelectionService.Count > 0)
            {
                Copy();
                DeleteSelected();
            }
        }

        /// <summary>
        /// TargetModel stays null, and a command that is not enabled is dropped without running.
        /// </summary>
        public override void Copy()
        {
            CopyCommand3D command = new CopyCommand3D();
            command.EditWindow3D = this;
            command.TargetModel = null;
            if (command.IsEnabled)
            {
                CommandManager.ExecuteCommand(command);
            }
        }

        /// <summary>
        /// Paste command for 3D
        /// </summary>
        /// <returns></returns>
        public override bool Paste()
        {
            // Returns false only when an enabled paste fails to run. A paste that is not enabled
            // counts as success.
            PasteCommand3D command = new PasteCommand3D();
            command.EditWindow3D = this;
            command.TargetModel = null;
            if (command.IsEnabled)
            {
                if (!CommandManager.ExecuteCommand(command))
                    return false;
            }

            return true;
        }

        #endregion //Editing
    }

}
