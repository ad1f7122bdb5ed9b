/*
 * Replaces path separators, wildcards, quotes, spaces and a few other characters with fixed text
 * tokens, so the result can be used as a single file or folder name.
 */
using System;
using System.Text;

namespace Honeywell.CPOpen.Tool.ICS.Core.Utilities
{
    public static class FilePathHelper
    {
        public static string EscapeFilePathPart(string filePath)
        {
            // Null and empty strings are returned unchanged.
            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }
            // The replacements run in order on one builder. For example, "C:\x y" becomes
            // "C&col&&bsl&x&sp&y".
            return new StringBuilder(filePath)
                .Replace("/", "&fsl&")
                .Replace(@"\", "&bsl&")
                .Replace("?", "&qu&")
                .Replace("*", "&ast&")
                .Replace("|", "vbr")
                .Replace(":", "&col&")
                .Replace("\'", "&sq&")
                .Replace("\"", "&dq&")
                .Replace(" ", "&sp&")
                .Replace(",", "&prd&")
                .Replace(">", "&gt&")
                .Replace("<", "&lt&").ToString();
        }
    }
}
