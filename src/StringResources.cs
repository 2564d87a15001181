using System.Globalization;

namespace App
{
    /// <summary>
    /// Stand-in for the program's hidden string table. The strings stay hidden: Get gives back the
    /// id's own digits, so equal ids compare equal and the code runs, but no real text is shown.
    /// </summary>
    internal static class StringResources
    {
        internal static string Get(int id)
        {
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
