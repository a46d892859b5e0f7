/*
 * Declares an internal attribute in the System.Security namespace that can only be placed on
 * methods. It can appear more than once on the same method and is not inherited by overriding
 * methods.
 */
using System;

namespace System.Security
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    internal sealed class DynamicSecurityMethodAttribute : Attribute
    {
        public DynamicSecurityMethodAttribute() { }
    }
}
