using System;
using System.IO;
using System.IO.Compression;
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

        static string Archive(string extension, string experimentXml, string detailsXml = null)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(zip.CreateEntry("experiment.xml").Open())) writer.Write(experimentXml);
                if (detailsXml != null)
                    using (var writer = new StreamWriter(zip.CreateEntry("details.xml").Open())) writer.Write(detailsXml);
            }
            return path;
        }

        [Fact]
        public void StartOpensEachKindOfFileByItsExtension()
        {
            var alignment = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".XML");
            File.WriteAllText(alignment, "<Alignment><Feature Id='1'/></Alignment>");
            var goldStandard = Archive(".SpotCheckGoldStandard", "<Experiment Name='Gold'><Feature Id='1'/></Experiment>", "<Details><SpotCheck/></Details>");
            var experiment = Archive(".experiment", "<Experiment Name='Gels'/>");

            var report = Run(alignment, goldStandard, experiment);

            Assert.Contains("experiment " + Path.GetFileNameWithoutExtension(alignment), report);
            Assert.Contains("spot check " + Path.GetFileNameWithoutExtension(goldStandard), report);
            Assert.Contains("experiment Gels", report);
        }

        [Fact]
        public void ReferenceWithoutSpotCheckDetailsOrSpotsIsRefused()
        {
            var notGoldStandard = Archive(".SpotCheckGoldStandard", "<Experiment><Feature Id='1'/></Experiment>");
            var noSpots = Archive(".experiment", "<Experiment Name='Empty'/>");
            var withSpots = Archive(".experiment", "<Experiment><Feature Id='1'/></Experiment>");

            Assert.Contains("from " + notGoldStandard + ": not created", Run("--gel-similarity=" + notGoldStandard));
            Assert.Contains(": not created", Run("--based-on=" + noSpots));
            Assert.Contains(": Copy", Run("--based-on=" + withSpots, "--name=Copy"));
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
