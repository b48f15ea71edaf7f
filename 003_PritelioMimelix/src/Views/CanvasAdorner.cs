/*
 * Hosts a Canvas as the single visual child of an adorner, so derived adorners can place elements
 * freely over the adorned element through the protected add, remove and clear methods.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Pritelio.Mimelix.Views
{
    public class CanvasAdorner : Adorner
    {
        private readonly Canvas canvas = new Canvas();

        public CanvasAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // Registers the canvas in the visual tree; VisualChildrenCount and GetVisualChild
            // report it as the only child for any index.
            AddVisualChild(canvas);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected bool ClipToBounds
        {
            get { return canvas.ClipToBounds; }
            set { canvas.ClipToBounds = value; }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            canvas.Measure(constraint);
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The canvas fills the whole arranged area, while the adorner's own sizes come from
            // the base class.
            canvas.Arrange(new Rect(finalSize));
            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            return canvas;
        }

        protected void AddChild(UIElement element)
        {
            canvas.Children.Add(element);
        }

        protected void RemoveChild(UIElement element)
        {
            canvas.Children.Remove(element);
        }

        protected void ClearChildren()
        {
            canvas.Children.Clear();
        }
    }
}
