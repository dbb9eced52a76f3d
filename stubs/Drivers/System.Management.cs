// Stand-in for WMI (System.Management), a Windows host that Mono ships only as a shell: a Win32_SystemDriver
// query "Name = '...'" is answered from the kernel modules that this machine lists under /sys/module.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class SelectQuery
    {
        public SelectQuery(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }

        public string Condition { get; set; }
    }

    public class ManagementObjectSearcher
    {
        private const string ModulesFolder = "/sys/module";
        private readonly SelectQuery query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            this.query = query;
        }

        /// <summary>The drivers whose name equals the condition's, without regard to case, as WMI matches.</summary>
        public ManagementObjectCollection Get()
        {
            var found = new List<ManagementObject>();
            Match match = Regex.Match(query.Condition ?? "", @"^\s*Name\s*=\s*'((?:[^'\\]|\\.)*)'\s*$");
            // Only a Win32_SystemDriver query with a single Name = '...' condition yields anything
            // here; any other class or condition gives an empty collection, where WMI would
            // evaluate it.
            if (query.ClassName == "Win32_SystemDriver" && match.Success && Directory.Exists(ModulesFolder))
            {
                string name = Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1");
                foreach (string folder in Directory.GetDirectories(ModulesFolder))
                {
                    if (string.Equals(Path.GetFileName(folder), name, StringComparison.OrdinalIgnoreCase))
                    {
                        found.Add(new ManagementObject(query.ClassName, folder));
                    }
                }
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementObject>
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public int Count
        {
            get { return objects.Count; }
        }

        public IEnumerator<ManagementObject> GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly string className;

        internal ManagementObject(string className, string folder)
        {
            this.className = className;
            // Only Name and PathName are set, and PathName holds the module folder, while WMI's
            // Win32_SystemDriver carries many more properties and gives the path of the driver
            // binary.
            Properties = new List<PropertyData>
            {
                new PropertyData("Name", Path.GetFileName(folder)),
                new PropertyData("PathName", folder)
            };
        }

        public List<PropertyData> Properties { get; }

        public override string ToString()
        {
            return className + ".Name=\"" + Properties[0].Value + "\"";
        }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }
}
