// Stand-in for the phone's Java bridge (UnityEngine.AndroidJavaClass, AndroidJavaObject): just the
// calls that ask the package manager for the installed packages, answered from the list of package
// names that the host sets (Host.installedPackages, empty by default).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        readonly object value;
        internal AndroidJavaObject(object value) { this.value = value; }

        public T Call<T>(string method, params object[] args)
        {
            object result = method switch
            {
                "getPackageManager" => new AndroidJavaObject("PackageManager"),
                "getInstalledPackages" => new AndroidJavaObject(Host.installedPackages.ToList()),
                "size" => ((List<string>)value).Count,
                "get" => new AndroidJavaObject(((List<string>)value)[(int)args[0]]),
                _ => throw new NotSupportedException(method),
            };
            return (T)result;
        }

        public T Get<T>(string field) => field == "packageName" ? (T)value : throw new NotSupportedException(field);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
        public T GetStatic<T>(string field) => (T)(object)new AndroidJavaObject(field);
    }
}
