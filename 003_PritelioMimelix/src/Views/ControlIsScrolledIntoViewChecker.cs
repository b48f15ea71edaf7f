/*
 * Keeps an attached IsScrolledIntoView flag on an element up to date from an attached
 * ScrollViewer. Setting the ScrollViewer property hooks that viewer's scroll and size events and
 * computes the flag at once. It then recomputes the flag on every event while the viewer is still
 * among the element's visual parents, and the first event that finds the viewer gone ends the
 * subscription. The flag is true when the element's bounds, mapped into the viewer, overlap the
 * viewer's area.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.Views
{
    public static class ControlIsScrolledIntoViewChecker
    {
        /// <summary>
        /// Setting this on an element starts the tracking; setting it to null returns without
        /// touching any existing tracking.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.RegisterAttached("ScrollViewer", typeof(ScrollViewer),
                typeof(ControlIsScrolledIntoViewChecker),
                new UIPropertyMetadata(null, OnScrollViewerChanged));

        /// <summary>
        /// Written by UpdateUserVisibleState with SetCurrentValue, which leaves a binding on it in
        /// place.
        /// </summary>
        public static readonly DependencyProperty IsScrolledIntoViewProperty =
            DependencyProperty.RegisterAttached("IsScrolledIntoView", typeof(bool),
                typeof(ControlIsScrolledIntoViewChecker), new FrameworkPropertyMetadata());


        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [UsedImplicitly]
        public static ScrollViewer GetScrollViewer(FrameworkElement item)
        {
            return (ScrollViewer) item.GetValue(ScrollViewerProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        public static void SetScrollViewer(FrameworkElement item, ScrollViewer value)
        {
            item.SetValue(ScrollViewerProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [UsedImplicitly]
        public static bool GetIsScrolledIntoView(FrameworkElement item)
        {
            return (bool) item.GetValue(IsScrolledIntoViewProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(FrameworkElement))]
        [UsedImplicitly]
        public static void SetIsScrolledIntoView(FrameworkElement item, bool value)
        {
            item.SetValue(IsScrolledIntoViewProperty, value);
        }

        private static void OnScrollViewerChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            var containedObject = dependencyObject as FrameworkElement;
            if (containedObject == null)
            {
                return;
            }
            var scrollViewer = e.NewValue as ScrollViewer;
            if (scrollViewer == null)
            {
                return;
            }
            UpdateUserVisibleStateWhenChildScrollPositionChanges(scrollViewer, containedObject);
            UpdateUserVisibleState(containedObject, scrollViewer);
        }

        private static void UpdateUserVisibleStateWhenChildScrollPositionChanges(ScrollViewer scrollViewer,
            FrameworkElement containedObject)
        {
            // Both streams are brought to a common element type so that Merge can combine them.
            var scrollChangedEvent = Observable
                .FromEventPattern<ScrollChangedEventHandler, ScrollChangedEventArgs>(
                    (h) => scrollViewer.ScrollChanged += h,
                    (h) => scrollViewer.ScrollChanged -= h)
                .ToOfUnit();
            var sizeChangeEvent = Observable
                .FromEventPattern<SizeChangedEventHandler, SizeChangedEventArgs>(
                    (h) => scrollViewer.SizeChanged += h,
                    (h) => scrollViewer.SizeChanged -= h)
                .ToOfUnit();

            // Completed when the element leaves the viewer; its completion disposes the event
            // subscription below.
            var lifeTimeInsideScrollViewer = new System.Reactive.Subjects.Subject<System.Reactive.Unit>();

            var s = scrollChangedEvent.Merge(sizeChangeEvent)
                .Subscribe(_ =>
                {
                    var containingScrollViewers = containedObject.FindVisualParentsOfType<ScrollViewer>();
                    // Checked on each event because the element may have been moved out of this
                    // viewer since the property was set.
                    if (containingScrollViewers.Any(parent => parent == scrollViewer))
                    {
                        UpdateUserVisibleState(containedObject, scrollViewer);
                    }
                    else
                    {
                        lifeTimeInsideScrollViewer.OnCompleted();
                    }
                });

            // Disposing s removes both event handlers through the remove lambdas above.
            lifeTimeInsideScrollViewer.Subscribe(_ => { }, s.Dispose);
        }


        private static void UpdateUserVisibleState(UIElement containedObject, ScrollViewer scrollViewer)
        {
            var containedCoordinates = containedObject.TransformToAncestor(scrollViewer)
                .TransformBounds(new Rect(new Point(0, 0), containedObject.RenderSize));
            var scrollViewerBounds = new Rect(new Point(0, 0), scrollViewer.RenderSize);
            var isVisibleRegion = Rect.Intersect(scrollViewerBounds, containedCoordinates);
            // Rect.Intersect gives Rect.Empty only when there is no overlap; bounds that just
            // touch produce a zero-size rectangle, which still counts as visible.
            containedObject.SetCurrentValue(IsScrolledIntoViewProperty, isVisibleRegion != Rect.Empty);
        }
    }
}
