/*
 * Splits a URI's query into a name-value collection after unescaping the whole URI, so encoded &
 * or = characters also act as separators.
 */
using System.Text.RegularExpressions;

namespace DogTracks.Helper;

public static class UriHelper
{
    public static System.Collections.Specialized.NameValueCollection ParseQueryString(this Uri uri)
    {
        string original = Uri.UnescapeDataString(uri.ToString());

        var queryStringFields = new System.Collections.Specialized.NameValueCollection();
        if (original.Contains("?"))
        {
            // Without a '?', the whole unescaped URI is parsed as the query.
            original = original.Substring(original.IndexOf('?') + 1);
        }
        string[] keyValuePairs = Regex.Split(original, "&");
        foreach (string keyValuePair in keyValuePairs)
        {
            // Splits on the first '=' only, so "a=b=c" maps a to "b=c" and a bare flag gets an
            // empty value. Repeated names are appended under the same key.
            string[] keyValue = keyValuePair.Split('=', 2);
            if (keyValue.Length == 2)
                queryStringFields.Add(keyValue[0], keyValue[1]);
            else
                queryStringFields.Add(keyValue[0], string.Empty);
        }
        return queryStringFields;
    }
}
