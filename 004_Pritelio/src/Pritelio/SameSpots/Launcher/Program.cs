using System;
using System.Collections.Generic;
using CALTADEX.Deprecated.SameSpotsClippers;
using Microsoft.Practices.Unity;
using Mono.Options;
using Pritelio.Rothbury.Common;

namespace Pritelio.SameSpots.Launcher
{
    /// <summary>
    /// Builds the container with the launcher's parts and runs the jobs the command line names.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var container = DependencyInjector.Container;
            container.RegisterType<IFeatureAvailability, ProgenesisSameSpotsFeatureAvailability>();
            container.RegisterType<IClippers, NullClippers>();

            bool reportFeatures = false, help = false;
            var options = new OptionSet
            {
                { "features", "report which features this product offers", v => reportFeatures = v != null },
                { "h|help", "show this help", v => help = v != null },
            };
            List<string> files;
            try
            {
                files = options.Parse(args);
            }
            catch (OptionException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            if (help || args.Length == 0)
            {
                options.WriteOptionDescriptions(Console.Out);
                return 0;
            }
            if (reportFeatures)
            {
                var features = container.Resolve<IFeatureAvailability>();
                foreach (var property in typeof(IFeatureAvailability).GetProperties())
                    Console.WriteLine("{0}: {1}", property.Name, property.GetValue(features));
            }
            return 0;
        }
    }
}
