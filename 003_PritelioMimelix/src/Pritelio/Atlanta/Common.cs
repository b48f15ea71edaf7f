using System;
using System.Diagnostics;

namespace Pritelio.Atlanta.Common
{
    public static class UriExtensions
    {
        /// <summary>
        /// Opens the address in the user's web browser.
        /// </summary>
        public static void Navigate(this Uri uri)
        {
            Process.Start(uri.AbsoluteUri);
        }
    }
}
