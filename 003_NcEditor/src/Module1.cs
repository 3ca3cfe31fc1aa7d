/*
 * Connects the editor's managed components to its native library. Much of the class declares entry
 * points into NcEditor.Native.dll and the Lua runtime. The rest are small helpers that read and
 * write native objects at fixed byte offsets, so their offsets must match the native layout, which
 * stores pointers in 4-byte slots. Many wrappers reach a managed singleton component and fall back
 * to false, null or a default value when none exists; a few call through it without checking. Ring
 * buffers, vectors and queues keep their indices or bounds inside native memory and are checked
 * before each read or write. The last part handles module start-up and shutdown: a lock object
 * with a nesting count guards an encoded exit list, and each load step stores its message in a GC
 * handle so a failure can be reported with the stage it reached.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// OnAppDomainUnload sets this to 1 through Interlocked.Exchange, so only the first caller runs
	/// the unload path; ResetLockFlag sets it back to 0. FixedAddressValueType keeps each of these
	/// statics at one address that the garbage collector does not move.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadSignaled;

	/// <summary>
	/// ResetProgressStateB sets this back to NotStarted; the other three progress states each have
	/// a matching reset method.
	/// </summary>
	[FixedAddressValueType]
	internal static b.Progress.State progressStateB;

	/// <summary>
	/// ResetStartupFlag clears this flag.
	/// </summary>
	[FixedAddressValueType]
	internal static bool startupFlag;

	[FixedAddressValueType]
	internal static b.Progress.State progressStateG;

	/// <summary>
	/// OnAppDomainUnload does nothing while this is 0; ResetUnloadCounter sets it to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int unloadCounter;

	[FixedAddressValueType]
	internal static b.Progress.State progressStateL;

	[FixedAddressValueType]
	internal static b.Progress.State progressStateO;

	/// <summary>
	/// Capacity of the app-domain exit list in 4-byte slots; _initatexit_app_domain sets it to 32
	/// alongside a 128-byte buffer.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// The list's begin and end are kept encoded with EncodePointer and must pass through
	/// DecodePointer before they are dereferenced, as _atexit_helper does.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// When non-null, GetGCHandleValue turns this value back into a GCHandle; SetGCHandleValue
	/// clears it before a new value is stored.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* moduleHandleValue;

	/// <summary>
	/// Nesting depth kept by EnsureGCHandle and ReleaseGCHandleLock; the lock object is released
	/// when the depth returns to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int nestedLockCount;

	/// <summary>
	/// DecodePointer and EncodePointer form a matched pair: a pointer stored through EncodePointer
	/// must be read back through DecodePointer before use. The exit-list bounds in _atexit_helper
	/// and the two _initatexit methods follow this rule.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* DecodePointer(void* Ptr);

	[DllImport("MSVCR100.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_encoded_null")]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	public unsafe static extern void* _encoded_null();

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	public unsafe static extern void* EncodePointer(void* Ptr);

	/// <summary>
	/// With CallingConvention.ThisCall the first parameter is passed as the this pointer, so in
	/// every ThisCall import here p0 is the native object being acted on.
	/// </summary>
	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool IsParserIdle(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringInsert(NativeBuffer* p0, int p1, sbyte p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringMid(NativeBuffer* p0, NativeBuffer* p1, int p2, int p3);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringMidFrom(NativeBuffer* p0, NativeBuffer* p1, int p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void StringConcatenate(ATL.z* p0, sbyte* p1, int p2, sbyte* p3, int p4);

	/// <summary>
	/// StringConstruct has four overloads: with a string manager, with a C string, with another
	/// NativeBuffer, or with nothing. Each takes the storage of the string being constructed as p0.
	/// </summary>
	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringConstruct(NativeBuffer* p0, ATL.IAtlStringMgr* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.IAtlStringMgr* StringGetManager(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ThrowLengthError(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.exception* ExceptionConstruct(std.exception* p0, std.exception* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern std.exception* ExceptionConstruct(std.exception* p0, sbyte** p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FreeMemory(void* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ExceptionDestruct(std.exception* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(uint p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAssign(NativeBuffer* p0, char* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int atoi(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringCompare(NativeBuffer* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* lua_tolstring(lua_State* p0, int p1, uint* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringConstruct(NativeBuffer* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lua_isstring(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int luaL_loadbufferx(lua_State* p0, sbyte* p1, uint p2, sbyte* p3, sbyte* p4);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int luaL_loadfilex(lua_State* p0, sbyte* p1, sbyte* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SetCurrentDirectoryA(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int PathRemoveFileSpecA(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetModuleFileNameA(HINSTANCE__* p0, sbyte* p1, uint p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int PathAppendA(sbyte* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetActiveDataDir(NativeBuffer* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void luaL_openlibs(lua_State* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_settop(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lua_toboolean(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_gettable(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* lua_pushstring(lua_State* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lua_type(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_getglobal(lua_State* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lua_gettop(lua_State* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_close(lua_State* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern lua_State* luaL_newstate();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAppend(NativeBuffer* p0, sbyte p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxQueryExceptionSize();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringConstruct(NativeBuffer* p0, NativeBuffer* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringLength(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAssign(NativeBuffer* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetStringLength(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAssign(NativeBuffer* p0, NativeBuffer* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseStringBuffer(ATL.z* p0, int p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* GetStringBuffer(ATL.z* p0, int p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.z* SimpleStringConstruct(ATL.z* p0, ATL.IAtlStringMgr* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ATL.IAtlStringMgr* AfxGetStringManager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringConstruct(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SendTargetMessage(uint p0, uint p1, uint p2, int p3);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* GetStringPointer(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SimpleStringDestruct(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void StringDestruct(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetPrivateProfileString(NativeBuffer* p0, sbyte* p1, sbyte* p2, sbyte* p3, sbyte* p4, int p5);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool NceWritePrivateProfileString(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void Au3techDestruct(Au3tech.CAu3tech* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Au3tech.CAu3tech* GetAu3tech();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetPrivateProfileFile(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* AllocateArray(uint p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern uint GetTickCount();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetActiveLang(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int AfxMessageBox(sbyte* p0, uint p1, uint p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAppend(NativeBuffer* p0, ATL.z* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringFind(NativeBuffer* p0, sbyte* p1, int p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void EmptyString(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double atof(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* GetStringBuffer(ATL.z* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GetLocalTime(_SYSTEMTIME* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CTrackManager.TrackType GetTrackType(Machining.CTrackManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringAppend(NativeBuffer* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void Sleep(uint p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern RS232.Parameter* RS232ParameterConstruct(RS232.Parameter* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void GetSystemTime(_SYSTEMTIME* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern RS232.CRS232* CreateRS232(sbyte* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ReleaseRS232(RS232.CRS232* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LaserCommMgrDestruct(Machining.CLaserCommMgr* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CLaserCommMgr* LaserCommMgrConstruct(Machining.CLaserCommMgr* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CCommandManager* GetNativeCommandManager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int Process32Next(void* p0, tagPROCESSENTRY32* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int Module32Next(void* p0, tagMODULEENTRY32* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int strcmpi(sbyte* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int Module32First(void* p0, tagMODULEENTRY32* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CloseHandle(void* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int Process32First(void* p0, tagPROCESSENTRY32* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* CreateToolhelp32Snapshot(uint p0, uint p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool GetHandwheelParameter(XHC.CPHBXWrapper* p0, int p1, XHC.Parameter* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool SetHandwheelParameter(XHC.CPHBXWrapper* p0, int p1, XHC.Parameter* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern XHC.Parameter* HandwheelParameterConstruct(XHC.Parameter* p0, int p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetHandwheelStatus(XHC.CPHBXWrapper* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetHandwheelInfo(XHC.CPHBXWrapper* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool OpenHandwheel(XHC.CPHBXWrapper* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern XHC.CPHBXWrapper* HandwheelWrapperConstruct(XHC.CPHBXWrapper* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringTrim(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void OrphanIterators(std._Container_base0* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void PulseRecordManagerDestruct(Machining.CPulseRecordManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CPulseRecordManager* PulseRecordManagerConstruct(Machining.CPulseRecordManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetPrivateProfileStringA(sbyte* p0, sbyte* p1, sbyte* p2, sbyte* p3, uint p4, sbyte* p5);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CommandManagerDestruct(Machining.CCommandManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CCommandManager* CommandManagerConstruct(Machining.CCommandManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringMakeUpper(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringLeft(NativeBuffer* p0, NativeBuffer* p1, int p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringConcat(NativeBuffer* p0, NativeBuffer* p1, sbyte* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int rand();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CStateManager* GetNativeStateManager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CParamManager* GetNativeParamManager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void NceTargetDestruct(CNceTarget* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CNceTarget* NceTargetConstruct(CNceTarget* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void AfxClassInit(CRuntimeClass* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CRuntimeClass* GetBaseRuntimeClass();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* StringTokenize(NativeBuffer* p0, NativeBuffer* p1, sbyte* p2, int* p3);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowInvalidArgException();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SerializeStringElements(CArchive* p0, NativeBuffer* p1, int p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint ReadArchiveCount(CArchive* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void WriteArchiveCount(CArchive* p0, uint p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool NceSetActiveConfig(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetActiveConfig(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int memcpy_s(void* p0, uint p1, void* p2, uint p3);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowMemoryException();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetConfigIniPath(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ConfigManagerDestruct(Machining.CConfigManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CConfigManager* ConfigManagerConstruct(Machining.CConfigManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void EspContainerDestruct(Machining.CESPContainer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CESPContainer* EspContainerConstruct(Machining.CESPContainer* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool SplineInterpolate(spline.CSpline* p0, double p1, double* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool SplineInitialize(spline.CSpline* p0, spline.ParameterHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SplineDestruct(spline.CSpline* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern spline.CSpline* SplineConstruct(spline.CSpline* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double SpeedometerGetSpeed(speed.CSpeedometerXY* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool SpeedometerAddPoint(speed.CSpeedometerXY* p0, double p1, double p2, double p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool SpeedometerInitialize(speed.CSpeedometerXY* p0, speed.ParameterHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern speed.CSpeedometerXY* SpeedometerConstruct(speed.CSpeedometerXY* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LogManagerDestruct(Machining.CLogManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CLogManager* LogManagerConstruct(Machining.CLogManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CWinThread* AfxGetThread();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CApplication* ApplicationConstruct(CApplication* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SimpleStringAssign(ATL.z* p0, ATL.z* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int SendMessageA(HWND__* p0, uint p1, uint p2, int p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_setglobal(lua_State* p0, sbyte* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_settable(lua_State* p0, int p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_createtable(lua_State* p0, int p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern double lua_tonumberx(lua_State* p0, int p1, int* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_pushnumber(lua_State* p0, double p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void lua_pushnil(lua_State* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetModuleHandleExA(uint p0, sbyte* p1, HINSTANCE__** p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void ParamManagerDestruct(Machining.CParamManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CParamManager* ParamManagerConstruct(Machining.CParamManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void PortsManagerDestruct(Machining.CPortsManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CPortsManager* PortsManagerConstruct(Machining.CPortsManager* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool QECompensatorInitialize(QEC.CQECompensator* p0, QEC.ParameterHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool QECompensatorCompensate(QEC.CQECompensator* p0, int* p1, int* p2, int* p3);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern QEC.CQECompensator* QECompensatorConstruct(QEC.CQECompensator* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern RS232.CRS232* OpenRS232(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseRS232(RS232.CRS232* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RS232ManagerDestruct(Machining.CRS232Manager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CRS232Manager* RS232ManagerConstruct(Machining.CRS232Manager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CRS232Manager* GetNativeRS232Manager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern sbyte* strstr(sbyte* p0, sbyte* p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RS232PortDestruct(RS232.CRS232Port* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern RS232.CRS232Port* RS232PortConstruct(RS232.CRS232Port* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SpeedometerManagerMultiFrpDestruct(Machining.CSpeedometerManagerMultiFrp* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CSpeedometerManagerMultiFrp* SpeedometerManagerMultiFrpConstruct(Machining.CSpeedometerManagerMultiFrp* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SpeedometerManagerDestruct(Machining.CSpeedometerManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CSpeedometerManager* SpeedometerManagerConstruct(Machining.CSpeedometerManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void StateManagerDestruct(Machining.CStateManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CStateManager* StateManagerConstruct(Machining.CStateManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long _mktime64(tm* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CStatisticManager* GetNativeStatisticManager();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int GetFileStatus(sbyte* p0, CFileStatus* p1, ATL.CAtlTransactionManager* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void AfxThrowOleException(int p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern long _time64(long* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern NativeBuffer* NceGetActiveUserDir(NativeBuffer* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint ReadFromFile(CFile* p0, void* p1, uint p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern ulong GetFileLength(CFile* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CloseFile(CFile* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void WriteToFile(CFile* p0, void* p1, uint p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void FileDestruct(CFile* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern CFile* FileConstruct(CFile* p0, sbyte* p1, uint p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int PathFileExistsA(sbyte* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void StatisticManagerDestruct(Machining.CStatisticManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CStatisticManager* StatisticManagerConstruct(Machining.CStatisticManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.SendNode* SendNodeConstruct(Machining.SendNode* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void TubeCoorTranslatorDestruct(tubecoortranslator.CTubeCoorTranslator* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool TubeCoorTranslate(tubecoortranslator.CTubeCoorTranslator* p0, tubecoortranslator.TubeCoor* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static extern bool TubeCoorTranslatorInitialize(tubecoortranslator.CTubeCoorTranslator* p0, tubecoortranslator.ParameterHeader* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern tubecoortranslator.CTubeCoorTranslator* TubeCoorTranslatorConstruct(tubecoortranslator.CTubeCoorTranslator* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern double _copysign(double p0, double p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SetTrackType(Machining.CTrackManager* p0, Machining.CTrackManager.TrackType p1);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void TrackManagerDestruct(Machining.CTrackManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern Machining.CTrackManager* TrackManagerConstruct(Machining.CTrackManager* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringDelete(NativeBuffer* p0, int p1, int p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringInsert(NativeBuffer* p0, int p1, sbyte* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringFind(NativeBuffer* p0, sbyte p1, int p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InternalDllMain(HINSTANCE__* p0, uint p1, void* p2);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int AfxIsModuleDll();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* AfxGetInstanceHandleHelper();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RawDllMain(HINSTANCE__* p0, uint p1, void* p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("NcEditor.Native.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Reports idle only when three fields are all zero: the int at offset 24 and the bytes at
	/// offsets 0 and 13. ResetActionParser zeroes both bytes but never writes offset 24 itself.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsActionParserIdle(NcEditor.CActionParser* e)
	{
		return (*(int*)((byte*)e + (nint)24) == 0 && *(byte*)e == 0 && *(byte*)((byte*)e + (nint)13) == 0) ? true : false;
	}

	internal unsafe static void ResetActionParser(NcEditor.CActionParser* e)
	{
		// The action queue sits inline at offset 20 of the parser, not behind a pointer, so its
		// address is taken instead of being read from memory.
		std.ActionQueue* ptr = (std.ActionQueue*)((byte*)e + (nint)20);
		*(sbyte*)e = 0;
		*(int*)((byte*)e + (nint)8) = 0;
		*(sbyte*)((byte*)e + (nint)13) = 0;
		*(int*)((byte*)e + (nint)16) = 0;
		// Every other field is reset by a direct store; only the queue is emptied through a call.
		ClearActionQueue(ptr);
		*(int*)((byte*)e + (nint)32) = 0;
	}

	/// <summary>
	/// Returns the shared luaState pointer as stored, without creating a state.
	/// </summary>
	internal unsafe static NcEditor.CPPLuaState* GetLuaState()
	{
		return luaState;
	}

	/// <summary>
	/// Frees only the block whose address sits in the holder's first slot; it does not walk the
	/// list.
	/// </summary>
	internal unsafe static void FreeListHead(std.ListHeadHolder* e)
	{
		delete(*(void**)e);
	}

	/// <summary>
	/// _Count is ignored: the whole block at _Ptr goes back through delete regardless of how many
	/// nodes it was allocated for.
	/// </summary>
	internal unsafe static void DeallocateListNode(std.ListNodeAllocator* e, std.NodeList._Node* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Copy-constructs _Src into the storage at _Pdest with the native string constructor and skips
	/// a null destination without error. The constructed flag stays false only if StringConstruct
	/// throws. In that case the finally block passes the same pointer to the two-argument delete
	/// before the exception continues.
	/// </summary>
	internal unsafe static void ConstructStringAt(NativeCopyHelper* _Alval, NativeBuffer* _Pdest, NativeBuffer* _Src)
	{
		NativeBuffer* ptr = _Pdest;
		bool constructed = false;
		try
		{
			if (_Pdest != null)
			{
				StringConstruct(_Pdest, _Src);
				constructed = true;
			}
			else
			{
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(ptr, _Pdest);
			}
		}
	}

	/// <summary>
	/// This two-pointer overload has an empty body. The construction helpers call it as their
	/// cleanup step when a constructor throws, so that step releases nothing.
	/// </summary>
	internal unsafe static void delete(void* e, void* o)
	{
	}

	/// <summary>
	/// True when StringCompare returns 0; any other result, negative or positive, counts as
	/// different. StringNotEquals returns the opposite, and the later overload takes the same two
	/// values in swapped order.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEquals(NativeBuffer* str1, sbyte* psz2)
	{
		return (StringCompare(str1, psz2) == 0) ? true : false;
	}

	/// <summary>
	/// Brings an angle in degrees into [0, 360) by adding or subtracting one whole turn per loop
	/// pass, so the number of passes grows with the size of the input. For example, -30 gives 330,
	/// 725 gives 5 and exactly 360 gives 0. The pointee is read but not modified. NaN fails every
	/// comparison and is returned unchanged.
	/// </summary>
	internal unsafe static double NormalizeAngle360(double* nAngle_)
	{
		double nAngle = *nAngle_;
		if (nAngle < 0.0)
		{
			do
			{
				nAngle += 360.0;
			}
			while (nAngle < 0.0);
		}
		if (nAngle >= 360.0)
		{
			do
			{
				nAngle -= 360.0;
			}
			while (nAngle >= 360.0);
		}
		return nAngle;
	}

	/// <summary>
	/// Copies the width (offset 32) and height (offset 40) from the parameter block. From them it
	/// derives half the diagonal (48) and the two corner angles in radians: atan2(height, width) at
	/// 56 and atan2(width, height) at 64. With width 40 and height 30 these are 25, about 0.6435
	/// and about 0.9273. It then recomputes the offset for the position at 72 and stores it at 80,
	/// so the next ComputeAxisFollowDelta measures change from the new geometry. Always returns
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetAxisFollowParameters(NcEditor.CAxisFollowHelper* e, NcEditor.CAxisFollowHelper.RTFParam* pParam_)
	{
		*(double*)((byte*)e + (nint)32) = *(double*)pParam_;
		double nHeight = *(double*)((byte*)pParam_ + (nint)8);
		*(double*)((byte*)e + (nint)40) = nHeight;
		double nWidth = *(double*)((byte*)e + (nint)32);
		*(double*)((byte*)e + (nint)48) = System.Math.Sqrt(nWidth * nWidth + nHeight * nHeight) * 0.5;
		*(double*)((byte*)e + (nint)56) = System.Math.Atan2(*(double*)((byte*)e + (nint)40), *(double*)((byte*)e + (nint)32));
		*(double*)((byte*)e + (nint)64) = System.Math.Atan2(*(double*)((byte*)e + (nint)32), *(double*)((byte*)e + (nint)40));
		*(double*)((byte*)e + (nint)80) = ComputeAxisFollowOffset(e, *(double*)((byte*)e + (nint)72));
		return true;
	}

	/// <summary>
	/// Returns how far the follow offset has moved since the last call or since
	/// SetAxisFollowParameters, then keeps the new offset at 80 as the baseline. If the stored
	/// offset is 2.0 and the current position gives 2.5, it returns 0.5 and stores 2.5. A second
	/// call without moving the position returns 0.
	/// </summary>
	internal unsafe static double ComputeAxisFollowDelta(NcEditor.CAxisFollowHelper* e)
	{
		double nOffset = ComputeAxisFollowOffset(e, *(double*)((byte*)e + (nint)72));
		double result = nOffset - *(double*)((byte*)e + (nint)80);
		*(double*)((byte*)e + (nint)80) = nOffset;
		return result;
	}

	/// <summary>
	/// Sets the absolute position at offset 72 without touching the baseline at 80, so the next
	/// ComputeAxisFollowDelta reports the whole change from the old position.
	/// </summary>
	internal unsafe static void SetAxisFollowPosition(NcEditor.CAxisFollowHelper* e, double nPos_)
	{
		*(double*)((byte*)e + (nint)72) = nPos_;
	}

	/// <summary>
	/// Adds nStep_ to the position at 72; a step of 3 from position 10 leaves 13. Like
	/// SetAxisFollowPosition, it leaves the baseline unchanged.
	/// </summary>
	internal unsafe static void AdvanceAxisFollowPosition(NcEditor.CAxisFollowHelper* e, double nStep_)
	{
		*(double*)((byte*)e + (nint)72) = nStep_ + *(double*)((byte*)e + (nint)72);
	}

	/// <summary>
	/// Stores the address at offset 28 without a range check and always reports success.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetTubeCutOffAddress(NcEditor.CTubeCutOffDoer* e, int nGXXAddress_)
	{
		*(int*)((byte*)e + (nint)28) = nGXXAddress_;
		return true;
	}

	/// <summary>
	/// Returns the doer to its starting values. The ints at offsets 20, 24, 32, 40 and 48 become
	/// -1, those at 16 and 36 become 0, the string at 44 is emptied in place and the byte at 56 is
	/// set to 1. Because the string is emptied rather than rebuilt, it must already be a
	/// constructed string. ResetTubeCutOffState runs last, after all the direct stores.
	/// </summary>
	internal unsafe static void ResetTubeCutOffDoer(NcEditor.CTubeCutOffDoer* e)
	{
		*(int*)((byte*)e + (nint)16) = 0;
		*(int*)((byte*)e + (nint)20) = -1;
		*(int*)((byte*)e + (nint)24) = -1;
		*(int*)((byte*)e + (nint)32) = -1;
		*(int*)((byte*)e + (nint)36) = 0;
		*(int*)((byte*)e + (nint)40) = -1;
		*(int*)((byte*)e + (nint)48) = -1;
		EmptyString((ATL.z*)((byte*)e + (nint)44));
		*(sbyte*)((byte*)e + (nint)56) = 1;
		ResetTubeCutOffState(e);
	}

	/// <summary>
	/// Copies the list's first 4-byte word into the iterator and returns that same iterator
	/// pointer, so the call can be used inside an expression.
	/// </summary>
	internal unsafe static std.PointerListIterator* GetPointerListBegin(std.PointerList* e, std.PointerListIterator* o)
	{
		*(int*)o = *(int*)e;
		return o;
	}

	/// <summary>
	/// Pointer-list form of FreeListHead: frees only the block named in the holder's first slot.
	/// </summary>
	internal unsafe static void FreePointerListHead(std.PointerListHeadHolder* e)
	{
		delete(*(void**)e);
	}

	/// <summary>
	/// _Count is ignored; the block goes back through delete as a whole.
	/// </summary>
	internal unsafe static void DeallocatePointerListNode(std.PointerListNodeAllocator* e, std.PointerNodeList._Node* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Copies one 4-byte pointer value from _Src into _Pdest when the destination is non-null, and
	/// skips a null destination. The int-sized store matches the 4-byte pointer layout used
	/// throughout these helpers.
	/// </summary>
	internal unsafe static void ConstructPointerAt(NativePointerPair* _Alval, void** _Pdest, void** _Src)
	{
		void* pdest = _Pdest;
		void** ptr = _Pdest;
		bool constructed = false;
		try
		{
			if (_Pdest != null)
			{
				*(int*)_Pdest = *(int*)_Src;
				constructed = true;
			}
			else
			{
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(ptr, pdest);
			}
		}
	}

	/// <summary>
	/// Forwards to the dynamic-changes singleton when one exists; when none exists, nothing
	/// happens.
	/// </summary>
	internal static void BeginPerforate()
	{
		if (NcEditor.CDynamicChangesComponent.Instance != null)
		{
			NcEditor.CDynamicChangesComponent.Instance.BeginPerforate();
		}
	}

	/// <summary>
	/// Only evaluates the Instance property and discards the result; nothing in this method acts on
	/// the instance.
	/// </summary>
	internal static void TouchDynamicChangesComponent()
	{
		if (NcEditor.CDynamicChangesComponent.Instance != null)
		{
			_ = NcEditor.CDynamicChangesComponent.Instance;
		}
	}

	/// <summary>
	/// The line number is a 22-bit field starting at bit 38 of the 64-bit position. The value is
	/// shifted right by 38 bits and masked with 4194303 (2^22 - 1), so bits above 59 are dropped.
	/// For a position of (5L &lt;&lt; 38) | 123 the result is 5.
	/// </summary>
	internal unsafe static int GetFilePosLine(NcEditor.tagNCEFILEPOS* e)
	{
		return (int)(*(long*)e >> 38) & 4194303;
	}

	/// <summary>
	/// Returns the component's m_nFollowHeightAngle, or 5.0 when no component instance exists.
	/// </summary>
	internal static double _GetFFFollowHeightAngle()
	{
		if (NcEditor.CFFOverArrisComponent.Instance != null)
		{
			return NcEditor.CFFOverArrisComponent.Instance.m_nFollowHeightAngle;
		}
		return 5.0;
	}

	/// <summary>
	/// Stores the rotary angle (104), the rotary step per pulse (96), the tube width (200) and the
	/// tube height (208). It then derives half the tube diagonal (216) and the corner angles in
	/// radians: atan2(height, width) at 224 and atan2(width, height) at 232. A 3 by 4 tube gives
	/// 2.5, about 0.9273 and about 0.6435. SetOverArrisRotary writes the same offsets 96 and 104 on
	/// its own type.
	/// </summary>
	internal unsafe static void SetFFOverArrisParameters(NcEditor.CFFOverArrisDoer* e, double nRotaryAngle_, double nRotaryPerPulse_, double nTubeWidth_, double nTubeHeight_)
	{
		*(double*)((byte*)e + (nint)104) = nRotaryAngle_;
		*(double*)((byte*)e + (nint)96) = nRotaryPerPulse_;
		*(double*)((byte*)e + (nint)200) = nTubeWidth_;
		*(double*)((byte*)e + (nint)208) = nTubeHeight_;
		*(double*)((byte*)e + (nint)216) = System.Math.Sqrt(nTubeWidth_ * nTubeWidth_ + nTubeHeight_ * nTubeHeight_) * 0.5;
		*(double*)((byte*)e + (nint)224) = System.Math.Atan2(nTubeHeight_, nTubeWidth_);
		*(double*)((byte*)e + (nint)232) = System.Math.Atan2(nTubeWidth_, nTubeHeight_);
	}

	/// <summary>
	/// Tests exact floating-point equality with one fixed constant. A value that differs in any
	/// bit, including one produced by arithmetic on that constant, does not match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSentinelValue(double nValue)
	{
		return (1.2345678987654321E-123 == nValue) ? true : false;
	}

	/// <summary>
	/// Delegates to InsertPointer, which fills the result iterator o, and returns o so the call can
	/// be chained.
	/// </summary>
	internal unsafe static std.PointerListIterator* InsertPointerAt(std.PointerList* e, std.PointerListIterator* o, std.PointerListConstIterator _Where, void** _Val)
	{
		InsertPointer(e, o, _Where, _Val);
		return o;
	}

	/// <summary>
	/// Same single-word copy as ConstructPointerAt, with the same handling of a null destination.
	/// </summary>
	internal unsafe static void ConstructPointerValueAt(NativePointerPair* _Alval, void** _Pdest, void** _Src)
	{
		void** ptr = _Pdest;
		bool constructed = false;
		try
		{
			if (_Pdest != null)
			{
				*(int*)_Pdest = *(int*)_Src;
				constructed = true;
			}
			else
			{
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(ptr, _Pdest);
			}
		}
	}

	/// <summary>
	/// Compares only the first 4-byte word of each iterator, which is the only word
	/// GetPointerListBegin writes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorsDiffer(std.PointerListConstIterator* e, std.PointerListConstIterator* _Right)
	{
		return (*(int*)e != *(int*)_Right) ? true : false;
	}

	/// <summary>
	/// Stores three settings without validation: the previous action index at 24, the laser port
	/// index at 28 and the maximum keep count at 16. Always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitFocusLeapingDoer(NcEditor.CFocusLeapingDoer* e, int nPreActionIndex_, int nLaserPortIndex_, int nMaxKeepCount_)
	{
		*(int*)((byte*)e + (nint)24) = nPreActionIndex_;
		*(int*)((byte*)e + (nint)28) = nLaserPortIndex_;
		*(int*)((byte*)e + (nint)16) = nMaxKeepCount_;
		return true;
	}

	/// <summary>
	/// Returns false both when no component instance exists and when HandleSyn rejects the command
	/// header.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HandleFrogLeapingCommand(void* pCmdHeader_)
	{
		return (NcEditor.CFrogLeapingComponent2.ms_instance != null && NcEditor.CFrogLeapingComponent2.ms_instance.HandleSyn(pCmdHeader_)) ? true : false;
	}

	/// <summary>
	/// Returns false when no component instance exists, without checking the port address.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsMoveUpPortFound(int nPortAddress_)
	{
		return (NcEditor.CFrogLeapingComponent2.ms_instance != null && NcEditor.CFrogLeapingComponent2.ms_instance.FindMoveUpPort(nPortAddress_)) ? true : false;
	}

	/// <summary>
	/// Changes nothing and returns false while the word at offset 12 is nonzero. Otherwise it
	/// stores the three port indices at 24, 28 and 32 and resets the double at 40 to 0.5,
	/// overwriting any earlier value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryStartFrogLeaping(NcEditor.CFrogLeapingDoer2* e, int nDPortIndex_, int nWaitReadyPortIndex_, int nWaitFollowReadyPortIndex_)
	{
		if (*(int*)((byte*)e + (nint)12) != 0)
		{
			return false;
		}
		*(int*)((byte*)e + (nint)24) = nDPortIndex_;
		*(int*)((byte*)e + (nint)28) = nWaitReadyPortIndex_;
		*(int*)((byte*)e + (nint)32) = nWaitFollowReadyPortIndex_;
		*(double*)((byte*)e + (nint)40) = 0.5;
		return true;
	}

	/// <summary>
	/// Returns ms_pLaserComm; the null branch gives the same result as returning the field
	/// directly.
	/// </summary>
	internal unsafe static RS232.CRS232* GetLaserCommComponent()
	{
		if (NcEditor.CLaserCommComponent.ms_pLaserComm != null)
		{
			return NcEditor.CLaserCommComponent.ms_pLaserComm;
		}
		return null;
	}

	/// <summary>
	/// The manager pointer e is not used. Readiness depends on the shared component pointer being
	/// set and on IsLaserCommOpen returning true, tested in that order, so the open test runs only
	/// when a component exists.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLaserCommReady(NcEditor.CLaserCommMgr_CSharp* e)
	{
		return (GetLaserCommComponent() != null && IsLaserCommOpen()) ? true : false;
	}

	/// <summary>
	/// e is ignored; the key and parameter block go straight to GetLaserCommParameter.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool ReadLaserCommParameter(NcEditor.CLaserCommMgr_CSharp* e, sbyte* pszKey_, RS232.Parameter* pParameter_)
	{
		return GetLaserCommParameter(pszKey_, pParameter_) ? true : false;
	}

	/// <summary>
	/// e is ignored; the key and parameter block go straight to SetLaserCommParameter.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool WriteLaserCommParameter(NcEditor.CLaserCommMgr_CSharp* e, sbyte* pszKey_, RS232.Parameter* pParameter_)
	{
		return SetLaserCommParameter(pszKey_, pParameter_) ? true : false;
	}

	/// <summary>
	/// e is ignored; the caller's buffer and its size nSize_ pass unchanged to
	/// GetLaserCommErrorText.
	/// </summary>
	internal unsafe static void GetLaserCommError(NcEditor.CLaserCommMgr_CSharp* e, sbyte* pszError_, int nSize_)
	{
		GetLaserCommErrorText(pszError_, nSize_);
	}

	/// <summary>
	/// Forwards to the static CMPComponent.GetTime; no component instance is involved.
	/// </summary>
	internal static long GetMPTime()
	{
		return NcEditor.CMPComponent.GetTime();
	}

	/// <summary>
	/// Record-list form of FreeListHead: frees only the block named in the holder's first slot.
	/// </summary>
	internal unsafe static void FreeRecordListHead(std.RecordListHeadHolder* e)
	{
		delete(*(void**)e);
	}

	/// <summary>
	/// _Count is ignored; the block goes back through delete as a whole.
	/// </summary>
	internal unsafe static void DeallocateRecordListNode(std.RecordListNodeAllocator* e, std.RecordNodeList._Node* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Writes only the rotary angle (104) and step per pulse (96). Unlike SetFFOverArrisParameters,
	/// it leaves any tube geometry untouched.
	/// </summary>
	internal unsafe static void SetOverArrisRotary(NcEditor.COverArrisDoer* e, double nRotaryAngle_, double nRotaryPerPulse_)
	{
		*(double*)((byte*)e + (nint)104) = nRotaryAngle_;
		*(double*)((byte*)e + (nint)96) = nRotaryPerPulse_;
	}

	/// <summary>
	/// Keeps the pulse record manager's recording flag, the byte at offset 40, in step with the
	/// channel: Running starts a fresh recording, and Pausing or Idle stops it. The bytes at
	/// offsets 4 and 5 choose which of the two behaviours apply. Nothing happens while the shared
	/// pulse record manager pointer is null.
	/// </summary>
	internal unsafe static void OnChannelStateChanged(object sender_, Bravevia.MotionControl.Core.ChannelStateChangeEventArgs event_)
	{
		NcEditor.CPulseRecordManager_CSharp* ptr = pulseRecordManager;
		if (ptr != null)
		{
			// With the byte at offset 4 set, a new run (state Running) empties both vectors before
			// recording starts again, so records from the last run are not mixed in.
			if (*(byte*)((byte*)ptr + (nint)4) != 0)
			{
				if (event_.NewState == Bravevia.MotionControl.Core.ChannelState.Running)
				{
					// Both vectors are emptied before the flag is set, so the first
					// TryAddPulseFeedbackNode and TryAddSendNode of the new run see empty storage.
					ClearFeedbackNodes((std.FeedbackNodeVector*)((byte*)ptr + (nint)8));
					ClearSendNodes((std.SendNodeVector*)((byte*)ptr + (nint)24));
					*(sbyte*)((byte*)ptr + (nint)40) = 1;
				}
				if (event_.NewState == Bravevia.MotionControl.Core.ChannelState.Pausing || event_.NewState == Bravevia.MotionControl.Core.ChannelState.Idle)
				{
					*(sbyte*)((byte*)ptr + (nint)40) = 0;
				}
			}
			// With the byte at offset 5 set, both vectors are emptied when the channel goes Idle,
			// whether or not recording was active.
			if (*(byte*)((byte*)ptr + (nint)5) != 0 && event_.NewState == Bravevia.MotionControl.Core.ChannelState.Idle)
			{
				ClearFeedbackNodes((std.FeedbackNodeVector*)((byte*)ptr + (nint)8));
				ClearSendNodes((std.SendNodeVector*)((byte*)ptr + (nint)24));
			}
		}
	}

	internal unsafe static NcEditor.CPulseRecordManager_CSharp* GetPulseRecordManager()
	{
		return pulseRecordManager;
	}

	/// <summary>
	/// Feedback nodes are 32 bytes each. The vector at offset 8 holds begin and end pointers, and
	/// (end - begin) &gt;&gt; 5 gives the element count, which is checked against the cap stored at
	/// offset 44. With begin 0x1000, end 0x1100 and a cap of 8, the count is already 8, so the node
	/// is rejected.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryAddPulseFeedbackNode(NcEditor.CPulseRecordManager_CSharp* e, Machining.FeedbackNode* feedbackNode_)
	{
		// Recording only takes place while the flag at offset 40 is set. OnChannelStateChanged
		// sets it on ChannelState.Running and clears it on Pausing or Idle.
		if (*(byte*)((byte*)e + (nint)40) == 0)
		{
			return false;
		}
		NcEditor.CPulseRecordManager_CSharp* ptr = (NcEditor.CPulseRecordManager_CSharp*)((byte*)e + (nint)8);
		// Shift binds more loosely than subtraction in C#, so this reads as (end - begin) >> 5.
		if (*(int*)((byte*)ptr + (nint)4) - *(int*)ptr >> 5 >= *(int*)((byte*)e + (nint)44))
		{
			return false;
		}
		PushFeedbackNode((std.FeedbackNodeVector*)ptr, feedbackNode_);
		return true;
	}

	/// <summary>
	/// Uses the same gating as TryAddPulseFeedbackNode, but for the send-node vector at offset 24,
	/// whose elements are 40 bytes. Its count is (end - begin) / 40 against the same cap at offset
	/// 44. The two vectors share one cap, and each is counted on its own.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryAddSendNode(NcEditor.CPulseRecordManager_CSharp* e, Machining.SendNode* sendNode_)
	{
		if (*(byte*)((byte*)e + (nint)40) == 0)
		{
			return false;
		}
		NcEditor.CPulseRecordManager_CSharp* ptr = (NcEditor.CPulseRecordManager_CSharp*)((byte*)e + (nint)24);
		if ((*(int*)((byte*)ptr + (nint)4) - *(int*)ptr) / 40 >= *(int*)((byte*)e + (nint)44))
		{
			return false;
		}
		PushSendNode((std.SendNodeVector*)ptr, sendNode_);
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringNotEquals(NativeBuffer* str1, sbyte* psz2)
	{
		bool result;
		if (StringCompare(str1, psz2) == 0)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// When the begin pointer is set, frees the storage block without destructing elements one by
	/// one as ClearVectorFg does. Begin, end and capacity-end are then zeroed in every case, so
	/// clearing an already empty vector is harmless.
	/// </summary>
	internal unsafe static void ClearFeedbackNodeVector(std.FeedbackNodeVector* e)
	{
		if (*(int*)e != 0)
		{
			OrphanIterators((std._Container_base0*)e);
			delete(*(void**)e);
		}
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
	}

	/// <summary>
	/// Send-node form of ClearFeedbackNodeVector: frees the block, then zeroes all three words.
	/// </summary>
	internal unsafe static void ClearSendNodeVector(std.SendNodeVector* e)
	{
		if (*(int*)e != 0)
		{
			OrphanIterators((std._Container_base0*)e);
			delete(*(void**)e);
		}
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
	}

	/// <summary>
	/// _Count is ignored; the block goes back through delete as a whole.
	/// </summary>
	internal unsafe static void DeallocateFeedbackNodes(std.FeedbackNodeAllocator* e, Machining.FeedbackNode* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	internal unsafe static void DeallocateSendNodes(NativeAssignHelper* e, Machining.SendNode* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Copies [_First, _Last) to _Ptr through CopyFeedbackNodes. It passes the vector's allocator,
	/// which sits at offset 12 right after the three pointers, and a default pointer-iterator tag.
	/// </summary>
	internal unsafe static Machining.FeedbackNode* CopyFeedbackNodeRange(std.FeedbackNodeVector* e, Machining.FeedbackNode* _First, Machining.FeedbackNode* _Last, Machining.FeedbackNode* _Ptr)
	{
		std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyFeedbackNodes(_First, _Last, _Ptr, (std.FeedbackNodeAllocator*)((byte*)e + (nint)12), 0, iteratorTag);
	}

	/// <summary>
	/// Send-node form of CopyFeedbackNodeRange, with the allocator taken from offset 12.
	/// </summary>
	internal unsafe static Machining.SendNode* CopySendNodeRange(std.SendNodeVector* e, Machining.SendNode* _First, Machining.SendNode* _Last, Machining.SendNode* _Ptr)
	{
		std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
		return CopySendNodes(_First, _Last, _Ptr, (NativeAssignHelper*)((byte*)e + (nint)12), 0, iteratorTag);
	}

	/// <summary>
	/// Reads the count word at offset 4 and returns it as unsigned.
	/// </summary>
	internal unsafe static uint GetCommandCount(NcEditor.CCommandManager_CSharp* e)
	{
		return (uint)(*(int*)((byte*)e + (nint)4));
	}

	/// <summary>
	/// The arguments arrive in the opposite order from the other overload, but StringCompare always
	/// receives the NativeBuffer first, so both overloads compare the same way.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool StringEquals(sbyte* psz1, NativeBuffer* str2)
	{
		return (StringCompare(str2, psz1) == 0) ? true : false;
	}

	/// <summary>
	/// Forwards to NotifyCommunicateTarget only when communicateTarget has been set; sender and
	/// arguments are ignored.
	/// </summary>
	internal unsafe static void OnCommunicateTargetEvent(object sender_, System.EventArgs e_)
	{
		NcEditor.CCommunicateTarget_CSharp* ptr = communicateTarget;
		if (ptr != null)
		{
			NotifyCommunicateTarget(ptr);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CreateCommunicateTarget()
	{
		if (communicateTarget != null)
		{
			return true;
		}
		NcEditor.CCommunicateTarget_CSharp* ptr = (NcEditor.CCommunicateTarget_CSharp*)@new(132u);
		bool constructed = false;
		NcEditor.CCommunicateTarget_CSharp* ptr2;
		try
		{
			if (ptr != null)
			{
				ptr2 = ConstructCommunicateTarget(ptr);
				constructed = true;
			}
			else
			{
				ptr2 = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				// Reached only when ConstructCommunicateTarget throws; the raw block is released
				// through DeletePointer before the exception continues.
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeletePointer), ptr);
			}
		}
		return (ptr2 != null) ? true : false;
	}

	internal unsafe static NcEditor.CCommunicateTarget_CSharp* GetCommunicateTarget()
	{
		return communicateTarget;
	}

	/// <summary>
	/// Allocates and constructs like CreateCommunicateTarget but checks no shared field, so each
	/// call builds a new object, or returns null when allocation fails. The object is handed back
	/// as a CObject pointer.
	/// </summary>
	internal unsafe static CObject* CreateCommunicateTargetObject()
	{
		NcEditor.CCommunicateTarget_CSharp* ptr = (NcEditor.CCommunicateTarget_CSharp*)@new(132u);
		bool constructed = false;
		NcEditor.CCommunicateTarget_CSharp* result;
		try
		{
			if (ptr != null)
			{
				result = ConstructCommunicateTarget(ptr);
				constructed = true;
			}
			else
			{
				result = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeletePointer), ptr);
			}
		}
		return (CObject*)result;
	}

	internal unsafe static CRuntimeClass* GetCommunicateTargetBaseClass()
	{
		return GetBaseRuntimeClass();
	}

	/// <summary>
	/// e is ignored; the same shared message map is returned for every object.
	/// </summary>
	internal unsafe static AFX_MSGMAP* GetMessageMap(NcEditor.CCommunicateTarget_CSharp* e)
	{
		return GetThisMessageMap();
	}

	/// <summary>
	/// Destructs the manager and frees its memory only when bit 0 of o is set: o = 1 destructs and
	/// frees, o = 0 only destructs. The returned pointer is e in both cases and must not be used
	/// after a freeing call.
	/// </summary>
	internal unsafe static void* DeleteLaserCommMgr(NcEditor.CLaserCommMgr_CSharp* e, uint o)
	{
		DestructLaserCommMgr(e);
		if ((o & 1u) != 0)
		{
			delete(e);
		}
		return e;
	}

	internal unsafe static void ResetCommunicateTarget(NcEditor.CCommunicateTarget_CSharp* e)
	{
		ClearCommunicateTarget(e);
	}

	/// <summary>
	/// wParam_ carries the address of a null-terminated byte string, which is copied into the
	/// string at offset 120. The byte at 124 is then cleared and the target notified. The result
	/// and error handlers below have identical bodies.
	/// </summary>
	internal unsafe static void OnCommunicateTargetMessage(NcEditor.CCommunicateTarget_CSharp* e, uint wParam_, int lParam_)
	{
		StringAssign((NativeBuffer*)((byte*)e + (nint)120), (sbyte*)wParam_);
		*(sbyte*)((byte*)e + (nint)124) = 0;
		NotifyCommunicateTarget(e);
	}

	internal unsafe static void OnCommunicateTargetResult(NcEditor.CCommunicateTarget_CSharp* e, uint wParam_, int lParam_)
	{
		StringAssign((NativeBuffer*)((byte*)e + (nint)120), (sbyte*)wParam_);
		*(sbyte*)((byte*)e + (nint)124) = 0;
		NotifyCommunicateTarget(e);
	}

	internal unsafe static void OnCommunicateTargetError(NcEditor.CCommunicateTarget_CSharp* e, uint wParam_, int lParam_)
	{
		StringAssign((NativeBuffer*)((byte*)e + (nint)120), (sbyte*)wParam_);
		*(sbyte*)((byte*)e + (nint)124) = 0;
		NotifyCommunicateTarget(e);
	}

	/// <summary>
	/// Zeroes begin, end and capacity-end, giving an empty vector with no storage, and returns e
	/// for chaining.
	/// </summary>
	internal unsafe static std.StringVector* InitVectorFg(std.StringVector* e)
	{
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
		return e;
	}

	internal unsafe static void DisposeVectorFg(std.StringVector* e)
	{
		ClearVectorFg(e);
	}

	/// <summary>
	/// Appends a copy of _Val to a vector of 4-byte NativeBuffer elements. The first test checks
	/// whether _Val points into the vector's own elements, that is, at or after begin and before
	/// end. If it does not, capacity grows when end equals capacity-end and the copy is built at
	/// end. If it does, the index is computed before ReserveStrings, because growing can move the
	/// storage and leave _Val pointing at freed memory; the copy is then read from the same index
	/// in the new storage. With begin 0x2000 and _Val 0x2008 the index is 2, so the source becomes
	/// the new begin plus 8.
	/// </summary>
	internal unsafe static void PushString(std.StringVector* e, NativeBuffer* _Val)
	{
		// End is read once here; in both branches it is only compared with capacity-end before
		// anything changes.
		uint nLast = (uint)(*(int*)((byte*)e + (nint)4));
		if ((nuint)_Val >= nLast || (uint)(*(int*)e) > (nuint)_Val)
		{
			if ((int)nLast == *(int*)((byte*)e + (nint)8))
			{
				ReserveStrings(e, 1u);
			}
			// End is read again after ReserveStrings because the earlier value may refer to
			// storage that was freed.
			void* ptr2 = *(void**)((byte*)e + (nint)4);
			NativeBuffer* ptr3 = (NativeBuffer*)ptr2;
			bool constructed = false;
			try
			{
				if (ptr2 != null)
				{
					StringConstruct((NativeBuffer*)ptr2, _Val);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					delete(ptr3, ptr2);
				}
			}
			*(int*)((byte*)e + (nint)4) += 4;
		}
		else
		{
			nint index = (nint)_Val - *(int*)e >> 2;
			if ((int)nLast == *(int*)((byte*)e + (nint)8))
			{
				ReserveStrings(e, 1u);
			}
			NativeBuffer* ptr4 = *(NativeBuffer**)((byte*)e + (nint)4);
			NativeBuffer* ptr5 = ptr4;
			bool constructed = false;
			try
			{
				if (ptr4 != null)
				{
					StringConstruct(ptr4, (NativeBuffer*)(index * 4 + *(int*)e));
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			finally
			{
				if (!constructed)
				{
					delete(ptr5, ptr4);
				}
			}
			*(int*)((byte*)e + (nint)4) += 4;
		}
	}

	/// <summary>
	/// Unlike ClearFeedbackNodeVector, destructs each string from begin up to end, one 4-byte step
	/// at a time, before freeing the block, so the strings' own resources are released too. The
	/// three words are zeroed afterwards in every case.
	/// </summary>
	internal unsafe static void ClearVectorFg(std.StringVector* e)
	{
		if (*(int*)e != 0)
		{
			OrphanIterators((std._Container_base0*)e);
			NativeBuffer* ptr = *(NativeBuffer**)((byte*)e + (nint)4);
			NativeBuffer* ptr2 = *(NativeBuffer**)e;
			if (ptr2 != ptr)
			{
				do
				{
					StringDestruct(ptr2);
					ptr2 = (NativeBuffer*)((byte*)ptr2 + (nint)4);
				}
				while (ptr2 != ptr);
			}
			delete(*(void**)e);
		}
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
	}

	/// <summary>
	/// _Count is ignored; the block goes back through delete as a whole.
	/// </summary>
	internal unsafe static void DeallocateStrings(NativeCopyHelper* e, NativeBuffer* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// String form of the range copy, with the allocator taken from offset 12 of the vector.
	/// </summary>
	internal unsafe static NativeBuffer* CopyStringRange(std.StringVector* e, NativeBuffer* _First, NativeBuffer* _Last, NativeBuffer* _Ptr)
	{
		std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyStrings(_First, _Last, _Ptr, (NativeCopyHelper*)((byte*)e + (nint)12), 0, iteratorTag);
	}

	/// <summary>
	/// Returns 199 for every object; e is not read.
	/// </summary>
	internal unsafe static uint GetCommunicateTargetSchema(NcEditor.CCommunicateTarget_CSharp* e)
	{
		return 199u;
	}

	internal unsafe static void DumpObject(CObject* e, CDumpContext* dc)
	{
	}

	internal unsafe static void AssertObjectValid(CObject* e)
	{
	}

	internal unsafe static void SerializeObject(CObject* e, CArchive* ar)
	{
	}

	/// <summary>
	/// Single-pointer delete wrapped as a function so the unwinding helper can call it for a block
	/// whose constructor threw.
	/// </summary>
	internal unsafe static void DeletePointer(void* p)
	{
		delete(p);
	}

	/// <summary>
	/// Reads the count word at offset 4 and returns it as unsigned.
	/// </summary>
	internal unsafe static uint GetConfigCount(NcEditor.CConfigManager_CSharp* e)
	{
		return (uint)(*(int*)((byte*)e + (nint)4));
	}

	/// <summary>
	/// Serializes a string array in the direction chosen by bit 0 of the archive's word at offset
	/// 24. When the bit is clear, the array's count at offset 8 is written. When it is set, the
	/// count is read and the array is first resized to it, with a grow step of -1.
	/// SerializeStringElements then runs over the buffer at offset 4 in both cases. It must come
	/// after the resize, and it reads the count again, so a load writes into storage of the new
	/// length.
	/// </summary>
	internal unsafe static void SerializeFq(StringArray* e, CArchive* o)
	{
		if ((*(int*)((byte*)o + (nint)24) & 1) == 0)
		{
			WriteArchiveCount(o, (uint)(*(int*)((byte*)e + (nint)8)));
		}
		else
		{
			SetStringArraySize(e, (int)ReadArchiveCount(o), -1);
		}
		SerializeStringElements(o, *(NativeBuffer**)((byte*)e + (nint)4), *(int*)((byte*)e + (nint)8));
	}

	/// <summary>
	/// Runs memcpy_s and turns its return code into an exception where needed. Codes 0 and 80 pass
	/// silently, 12 raises a memory exception, and any other code raises an invalid-argument
	/// exception.
	/// </summary>
	internal unsafe static void CheckMemcpyResult(void* _S1, uint _S1max, void* _S2, uint _N)
	{
		switch (memcpy_s(_S1, _S1max, _S2, _N))
		{
		case 0:
		case 80:
			break;
		case 12:
			AfxThrowMemoryException();
			break;
		default:
			AfxThrowInvalidArgException();
			break;
		}
	}

	internal unsafe static NcEditor.CESPContainer_CSharp* GetEspContainer()
	{
		return espContainer;
	}

	/// <summary>
	/// Reads the queue pointer at offset 4 and returns false when it is null. Otherwise it returns
	/// true only when the queue's word at 8 is exactly one less than its word at 12, counted modulo
	/// 65536. For 5 and 6 the difference is -1, which masks to 65535. Any other pair, including two
	/// equal values, gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool HasEspPoints(NcEditor.CESPContainer_CSharp* e)
	{
		EspPointQueue* ptr = (EspPointQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return ((*(int*)((byte*)ptr + (nint)8) - *(int*)((byte*)ptr + (nint)12) & 65535) == 65535) ? true : false;
	}

	/// <summary>
	/// A null output pointer or a null queue pointer at offset 4 returns false before FetchEspPoint
	/// is reached; otherwise FetchEspPoint's own result is passed through.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryGetEspPoint(NcEditor.CESPContainer_CSharp* e, Machining.ESPoint* pESPoint_)
	{
		if (pESPoint_ == null)
		{
			return false;
		}
		EspPointQueue* ptr = (EspPointQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return FetchEspPoint(ptr, pESPoint_) ? true : false;
	}

	/// <summary>
	/// Runs the same two null checks as TryGetEspPoint, then fetches through FetchEspPointAlt
	/// instead.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryGetEspPointAlt(NcEditor.CESPContainer_CSharp* e, Machining.ESPoint* pESPoint_)
	{
		if (pESPoint_ == null)
		{
			return false;
		}
		EspPointQueue* ptr = (EspPointQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return FetchEspPointAlt(ptr, pESPoint_) ? true : false;
	}

	/// <summary>
	/// Two-port form of TryStartFrogLeaping. It refuses while the word at offset 12 is nonzero,
	/// otherwise stores the indices at 24 and 28; it does not touch the double at 40.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryStartFrogLeapingDoer(NcEditor.CFrogLeapingDoer* e, int nDPortIndex_, int nUPortIndex_)
	{
		if (*(int*)((byte*)e + (nint)12) != 0)
		{
			return false;
		}
		*(int*)((byte*)e + (nint)24) = nDPortIndex_;
		*(int*)((byte*)e + (nint)28) = nUPortIndex_;
		return true;
	}

	internal unsafe static NcEditor.CLogManager_CSharp* GetLogManager()
	{
		return logManager;
	}

	/// <summary>
	/// This reads the same word at offset 4 that TryWriteLogItem overwrites with its status code,
	/// so after a write it returns 0, 2 or 3 rather than a count of items.
	/// </summary>
	internal unsafe static uint GetLogCount(NcEditor.CLogManager_CSharp* e)
	{
		return (uint)(*(int*)((byte*)e + (nint)4));
	}

	/// <summary>
	/// Checks the queue at offset 8 before enqueuing. When the queue's word at 8 is one less than
	/// its word at 12, modulo 1024 (for example 9 and 10), the item is refused and status 2 is
	/// stored. A failed EnqueueLogItem stores 3 and success stores 0. The queue pointer is used
	/// without a null check, so e must already own a queue.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryWriteLogItem(NcEditor.CLogManager_CSharp* e, Machining.LogItem* pLogItem_)
	{
		LogItemQueue* ptr = (LogItemQueue*)(*(int*)((byte*)e + (nint)8));
		if ((*(int*)((byte*)ptr + (nint)8) - *(int*)((byte*)ptr + (nint)12) & 1023) == 1023)
		{
			*(int*)((byte*)e + (nint)4) = 2;
			return false;
		}
		if (!EnqueueLogItem(ptr, pLogItem_))
		{
			*(int*)((byte*)e + (nint)4) = 3;
			return false;
		}
		*(int*)((byte*)e + (nint)4) = 0;
		return true;
	}

	/// <summary>
	/// Frees the GCHandle whose value sits in the first 4-byte slot and zeroes the slot. Converting
	/// a zero value back into a GCHandle throws, so the same slot must not be freed twice.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void FreeGCHandle(ManagedHandle* e)
	{
		nint intPtr = new System.IntPtr(*(int*)e);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Returns null when the runtime or its data manager is missing. Otherwise it converts the
	/// null-terminated byte string to a managed string and looks the node up with GetParaemterNode,
	/// whose name is spelled that way.
	/// </summary>
	internal unsafe static Bravevia.Utility.IParameterNode _GetParameterNode(sbyte* pszIdentifier_CSharp_)
	{
		Bravevia.MotionControl.Core.MCDataManager mCDataManager;
		if (Bravevia.MotionControl.Core.MCRuntime.Instance != null && Bravevia.MotionControl.Core.MCRuntime.Instance.DataManager != null)
		{
			mCDataManager = Bravevia.MotionControl.Core.MCRuntime.Instance.DataManager;
		}
		else
		{
			mCDataManager = null;
		}
		if (mCDataManager == null)
		{
			return null;
		}
		return mCDataManager.GetParaemterNode(new string(pszIdentifier_CSharp_));
	}

	/// <summary>
	/// Writes a native tagged value into a parameter node. The tag byte at offset 0 selects the
	/// payload kind, and the payload starts at offset 4: 1 bool, 2 one byte, 3 two bytes, 4 four
	/// bytes, 5 eight bytes, 6 float, 7 double. The value is assigned only when the node's current
	/// value already has a matching runtime type; for integer tags, that existing type decides
	/// between signed and unsigned. Any other tag, or a type mismatch, returns false with nothing
	/// written. The current value must not be null, since its runtime type is read first.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool _SetParameterValue(Bravevia.Utility.IParameterNode Param_, Machining.ParameterValue* pParamValue_)
	{
		Bravevia.Motion.IDE.ParameterNodeView parameterNodeView = new Bravevia.Motion.IDE.ParameterNodeView(Param_, 0, false);
		sbyte valueType = *(sbyte*)pParamValue_;
		// Subtracting 1 maps tag 1 to case 0; tag 0 becomes -1 and falls to the default case.
		switch (valueType - 1)
		{
		case 0:
			if (parameterNodeView.Value.GetType().FullName != "System.Boolean")
			{
				return false;
			}
			// Any nonzero payload byte is stored as true.
			parameterNodeView.Value = (*(byte*)((byte*)pParamValue_ + (nint)4) != 0);
			break;
		case 1:
			if (parameterNodeView.Value.GetType().FullName == "System.Byte")
			{
				parameterNodeView.Value = (byte)(*(sbyte*)((byte*)pParamValue_ + (nint)4));
				break;
			}
			if (parameterNodeView.Value.GetType().FullName != "System.SByte")
			{
				return false;
			}
			parameterNodeView.Value = *(sbyte*)((byte*)pParamValue_ + (nint)4);
			break;
		case 2:
			if (parameterNodeView.Value.GetType().FullName == "System.Int16")
			{
				parameterNodeView.Value = *(short*)((byte*)pParamValue_ + (nint)4);
				break;
			}
			if (parameterNodeView.Value.GetType().FullName != "System.UInt16")
			{
				return false;
			}
			// The same 16 bits are reinterpreted: a payload of short -1 written into a UInt16 node
			// becomes 65535.
			parameterNodeView.Value = (ushort)(*(short*)((byte*)pParamValue_ + (nint)4));
			break;
		case 3:
			if (parameterNodeView.Value.GetType().FullName == "System.Int32")
			{
				parameterNodeView.Value = *(int*)((byte*)pParamValue_ + (nint)4);
				break;
			}
			if (parameterNodeView.Value.GetType().FullName != "System.UInt32")
			{
				return false;
			}
			parameterNodeView.Value = (uint)(*(int*)((byte*)pParamValue_ + (nint)4));
			break;
		case 4:
			if (parameterNodeView.Value.GetType().FullName == "System.Int64")
			{
				parameterNodeView.Value = *(long*)((byte*)pParamValue_ + (nint)4);
				break;
			}
			if (parameterNodeView.Value.GetType().FullName != "System.UInt64")
			{
				return false;
			}
			parameterNodeView.Value = (ulong)(*(long*)((byte*)pParamValue_ + (nint)4));
			break;
		case 5:
			if (parameterNodeView.Value.GetType().FullName != "System.Single")
			{
				return false;
			}
			parameterNodeView.Value = *(float*)((byte*)pParamValue_ + (nint)4);
			break;
		case 6:
			if (parameterNodeView.Value.GetType().FullName != "System.Double")
			{
				return false;
			}
			parameterNodeView.Value = *(double*)((byte*)pParamValue_ + (nint)4);
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Walks entries that start at offset 12 and lie 8 bytes apart. It stops when IsParserIdle
	/// reports true for an entry or when 1024 entries have been counted, so the count never exceeds
	/// 1024. It then zeroes the word at offset 8, which is what GetParameterCount returns, so that
	/// getter reads 0 right after this call. Always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CountParameters(NcEditor.CParamManager_CSharp* e, int* pnParameterCount_)
	{
		int nCount = 0;
		NcEditor.CParamManager_CSharp* ptr = (NcEditor.CParamManager_CSharp*)((byte*)e + (nint)12);
		while (!IsParserIdle((ATL.z*)ptr))
		{
			nCount++;
			ptr = (NcEditor.CParamManager_CSharp*)((byte*)ptr + (nint)8);
			if (nCount >= 1024)
			{
				break;
			}
		}
		*pnParameterCount_ = nCount;
		*(int*)((byte*)e + (nint)8) = 0;
		return true;
	}

	internal unsafe static uint GetParameterCount(NcEditor.CParamManager_CSharp* e)
	{
		return (uint)(*(int*)((byte*)e + (nint)8));
	}

	/// <summary>
	/// Replaces the target of the handle already stored in the first slot; no new handle is
	/// allocated.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static ManagedHandle* SetGCHandleObject(ManagedHandle* e, object t)
	{
		nint intPtr = new System.IntPtr(*(int*)e);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return e;
	}

	/// <summary>
	/// Accepts IDs 1 to 15 only, because the unsigned subtraction turns ID 0 into a huge value that
	/// fails the &lt;= 14 test. ID 3 reads from the receive FIFO of component index 2. A missing
	/// array or a missing component gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryReadSerialByte(uint nID_, byte* pnData_)
	{
		if (nID_ - 1 <= 14 && NcEditor.CRS232Component.ms_arrayCRS232Components != null && NcEditor.CRS232Component.ms_arrayCRS232Components[(int)(nID_ - 1)] != null)
		{
			return TryDequeueByte((ByteRingBuffer*)NcEditor.CRS232Component.ms_arrayCRS232Components[(int)(nID_ - 1)].m_pRxFifoR3, pnData_);
		}
		return false;
	}

	/// <summary>
	/// Reads one byte from a 48000-byte ring whose data starts at offset 16, with the write index
	/// at 8 and the read index at 12. Equal indices mean the ring is empty, and the call returns
	/// false without touching *pT_. After 47999 the read index wraps to 0.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryDequeueByte(ByteRingBuffer* e, byte* pT_)
	{
		int nReadIndex = *(int*)((byte*)e + (nint)12);
		if (nReadIndex == *(int*)((byte*)e + (nint)8))
		{
			return false;
		}
		*pT_ = *(byte*)((byte*)e + (nint)nReadIndex + (nint)16);
		*(int*)((byte*)e + (nint)12) = (int)((uint)(*(int*)((byte*)e + (nint)12) + 1) % 48000u);
		return true;
	}

	/// <summary>
	/// Writes one byte at the write index and advances that index modulo 48000. The ring counts as
	/// full when the write index is one slot behind the read index: write 10 and read 11 give (10 -
	/// 11 + 48000) % 48000 = 47999. One slot therefore always stays free, and at most 47999 bytes
	/// are held.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryEnqueueByte(ByteRingBuffer* e, byte* pT_)
	{
		uint nWriteIndex = (uint)(*(int*)((byte*)e + (nint)8));
		if ((uint)((int)nWriteIndex - *(int*)((byte*)e + (nint)12) + 48000) % 48000u == 47999u)
		{
			return false;
		}
		*(byte*)((byte*)e + (nint)nWriteIndex + (nint)16) = *pT_;
		*(int*)((byte*)e + (nint)8) = (int)((uint)(*(int*)((byte*)e + (nint)8) + 1) % 48000u);
		return true;
	}

	/// <summary>
	/// e is ignored; forwards to TryReadSerialByte with the same ID rules.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryReadSerialPort(NcEditor.CRS232Manager_CSharp* e, uint nID_, byte* pnData_)
	{
		return TryReadSerialByte(nID_, pnData_) ? true : false;
	}

	/// <summary>
	/// e is ignored; forwards to TryWriteSerialByte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryWriteSerialPort(NcEditor.CRS232Manager_CSharp* e, uint nID_, byte nData_)
	{
		return TryWriteSerialByte(nID_, nData_) ? true : false;
	}

	/// <summary>
	/// Allocates 284 bytes and constructs the port implementation in place, then returns it as the
	/// base port type. A null allocation returns null, and if the constructor throws, the block is
	/// freed before the exception continues.
	/// </summary>
	internal unsafe static RS232.CRS232Port* CreateCRS232Port()
	{
		NcEditor.CRS232PortImp_EX30A* ptr = (NcEditor.CRS232PortImp_EX30A*)@new(284u);
		bool constructed = false;
		NcEditor.CRS232PortImp_EX30A* result;
		try
		{
			if (ptr != null)
			{
				result = ConstructRS232PortImp(ptr);
				constructed = true;
			}
			else
			{
				result = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(ptr);
			}
		}
		return (RS232.CRS232Port*)result;
	}

	/// <summary>
	/// False when no scan-cutting component exists, as well as when the component reports disabled.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsScanCuttingEnabled()
	{
		return (NcEditor.CScanCuttingComponent.ms_instance != null && NcEditor.CScanCuttingComponent.ms_instance.IsEnable()) ? true : false;
	}

	/// <summary>
	/// Unlike IsScanCuttingEnabled, this method and GetCtrlPwmEnable and GetLineFromSelectTask call
	/// through ms_instance without a null check, so a scan-cutting component must exist.
	/// </summary>
	internal static void SetCtrlPwmEnable([MarshalAs(UnmanagedType.U1)] bool bEnable_)
	{
		NcEditor.CScanCuttingComponent.ms_instance.SetIsCtrlPwmEnable(bEnable_);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetCtrlPwmEnable()
	{
		return NcEditor.CScanCuttingComponent.ms_instance.GetIsCtrlPwmEnable();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsSelectTask()
	{
		return (NcEditor.CScanCuttingComponent.ms_instance != null && NcEditor.CScanCuttingComponent.ms_instance.IsSelectTask()) ? true : false;
	}

	internal static long GetLineFromSelectTask()
	{
		return NcEditor.CScanCuttingComponent.ms_instance.GetLineFromSelectTask();
	}

	/// <summary>
	/// Returns 1 when no scan-cutting component exists.
	/// </summary>
	internal static int GetOpenPortPolarity()
	{
		if (NcEditor.CScanCuttingComponent.ms_instance != null)
		{
			return NcEditor.CScanCuttingComponent.ms_instance.GetOpenPortPolarity();
		}
		return 1;
	}

	internal static void CloseScanCutting()
	{
		if (NcEditor.CScanCuttingComponent.ms_instance != null)
		{
			NcEditor.CScanCuttingComponent.ms_instance.CloseScanCutting();
		}
	}

	/// <summary>
	/// Refuses while the word at 12 is nonzero. Otherwise it stores the version (140), the sync
	/// port address (80) and mask (84), the GXX port index (136) and the open-port polarity (144).
	/// The polarity is copied at call time, so a later change in the component is not seen until
	/// the next successful call.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitScanCuttingDoer(NcEditor.CScanCuttingDoer* e, uint nSynPortAddr_, uint nSynPortMask_, int nGXXPortIndex_, int nVersion_)
	{
		if (*(int*)((byte*)e + (nint)12) != 0)
		{
			return false;
		}
		*(int*)((byte*)e + (nint)140) = nVersion_;
		*(uint*)((byte*)e + (nint)80) = nSynPortAddr_;
		*(uint*)((byte*)e + (nint)84) = nSynPortMask_;
		*(int*)((byte*)e + (nint)136) = nGXXPortIndex_;
		*(int*)((byte*)e + (nint)144) = GetOpenPortPolarity();
		return true;
	}

	/// <summary>
	/// Waits only when the byte at offset 94 is set. If the byte at 95 differs from the current
	/// IsScanCuttingEnabled result taken as 0 or 1, it sleeps 1 ms at a time until the two agree or
	/// nTime_ milliseconds have passed since the first tick. The tick difference is unsigned, so a
	/// GetTickCount wrap still measures elapsed time correctly. With nTime_ 50 the wait ends after
	/// about 50 ms plus one sleep.
	/// </summary>
	internal unsafe static void WaitForCtrlPwmState(NcEditor.CScanCuttingDoer* e, uint nTime_)
	{
		if (*(byte*)((byte*)e + (nint)94) != 0)
		{
			uint tickCount = GetTickCount();
			if (*(byte*)((byte*)e + (nint)95) != (IsScanCuttingEnabled() ? 1 : 0))
			{
				do
				{
					Sleep(1u);
				}
				while (GetTickCount() - tickCount < nTime_ && *(byte*)((byte*)e + (nint)95) != (IsScanCuttingEnabled() ? 1 : 0));
			}
		}
	}

	/// <summary>
	/// For each axis, classifies where the target lies relative to a move from start to end: 1 at
	/// or past the end in the direction of travel, -1 behind the start, 2 strictly between start
	/// and end, 0 otherwise. Later tests overwrite earlier ones, and an axis whose travel is below
	/// its tolerance is forced to 0. The two axes are then combined: equal results are returned as
	/// is, a 0 on one axis yields the other axis's result, and any other disagreement gives 2.
	/// </summary>
	internal unsafe static int ComputeCrossingDirection(NcEditor.CScanCuttingDoer* e, double nStartX_, double nStartY_, double nEndX_, double nEndY_, double nTargetX_, double nTargetY_, double nToleranceX_, double nToleranceY_)
	{
		int nDirX = 0;
		// With start 0 and end 10, a target of 12 or 10 gives 1 here.
		if ((nTargetX_ > nStartX_ && nTargetX_ >= nEndX_ && nEndX_ > nStartX_) || (nTargetX_ < nStartX_ && nTargetX_ <= nEndX_ && nStartX_ > nEndX_))
		{
			nDirX = 1;
		}
		// With start 0 and end 10, a target of -3 gives -1.
		if ((nTargetX_ >= nStartX_ && nTargetX_ > nEndX_ && nEndX_ < nStartX_) || (nTargetX_ <= nStartX_ && nTargetX_ < nEndX_ && nStartX_ < nEndX_))
		{
			nDirX = -1;
		}
		// A target of 5 between 0 and 10 gives 2, replacing any earlier result.
		if ((nTargetX_ > nStartX_ && nTargetX_ < nEndX_) || (nTargetX_ < nStartX_ && nTargetX_ > nEndX_))
		{
			nDirX = 2;
		}
		// An axis with almost no travel contributes 0; for example start 5, end 5.02 and tolerance
		// 0.05.
		if (System.Math.Abs(nStartX_ - nEndX_) < nToleranceX_)
		{
			nDirX = 0;
		}
		int nDirY = 0;
		if ((nTargetY_ > nStartY_ && nTargetY_ > nEndY_ && nEndY_ > nStartY_) || (nTargetY_ < nStartY_ && nTargetY_ < nEndY_ && nStartY_ > nEndY_))
		{
			nDirY = 1;
		}
		if ((nTargetY_ > nStartY_ && nTargetY_ > nEndY_ && nEndY_ < nStartY_) || (nTargetY_ < nStartY_ && nTargetY_ < nEndY_ && nStartY_ < nEndY_))
		{
			nDirY = -1;
		}
		if ((nTargetY_ > nStartY_ && nTargetY_ < nEndY_) || (nTargetY_ < nStartY_ && nTargetY_ > nEndY_))
		{
			nDirY = 2;
		}
		if (System.Math.Abs(nStartY_ - nEndY_) < nToleranceY_)
		{
			nDirY = 0;
		}
		// X = 1 and Y = 1 give 1, X = 1 and Y = 0 give 1, and X = 1 and Y = -1 give 2.
		if (nDirX == nDirY)
		{
			return nDirX;
		}
		if (nDirY == 0)
		{
			return nDirX;
		}
		if (nDirX == 0)
		{
			return nDirY;
		}
		return 2;
	}

	/// <summary>
	/// Port-position form of the same clearing: frees the block without per-element destructors,
	/// then zeroes all three words.
	/// </summary>
	internal unsafe static void ClearPortPosVector(std.PortPosVector* e)
	{
		if (*(int*)e != 0)
		{
			OrphanIterators((std._Container_base0*)e);
			delete(*(void**)e);
		}
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
	}

	/// <summary>
	/// Elements are 24 bytes, so position 3 lies 72 bytes past begin. The index is not checked
	/// against the element count.
	/// </summary>
	internal unsafe static NcEditor.CScanCuttingDoer.PortPos* GetPortPosAt(std.PortPosVector* e, uint _Pos)
	{
		return (NcEditor.CScanCuttingDoer.PortPos*)(*(byte**)e + (nint)(_Pos * 24u));
	}

	internal unsafe static void DeallocatePortPositions(NativePair* e, NcEditor.CScanCuttingDoer.PortPos* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Port-position form of the range copy, with the allocator taken from offset 12.
	/// </summary>
	internal unsafe static NcEditor.CScanCuttingDoer.PortPos* CopyPortPosRange(std.PortPosVector* e, NcEditor.CScanCuttingDoer.PortPos* _First, NcEditor.CScanCuttingDoer.PortPos* _Last, NcEditor.CScanCuttingDoer.PortPos* _Ptr)
	{
		std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyPortPositions(_First, _Last, _Ptr, (NativePair*)((byte*)e + (nint)12), 0, iteratorTag);
	}

	internal unsafe static NcEditor.CSpeedometerManagerMultiFrp_CSharp* GetSpeedometerManagerMultiFrp()
	{
		return speedometerManagerMultiFrp;
	}

	/// <summary>
	/// A null node or a null queue pointer at offset 4 gives false; otherwise the enqueue result is
	/// returned.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryAddSpeedometerNode(NcEditor.CSpeedometerManagerMultiFrp_CSharp* e, Machining.SpeedometerNode* pSpeedometerNode_)
	{
		if (pSpeedometerNode_ == null)
		{
			return false;
		}
		SpeedometerNodeQueue* ptr = (SpeedometerNodeQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return EnqueueSpeedometerNode(ptr, pSpeedometerNode_) ? true : false;
	}

	internal unsafe static NcEditor.CSpeedometerManager_CSharp* GetSpeedometerManager()
	{
		return speedometerManager;
	}

	/// <summary>
	/// Runs the same checks as TryAddSpeedometerNode, for the manager whose queue pointer also sits
	/// at offset 4.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryAddSpeedometerNodeAlt(NcEditor.CSpeedometerManager_CSharp* e, Machining.SpeedometerNode* pSpeedometerNode_)
	{
		if (pSpeedometerNode_ == null)
		{
			return false;
		}
		SpeedometerNodeQueue* ptr = (SpeedometerNodeQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return EnqueueSpeedometerNode(ptr, pSpeedometerNode_) ? true : false;
	}

	/// <summary>
	/// After the same two null checks, dequeues into the caller's node and returns whether
	/// DequeueSpeedometerNode succeeded.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryRemoveSpeedometerNode(NcEditor.CSpeedometerManager_CSharp* e, Machining.SpeedometerNode* pSpeedometerNode_)
	{
		if (pSpeedometerNode_ == null)
		{
			return false;
		}
		SpeedometerNodeQueue* ptr = (SpeedometerNodeQueue*)(*(int*)((byte*)e + (nint)4));
		if (ptr == null)
		{
			return false;
		}
		return DequeueSpeedometerNode(ptr, pSpeedometerNode_) ? true : false;
	}

	/// <summary>
	/// Calls HandleMotionLeave only for a normal leave, and only when a handler has been set.
	/// </summary>
	internal unsafe static void OnMotionLeave(object sender_, Bravevia.MotionControl.Core.MotionLeaveEventAgrs e_)
	{
		if (motionLeaveHandler != null && e_.Normal)
		{
			HandleMotionLeave(motionLeaveHandler);
		}
	}

	internal unsafe static NcEditor.CStateManager_CSharp* GetStateManager()
	{
		return stateManager;
	}

	/// <summary>
	/// Reaches the current channel through MCRuntime.Instance, its current kernel and that kernel's
	/// current channel; if any link in this chain is null, it returns false and leaves *pnState_
	/// unchanged.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool GetChannelState(NcEditor.CStateManager_CSharp* e, Machining.CStateManager.State* pnState_)
	{
		Bravevia.MotionControl.Core.Channel channel;
		if (Bravevia.MotionControl.Core.MCRuntime.Instance != null && Bravevia.MotionControl.Core.MCRuntime.Instance.CurrentKernel != null && Bravevia.MotionControl.Core.MCRuntime.Instance.CurrentKernel.CurrentChannel != null)
		{
			channel = Bravevia.MotionControl.Core.MCRuntime.Instance.CurrentKernel.CurrentChannel;
		}
		else
		{
			channel = null;
		}
		if (channel == null)
		{
			return false;
		}
		Machining.CStateManager.State state;
		// Maps runtime channel states onto native states. Any state not listed returns false and leaves *pnState_ unchanged.
		if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Estop)
		{
			state = Machining.CStateManager.State.Abort;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Pausing)
		{
			state = Machining.CStateManager.State.Hold;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Running)
		{
			state = Machining.CStateManager.State.Move;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Idle)
		{
			state = Machining.CStateManager.State.Off;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Running)
		{
			state = Machining.CStateManager.State.On;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Pausing)
		{
			state = Machining.CStateManager.State.Pause;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Idle)
		{
			state = Machining.CStateManager.State.Ready;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Idle)
		{
			state = Machining.CStateManager.State.Stop;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Idle)
		{
			state = Machining.CStateManager.State.Reset;
		}
		else if (channel.ChannelState == Bravevia.MotionControl.Core.ChannelState.Lock)
		{
			state = Machining.CStateManager.State.Tap;
		}
		else
		{
			return false;
		}
		*(int*)pnState_ = (int)state;
		return true;
	}

	/// <summary>
	/// Every call ends in an exception. One specific code raises AfxThrowMemoryException; any other
	/// value, whatever its sign, is passed to AfxThrowOleException.
	/// </summary>
	internal static void ThrowIfFailed(int hr)
	{
		if (hr == -2147024882)
		{
			AfxThrowMemoryException();
		}
		AfxThrowOleException(hr);
	}

	internal unsafe static NcEditor.CStatisticManager_CSharp* GetStatisticManager()
	{
		return statisticManager;
	}

	/// <summary>
	/// e is ignored; the caller's buffer is filled by GetStatisticItems.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryGetStatisticItems(NcEditor.CStatisticManager_CSharp* e, Machining.StatisticItem* pStatisticItems_)
	{
		return GetStatisticItems(pStatisticItems_) ? true : false;
	}

	/// <summary>
	/// Statistic-item form of the same clearing: frees the block, then zeroes begin, end and
	/// capacity-end.
	/// </summary>
	internal unsafe static void ClearStatisticItemVector(std.StatisticItemVector* e)
	{
		if (*(int*)e != 0)
		{
			OrphanIterators((std._Container_base0*)e);
			delete(*(void**)e);
		}
		*(int*)e = 0;
		*(int*)((byte*)e + (nint)4) = 0;
		*(int*)((byte*)e + (nint)8) = 0;
	}

	internal unsafe static void DeallocateStatisticItems(NativeBlock* e, Machining.StatisticItem* _Ptr, uint _Count)
	{
		delete(_Ptr);
	}

	/// <summary>
	/// Statistic-item form of the range copy, with the allocator taken from offset 12.
	/// </summary>
	internal unsafe static Machining.StatisticItem* CopyStatisticItemRange(std.StatisticItemVector* e, Machining.StatisticItem* _First, Machining.StatisticItem* _Last, Machining.StatisticItem* _Ptr)
	{
		std._Nonscalar_ptr_iterator_tag iteratorTag = default(std._Nonscalar_ptr_iterator_tag);
		return CopyStatisticItems(_First, _Last, _Ptr, (NativeBlock*)((byte*)e + (nint)12), 0, iteratorTag);
	}

	internal static int _AfxInitManaged()
	{
		return 0;
	}

	/// <summary>
	/// Registers ExitHandler on the module exit list through _atexit_m.
	/// </summary>
	internal unsafe static void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)(&ExitHandler));
	}

	/// <summary>
	/// Adds the command to the 3D track component's multicast delegate and returns false when no 3D
	/// component exists. Delegate.Combine appends, so registering the same delegate twice makes it
	/// run twice, and a null existing value is simply replaced by the new command.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AddParserCommandToTrackComponent(Bravevia.MotionControl.Core.TaskParserCommand ParserCommand_)
	{
		if (NcEditor.CTrackComponent3D.ms_instance == null)
		{
			return false;
		}
		NcEditor.CTrackComponent3D ms_instance = NcEditor.CTrackComponent3D.ms_instance;
		ms_instance.m_AdditionalParserCommand = (Bravevia.MotionControl.Core.TaskParserCommand)System.Delegate.Combine(ms_instance.m_AdditionalParserCommand, ParserCommand_);
		return true;
	}

	/// <summary>
	/// Computes the rate as the accumulated amount (16) divided by the elapsed milliseconds, then
	/// by the scale (8). Elapsed time is the current tick minus the start tick at 24, taken as
	/// unsigned so it survives a wrap, and clamped to at least 1 so it never divides by zero. With
	/// 500 accumulated, 250 ms elapsed and a scale of 2, the rate is 1.0; a zero scale gives
	/// infinity or NaN.
	/// </summary>
	internal unsafe static double GetTimeGearRate(CTimeGear* e)
	{
		double val = (uint)((int)GetTickCount() - *(int*)((byte*)e + (nint)24));
		double val2 = *(double*)((byte*)e + (nint)16) / System.Math.Max(1.0, val) / *(double*)((byte*)e + (nint)8);
		return val2;
	}

	/// <summary>
	/// Clears the accumulated amount and restarts elapsed time from the current tick count.
	/// </summary>
	internal unsafe static void ResetTimeGear(CTimeGear* e)
	{
		*(double*)((byte*)e + (nint)16) = 0.0;
		*(int*)((byte*)e + (nint)24) = (int)GetTickCount();
	}

	/// <summary>
	/// Stores three callback pointers at 8, 12 and 16 without checks and always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetTimeCallbacks(NcEditor.CTimeOffsettingDoer* e, void* pGetType_, void* pGetTime_, void* pMakeTimeNade_)
	{
		*(void**)((byte*)e + (nint)8) = pGetType_;
		*(void**)((byte*)e + (nint)12) = pGetTime_;
		*(void**)((byte*)e + (nint)16) = pMakeTimeNade_;
		return true;
	}

	/// <summary>
	/// The two ring buffers are reached through 4-byte pointers at offsets 32 and 36. In each, the
	/// words at 65540 and 65544 are the two indices that TryWriteRingBuffer uses, and zeroing both
	/// leaves the buffer empty. The double at 40 is cleared as well.
	/// </summary>
	internal unsafe static void ResetRingBuffers(NcEditor.CTimeOffsettingDoer* e)
	{
		int num = *(int*)((byte*)e + (nint)32);
		*(int*)((byte*)num + (nint)65540) = 0;
		*(int*)((byte*)num + (nint)65544) = 0;
		int num2 = *(int*)((byte*)e + (nint)36);
		*(int*)((byte*)num2 + (nint)65540) = 0;
		*(int*)((byte*)num2 + (nint)65544) = 0;
		*(double*)((byte*)e + (nint)40) = 0.0;
	}

	/// <summary>
	/// Writes one length-prefixed record into a 65536-byte ring whose data starts at offset 4, with
	/// the write index at 65544 and the other index at 65540. The first two bytes of pData_ give
	/// the total length to copy, prefix included. Free space is (other - write + 65535) % 65536,
	/// one byte less than the gap, so a full ring never looks empty; with other at 100 and write at
	/// 90, only 9 bytes fit. A record of length 0, or longer than the free space, is refused whole.
	/// Otherwise its bytes are copied with wrap-around and the write index advances by the length.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryWriteRingBuffer(TimeRingBuffer* e, void* pData_)
	{
		int nLength = *(ushort*)pData_;
		if (nLength <= 0 || (uint)nLength > (uint)(*(int*)((byte*)e + (nint)65540) - *(int*)((byte*)e + (nint)65544) + 65535) % 65536)
		{
			return false;
		}
		int i = 0;
		if (0 < nLength)
		{
			do
			{
				*(byte*)((byte*)e + (nint)((i + *(int*)((byte*)e + (nint)65544)) % 65536) + (nint)4) = *(byte*)((byte*)pData_ + (nint)i);
				i++;
			}
			while (i < nLength);
		}
		*(int*)((byte*)e + (nint)65544) = (nLength + *(int*)((byte*)e + (nint)65544)) % 65536;
		return true;
	}

	/// <summary>
	/// Prefers the 2D track component and hands the command to the 3D component only when the 2D
	/// one is absent.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AddParserCommandToTrack(Bravevia.MotionControl.Core.TaskParserCommand ParserCommand_)
	{
		if (NcEditor.CTrackComponent.ms_instance == null)
		{
			return AddParserCommandToTrackComponent(ParserCommand_);
		}
		NcEditor.CTrackComponent ms_instance = NcEditor.CTrackComponent.ms_instance;
		ms_instance.m_AdditionalParserCommand = (Bravevia.MotionControl.Core.TaskParserCommand)System.Delegate.Combine(ms_instance.m_AdditionalParserCommand, ParserCommand_);
		return true;
	}

	internal unsafe static NcEditor.CTrackManager_CSharp* GetTrackManager()
	{
		return trackManager;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryAddTrackNode(NcEditor.CTrackManager_CSharp* e, Machining.TrackNode* pTrackNode_)
	{
		if (pTrackNode_ == null)
		{
			return false;
		}
		TrackNodeQueue* ptr = (TrackNodeQueue*)(*(int*)((byte*)e + (nint)8));
		if (ptr == null)
		{
			return false;
		}
		return EnqueueTrackNode(ptr, pTrackNode_) ? true : false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryRemoveTrackNode(NcEditor.CTrackManager_CSharp* e, Machining.TrackNode* pTrackNode_)
	{
		if (pTrackNode_ == null)
		{
			return false;
		}
		TrackNodeQueue* ptr = (TrackNodeQueue*)(*(int*)((byte*)e + (nint)8));
		if (ptr == null)
		{
			return false;
		}
		return DequeueTrackNode(ptr, pTrackNode_) ? true : false;
	}

	/// <summary>
	/// Uses the component's static m_pZMotion and m_nVelocity, which must already be set; the
	/// result is truncated to int.
	/// </summary>
	internal static int GetStepTimeByDistance(double nLength_)
	{
		return (int)NcEditor.CZMotionImpWHComponent.m_pZMotion.GetStepTimeByDistance(nLength_, NcEditor.CZMotionImpWHComponent.m_nVelocity);
	}

	/// <summary>
	/// Stores the ready port at offset 16 without checks and always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool SetReadyPort(NcEditor.CZMotionPlanningDoer* e, int nReadyPort_)
	{
		*(int*)((byte*)e + (nint)16) = nReadyPort_;
		return true;
	}

	/// <summary>
	/// Records in the first word whether the module is a DLL and in the second its instance handle;
	/// for a DLL it calls InternalDllMain with reason 1, the attach code. DisposePostDllMain checks
	/// the same first word so that it sends the matching reason 0 only when the attach call was
	/// made.
	/// </summary>
	internal unsafe static PostDllMain* InitPostDllMain(PostDllMain* e)
	{
		*(int*)e = 0;
		*(int*)e = AfxIsModuleDll();
		HINSTANCE__* ptr = AfxGetInstanceHandleHelper();
		*(HINSTANCE__**)((byte*)e + (nint)4) = ptr;
		if (*(int*)e != 0)
		{
			InternalDllMain(ptr, 1u, null);
		}
		return e;
	}

	internal unsafe static void DisposePostDllMain(PostDllMain* e)
	{
		if (*(int*)e != 0)
		{
			InternalDllMain(*(HINSTANCE__**)((byte*)e + (nint)4), 0u, null);
		}
	}

	/// <summary>
	/// Calls RawDllMain with the attach reason and returns e; no matching detach is recorded in e.
	/// </summary>
	internal unsafe static PostRawDllMain* InitPostRawDllMain(PostRawDllMain* e)
	{
		RawDllMain(null, 1u, null);
		return e;
	}

	/// <summary>
	/// Calls RawDllMain for attach now and registers RawDllMainExit, so the detach call with reason
	/// 0 follows when the exit list runs.
	/// </summary>
	internal unsafe static void RegisterRawDllMainExit()
	{
		RawDllMain(null, 1u, null);
		_atexit_m((delegate*<void>)(&RawDllMainExit));
	}

	internal unsafe static void RawDllMainExit()
	{
		RawDllMain(null, 0u, null);
	}

	/// <summary>
	/// Returns false only when the CLR-init reason is unset (uint.MaxValue) and the DllMain reason
	/// is 0 or 1, the detach and attach codes. For example, a DllMain reason of 1 with the other
	/// reason unset gives false, while a DllMain reason of uint.MaxValue gives true whatever the
	/// other holds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsModuleStateOk()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		if (__native_vcclrit_reason != uint.MaxValue)
		{
			return true;
		}
		return (__native_dllmain_reason != 1 && __native_dllmain_reason != 0) ? true : false;
	}

	/// <summary>
	/// Reports a failure raised while cleaning up after an earlier load failure, keeping both
	/// exceptions in one.
	/// </summary>
	internal static void ThrowNestedLoadException(System.Exception innerException, System.Exception nestedException)
	{
		throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new b.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
	{
		throw new b.ModuleLoadException(errorMessage, innerException);
	}

	internal static void AddUninitializeHandler(System.EventHandler handler)
	{
		b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Follows the GUID layout: a 4-byte field, two 2-byte fields, then eight single bytes at
	/// offsets 8 to 15.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static System.Guid ToGuid(_GUID* guid)
	{
		return new System.Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + (nint)4), *(ushort*)((byte*)guid + (nint)6), *(byte*)((byte*)guid + (nint)8), *(byte*)((byte*)guid + (nint)9), *(byte*)((byte*)guid + (nint)10), *(byte*)((byte*)guid + (nint)11), *(byte*)((byte*)guid + (nint)12), *(byte*)((byte*)guid + (nint)13), *(byte*)((byte*)guid + (nint)14), *(byte*)((byte*)guid + (nint)15));
	}

	[System.Security.SecuritySafeCritical]
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		System.GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when a per-process initializer exists but has not run, or when a native initializer
	/// exists, has not run and the native startup state is still 0.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunExitCleanup()
	{
		return (HasPerProcessInitializer() && !initializedPerProcess) || (HasNativeInitializer() && !initializedNative && (int)__native_startup_state == 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsStartupComplete()
	{
		return startupComplete;
	}

	/// <summary>
	/// Each reset helper below restores one start-up or unload field. ResetLockFlag, for instance,
	/// clears unloadSignaled so that OnAppDomainUnload can run its body again.
	/// </summary>
	internal static void ResetUnloadCounter()
	{
		unloadCounter = 0;
	}

	internal static void ResetLockFlag()
	{
		unloadSignaled = 0;
	}

	internal static void ResetStartupFlag()
	{
		startupFlag = false;
	}

	internal static void ResetProgressStateL()
	{
		progressStateL = b.Progress.State.NotStarted;
	}

	internal static void ResetProgressStateG()
	{
		progressStateG = b.Progress.State.NotStarted;
	}

	internal static void ResetProgressStateO()
	{
		progressStateO = b.Progress.State.NotStarted;
	}

	internal static void ResetProgressStateB()
	{
		progressStateB = b.Progress.State.NotStarted;
	}

	/// <summary>
	/// The message is stored in the handle before the default domain is initialized, so if that
	/// step throws, the text read back through GetLanguageHandleTarget names this stage.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static void InitDefaultAppDomain(b.LanguageSupport* e)
	{
		SetLanguageHandleTarget((StringHandle*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	/// <summary>
	/// Follows the same message-first order as InitDefaultAppDomain; the handler registered here is
	/// OnAppDomainUnload.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(b.LanguageSupport* e)
	{
		SetLanguageHandleTarget((StringHandle*)e, "The C++ module failed to load during registration for the unload events.\n");
		AddUninitializeHandler(new System.EventHandler(OnAppDomainUnload));
	}

	[System.Security.SecurityCritical]
	internal unsafe static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs the exit callbacks and marks per-process and native initialization as not done. Only
	/// when native initialization came from the static constructor does it also run _cexit and
	/// reset the native startup state. Always returns 0.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static int RunExitCallbacks(void* cookie)
	{
		_exit_callback();
		initializedPerProcess = false;
		if (nativeInitializedFromStaticCtor)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			nativeInitializedFromStaticCtor = false;
		}
		initializedNative = false;
		return 0;
	}

	/// <summary>
	/// Runs its body at most once while unloadSignaled stays 1, and not at all while unloadCounter
	/// is 0. It decrements the shared domain count, runs the app-domain exit callbacks, and, when
	/// the count has reached 0, uninitializes the default domain, in that order.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	internal static void OnAppDomainUnload(object source, System.EventArgs arguments)
	{
		if (unloadCounter != 0 && System.Threading.Interlocked.Exchange(ref unloadSignaled, 1) == 0)
		{
			bool lastDomain = System.Threading.Interlocked.Decrement(ref domainCount) == 0;
			RunAppExitCallback();
			if (lastDomain)
			{
				UninitializeDefaultDomain();
			}
		}
	}

	/// <summary>
	/// Undoes the domain-count increment after a failed load, using the same steps as
	/// OnAppDomainUnload. Anything thrown during this cleanup is rethrown as a nested load
	/// exception carrying both the original and the new exception, so the first cause is not lost.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void ReleaseLanguageSupport(b.LanguageSupport* e, System.Exception innerException)
	{
		try
		{
			bool lastDomain = System.Threading.Interlocked.Decrement(ref domainCount) == 0;
			RunAppExitCallback();
			if (lastDomain)
			{
				UninitializeDefaultDomain();
			}
		}
		catch (System.Exception nestedException)
		{
			ThrowNestedLoadException(innerException, nestedException);
		}
		catch
		{
			ThrowNestedLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the message handle in the first slot; DisposeLanguageSupport frees it.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static b.LanguageSupport* InitLanguageSupport(b.LanguageSupport* e)
	{
		AllocateLanguageHandle((StringHandle*)e);
		return e;
	}

	[System.Security.SecurityCritical]
	internal unsafe static void DisposeLanguageSupport(b.LanguageSupport* e)
	{
		FreeLanguageHandle((StringHandle*)e);
	}

	/// <summary>
	/// Loads language support while keeping a message trail: the handle first holds a general
	/// failure message, which later steps may replace with their own. The domain count is
	/// incremented inside the finally block of a constrained region, so the increment and the
	/// cleanupRuntime flag are set together even if the thread is interrupted. On any failure, a
	/// set flag makes ReleaseLanguageSupport undo the increment, and a ModuleLoadException is then
	/// thrown with the last message stored in the handle.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void RegisterLanguageSupport(b.LanguageSupport* e)
	{
		bool cleanupRuntime = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetLanguageHandleTarget((StringHandle*)e, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				System.Threading.Interlocked.Increment(ref domainCount);
				cleanupRuntime = true;
			}
			InitializeLanguageSupportCore(e);
		}
		catch (System.Exception ex)
		{
			if (cleanupRuntime)
			{
				ReleaseLanguageSupport(e, ex);
			}
			ThrowModuleLoadException(GetLanguageHandleTarget((StringHandle*)e), ex);
		}
		catch
		{
			if (cleanupRuntime)
			{
				ReleaseLanguageSupport(e, null);
			}
			ThrowModuleLoadException(GetLanguageHandleTarget((StringHandle*)e), null);
		}
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its value in the first slot;
	/// SetLanguageHandleTarget fills in the string later.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal unsafe static StringHandle* AllocateLanguageHandle(StringHandle* e)
	{
		System.IntPtr val = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)e = val.ToPointer();
		return e;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static void FreeLanguageHandle(StringHandle* e)
	{
		nint intPtr = new System.IntPtr(*(int*)e);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Free();
		*(int*)e = 0;
	}

	/// <summary>
	/// Replaces the handle's target with the stage message; the handle must already exist from
	/// AllocateLanguageHandle.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static StringHandle* SetLanguageHandleTarget(StringHandle* e, string t)
	{
		nint intPtr = new System.IntPtr(*(int*)e);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		gCHandle.Target = t;
		return e;
	}

	/// <summary>
	/// Casts the target to string, so the handle must hold a string or nothing.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static string GetLanguageHandleTarget(StringHandle* e)
	{
		nint intPtr = new System.IntPtr(*(int*)e);
		System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)intPtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Returns the boxed handle, or null when moduleHandleValue is unset.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static System.ValueType GetGCHandleValue()
	{
		if (moduleHandleValue != null)
		{
			System.IntPtr intPtr = new System.IntPtr(moduleHandleValue);
			return System.Runtime.InteropServices.GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	/// <summary>
	/// Clears moduleHandleValue before StoreGCHandleValue stores the new object.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static void SetGCHandleValue(object value)
	{
		moduleHandleValue = null;
		StoreGCHandleValue(value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasGCHandle()
	{
		return (GetLockObject() != null) ? true : false;
	}

	/// <summary>
	/// Creates the lock object on first use and restarts the nesting count from 0; every call adds
	/// one level. Two calls leave the count at 2, and two ReleaseGCHandleLock calls bring it back
	/// to 0, which releases the object.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void EnsureGCHandle()
	{
		if (!HasGCHandle())
		{
			SetGCHandleValue(new object());
			nestedLockCount = 0;
		}
		nestedLockCount++;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void ReleaseGCHandleLock()
	{
		nestedLockCount--;
		if (nestedLockCount == 0)
		{
			ReleaseLockObject();
		}
	}

	/// <summary>
	/// Monitor.Enter throws on a null object, so the lock object must exist; TryEnterHandleMonitor
	/// checks this before calling.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void EnterHandleMonitor()
	{
		System.Threading.Monitor.Enter(GetLockObject());
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void ExitHandleMonitor()
	{
		System.Threading.Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters the monitor only when a lock object exists; a true result tells the caller that a
	/// matching exit is owed.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterHandleMonitor()
	{
		bool result = false;
		if (HasGCHandle())
		{
			EnterHandleMonitor();
			result = true;
		}
		return result;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitHandleMonitor()
	{
		bool result = false;
		if (HasGCHandle())
		{
			ExitHandleMonitor();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds one nesting level, then reports whether the lock object now exists.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureHandleAllocated()
	{
		EnsureGCHandle();
		return HasGCHandle();
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void ReleaseHandle()
	{
		ReleaseGCHandleLock();
	}

	/// <summary>
	/// Appends func, under the module monitor, to an exit list whose begin and end are stored
	/// encoded. It returns -1 for a null func, when no lock object exists, or when memory runs out,
	/// and 0 once the function is stored. Slots are 4 bytes, and the list grows only when every
	/// slot is in use: a 32-slot list holding 32 entries grows to 64 slots. Each growth step adds
	/// the current size, capped at 2048 bytes (512 slots), so a 1024-slot list grows to 1536.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		if (func == null)
		{
			return -1;
		}
		if (TryEnterHandleMonitor())
		{
			try
			{
				delegate*<void>* ptr = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
				delegate*<void>* ptr2 = (delegate*<void>*)DecodePointer(*__ponexitend_e);
				int nUsedBytes = (int)((byte*)ptr2 - (byte*)ptr);
				// Capacity minus 1 is compared with the slots in use: with 32 slots and 31 used
				// there is no growth, and with all 32 used the list grows.
				if (*__pexit_list_size - 1u < (uint)nUsedBytes >> 2)
				{
					try
					{
						uint nBytes = *__pexit_list_size * 4u;
						uint nGrowBytes = ((nBytes < 2048) ? nBytes : 2048u);
						System.IntPtr intPtr = new System.IntPtr((int)(nBytes + nGrowBytes));
						System.IntPtr intPtr2 = new System.IntPtr((void*)ptr);
						System.IntPtr intPtr4 = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(intPtr2, intPtr);
						ptr2 = (delegate*<void>*)((byte*)intPtr4.ToPointer() + nUsedBytes);
						ptr = (delegate*<void>*)intPtr4.ToPointer();
						uint nSize = *__pexit_list_size;
						uint nGrowSlots = ((nSize < 512) ? nSize : 512u);
						*__pexit_list_size = nSize + nGrowSlots;
					}
					catch (System.OutOfMemoryException)
					{
						// If the larger reallocation throws OutOfMemoryException, it retries with
						// just 16 more bytes, which is four slots.
						System.IntPtr intPtr5 = new System.IntPtr((int)(*__pexit_list_size * 4 + 16));
						System.IntPtr intPtr6 = new System.IntPtr((void*)ptr);
						System.IntPtr intPtr8 = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(intPtr6, intPtr5);
						// The end pointer keeps its distance from begin, computed from the old
						// pointers before either is replaced.
						ptr2 = (delegate*<void>*)((byte*)intPtr8.ToPointer() + ((byte*)ptr2 - (byte*)ptr));
						ptr = (delegate*<void>*)intPtr8.ToPointer();
						*__pexit_list_size += 4;
					}
				}
				*ptr2 = func;
				// After func is stored at the old end, the new end is one 4-byte slot further.
				// Both bounds are re-encoded before the finally block releases the monitor.
				delegate*<void>* ptr3 = (delegate*<void>*)((byte*)ptr2 + (nint)4);
				*__ponexitbegin_e = (delegate*<void>*)EncodePointer(ptr);
				*__ponexitend_e = (delegate*<void>*)EncodePointer(ptr3);
				return 0;
			}
			catch (System.OutOfMemoryException)
			{
				return -1;
			}
			finally
			{
				TryExitHandleMonitor();
			}
		}
		return -1;
	}

	/// <summary>
	/// Sets up the module exit list with a 128-byte block, which is 32 slots of 4 bytes, with begin
	/// equal to end (empty) and both stored encoded. Returns 1 only when the lock object could be
	/// ensured; otherwise it returns 0 and leaves the list unset.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (EnsureHandleAllocated())
		{
			System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			exitListBegin = (delegate*<void>*)EncodePointer(buffer.ToPointer());
			exitListEnd = exitListBegin;
			exitListSize = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// App-domain form of _initatexit_m that fills the fixed-address fields; it returns 1 even when
	/// the lock object is missing and nothing was allocated.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static int _initatexit_app_domain()
	{
		if (EnsureHandleAllocated())
		{
			System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(buffer.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Reaches this module's ModuleHandle through a type defined in the module.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata method token, resolves it within this module and
	/// returns the method's native entry point.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer()
			.ToPointer();
	}
}
