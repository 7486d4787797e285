/*
 * Defines the abstract base for connector shapes that draw on a WPF canvas and follow changes in
 * the current document. A new connector has no fill and a black stroke 5 units thick. Assigning a
 * document subscribes the connector to that document's object property changes, which are
 * forwarded to an overridable hook. Subclasses also get helpers that turn a named anchor into a
 * point on a rectangle and map a point through an element's render transform.
 */
using System.Linq;
using System.Windows.Shapes;
using Aurora.Interfaces;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Aurora.ConnectableObjects
{
    public abstract class AuroraConnectorBase : System.Windows.Shapes.Shape , IAuroraConnector
    {
        #region IAuroraConnection Members
        /// <summary>
        /// Fill is null, so only the outline is drawn unless a subclass sets a brush.
        /// </summary>
        public AuroraConnectorBase()
        {
            this.Fill = null;
            this.Stroke = Brushes.Black;
            this.StrokeThickness = 5;
            
           
        }
        #endregion

        #region IAuroraConnector Members
        protected IAuroraDocument _AuroraDocument;
        public IAuroraDocument AuroraDocument
        {
            // This is set-only. The editing element assigns it when it attaches, the plug-in when a
            // document becomes current; the connector is subscribed to the document's property
            // changes once, and a null value throws.
            set
            {
                @_AuroraDocument = value;
                // The handler is removed before it is added, so assigning the same document twice
                // still leaves a single handler. The first removal does nothing.
                value.ObjectPropertyChanged -= new DependencyObjectPropertyChangedEventHandler(ObjectPropertyChanged);
                value.ObjectPropertyChanged += new DependencyObjectPropertyChangedEventHandler(ObjectPropertyChanged);
            }
        }

        private void ObjectPropertyChanged(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue, object newValue)
        {
            OnObjectPropertyChanged(sender, objectChanged, dp, oldValue, newValue);
        }

        /// <summary>
        /// Subclasses override this hook instead of subscribing themselves. The subscription stays
        /// in the setter.
        /// </summary>
        protected virtual void OnObjectPropertyChanged(object sender, DependencyObject objectChanged, DependencyProperty dp, object oldValue, object newValue)
        {

        }


        public virtual void UpdateConnections()
        {
        }

        #endregion

        /// <summary>
        /// Maps each anchor to a point on the rectangle. For rect (10,20,100,40), topCenter gives
        /// (60,20) and centerRight gives (110,40). An unlisted value returns (0,0).
        /// </summary>
        protected Point GetGetConnectorPosition(ConnectorPosition position, Rect rect)
        {

            Point point = new Point();
            switch (position)
            {
                case ConnectorPosition.topLeft:
                    return rect.TopLeft;
                case ConnectorPosition.topCenter:
                    point.X = rect.Left + rect.Width / 2;
                    point.Y = rect.Top;
                    return point;
                case ConnectorPosition.topRight:
                    return rect.TopRight;
                case ConnectorPosition.centerLeft:
                    point.X = rect.Left;
                    point.Y = rect.Top + rect.Height / 2;
                    return point;
                case ConnectorPosition.center:
                    point.X = rect.Left + rect.Width / 2;
                    point.Y = rect.Top + rect.Height / 2;
                    return point;
                case ConnectorPosition.centerRight:
                    point.X = rect.Right;
                    point.Y = rect.Top + rect.Height / 2;
                    return point;
                case ConnectorPosition.bottomLeft:
                    return rect.BottomLeft;
                case ConnectorPosition.bottomCenter:
                    point.X = rect.Left + rect.Width / 2;
                    point.Y = rect.Bottom;
                    return point;
                case ConnectorPosition.bottomRight:
                    return rect.BottomRight;
                default:
                    return point;
            }
        }
        /// <summary>
        /// Transforms a point down to the framework element (from root)
        /// </summary>
        /// <param name="point"></param>
        /// <param name="fw"></param>
        /// <returns></returns>
        protected Point TransformPoint(Point point, FrameworkElement fw)
        {

            // Goes from parent coordinates into fw's own space, applies fw's RenderTransform
            // matrix, then goes back to parent coordinates. fw.Parent must be a FrameworkElement,
            // or this line throws.
            point = (fw.Parent as FrameworkElement).TranslatePoint(point, fw);
            point = fw.RenderTransform.Value.Transform(point);
            point = fw.TranslatePoint(point, fw.Parent as FrameworkElement);
            return point;
        }

    }
}
