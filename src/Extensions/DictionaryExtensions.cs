/*
 * Copies a string dictionary into a new one, keeping only entries whose key and value are both
 * non-null and not blank.
 */
using System.Collections.Generic;
using System.Linq;

namespace AtolPlugin.App.Extensions
{
    public static class DictionaryExtensions
    {
        public static IDictionary<string, string> GetWithoutNull(this IDictionary<string, string> value)
        {
            return value
                .Where(item => !string.IsNullOrWhiteSpace(item.Key))
                .Where(item => !string.IsNullOrWhiteSpace(item.Value))
                .ToDictionary(k => k.Key, i => i.Value);
        }
    }
}
