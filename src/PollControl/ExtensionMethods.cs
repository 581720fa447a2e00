/*
 * Adds IsBlank, which is true for null, empty or whitespace-only strings.
 */
using System;
using System.Windows.Controls;

namespace PollControl
{
    public static class ExtensionMethods
    {
        public static bool IsBlank(this string s)
        {
            return s == null || String.IsNullOrEmpty(s.Trim());
        }
    }
}
