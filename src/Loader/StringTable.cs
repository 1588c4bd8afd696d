using System;

namespace Loader
{
    /// <summary>
    /// The product's hidden strings. Their text is not part of this build: reading one ends the job with an
    /// error that names the hidden text, and nothing stands in its place.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int tnId) => Hidden("Loader.StringTable.Get(" + tnId + ")");

        public static string GetString(int tnId) => Hidden("Loader.StringTable.GetString(" + tnId + ")");

        public static string gfGetValueFromOLEDBConnection(int tnId) => Hidden("Loader.StringTable.gfGetValueFromOLEDBConnection(" + tnId + ")");

        public static string cefacc22d6b4f97f3e9b910add22e9b3f(int tnId) => Hidden("Loader.StringTable.cefacc22d6b4f97f3e9b910add22e9b3f(" + tnId + ")");

        /// <summary>Ends the job at hidden text <paramref name="tcWhere"/>.</summary>
        public static string Hidden(string tcWhere)
        {
            throw new HiddenTextException(tcWhere);
        }
    }

    public sealed class HiddenTextException : Exception
    {
        public HiddenTextException(string tcWhere) : base("The text " + tcWhere + " is hidden in this build; the job cannot go on without it.")
        {
        }
    }
}
