/*
 * Formats floats with the invariant culture, either as a string or as an HtmlString for Razor
 * views.
 */
using System.Web;
using System.Web.Mvc;

namespace OblaTro.BingYourMaps
{
    public static class HtmlHelpers
    {
        public static HtmlString ToInvariantCultureString(this HtmlHelper html, float number)
        {
            // HtmlString stops Razor from encoding the value again.
            return new HtmlString(ToInvariantCultureString(number));
        }

        public static string ToInvariantCultureString(this float number)
        {
            return number.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
        }
    }
}
