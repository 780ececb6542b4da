/*
 * Two string helpers: Newtonsoft JSON deserialization into a class type, and wrapping text in a
 * qrcode XML element with fixed size and correction attributes.
 */
using System.Xml.Linq;
using Newtonsoft.Json;

namespace AtolPlugin.App.Extensions
{
    public static class StringExtensions
    {
        public static T GetObjectFromJson<T>(this string source) where T : class => JsonConvert.DeserializeObject<T>(source);

        public static XElement GetQrCode(this string source) =>
            new("qrcode",
                new XAttribute("size", "small"),
                new XAttribute("correction", "medium"),
                source);
    }
}
