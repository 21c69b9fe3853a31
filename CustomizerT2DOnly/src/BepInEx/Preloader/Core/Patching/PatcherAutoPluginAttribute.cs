/*
 * Declares a marker attribute that is not inherited and may appear once per class. It is kept only
 * when CodeGeneration is defined and discards its id, name and version.
 */
using System;
using System.Diagnostics;

namespace BepInEx.Preloader.Core.Patching
{
    [AttributeUsage(AttributeTargets.Class, Inherited=false, AllowMultiple=false)]
    [Conditional("CodeGeneration")]
    internal sealed class PatcherAutoPluginAttribute : Attribute
    {
        public PatcherAutoPluginAttribute(string id = null, string name = null, string version = null)
        {
        }
    }
}
