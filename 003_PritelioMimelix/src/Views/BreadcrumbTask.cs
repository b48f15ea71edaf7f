/*
 * Base for a breadcrumb step whose derived classes supply state, name and visibility; the enabled
 * and current flags are read from State.
 */
using Pritelio.Atlanta.MVVM;

namespace Pritelio.Mimelix.Views
{
    public abstract class BreadcrumbTask : BindableObject
    {
        public abstract BreadcrumbTaskState State { get; }
        public abstract string Name { get; }
        public abstract bool ShowTask { get; }

        public bool IsEnabled
        {
            get { return State != BreadcrumbTaskState.Disabled; }
        }

        public bool IsCurrent
        {
            get { return State == BreadcrumbTaskState.Current; }
        }
    }
}
