/*
 * A list of doubles that also supports adding a whole sequence in one call.
 */
using System.Collections.Generic;
using Pritelio.Atlanta;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.DataProviders;
using JetBrains.Annotations;



namespace Pritelio.Mimelix.Models
{
    public interface IFactorLevelFeatureData : IList<double>
    {
        void AddRange(IEnumerable<double> doubles);
    }
}
