using System;
using System.IO;
using Pritelio.SameSpots.Launcher;
using Xunit;

namespace Tests
{
    public class LauncherTests
    {
        static string Run(params string[] args)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Program.Main(args));
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void StartReportsFeatureAvailabilityThroughTheContainer()
        {
            var report = Run("--features");
            Assert.Contains("SpotCheckAllowed: True", report);
            Assert.Contains("HasIonMobility: False", report);
        }
    }
}
