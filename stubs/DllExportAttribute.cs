// Stand-in for the DllExport build tool's marker attribute (outside code, not served by any registry).
// It only marks the functions that a native host calls; nothing reads it here.
namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class DllExportAttribute : Attribute
    {
    }
}
