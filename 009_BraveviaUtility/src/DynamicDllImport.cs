/*
 * Lets a native DLL be called through C# dynamic. The constructor loads the library. GetMetaObject
 * hands binding to DynamicDllImportMetaObject. GetInvokeMethod emits a static P/Invoke method for
 * each distinct name, return type and argument list, and caches it. All instances place their
 * emitted types in one static run-only dynamic module. Dispose frees the library handle.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using Bravevia.Utility.Properties;

namespace Bravevia.Utility
{
    /// <summary>
    /// 动态调用本地 DLL 的函数：dynamic dll = new DynamicDllImport(path); dll.Func&lt;int&gt;(args)。
    /// 返回类型由调用的第一个类型参数给出，没有时为 void。
    /// </summary>
    public class DynamicDllImport : IDynamicMetaObjectProvider, IDisposable
    {
        private static ModuleBuilder moduleBuilder;
        private static int methodCount;
        private readonly string dllName;
        private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private IntPtr module;

        public DynamicDllImport(string dllName)
        {
            this.dllName = dllName;
            this.module = NativeMethods.LoadLibrary(dllName);
            // LoadLibrary returns zero on failure, so a library that cannot be loaded makes
            // construction throw.
            if (this.module == IntPtr.Zero)
                throw new DllNotFoundException(Resources.Exception_ModulloadError);
        }

        public DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new DynamicDllImportMetaObject(parameter, this);
        }

        /// <summary>
        /// 取得调用名为 name 的函数的 P/Invoke 方法
        /// </summary>
        public MethodInfo GetInvokeMethod(string name, Type returnType, Type[] argTypes)
        {
            if (returnType == null) returnType = typeof(void);
            // Given "Add", int and (int, int), the key is
            // "Add:System.Int32:System.Int32,System.Int32". Calls that differ only in signature
            // therefore get separate methods.
            string key = name + ":" + returnType + ":" + string.Join<Type>(",", argTypes);
            lock (methods)
            {
                MethodInfo method;
                if (methods.TryGetValue(key, out method)) return method;
                // Checking the export here means a missing function fails with
                // EntryPointNotFoundException before any type is emitted.
                if (NativeMethods.GetProcAddress(this.module, name) == IntPtr.Zero)
                    throw new EntryPointNotFoundException(Resources.Exception_ModulePathError);
                if (moduleBuilder == null)
                    moduleBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("DynamicDllImport"),
                        AssemblyBuilderAccess.Run).DefineDynamicModule("DynamicDllImport");
                // Each method gets its own type, named with the incremented counter, because a
                // type cannot take new methods after CreateType.
                TypeBuilder type = moduleBuilder.DefineType("DynamicDllImport" + (++methodCount), TypeAttributes.Public | TypeAttributes.Sealed);
                // The stub uses the Winapi calling convention and marshals strings as ANSI.
                MethodBuilder builder = type.DefinePInvokeMethod(name, this.dllName,
                    MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.PinvokeImpl,
                    CallingConventions.Standard, returnType, argTypes, CallingConvention.Winapi, CharSet.Ansi);
                // PreserveSig returns the native result unchanged instead of treating it as an
                // HRESULT.
                builder.SetImplementationFlags(builder.GetMethodImplementationFlags() | MethodImplAttributes.PreserveSig);
                method = type.CreateType().GetMethod(name);
                methods.Add(key, method);
                return method;
            }
        }

        public void Dispose()
        {
            if (this.module != IntPtr.Zero)
            {
                NativeMethods.FreeLibrary(this.module);
                // Zeroing the handle makes a second Dispose call do nothing.
                this.module = IntPtr.Zero;
            }
        }
    }
}
