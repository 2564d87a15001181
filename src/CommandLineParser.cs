/*
 * Splits a raw command-line string into arguments with the Windows shell parser, copies each
 * returned wide string into a managed array and frees the native block afterwards. It also
 * declares a delegate type for window procedures.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;

namespace App
{
    [SuppressUnmanagedCodeSecurity]
    internal static class CommandLineParser
    {
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string lpCmdLine, out int pNumArgs);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr hMem);


        public static string[] SplitCommandLine(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                var numArgs = 0;
                argv = CommandLineToArgvW(cmdLine, out numArgs);
                // A zero pointer means the parse failed, and the exception is thrown before any
                // read.
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
                var result = new string[numArgs];
                for (var i = 0; i < numArgs; i++)
                {
                    // The native result is an array of string pointers, so entry i sits at i times
                    // the pointer size; on 64-bit, index 2 is at byte 16.
                    var currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }
                return result;
            }
            finally
            {
                // Runs whether the copy succeeds or throws, and only after every string has been
                // copied out.
                LocalFree(argv);
            }
        }

        public delegate IntPtr WindowProcedure(WindowMessage uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
