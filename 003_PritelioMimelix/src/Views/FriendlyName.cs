/*
 * Holds the singular, plural, title and identifier wording for a term. SingleOrPlural returns
 * Single only for exactly 1, so 0, 2 and -1 all give Plural.
 */
namespace Pritelio.Mimelix.Views
{
	public class FriendlyName
	{
		public string Single
		{
			get;
			set;
		}

		public string Plural
		{
			get;
			set;
		}

		public string Title
		{
			get;
			set;
		}

		public string TitlePlural
		{
			get;
			set;
		}

		public string Identifier
		{
			get;
			set;
		}

		public string SingleOrPlural( int number )
		{
			return SingleOrPlural( ( long )number );
		}

		public string SingleOrPlural( long number )
		{
			return ( number == 1 ) ? Single : Plural;
		}
	}
}
