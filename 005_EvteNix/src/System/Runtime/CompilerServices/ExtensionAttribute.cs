/*
 * Declares an empty, sealed attribute named ExtensionAttribute, usable on assemblies, classes and
 * methods, and hidden from COM.
 */
using System.Runtime.InteropServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    [ComVisible(false)]
    public sealed class ExtensionAttribute : Attribute
    {
        public ExtensionAttribute()
        {
        }
    }
}
