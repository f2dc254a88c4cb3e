/*
 * Resource dictionary whose lookups first consult a static, process-wide map filled by
 * ThemableApplication.InitTheme, so themed values replace this dictionary's own entries with the
 * same key.
 */
using System.Collections.Generic;
using System.Windows;

namespace IxveNor.Setup.Controls
{
    public class ThemeResourceDictionary : ResourceDictionary
    {
        public static Dictionary<string, object> ThemedColors = new Dictionary<string, object>();
        protected override void OnGettingValue(object key, ref object value, out bool canCache)
        {
            if (key is string stringValue && ThemedColors.ContainsKey(stringValue))
            {
                value = ThemedColors[stringValue];
                canCache = true;
                return;
            }

            base.OnGettingValue(key, ref value, out canCache);
        }
    }
}
