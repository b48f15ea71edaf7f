/*
 * Turns left-button gestures on an element into drag events. A press records the start point
 * relative to a reference element and captures the mouse. Once a move leaves the bounce area,
 * DragStart fires once and DragMoved fires on each move; releasing fires DragComplete. A
 * right-button press, loss of focus or Escape cancels the drag. The handlers are attached at
 * construction and must be detached with RemoveHandlers.
 */
using Pritelio.Atlanta.Extensions;
using System;
using System.Windows;
using System.Windows.Input;
using TL;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
	public class DragController
	{
		readonly FrameworkElement element;
		readonly bool limitDragging;
		readonly FrameworkElement relativeTo;
		/// <summary>
		/// True only from the moment the bounce area is left until release or cancel. A press and
		/// release inside the area raise no drag event, though capture is still released.
		/// </summary>
		bool dragging;
		Point mouseDownPoint;

		public DragController(FrameworkElement element, FrameworkElement relativeTo)
		{
			this.element = element;
			this.relativeTo = relativeTo;
			// Events are multicast, so calling AddHandlers again without RemoveHandlers subscribes
			// every handler a second time.
			AddHandlers();
		}

		public DragController(FrameworkElement element, bool limitDragging)
			: this(element, element)
		{
			// Only this constructor can set limitDragging. The two-element constructor never
			// clamps points, and this one measures them relative to the element itself.
			this.limitDragging = limitDragging;
		}

		public void RemoveHandlers()
		{
			element.PreviewMouseLeftButtonDown -= element_MouseLeftButtonDown;
			element.PreviewMouseLeftButtonUp -= element_MouseLeftButtonUp;
			element.PreviewMouseMove -= element_MouseMove;

			// The two CancelDrag overloads let one method name serve both delegate types.
			element.PreviewMouseRightButtonDown -= CancelDrag;
			element.LostFocus -= CancelDrag;
			element.PreviewKeyDown -= element_KeyDown;
		}

		public void AddHandlers()
		{
			element.PreviewMouseLeftButtonDown += element_MouseLeftButtonDown;
			element.PreviewMouseLeftButtonUp += element_MouseLeftButtonUp;
			element.PreviewMouseMove += element_MouseMove;
			
			element.PreviewMouseRightButtonDown += CancelDrag;
			element.LostFocus += CancelDrag;
			element.PreviewKeyDown += element_KeyDown;
		}

		void element_KeyDown(object sender, KeyEventArgs e)
		{
			// Escape is consumed only while a drag is running; otherwise it passes on.
			if (e.Key == Key.Escape && dragging)
			{
				CancelDrag();
				e.Handled = true;
			}
		}

		void CancelDrag(object sender, RoutedEventArgs e)
		{
			CancelDrag();
		}

		void CancelDrag(object sender, MouseButtonEventArgs e)
		{
			CancelDrag();
		}

		void CancelDrag()
		{
			// Without capture there is no press in progress, so a cancel after release does
			// nothing.
			if (element.IsMouseCaptured)
			{
				if (dragging)
				{
					dragging = false;
					DragCanceled.Raise(this, EventArgs.Empty);
				}
				element.ReleaseMouseCapture();
			}
		}

		void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			mouseDownPoint = e.GetPosition(relativeTo);
			// Capture makes later moves and the release reach this element even when the pointer
			// leaves it. The press itself is not marked handled.
			element.CaptureMouse();
		}

		void element_MouseMove(object sender, MouseEventArgs e)
		{
			if (element.IsMouseCaptured)
			{
				var currentPoint = e.GetPosition(relativeTo);
				if (!dragging)
				{
					// DragStart reports the press point, not the point where the bounce area was
					// left.
					if (mouseDownPoint.HasMovedOutsideOfBounceArea(currentPoint))
					{
						dragging = true;
						DragStart.Raise(this, new GenericEventArgs<Point>(mouseDownPoint));
					}
				}
				// With limitDragging and an element 200 wide, a point of (250, -10) becomes (200,
				// 0). Only DragMoved gets the clamped point.
				KeepRectangleWithinElement(ref currentPoint);
				if (dragging)
				{
					DragMoved.Raise(this, new GenericEventArgs<DragMovement>(new DragMovement(mouseDownPoint, currentPoint)));
					// Marking the preview move handled keeps it from reaching other move handlers
					// while dragging.
					e.Handled = true;
				}
			}
		}

		void KeepRectangleWithinElement(ref Point currentPoint)
		{
			if (!limitDragging)
				return;
			if (currentPoint.X < 0)
				currentPoint.X = 0;
			if (currentPoint.X > element.ActualWidth)
				currentPoint.X = element.ActualWidth;
			if (currentPoint.Y < 0)
				currentPoint.Y = 0;
			if (currentPoint.Y > element.ActualHeight)
				currentPoint.Y = element.ActualHeight;
		}

		void element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (element.IsMouseCaptured)
			{
				if (dragging)
				{
					dragging = false;
					// The reported end point is the raw position and is never clamped.
					DragComplete.Raise(this, new GenericEventArgs<DragMovement>(new DragMovement(mouseDownPoint, e.GetPosition(relativeTo))));
					e.Handled = true;
				}
				// Capture is released even without a drag, so a plain click ends cleanly.
				element.ReleaseMouseCapture();
			}
		}

		public event EventHandler<GenericEventArgs<DragMovement>> DragMoved;
		public event EventHandler<GenericEventArgs<Point>> DragStart;
		public event EventHandler<GenericEventArgs<DragMovement>> DragComplete;
		public event EventHandler DragCanceled;
	}

	/// <summary>
	/// An immutable pair of the press point and a later point, both relative to the reference
	/// element.
	/// </summary>
	public class DragMovement
	{
		readonly Point currentPoint;

		readonly Point startPoint;

		public DragMovement(Point startPoint, Point currentPoint)
		{
			this.startPoint = startPoint;
			this.currentPoint = currentPoint;
		}

		public Point StartPoint { get { return startPoint; } }
		public Point CurrentPoint { get { return currentPoint; } }
	}
}
