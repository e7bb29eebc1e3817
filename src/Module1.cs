/*
 * Starts the Windows Forms application and holds the native entry points and numeric helpers that
 * the rest of the class shares. The DllImport declarations bind the FTDI D2XX library
 * (ftd2xx.dll), kernel32 and the C runtime by export name; nothing in this file calls them. Three
 * static pointers hold unmanaged buffers of 16384 doubles, which the AllocateAxis methods fill
 * through AllocateDoubles. graph.cs also uses AllocateDoubles, together with FreeDoubles, for its
 * line and label buffers. pow forwards to IntegerPower, which raises a double to an integer
 * exponent by repeated squaring.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

/* C runtime FILE, used only through pointers */
[StructLayout(LayoutKind.Sequential)]
public struct _iobuf
{
}

/// <summary>
/// Matches the Win32 SECURITY_ATTRIBUTES layout field for field, so its address can be passed
/// straight to CreateMutexW and CreateEventW; sequential layout keeps the native order.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct _SECURITY_ATTRIBUTES
{
    /// <summary>
    /// Size of the whole structure in bytes. The pointer that follows is aligned to its own size,
    /// so this is 12 in a 32-bit process and 24 in a 64-bit one.
    /// </summary>
    public uint nLength;
    public void* lpSecurityDescriptor;
    /// <summary>
    /// A 32-bit BOOL on the native side, hence int rather than bool; a nonzero value lets child
    /// processes inherit the handle.
    /// </summary>
    public int bInheritHandle;
}

internal partial class Module1
{
    /// <summary>
    /// Measured values: X, the first series and the second series, 16384 doubles each.
    /// </summary>
    internal static unsafe double* osaX;
    internal static unsafe double* osaY;
    internal static unsafe double* osaY2;

    /// <summary>
    /// Every import sets SetLastError, so Marshal.GetLastWin32Error reads the native error after
    /// the call, and SuppressUnmanagedCodeSecurity skips the security stack walk on each call.
    /// Buffers and handles passed as pointers must stay valid for the whole call.
    /// </summary>
    [DllImport("ftd2xx.dll", EntryPoint = "FT_SetDataCharacteristics", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_SetDataCharacteristics(void* handle, byte wordLength, byte stopBits, byte parity);
    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int CloseHandle(void* handle);
    [DllImport("kernel32.dll", EntryPoint = "ReleaseMutex", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int ReleaseMutex(void* mutex);
    [DllImport("kernel32.dll", EntryPoint = "OpenEventW", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* OpenEventW(uint desiredAccess, int inheritHandle, char* name);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_Close", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_Close(void* handle);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_OpenEx", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_OpenEx(void* argument, uint flags, void** handle);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_SetTimeouts", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_SetTimeouts(void* handle, uint readTimeout, uint writeTimeout);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_Read", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_Read(void* handle, void* buffer, uint bytesToRead, uint* bytesReturned);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_Write", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_Write(void* handle, void* buffer, uint bytesToWrite, uint* bytesWritten);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_GetQueueStatus", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_GetQueueStatus(void* handle, uint* bytesInQueue);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_SetFlowControl", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_SetFlowControl(void* handle, ushort flowControl, byte xon, byte xoff);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_SetBaudRate", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_SetBaudRate(void* handle, uint baudRate);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_ListDevices", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_ListDevices(void* argument1, void* argument2, uint flags);
    [DllImport("kernel32.dll", EntryPoint = "SetEvent", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SetEvent(void* eventHandle);
    [DllImport("kernel32.dll", EntryPoint = "WaitForSingleObject", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint WaitForSingleObject(void* handle, uint milliseconds);
    [DllImport("ftd2xx.dll", EntryPoint = "FT_CreateDeviceInfoList", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint FT_CreateDeviceInfoList(uint* numberOfDevices);
    [DllImport("kernel32.dll", EntryPoint = "CreateMutexW", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* CreateMutexW(_SECURITY_ATTRIBUTES* attributes, int initialOwner, char* name);
    [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* CreateEventW(_SECURITY_ATTRIBUTES* attributes, int manualReset, int initialState, char* name);
    /// <summary>
    /// The C runtime imports use Cdecl and sbyte pointers, so names and modes must be
    /// zero-terminated 8-bit strings. The kernel32 W functions instead take zero-terminated UTF-16
    /// char pointers.
    /// </summary>
    [DllImport("msvcrt.dll", EntryPoint = "fclose", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int fclose(_iobuf* stream);
    [DllImport("msvcrt.dll", EntryPoint = "fopen", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern _iobuf* fopen(sbyte* fileName, sbyte* mode);
    [DllImport("msvcrt.dll", EntryPoint = "remove", CallingConvention = CallingConvention.Cdecl, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public unsafe static extern int @remove(sbyte* fileName);
    [DllImport("kernel32.dll", EntryPoint = "Sleep", CallingConvention = CallingConvention.StdCall, SetLastError = true), SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// Each buffer is 16384 * 8 = 131072 bytes from AllocHGlobal, and its contents are undefined
    /// until they are written.
    /// </summary>
    internal static unsafe void AllocateAxisX()
    {
        osaX = AllocateDoubles(16384);
    }

    internal static unsafe void AllocateAxisY()
    {
        osaY = AllocateDoubles(16384);
    }

    internal static unsafe void AllocateAxisY2()
    {
        osaY2 = AllocateDoubles(16384);
    }

    [STAThread]
    internal static int main(string[] args)
    {
        // Both settings must come before the first window is created;
        // SetCompatibleTextRenderingDefault throws if a window already exists.
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // Run blocks in the message loop until the form closes, and only then is 0 returned as the
        // process exit code.
        Application.Run(new FTDI_NEXYS3.Form1());
        return 0;
    }

    internal static double abs(double _X)
    {
        return Math.Abs(_X);
    }

    internal static double pow(double _X, int _Y)
    {
        return IntegerPower(_X, _Y);
    }

    /// <summary>
    /// Squares the base once per exponent bit and multiplies it into the product wherever that bit
    /// is set. For 3 and 5 (binary 101): product 3, base 9, base 81, product 243. An exponent of 0
    /// leaves the product at 1.
    /// </summary>
    internal static double IntegerPower(double _X, int _Y)
    {
        uint exponent;
        if (_Y >= 0)
        {
            exponent = (uint)_Y;
        }
        else
        {
            // In the default unchecked context, negating int.MinValue leaves it unchanged, and the
            // uint cast then gives 2147483648, which is still the correct magnitude.
            exponent = (uint)(-_Y);
        }
        double product = 1.0;
        while (true)
        {
            if ((exponent & 1u) != 0u)
            {
                product = product * _X;
            }
            exponent = exponent >> 1;
            if (exponent == 0u)
            {
                break;
            }
            _X = _X * _X;
        }
        // A negative exponent returns the reciprocal, so pow(10, -2) is 0.01; a zero base on this
        // path gives positive infinity.
        if (_Y < 0)
        {
            return 1.0 / product;
        }
        return product;
    }

    private static unsafe double* AllocateDoubles(int count)
    {
        // The byte count is computed in int. The memory is unmanaged, so it is neither moved nor
        // collected, and it must be released with FreeDoubles.
        return (double*)Marshal.AllocHGlobal(count * sizeof(double)).ToPointer();
    }

    private static unsafe void FreeDoubles(double* buffer)
    {
        Marshal.FreeHGlobal(new IntPtr(buffer));
    }
}
