/*
 * Draws a translucent selection rectangle on a canvas adorner while the user drags over an
 * element, and reports the covered area as a Rect. The constructor subscribes to the start, move,
 * complete and cancel events of a DragController built for the element. Start adds a 1×1 Rectangle
 * at the start point. Each move reshapes it to span the start point and the current point.
 * Complete and cancel remove it, and complete also raises DragComplete with the final area. The
 * dragRect field is non-null only during a drag, and IsDragging reads exactly that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Pritelio.Atlanta.Extensions;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
	public class DragRectangle : CanvasAdorner
	{
		private readonly DragController dragController;
		/// <summary>
		/// This default fill is shared by every instance that has no Stroke set; it is frozen so
		/// that one brush can serve them all.
		/// </summary>
		private static readonly SolidColorBrush fillBrush = BuildFillBrush();
		private Rectangle dragRect;

		public DragRectangle( FrameworkElement element, bool limitDragging )
			: base( element )
		{
			dragController = new DragController( element, limitDragging );
			dragController.DragStart += dragController_DragStart;
			dragController.DragMoved += dragController_DragMoved;
			dragController.DragComplete += dragController_DragComplete;
			dragController.DragCanceled += dragController_DragCanceled;
			// Stroke is left null here, so a drag falls back to the system highlight brush unless
			// a caller sets Stroke first.
			StrokeThickness = 2;
		}

		public SolidColorBrush Stroke
		{
			get;
			set;
		}

		public double StrokeThickness
		{
			get;
			set;
		}

		public bool IsDragging
		{
			get
			{
				return dragRect != null;
			}
		}

		public event EventHandler<GenericEventArgs<Rect>> DragComplete;

		private void dragController_DragStart( object sender, GenericEventArgs<Point> e )
		{
			// With a custom Stroke, the fill is the same colour at 0.35 opacity. IsHitTestVisible
			// is false so that the rectangle never becomes the hit-test target under the pointer
			// while it grows.
			dragRect = new Rectangle
							{
								Width = 1,
								Height = 1,
								Fill = Stroke != null ? BuildFillBrush( Stroke.Color ) : fillBrush,
								Stroke = Stroke ?? SystemColors.HighlightBrush,
								StrokeThickness = StrokeThickness,
								IsHitTestVisible = false
							};
			// The 1×1 start size is only a placeholder; the first move event gives it its real
			// size and position.
			AddChild( dragRect );
			Canvas.SetLeft( dragRect, e.Item.X );
			Canvas.SetTop( dragRect, e.Item.Y );
		}

		private static SolidColorBrush BuildFillBrush()
		{
			return BuildFillBrush( SystemColors.HighlightColor );
		}

		private static SolidColorBrush BuildFillBrush( Color color )
		{
			var solidColorBrush = new SolidColorBrush( color )
									{
										Opacity = 0.35
									};
			// Freezing makes the brush unmodifiable, which is what lets the static default be
			// reused across instances.
			solidColorBrush.Freeze();
			return solidColorBrush;
		}

		private void dragController_DragCanceled( object sender, EventArgs e )
		{
			RemoveChild( dragRect );
			dragRect = null;
		}

		private void dragController_DragComplete( object sender, GenericEventArgs<DragMovement> e )
		{
			RemoveChild( dragRect );
			dragRect = null;
			// The area is computed from the movement data rather than from the removed shape, so
			// it is still valid after dragRect is cleared.
			var selectedRect = GetRect( e.Item );
			// If there are no subscribers, the drag ends silently.
			if( DragComplete != null )
			{
				DragComplete( this, new GenericEventArgs<Rect>( selectedRect ) );
			}
		}

		private void dragController_DragMoved( object sender, GenericEventArgs<DragMovement> e )
		{
			// This relies on a start event having created dragRect before any move arrives.
			var dragRectangle = GetRect( e.Item );
			Canvas.SetLeft( dragRect, dragRectangle.Left );
			Canvas.SetTop( dragRect, dragRectangle.Top );
			dragRect.Width = dragRectangle.Width;
			dragRect.Height = dragRectangle.Height;
		}

		/// <summary>
		/// Normalises a drag in any direction to a positive-size Rect. Example: start (10,50),
		/// current (4,20) gives left 4, top 20, right 10, bottom 50, so Rect(4,20,6,30).
		/// </summary>
		private static Rect GetRect( DragMovement dragMovement )
		{
			var top = Math.Min( dragMovement.CurrentPoint.Y, dragMovement.StartPoint.Y );
			var left = Math.Min( dragMovement.CurrentPoint.X, dragMovement.StartPoint.X );
			var right = Math.Max( dragMovement.CurrentPoint.X, dragMovement.StartPoint.X );
			var bottom = Math.Max( dragMovement.CurrentPoint.Y, dragMovement.StartPoint.Y );
			return new Rect( left, top, right - left, bottom - top );
		}

		/// <summary>
		/// RemoveHandlers and AddHandlers both forward to the controller; pair them to pause and
		/// resume drag tracking.
		/// </summary>
		public void RemoveHandlers()
		{
			dragController.RemoveHandlers();
		}

		public void AddHandlers()
		{
			dragController.AddHandlers();
		}
	}
}
