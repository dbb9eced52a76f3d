using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace EvnoTix
{
    class IniFile
    {
        string _FileName = string.Empty;

        public string FileName
        {
            get
            {
                return _FileName;
            }
        }

        /// <summary>
        /// Unless mustExist is set, a missing file is created empty; on failure FileName becomes
        /// empty and ReadSection throws.
        /// </summary>
        public bool OpenFile(string fileName, bool mustExist = false)
        {
            bool ok = File.Exists(fileName);
            if ((!ok) && (!mustExist))
            {
                File.Create(fileName).Dispose();
                ok = true;
            }
            _FileName = ok ? fileName : string.Empty;
            return ok;
        }

        public Dictionary<string, string> ReadSection(string section)
        {
            if (!CheckFile())
            {
                throw new Exception("No file opened");
            }

            // The section header must start the line; a line with spaces before the bracket is not
            // found.
            string fSection = "[" + section + "]";
            return
            File.ReadLines(FileName)
                // skip lines until we find the correct section
                .SkipWhile(line => !line.StartsWith(fSection))
                // and we've found the section, skip the line with section name
                .Skip(1)
                // take all lines until we find the next section
                .TakeWhile(line => !string.IsNullOrEmpty(line) && !line.StartsWith("["))
                .Where(line => line.Contains("="))
                // split the line 
                .Select(line => new
                {
                    Key = line.Substring(0, line.IndexOf("=")).ToUpper(),
                    Value = line.Substring(line.IndexOf("=") + 1)
                })
                // background thread might write the settings whenever changed. Duplicates are
                // allowed; the first value of a key counts.
                .GroupBy(pair => pair.Key)
                .ToDictionary(group => group.Key, group => group.First().Value);
        }

        private bool CheckFile()
        {
            return (!string.IsNullOrEmpty(_FileName)) && (File.Exists(_FileName));
        }
    }
}
