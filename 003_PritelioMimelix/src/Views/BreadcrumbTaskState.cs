/*
 * States a breadcrumb task can be in: current, enabled or disabled.
 */
namespace Pritelio.Mimelix.Views
{
    public enum BreadcrumbTaskState
    {
        Current,
        Enabled,
        Disabled
    }
}
