using System.Reflection;

namespace Pritelio.Atlanta.Program
{
    public static class ProgramVersionInfo
    {
        /// <summary>
        /// The product name of the running program, from its assembly.
        /// </summary>
        public static string Product
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return product != null ? product.Product : assembly.GetName().Name;
            }
        }
    }
}
