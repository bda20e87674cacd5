// Stand-in for the maker's library that binds a native export from a full path to a delegate.
// The template is a [DllImport] method: its EntryPoint (else its name) is the export looked up in the library
// that the full path names. A missing library or export throws, as a failed DllImport does.
using System;
using System.Runtime.InteropServices;

namespace Evritra.RuntimeFullPathDllImport
{
    public static class RuntimeFullPathDllImport<T> where T : Delegate
    {
        public static T CreatePInvokeMethod(string dllFullPath, T methodTemplate)
        {
            var import = (DllImportAttribute)Attribute.GetCustomAttribute(methodTemplate.Method, typeof(DllImportAttribute));
            string entryPoint = import?.EntryPoint ?? methodTemplate.Method.Name;

            IntPtr module = NativeMethods.LoadLibrary(dllFullPath);
            if (module == IntPtr.Zero)
                module = NativeMethods.LoadLibrary(BesideCaller(dllFullPath, methodTemplate));
            if (module == IntPtr.Zero)
                throw new DllNotFoundException(dllFullPath);
            IntPtr export = NativeMethods.GetProcAddress(module, entryPoint);
            if (export == IntPtr.Zero)
                throw new EntryPointNotFoundException(entryPoint + " in " + dllFullPath);
            return (T)Marshal.GetDelegateForFunctionPointer(export, typeof(T));
        }

        /// <summary>
        /// A Windows install path (…\Plugins\PluginName\x86\Name.dll) is not on this machine: the plug-in's folder is
        /// where its assembly is, and there Name.dll's stand-in is libName.so, as Mono looks it up for [DllImport].
        /// </summary>
        private static string BesideCaller(string dllFullPath, T methodTemplate)
        {
            string fileName = dllFullPath.Substring(dllFullPath.LastIndexOfAny(new[] { '\\', '/' }) + 1);
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(methodTemplate.Method.DeclaringType.Assembly.Location),
                "lib" + System.IO.Path.GetFileNameWithoutExtension(fileName) + ".so");
        }
    }
}
