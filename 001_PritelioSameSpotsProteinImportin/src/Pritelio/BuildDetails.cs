// This file is auto-generated during the build process
namespace Pritelio
{
	/// <summary>
	/// Build details.
	/// </summary>
    internal static class BuildDetails
    {
		/// <summary>
		/// Build Mercurial Changeset.
		/// </summary>
        public static readonly string MercurialChangeset =
          @"1e910c6cd1c4";

		/// <summary>
		/// Build Path.
		/// </summary>
        public static readonly string BuildPath =
          @"C:\BuildAgent\work\75019cd580e69eed\CsvProteinDetailsImport";

		/// <summary>
		/// Build Machine.
		/// </summary>
        public static readonly string BuildMachine =
          @"BUILDHOST01";

		/// <summary>
		/// Build Time.
		/// </summary>
        public static readonly string BuildTime =
          @"03/01/2013 18:03:23";
    }
}
