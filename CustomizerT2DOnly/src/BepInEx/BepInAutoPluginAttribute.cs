/*
 * Declares a marker attribute for classes that is kept on a class only when the CodeGeneration
 * symbol is defined. Its optional id, name and version are not stored.
 */
using System;
using System.Diagnostics;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
    [Conditional("CodeGeneration")]
    internal sealed class BepInAutoPluginAttribute : Attribute
    {
        public BepInAutoPluginAttribute(string id = null, string name = null, string version = null)
        {
        }
    }
}
