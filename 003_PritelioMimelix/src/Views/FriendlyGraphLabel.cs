/*
 * Holds one settable label string for a graph.
 */
namespace Pritelio.Mimelix.Views
{
	public class FriendlyGraphLabel
	{
		public string VarianceStabilizedNormalizedVolumeGraphLabel
		{
			get;
			set;
		}
	}
}
