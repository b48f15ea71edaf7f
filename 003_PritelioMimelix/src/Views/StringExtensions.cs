using System;

namespace Pritelio.Mimelix.Views
{
	public static class StringExtensions
	{
		/// <summary>
		/// True when the text holds every word of the search term, ignoring case.
		/// </summary>
		public static bool MatchesSearchBoxFilter( this string text, string searchTerm )
		{
			foreach( var word in searchTerm.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) )
			{
				if( text == null || text.IndexOf( word, StringComparison.CurrentCultureIgnoreCase ) < 0 ) return false;
			}
			return true;
		}
	}
}
