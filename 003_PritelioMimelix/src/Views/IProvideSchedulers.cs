/*
 * Supplies a task pool scheduler and a UI scheduler for Rx work.
 */
using System.Reactive.Concurrency;

namespace Pritelio.Mimelix.Views
{
    public interface IProvideSchedulers
    {
        IScheduler TaskPoolScheduler { get; }
        IScheduler UiScheduler { get; }
    }
}
