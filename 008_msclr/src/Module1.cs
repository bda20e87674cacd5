/*
 * Wraps two families of native remote calls, HPD and SMA, behind handle-checked methods, and holds
 * the runtime plumbing that loads, unloads and tracks this mixed-mode module. A caller's handle is
 * a 4-byte cell holding the address of a 16-byte client block; the block's first int is an RPC
 * binding and its second int is the remote context passed to the HPD and SMA calls. Each
 * handle-taking method checks the cell and the client address, then a Client* helper makes the
 * native call and returns any caught exception's code, corrupted-state faults included, as the
 * status. The rest keeps load state in fixed-address static fields, stores load-failure messages
 * behind GCHandles, reference-counts a shared token and sets up 32-entry exit lists. Initialize,
 * Cleanup and DomainUnload must keep their increments and decrements of bw paired.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using b;
using std;
using msclr.interop.details;

#pragma warning disable CA1008 // Enums should have zero value
#pragma warning disable CA1401 // P/Invokes should not be visible
#pragma warning disable CA1707 // Remove the underscores from member name
#pragma warning disable CA1711 // Use TitleCase in class name
#pragma warning disable CA1028 // Enum Storage should be Int32
#pragma warning disable CA1069 // Enums values should not be duplicated
#pragma warning disable CA1707 // Identifiers should not contain underscores
#pragma warning disable CA1008 // Enums should have zero value
#pragma warning disable CA1028 // Enum Storage should be Int32

internal unsafe partial class Module1
{
	/// <summary>
	/// Win32 code 87, returned by the handle-taking methods when the handle pointer itself is null,
	/// before anything is dereferenced.
	/// </summary>
	private const long ERROR_INVALID_PARAMETER = 87L;

	/// <summary>
	/// Win32 code 6, returned when the handle cell is readable but holds a zero client address, so
	/// no native call is attempted.
	/// </summary>
	private const long ERROR_INVALID_HANDLE = 6L;

	/// <summary>
	/// Compared with the first int of an exception record in TerminateFilter; only records carrying
	/// this code are published as the current exception and sent to terminate.
	/// </summary>
	private const int EH_EXCEPTION_NUMBER = -529697949;

	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address for the life of the domain,
	/// so native code holding a pointer to the field keeps seeing the same storage.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress StartupProgress;

	/// <summary>
	/// DomainUnload sets this to 1 with Interlocked.Exchange; any later call sees the old 1 and
	/// returns, so its unload work runs at most once until ResetUnloadStarted clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int UnloadStarted;

	[FixedAddressValueType]
	internal static Progress NativeProgress;

	/// <summary>
	/// While this is 0 DomainUnload returns at once; ResetModuleLoaded puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int ModuleLoaded;

	[FixedAddressValueType]
	internal static Progress ProcessProgress;

	/// <summary>
	/// Cleared by ResetNativeReady.
	/// </summary>
	[FixedAddressValueType]
	internal static bool NativeReady;

	/// <summary>
	/// Each Progress field here is put back to Progress.none by its matching Reset method.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress DomainProgress;

	/// <summary>
	/// Set equal to __onexitbegin_app_domain by _initatexit_app_domain, so it starts encoded just
	/// like the begin pointer.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value; GetToken turns it back into a boxed GCHandle, and SetToken clears it
	/// before handing the new object to gm.
	/// </summary>
	[FixedAddressValueType]
	internal static void* TokenHandle;

	/// <summary>
	/// Counts AddTokenReference calls minus ReleaseTokenReference calls; reaching 0 on release
	/// calls go.
	/// </summary>
	[FixedAddressValueType]
	internal static int TokenRefCount;

	/// <summary>
	/// Capacity of the app-domain exit list, set to 32 when its 128-byte block is allocated.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit list, stored through EncodePointer, so it must go through
	/// DecodePointer before it can be dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Reverses EncodePointer for the same process; a pointer encoded by EncodePointer is unusable
	/// until it comes back through here.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Used to store the exit-list start pointers in encoded form rather than as plain addresses.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// The HPD entry points take the remote context (second int of a client block) as their first
	/// argument and return a status as long; the Client* helpers below are their only callers in
	/// this file.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDGetCapability(void* p0, ulong* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetPresenceLeaveCameraAssist(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetApproachDistanceAutoAdjust(void* p0, uint p1);

	/// <summary>
	/// Takes the address of the context slot rather than its value, so the native close can update
	/// that slot.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDRemoteClose(void** p0);

	/// <summary>
	/// Takes the address of the binding; on success the RPC runtime sets the binding to null.
	/// </summary>
	[DllImport("RPCRT4.dll", SetLastError = true, EntryPoint = "RpcBindingFree", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RpcBindingFree(void** p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetApproachEnabled(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetPresenceLeaveEnabled(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetVideoAutoPauseResume(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetReserved1(void* p0, uint p1);

	/// <summary>
	/// Turns a binding into a remote context written through the second argument.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDRemoteOpen(void* p0, void** p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetPresenceLeaveDistance(void* p0, uint p1);

	/// <summary>
	/// Frees a string that the RPC runtime allocated, such as the output of
	/// RpcStringBindingComposeW.
	/// </summary>
	[DllImport("RPCRT4.dll", SetLastError = true, EntryPoint = "RpcStringFreeW", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RpcStringFreeW(ushort** p0);

	/// <summary>
	/// Sized delete; the close methods call it with 16 for a client block and 4 for a handle cell.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0, uint p1);

	/// <summary>
	/// Copies the message data of one std::exception-style record into another.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "__std_exception_copy", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	/// <summary>
	/// Builds a string binding from five optional parts; the string written through the last
	/// argument must be released with RpcStringFreeW.
	/// </summary>
	[DllImport("RPCRT4.dll", SetLastError = true, EntryPoint = "RpcStringBindingComposeW", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RpcStringBindingComposeW(ushort* p0, ushort* p1, ushort* p2, ushort* p3, ushort* p4, ushort** p5);

	/// <summary>
	/// Parses a string binding into a binding handle, written through the second argument.
	/// </summary>
	[DllImport("RPCRT4.dll", SetLastError = true, EntryPoint = "RpcBindingFromStringBindingW", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int RpcBindingFromStringBindingW(ushort* p0, void** p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetApproachDistance(void* p0, uint p1);

	/// <summary>
	/// Fills fifteen uint outputs and one string pointer in a single call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDGetAllSetting(void* p0, uint* p1, uint* p2, uint* p3, uint* p4, uint* p5, uint* p6, uint* p7, uint* p8, uint* p9, uint* p10, uint* p11, uint* p12, uint* p13, uint* p14, uint* p15, char** p16);

	/// <summary>
	/// The second argument receives the client block's own address from ClientStartCallback.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDStartCallback(void* p0, long p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDGetVersion(void* p0, uint* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetPresenceLeaveDistanceAutoAdjust(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDStopCallback(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDResetAllSetting(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeDelete(void* p0, uint p1);

	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "__std_exception_destroy", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_destroy(__std_exception_data* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long HPDSetPresenceLeaveWaitTime(void* p0, uint p1);

	/// <summary>
	/// Native operator new; AllocateChars and AllocateAligned use it and treat a zero result as
	/// failure.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(uint p0);

	/// <summary>
	/// Backs MIDL_user_allocate; returns null when the allocation fails.
	/// </summary>
	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "malloc", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* malloc(uint p0);

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void free(void* p0);

	/// <summary>
	/// The SMA entry points follow the same convention as the HPD ones: remote context first, long
	/// status returned.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMASetPhotoAddress(void* p0, char* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMARemoteClose(void** p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMAGetVersion(void* p0, uint* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMASetEnabled(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMASetPhotoNumber(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMARemoteOpen(void* p0, void** p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMAStartCallback(void* p0, long p1);

	/// <summary>
	/// Fills nine uint outputs and two string pointers in a single call.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMAGetAllSetting(void* p0, uint* p1, uint* p2, uint* p3, uint* p4, uint* p5, uint* p6, char** p7, uint* p8, uint* p9, uint* p10, char** p11);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMASetAlarmDuration(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMASetCameraAllowed(void* p0, uint p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMAStopCallback(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern long SMAGetCapability(void* p0, ulong* p1);

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "_invalid_parameter_noinfo_noreturn", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	/// <summary>
	/// Converts UTF-16 text to a multibyte code page.
	/// </summary>
	[DllImport("KERNEL32.dll", SetLastError = true, EntryPoint = "WideCharToMultiByte", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	/// <summary>
	/// Raises a native C++ exception from an object and its throw description.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "_CxxThrowException", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* NativeAllocate(uint p0);

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "NativeReportError", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeReportError(sbyte* p0);

	/// <summary>
	/// Copies bytes with overlapping source and destination allowed.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "memmove", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* memmove(void* p0, void* p1, uint p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void NativeDelete(void* p0);

	/// <summary>
	/// Exception filter used by native frame unwinding.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "__FrameUnwindFilter", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	/// <summary>
	/// Returns the address of the per-thread current-exception-context slot that TerminateFilter
	/// writes.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "__current_exception_context", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception_context();

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "terminate", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Returns the address of the per-thread current-exception slot that TerminateFilter writes.
	/// </summary>
	[DllImport("VCRUNTIME140.dll", SetLastError = true, EntryPoint = "__current_exception", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* _getFiberPtrId();

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "_cexit", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	/// <summary>
	/// Blocks the calling thread for the given number of milliseconds.
	/// </summary>
	[DllImport("KERNEL32.dll", SetLastError = true, EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("ucrtbase.dll", SetLastError = true, EntryPoint = "abort", CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	/// <summary>
	/// Seeds the stack-protection cookie.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientStartCallback(HumanPresenceDetectionRpcClient* client)
	{
		// Remains the native status unless the call throws, in which case the exception code
		// replaces it.
		long result = 0L;
		try
		{
			// Reads the remote context from offset 4 of the client block and passes the block's
			// own address, widened to long, as the second argument.
			result = HPDStartCallback((void*)*(int*)((nint)client + 4), (long)(nint)(void*)client);
		}
		catch
		{
			// HandleProcessCorruptedStateExceptions lets this catch see access violations and
			// similar faults from the native call; instead of rethrowing, the code of the
			// exception being handled is read.
			var code = Marshal.GetExceptionCode();
			// Cast through uint so a code whose top bit is set stays positive in the long, e.g. an
			// int code of -1 becomes 4294967295 rather than -1.
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientStopCallback(HumanPresenceDetectionRpcClient* client)
	{
		long result = 0L;
		try
		{
			// Same pattern as the start call, with only the remote context passed.
			result = HPDStopCallback((void*)*(int*)((nint)client + 4));
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetVersion(HumanPresenceDetectionRpcClient* client, uint* pVersion)
	{
		long result = 0L;
		try
		{
			// The version is written by the native call through pVersion; on an exception the
			// pointed-to value may be left unchanged while the result carries the code.
			result = HPDGetVersion((void*)*(int*)((nint)client + 4), pVersion);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetCapability(HumanPresenceDetectionRpcClient* client, ulong* pCapability)
	{
		long result = 0L;
		try
		{
			// The 64-bit capability mask is written through pCapability.
			result = HPDGetCapability((void*)*(int*)((nint)client + 4), pCapability);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetAllSetting(HumanPresenceDetectionRpcClient* client, uint* pCapacity, uint* pSensorType, uint* pApproachEnabled, uint* pApproachDistance, uint* pApproachDistanceAutoAdjust, uint* pPresenceLeaveEnabled, uint* pPresenceLeaveWaitTime, uint* pPresenceLeaveCameraAssist, uint* pPresenceLeaveDistance, uint* pPresenceLeaveDistanceAutoAdjust, uint* pVideoAutoPauseResumeEnabled, uint* pFaceIdRegistered, uint* pReserved1, uint* pReserved2, uint* pSizeOfReserved3, char** ppszReserved3)
	{
		long result = 0L;
		try
		{
			// All sixteen output pointers are forwarded unchanged, in the order the native call
			// expects; reordering them would swap settings silently because most share the uint
			// type.
			result = HPDGetAllSetting((void*)*(int*)((nint)client + 4), pCapacity, pSensorType, pApproachEnabled, pApproachDistance, pApproachDistanceAutoAdjust, pPresenceLeaveEnabled, pPresenceLeaveWaitTime, pPresenceLeaveCameraAssist, pPresenceLeaveDistance, pPresenceLeaveDistanceAutoAdjust, pVideoAutoPauseResumeEnabled, pFaceIdRegistered, pReserved1, pReserved2, pSizeOfReserved3, ppszReserved3);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientResetAllSetting(HumanPresenceDetectionRpcClient* client)
	{
		long result = 0L;
		try
		{
			// Only the remote context is passed; the reset acts on whatever the server holds for
			// it.
			result = HPDResetAllSetting((void*)*(int*)((nint)client + 4));
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetApproachEnabled(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			// Each setter below forwards its uint argument unchanged, with the same
			// exception-to-code handling.
			result = HPDSetApproachEnabled((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetApproachDistance(HumanPresenceDetectionRpcClient* client, uint distance)
	{
		long result = 0L;
		try
		{
			result = HPDSetApproachDistance((void*)*(int*)((nint)client + 4), distance);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetApproachDistanceAutoAdjust(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = HPDSetApproachDistanceAutoAdjust((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPresenceLeaveEnabled(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = HPDSetPresenceLeaveEnabled((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPresenceLeaveWaitTime(HumanPresenceDetectionRpcClient* client, uint waitTime)
	{
		long result = 0L;
		try
		{
			result = HPDSetPresenceLeaveWaitTime((void*)*(int*)((nint)client + 4), waitTime);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPresenceLeaveCameraAssist(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = HPDSetPresenceLeaveCameraAssist((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPresenceLeaveDistance(HumanPresenceDetectionRpcClient* client, uint distance)
	{
		long result = 0L;
		try
		{
			result = HPDSetPresenceLeaveDistance((void*)*(int*)((nint)client + 4), distance);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPresenceLeaveDistanceAutoAdjust(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = HPDSetPresenceLeaveDistanceAutoAdjust((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetVideoAutoPauseResume(HumanPresenceDetectionRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = HPDSetVideoAutoPauseResume((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetReserved1(HumanPresenceDetectionRpcClient* client, uint reserved)
	{
		long result = 0L;
		try
		{
			result = HPDSetReserved1((void*)*(int*)((nint)client + 4), reserved);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static void ClientClose(HumanPresenceDetectionRpcClient* client)
	{
		// Only a non-zero binding in the first int starts teardown, so closing an already cleared
		// block does nothing.
		if (*(int*)client != 0)
		{
			try
			{
				// The status is discarded, as is any exception, so the binding below is freed
				// whether or not the remote close succeeded.
				var status = (int)HPDRemoteClose((void**)((nint)client + 4));
			}
			catch
			{
				// The code is read only to finish the handler; teardown continues.
				Marshal.GetExceptionCode();
			}
			// The binding is released only after the remote close has run; zeroing the first int
			// then makes the guard above false for any later call.
			RpcBindingFree((void**)client);
			*(int*)client = 0;
		}
	}

	internal static long HPDRpcClientStartCallback(void* RpcClientHandle)
	{
		// A null handle pointer is rejected with 87 before any dereference.
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		// The cell's content is the client block address, read as a 32-bit int like every pointer
		// field in this file.
		var client = *(int*)RpcClientHandle;
		// A zero address means no client block; 6 is returned and nothing native is called.
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// From here the result is the native status or an exception code, never 87 or 6 from this
		// method.
		return ClientStartCallback((HumanPresenceDetectionRpcClient*)client);
	}

	internal static long HPDRpcClientStopCallback(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientStopCallback((HumanPresenceDetectionRpcClient*)client);
	}

	internal static long GetHPDVersion(void* RpcClientHandle, uint* pVersion)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// Each method below repeats the same two checks before delegating to its Client* helper,
		// so a null cell gives 87 and an empty cell gives 6.
		return ClientGetVersion((HumanPresenceDetectionRpcClient*)client, pVersion);
	}

	internal static long GetHPDCapability(void* RpcClientHandle, ulong* pCapability)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientGetCapability((HumanPresenceDetectionRpcClient*)client, pCapability);
	}

	internal static long ResetHPDAllSetting(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientResetAllSetting((HumanPresenceDetectionRpcClient*)client);
	}

	internal static long SetHPDApproachEnabled(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetApproachEnabled((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDApproachDistance(void* RpcClientHandle, uint distance)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetApproachDistance((HumanPresenceDetectionRpcClient*)client, distance);
	}

	internal static long SetHPDApproachDistanceAutoAdjust(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetApproachDistanceAutoAdjust((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDPresenceLeaveEnabled(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPresenceLeaveEnabled((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDPresenceLeaveWaitTime(void* RpcClientHandle, uint waitTime)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPresenceLeaveWaitTime((HumanPresenceDetectionRpcClient*)client, waitTime);
	}

	internal static long SetHPDPresenceLeaveCameraAssist(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPresenceLeaveCameraAssist((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDPresenceLeaveDistance(void* RpcClientHandle, uint distance)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPresenceLeaveDistance((HumanPresenceDetectionRpcClient*)client, distance);
	}

	internal static long SetHPDPresenceLeaveDistanceAutoAdjust(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPresenceLeaveDistanceAutoAdjust((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDVideoAutoPauseResume(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetVideoAutoPauseResume((HumanPresenceDetectionRpcClient*)client, enabled);
	}

	internal static long SetHPDEnabledYogaModeV2(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// Masks to the low 8 bits before forwarding to the reserved setter, e.g. 0x101 becomes 1
		// and 256 becomes 0.
		return ClientSetReserved1((HumanPresenceDetectionRpcClient*)client, enabled & 0xFFu);
	}

	internal static long HPDRpcClientClose(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// Close runs first, while the block still holds its binding and context.
		ClientClose((HumanPresenceDetectionRpcClient*)client);
		// Frees the 16-byte client block, then the 4-byte handle cell that pointed to it.
		delete((void*)client, 16u);
		delete(RpcClientHandle, 4u);
		// Returns 0 even if the remote close failed, since ClientClose discards that status; the
		// caller's handle has been freed and must not be used again.
		return 0L;
	}

	internal static void HPDFree(void* ptr)
	{
		// Null is skipped; any other pointer must have come from MIDL_user_allocate, because it is
		// released with free.
		if (ptr != null)
		{
			MIDL_user_free(ptr);
		}
	}

	internal static void* MIDL_user_allocate(uint len)
	{
		// The RPC runtime allocates through this pair, so it and MIDL_user_free must stay a
		// matching malloc/free pair.
		var buffer = malloc(len);
		return buffer;
	}

	internal static void MIDL_user_free(void* ptr)
	{
		free(ptr);
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientStartCallback(SmartMotionAlertRpcClient* client)
	{
		long result = 0L;
		try
		{
			// Passes the SMA client block's address as the second argument, mirroring the HPD
			// version.
			result = SMAStartCallback((void*)*(int*)((nint)client + 4), (long)(nint)(void*)client);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientStopCallback(SmartMotionAlertRpcClient* client)
	{
		long result = 0L;
		try
		{
			result = SMAStopCallback((void*)*(int*)((nint)client + 4));
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetVersion(SmartMotionAlertRpcClient* client, uint* pVersion)
	{
		long result = 0L;
		try
		{
			result = SMAGetVersion((void*)*(int*)((nint)client + 4), pVersion);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetCapability(SmartMotionAlertRpcClient* client, ulong* pCapability)
	{
		long result = 0L;
		try
		{
			result = SMAGetCapability((void*)*(int*)((nint)client + 4), pCapability);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientGetAllSetting(SmartMotionAlertRpcClient* client, uint* pCapacity, uint* pEnabled, uint* pCameraAllowed, uint* pAlarmDurationInSecs, uint* pPhotoNumber, uint* pSizeOfPhotoAddress, char** ppszPhotoAddress, uint* pReserved1, uint* pReserved2, uint* pSizeOfReserved3, char** ppszReserved3)
	{
		long result = 0L;
		try
		{
			// The two string outputs and their size outputs are forwarded in the native call's
			// order; swapping a size pointer with a string pointer would not be caught by the
			// types.
			result = SMAGetAllSetting((void*)*(int*)((nint)client + 4), pCapacity, pEnabled, pCameraAllowed, pAlarmDurationInSecs, pPhotoNumber, pSizeOfPhotoAddress, ppszPhotoAddress, pReserved1, pReserved2, pSizeOfReserved3, ppszReserved3);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetEnabled(SmartMotionAlertRpcClient* client, uint enabled)
	{
		long result = 0L;
		try
		{
			result = SMASetEnabled((void*)*(int*)((nint)client + 4), enabled);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetCameraAllowed(SmartMotionAlertRpcClient* client, uint allowed)
	{
		long result = 0L;
		try
		{
			result = SMASetCameraAllowed((void*)*(int*)((nint)client + 4), allowed);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetAlarmDuration(SmartMotionAlertRpcClient* client, uint alarmDurationInSecs)
	{
		long result = 0L;
		try
		{
			result = SMASetAlarmDuration((void*)*(int*)((nint)client + 4), alarmDurationInSecs);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPhotoNumber(SmartMotionAlertRpcClient* client, uint photoNumber)
	{
		long result = 0L;
		try
		{
			result = SMASetPhotoNumber((void*)*(int*)((nint)client + 4), photoNumber);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static long ClientSetPhotoAddress(SmartMotionAlertRpcClient* client, char* pszPhotoAddress)
	{
		long result = 0L;
		try
		{
			// The string pointer is handed over as-is; the native side reads it during the call.
			result = SMASetPhotoAddress((void*)*(int*)((nint)client + 4), pszPhotoAddress);
		}
		catch
		{
			var code = Marshal.GetExceptionCode();
			result = (uint)code;
		}
		return result;
	}

	[HandleProcessCorruptedStateExceptions]
	internal static void ClientClose(SmartMotionAlertRpcClient* client)
	{
		// Same teardown rule as the HPD close: only a non-zero binding is torn down, and the first
		// int is zeroed afterwards.
		if (*(int*)client != 0)
		{
			try
			{
				var status = (int)SMARemoteClose((void**)((nint)client + 4));
			}
			catch
			{
				Marshal.GetExceptionCode();
			}
			RpcBindingFree((void**)client);
			*(int*)client = 0;
		}
	}

	internal static long SMARpcClientStartCallback(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// The SMA methods below use the same null-cell (87) and empty-cell (6) checks as the HPD
		// ones.
		return ClientStartCallback((SmartMotionAlertRpcClient*)client);
	}

	internal static long SMARpcClientStopCallback(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientStopCallback((SmartMotionAlertRpcClient*)client);
	}

	internal static long GetSMAVersion(void* RpcClientHandle, uint* pVersion)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientGetVersion((SmartMotionAlertRpcClient*)client, pVersion);
	}

	internal static long GetSMACapability(void* RpcClientHandle, ulong* pCapability)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientGetCapability((SmartMotionAlertRpcClient*)client, pCapability);
	}

	internal static long SetSMAEnabled(void* RpcClientHandle, uint enabled)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetEnabled((SmartMotionAlertRpcClient*)client, enabled);
	}

	internal static long SetSMACameraAllowed(void* RpcClientHandle, uint allowed)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetCameraAllowed((SmartMotionAlertRpcClient*)client, allowed);
	}

	internal static long SetSMAAlarmDuration(void* RpcClientHandle, uint alarmDurationInSecs)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetAlarmDuration((SmartMotionAlertRpcClient*)client, alarmDurationInSecs);
	}

	internal static long SetSMAPhotoNumber(void* RpcClientHandle, uint photoNumber)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPhotoNumber((SmartMotionAlertRpcClient*)client, photoNumber);
	}

	internal static long SetSMAPhotoAddress(void* RpcClientHandle, char* pszPhotoAddress)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		return ClientSetPhotoAddress((SmartMotionAlertRpcClient*)client, pszPhotoAddress);
	}

	internal static long SMARpcClientClose(void* RpcClientHandle)
	{
		if (RpcClientHandle == null)
		{
			return ERROR_INVALID_PARAMETER;
		}
		var client = *(int*)RpcClientHandle;
		if (client == 0)
		{
			return ERROR_INVALID_HANDLE;
		}
		// Close, then free the 16-byte block and the 4-byte cell, returning 0 regardless of the
		// remote close status.
		ClientClose((SmartMotionAlertRpcClient*)client);
		delete((void*)client, 16u);
		delete(RpcClientHandle, 4u);
		return 0L;
	}

	internal static void SMAFree(void* ptr)
	{
		if (ptr != null)
		{
			// Must only receive memory from MIDL_user_allocate, since it ends in free.
			MIDL_user_free(ptr);
		}
	}

	internal static void DestroyMarshalContext(ab* context)
	{
		// Deletes the object whose address is held in the context's first int; the context storage
		// itself is not freed here.
		NativeDelete((void*)*(int*)context);
		return;
	}

	internal static void DestroyAllocator(k* allocator)
	{
		// Nothing is held by this allocator, so destroying it releases nothing.
		return;
	}

	internal static void DestroyBuffer(l._Bxty* buffer)
	{
		// The buffer owns nothing to release.
		return;
	}

	internal static uint GetMaxSize(j* allocator)
	{
		// A fixed cap, whatever the allocator argument.
		uint maxSize = 2147483646u;
		return maxSize;
	}

	internal static char* AllocateChars(m* allocator, uint _Count)
	{
		// Counts above 2147483647 go to ef first; for counts up to 2147483647 the doubling below
		// is at most 4294967294, which still fits in uint.
		if (_Count > 2147483647u)
		{
			ef();
		}
		// Two bytes per char.
		uint bytes = _Count * 2u;
		void* buffer;
		// Requests of 4096 bytes or more use the aligned path, e.g. 2048 chars is 4096 bytes; 10
		// chars is 20 bytes and goes straight to @new; 0 chars returns null with no allocation.
		if (bytes >= 4096u)
		{
			buffer = AllocateAligned(bytes);
		}
		else if (bytes != 0u)
		{
			buffer = @new(bytes);
		}
		else
		{
			buffer = null;
		}
		return (char*)buffer;
	}

	internal static void* AllocateAligned(uint _Bytes)
	{
		uint raw;
		void* aligned;
		// 35 extra bytes cover rounding up to a 32-byte boundary (up to 31) plus the 4-byte slot
		// just below the aligned address.
		uint total = _Bytes + 35u;
		// If the addition wrapped, total is not larger than _Bytes, e.g. 4294967290 plus 35 wraps
		// to 29, and ef is called.
		if (total <= _Bytes)
		{
			ef();
		}
		// The raw address is kept as a 32-bit uint so it can be rounded and stored in an int slot.
		raw = (uint)@new(total);
		if (raw != 0u)
		{
			// Rounds raw + 35 down to a multiple of 32 and stores raw just below it, e.g. raw
			// 0x1000 gives 0x1023 & ~31 = 0x1020 with 0x1000 written at 0x101C; the result lies
			// between raw + 4 and raw + 35, so the slot and all _Bytes fit inside the block. A
			// matching release must read raw back from aligned - 4.
			aligned = (void*)(raw + 35u & ~31u);
			*(int*)((nint)aligned - 4) = (int)raw;
			return aligned;
		}
		// Reached only when @new returned zero; the CRT call does not return, so the null below is
		// not seen by callers.
		_invalid_parameter_noinfo_noreturn();
		return null;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
	internal static int TerminateFilter(_EXCEPTION_POINTERS* pExPtrs)
	{
		// The exception pointers hold the record address in their first field; the record's first
		// int is the exception code.
		EHExceptionRecord* record = (EHExceptionRecord*)*(int*)pExPtrs;
		// Any other code yields 0, which lets the handler search continue outward.
		if (*(int*)record != EH_EXCEPTION_NUMBER)
		{
			return 0;
		}
		*(int*)__current_exception() = (int)record;
		// The second field is the context record, published next to the record so terminate runs
		// with this exception set as current.
		int context = *(int*)((nint)pExPtrs + 4);
		*(int*)__current_exception_context() = context;
		terminate();
		// terminate does not come back, so this return is not reached in practice.
		return 0;
	}

	internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
	{
		// Keeps both the exception that began the load failure and the one raised while cleaning
		// up after it.
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	internal static void AddUninitializeHandler(EventHandler handler)
	{
		// Registers with ModuleUninitializer's single instance; RegisterUnloadHandler uses this to
		// hook DomainUnload.
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
		return;
	}

	[SecuritySafeCritical]
	internal static Guid ToGuid(_GUID* guid)
	{
		// Reads the native layout field by field: a 4-byte value at 0, 2-byte values at 4 and 6,
		// and single bytes at 8 through 15, which fill the last eight Guid arguments in order.
		Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((nint)guid + 4), *(ushort*)((nint)guid + 6), *(byte*)((nint)guid + 8), *(byte*)((nint)guid + 9), *(byte*)((nint)guid + 10), *(byte*)((nint)guid + 11), *(byte*)((nint)guid + 12), *(byte*)((nint)guid + 13), *(byte*)((nint)guid + 14), *(byte*)((nint)guid + 15));
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		// The recorded DllMain reason decides the answer.
		uint reason = __scrt_native_dllmain_reason;
		switch (reason)
		{
		case 0:
		case 1:
			// 0 and 1 are the DllMain process-detach and process-attach reasons; during either,
			// managed code is reported as unsafe, and every other value gives true.
			return false;
		}
		return true;
	}

	[SecuritySafeCritical]
	internal static int EmptyCallback(void* cookie)
	{
		// Boxes an int and returns 0; the cookie is ignored, so callers get success with no other
		// effect.
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationNeeded()
	{
		int needed;
		// && binds tighter than ||, so this is true when ff() holds and bv is false, or when fg()
		// holds, cd is false and native startup is still uninitialized.
		if (ff() && bv == false || fg() && cd == false && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_native_startup_not_initialized)
		{
			needed = 1;
		}
		else
		{
			needed = 0;
		}
		return (byte)needed != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsModuleInitialized()
	{
		// Reports bt directly.
		return bt;
	}

	internal static void ResetModuleLoaded()
	{
		// With ModuleLoaded back at 0, DomainUnload returns at once until it is set again.
		ModuleLoaded = 0;
		return;
	}

	internal static void ResetUnloadStarted()
	{
		// Clears the once-only latch, so a later DomainUnload can run its work again.
		UnloadStarted = 0;
		return;
	}

	internal static void ResetNativeReady()
	{
		// Clears the flag so it reads false again.
		NativeReady = false;
		return;
	}

	internal static void ResetDomainProgress()
	{
		// Each progress reset puts its field back to Progress.none.
		DomainProgress = Progress.none;
		return;
	}

	internal static void ResetProcessProgress()
	{
		ProcessProgress = Progress.none;
		return;
	}

	internal static void ResetStartupProgress()
	{
		StartupProgress = Progress.none;
		return;
	}

	internal static void ResetNativeProgress()
	{
		NativeProgress = Progress.none;
		return;
	}

	[SecuritySafeCritical]
	internal static void InitializeDefaultDomain(LanguageSupport* support)
	{
		// Sets the failure text first, so a later GetHandleMessage on the same support, as in
		// Initialize's catch blocks, reports this step if fj throws.
		SetHandleMessage((ac*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		fj();
		return;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void RegisterUnloadHandler(LanguageSupport* support)
	{
		// Same pattern: the message names this step before the handler is added.
		SetHandleMessage((ac*)support, "The C++ module failed to load during registration for the unload events.\n");
		// DomainUnload is the handler run when the uninitializer fires.
		AddUninitializeHandler(DomainUnload);
		return;
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
		return;
	}

	[SecurityCritical]
	internal static int UninitializeDefaultDomain(void* cookie)
	{
		// Exit callbacks run before any state is cleared.
		_exit_callback();
		bv = false;
		// _cexit runs only when ca is set, and the native startup state goes back to
		// not-initialized only in that case.
		if (ca)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_not_initialized;
			ca = false;
		}
		// cd is cleared whether or not the native exit ran; the method reports 0 in every case.
		cd = false;
		return 0;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void DomainUnload(object A_0, EventArgs A_1)
	{
		// Does nothing if the module was never marked loaded.
		if (ModuleLoaded == 0)
		{
			return;
		}
		// Exchange returns the previous value, so only the first caller after a reset proceeds.
		if (Interlocked.Exchange(ref UnloadStarted, 1) != 0)
		{
			return;
		}
		// Only the call that takes bw to exactly 0 goes on to ga; earlier ones run the app exit
		// callback alone.
		int remaining = Interlocked.Decrement(ref bw);
		bool last = remaining == 0;
		RunAppExitCallback();
		if (last)
		{
			ga();
		}
		return;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void Cleanup(LanguageSupport* support, Exception innerException)
	{
		try
		{
			// Undoes the increment Initialize made; the same decrement-to-zero rule as
			// DomainUnload decides whether ga runs.
			int remaining = Interlocked.Decrement(ref bw);
			bool last = remaining == 0;
			RunAppExitCallback();
			if (last)
			{
				ga();
			}
			return;
		}
		catch (Exception ex)
		{
			// Any exception from cleanup is thrown together with the exception that caused the
			// load failure, so neither is lost.
			ThrowNestedLoadException(innerException, ex);
			return;
		}
		catch
		{
			// Non-Exception throws are wrapped with a null nested exception.
			ThrowNestedLoadException(innerException, null);
		}
	}

	[SecurityCritical]
	internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* support)
	{
		// Allocates the GCHandle that the message methods read and write; it must run before
		// SetHandleMessage or GetHandleMessage.
		AllocateHandle((ac*)support);
		return support;
	}

	[SecurityCritical]
	internal static void DestroyLanguageSupport(LanguageSupport* support)
	{
		// Frees that GCHandle and zeroes the holder; message methods must not be used on the
		// support afterwards.
		FreeHandle((ac*)support);
		return;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void Initialize(LanguageSupport* support)
	{
		bool incremented = false;
		// Prepares the constrained region so the code in the finally below is ready before it
		// runs.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Default failure text, replaced by later steps as they start.
			SetHandleMessage((ac*)support, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Done inside a finally, which a thread abort cannot interrupt, so incremented is
				// true exactly when bw was incremented.
				Interlocked.Increment(ref bw);
				incremented = true;
			}
			// Any exception from here on is caught below and turned into a load exception.
			fx(support);
		}
		catch (Exception ex)
		{
			// Cleanup runs only if the increment happened, keeping bw balanced; if Cleanup itself
			// throws, its nested exception replaces the load exception.
			if (incremented)
			{
				Cleanup(support, ex);
			}
			// The message is whatever the last SetHandleMessage stored, naming the step that
			// failed.
			ThrowLoadException(GetHandleMessage((ac*)support), ex);
			return;
		}
		catch
		{
			if (incremented)
			{
				Cleanup(support, null);
			}
			ThrowLoadException(GetHandleMessage((ac*)support), null);
			return;
		}
	}

	[SecuritySafeCritical]
	internal static string GetHandleMessage(ac* holder)
	{
		// The holder's first int is the GCHandle value; casting it back gives the handle whose
		// target is the message string.
		nint pointer = new IntPtr(*(int*)holder);
		GCHandle handle = (GCHandle)pointer;
		string message = (string)handle.Target;
		return message;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static ac* SetHandleMessage(ac* holder, string message)
	{
		nint pointer = new IntPtr(*(int*)holder);
		GCHandle handle = (GCHandle)pointer;
		// Replaces the handle's target in place; the handle value stored in the holder does not
		// change.
		handle.Target = (object)message;
		return holder;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeHandle(ac* holder)
	{
		nint pointer = new IntPtr(*(int*)holder);
		GCHandle handle = (GCHandle)pointer;
		// Frees the handle, then zeroes the holder so the stale value is not kept.
		handle.Free();
		*(int*)holder = 0;
		return;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static ac* AllocateHandle(ac* holder)
	{
		// A normal handle with a null target; SetHandleMessage fills it in later.
		IntPtr pointer = (IntPtr)GCHandle.Alloc(null);
		*(int*)holder = (int)pointer.ToPointer();
		return holder;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static ValueType GetToken()
	{
		// A null TokenHandle gives null rather than a handle.
		if (TokenHandle != null)
		{
			nint pointer = new IntPtr(TokenHandle);
			// The GCHandle comes back boxed as a ValueType.
			return (ValueType)GCHandle.FromIntPtr(pointer);
		}
		return null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void SetToken(object value)
	{
		// Clears the stored handle before gm receives the new value.
		TokenHandle = null;
		gm(value);
		return;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasToken()
	{
		int present;
		// Presence is decided by gn(), not by reading TokenHandle here.
		if (gn() == null)
		{
			present = 0;
		}
		else
		{
			present = 1;
		}
		return (byte)present != 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddTokenReference()
	{
		// With no token yet, a fresh object is set and the count restarts from 0 before the
		// increment, so the first reference leaves it at 1.
		if (!HasToken())
		{
			SetToken(new object());
			TokenRefCount = 0;
		}
		// Plain read-add-write with no locking, e.g. two adds from none give 2.
		int count = TokenRefCount;
		int updated = count + 1;
		TokenRefCount = updated;
		return;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseTokenReference()
	{
		int count = TokenRefCount;
		int updated = count - 1;
		TokenRefCount = updated;
		// Only the release that reaches exactly 0 calls go, e.g. after two adds the second release
		// does.
		if (updated == 0)
		{
			go();
		}
		return;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AcquireToken()
	{
		// Adds a reference first, then reports whether a token is now present.
		AddTokenReference();
		return HasToken();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseToken()
	{
		ReleaseTokenReference();
		return;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static int _initatexit_m()
	{
		if (AcquireToken())
		{
			// 128 bytes hold 32 entries of 4 bytes each, matching the size set below.
			IntPtr hGlobal = Marshal.AllocHGlobal(128);
			// The block is stored encoded, and cr starts equal to cn.
			cn = (delegate*<void>*)EncodePointer(((nint)hGlobal).ToPointer());
			cr = cn;
			co = 32u;
			// 1 means the list was set up; 0 means no token was acquired and nothing was
			// allocated.
			return 1;
		}
		return 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static int _initatexit_app_domain()
	{
		if (AcquireToken())
		{
			// Same layout as _initatexit_m: a 128-byte block, encoded, with begin and end equal
			// and room for 32 entries.
			IntPtr hGlobal = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(((nint)hGlobal).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		// Returns 1 even when no token was acquired and the list was not allocated.
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// Uses the module that defines ThisModule, which is this module.
		ModuleHandle module = typeof(ThisModule).Module.ModuleHandle;
		return module;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		IntPtr pointer = default(IntPtr);
		RuntimeMethodHandle method = default(RuntimeMethodHandle);
		ModuleHandle module = GetThisModuleHandle();
		// The incoming pointer value is read as a metadata method token in this module, not
		// called.
		method = module.ResolveMethodHandle((int)(void*)methodToken);
		pointer = method.GetFunctionPointer();
		// Returns the native entry address of the resolved method as a callable pointer.
		return (delegate*<void*>)(void*)pointer;
	}
}
