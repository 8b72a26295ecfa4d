using System;

namespace EPO.UI
{
    /// <summary>
    /// Helpers shared by the engine's scripts.
    /// </summary>
    public class ClassSharedFunctions
    {
        /// <summary>
        /// Undoes HTML escaping, so a response stored escaped comes back as its markup. The
        /// ampersand goes last, so "&amp;amp;lt;" gives "&amp;lt;". Text with no entity comes
        /// back unchanged.
        /// </summary>
        public static string ConvertToHTML_back(string Input)
        {
            return Input.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
                .Replace("&#39;", "'").Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }
}
