/*
 * Decides whether a file or folder name matches a list of filter items using ? and * wildcards.
 * MatchFilter picks include or exclude logic. MatchAnyPattern matches path patterns against the
 * full name and filename patterns against the last segment. The pattern helpers turn wildcards
 * into regular expressions that ignore case.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BackupAgent.Utils.Helpers.IO;

namespace BackupAgent.Utils.IO
{
    public static class Filtering
    {
        public static bool MatchAnyPattern(IList<FilterItem> patterns, string resourceName)
        {
            // The later of the last / and the last \ marks where the file name starts:
            // C:\a/b\c.txt gives c.txt. A name with neither separator stays whole, since -1 + 1 is
            // 0.
            int filenameBeginIndex = resourceName.LastIndexOf(@"/");
            
            int backslashIndex = resourceName.LastIndexOf(@"\");
            if (filenameBeginIndex < backslashIndex)
            {
                filenameBeginIndex = backslashIndex;
            }
            
            string filename = resourceName.Substring(filenameBeginIndex + 1);

            bool matched = false;
            string searchString;
            foreach(FilterItem item in patterns)
            {
                // Items of any other type get the file name, but MatchPattern returns false for
                // every type except the two pattern types.
                searchString = item.Type == FilterItemType.PathPattern ? resourceName : filename;
                if (MatchPattern(item.Content, item.Type, searchString))
                {
                    matched = true;
                    break;
                }
            }

            return matched;
        }
        
        /// <summary>
        /// Folder items compare normalized paths ignoring case. Path-pattern items use a plain
        /// substring search, not wildcards, against the folder name plus a trailing backslash, so
        /// \Temp\ matches D:\Temp and D:\Temp\x.
        /// </summary>
        public static bool MatchFolderPattern(IList<FilterItem> patterns, string folderName)
        {
            bool matched = false;

            string givenPath;
            string itemPath;
            foreach (FilterItem item in patterns)
            {
                givenPath = DirectoryHelper.Normalize(folderName);
                itemPath = DirectoryHelper.Normalize(item.Content);
                if (item.Type == FilterItemType.Folder && itemPath.ToLower() == givenPath.ToLower())
                {
                    matched = true;
                    break;
                }
                
                if (item.Type == FilterItemType.PathPattern && (folderName + "\\").IndexOf(item.Content, StringComparison.InvariantCultureIgnoreCase) >= 0)
                {
                    matched = true;
                    break;
                }
            }

            return matched;
        }

        public static bool MatchPattern(string pattern, FilterItemType filterItemType, string searchString)
        {
            bool matched = false;

            if (FilterItemType.FilenamePattern == filterItemType)
            {
                // A filename pattern may hold alternatives split on |. For example, *.tmp|~*
                // matches a.TMP or ~x.
                string[] patternItems = pattern.Split('|');
                foreach (string patternItem in patternItems)
                {
                    matched = MatchPatternFully(patternItem, searchString);
                    if (matched) break;
                }
            }
            else if(filterItemType == FilterItemType.PathPattern)
            {
                matched = MatchPatternFully(pattern, searchString);
            }

            return matched;
        }

        /// <summary>
        /// Unanchored, so the pattern may match anywhere: ab matches xaby. MatchPatternFully adds ^
        /// and $ to require the whole string.
        /// </summary>
        public static bool MatchPattern(string pattern, string searchString)
        {
            // Regex.Escape turns ? and * into \? and \*. The replacements then turn these into .
            // (one character) and .* (any run).
            string patterStr = Regex.Escape(pattern);
            patterStr = patterStr.Replace("\\?", @".");
            patterStr = patterStr.Replace("\\*", @".*");

            var regex = new Regex(patterStr, RegexOptions.IgnoreCase);
            return regex.Match(searchString).Success;
        }

        public static bool MatchPatternFully(string pattern, string searchString)
        {
            string patterStr = Regex.Escape(pattern);
            patterStr = patterStr.Replace("\\?", @".");
            patterStr = patterStr.Replace("\\*", @".*");
            // For example, *.log becomes ^.*\.log$, so app.log matches and app.log.1 does not.
            patterStr = string.Format(@"^{0}$", patterStr);

            var regex = new Regex(patterStr, RegexOptions.IgnoreCase);
            return regex.Match(searchString).Success;
        }

        /// <summary>
        /// Types other than ExceptFiles and OnlyFiles keep flag true, so the resource passes
        /// without any pattern check.
        /// </summary>
        public static bool MatchFilter(DataFilterType type, IList<FilterItem> patterns, string resourceName)
        {
            bool flag = true;
            switch (type)
            {
                case DataFilterType.ExceptFiles:
                    flag = !MatchAnyPattern(patterns, resourceName);
                    break;
                case DataFilterType.OnlyFiles:
                    flag = MatchAnyPattern(patterns, resourceName);
                    break;
            }
            return flag;
        }
    }
}
