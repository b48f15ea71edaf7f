// Stand-in for the host program's container, which no part holds.
using Microsoft.Practices.Unity;

namespace Pritelio.Rothbury.Common
{
    /// <summary>
    /// The program's one container, through which its parts find each other.
    /// </summary>
    public static class DependencyInjector
    {
        public static readonly IUnityContainer Container = new UnityContainer();
    }
}
