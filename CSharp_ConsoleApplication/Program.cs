/*
 * Main splits the second command-line argument into a directory and a name, passes these with the
 * first argument to a native option parser, and, if the parser returns a non-null pointer, hands
 * all three strings to scanmanager. scanmanager sets one option bit and calls scanfile, which
 * opens the file natively and passes the descriptor, options, directory and name to the native
 * scan routine. Each of the three methods catches any exception itself and prints "Error".
 */
using System;
using System.Runtime.InteropServices;

namespace CSharp_ConsoleApplication
{
    class Program
    {
        #region External dll functions
        [DllImport("libclamav.dll", EntryPoint = "#44284")]
        static extern IntPtr optparse(IntPtr cfgfile, Int32 argc, string[] argv, Int32 verbose, Int32 toolmask, Int32 ignore, IntPtr oldopts);

        [DllImport("libclamav.dll", EntryPoint = "#30")]
        static extern Int32 cl_scandesc_callback(Int32 desc, IntPtr scanned, UInt32 scanoptions, string reportDir, string reportName);

        [DllImport("libclamav.dll", EntryPoint = "#44275")]
        static extern Int32 safe_open(string path, Int32 flags);
        #endregion

        [Serializable] 
        [StructLayoutAttribute(LayoutKind.Sequential, CharSet =CharSet.Ansi)]
        public struct optstruct
        {
            private string name;
            private string cmd;
            private string strarg;
            private uint numarg;
            private Int32 enabled;
            private Int32 active;
            private Int32 flags;
            private Int32 idx;
            private IntPtr nextarg;
            private IntPtr next;
            private string[] filename;
        };
        
        private static void Main(string[] args)
        {
           
                IntPtr opts = new IntPtr();
                string[] argv = new string[3];
                try
                {
                    argv[0] = args[0];
                    // The split needs a double quote in args[1]; without one IndexOf gives -1,
                    // Substring throws, and the catch prints "Error". For example, out"rep gives
                    // argv[1] = out\ and argv[2] = rep.
                    Int32 offset = args[1].IndexOf("\"");
                    argv[1] = args[1].Substring(0, offset) + "\\";
                    argv[2] = args[1].Substring(offset + 1).Trim();
                    // argv.Length is always 3 here.
                    opts = optparse(IntPtr.Zero, argv.Length, argv, 1, 8, 0, IntPtr.Zero);
                    if (opts == IntPtr.Zero)
                    {
                        Console.WriteLine("!Can't parse command line options\n");
                        return;
                    }

                    scanmanager(opts, argv[0], argv[1], argv[2]);

                }
                catch (Exception) { Console.WriteLine("Error"); }
         
        }

        private static void scanfile(String filename, IntPtr opts, UInt32 options, string reportDir, string reportName)
        {
            Int32 desc;
            try
            {
                // A result of -1 means the open failed, so scanning is skipped without any
                // message.
                if ((desc = safe_open(filename, (1 << 15))) == -1)
                {
                    return;
                }


               cl_scandesc_callback(desc, IntPtr.Zero, options, reportDir, reportName);
            }
            catch (Exception) { Console.WriteLine("Error"); }
        } 
        
        private static Int32 scanmanager(IntPtr opts, string filename, string reportDir, string reportName)
        {
            UInt32 options = 0;
            try
            {
                options |= 1 << 5;


                scanfile(filename, opts, options, reportDir, reportName);
            }
            catch (Exception) { Console.WriteLine("Error"); }
            // Always returns 0, even when an exception was caught.
            return 0;
        }
    }
}
