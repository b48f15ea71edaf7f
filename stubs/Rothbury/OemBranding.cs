// Stand-in for the host program's branding, which no part holds.
using Pritelio.Atlanta.Program;

namespace Pritelio.Rothbury.Hornet
{
    public static class OemBranding
    {
        public static string DisplayProductName
        {
            get { return ProgramVersionInfo.Product; }
        }

        /// <summary>
        /// The file pattern of saved experiments.
        /// </summary>
        public const string ExperimentExtension = "*.experiment";
    }
}
