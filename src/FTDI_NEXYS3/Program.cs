using System;

namespace FTDI_NEXYS3
{
    /// <summary>
    /// Entry point; the process exit code is whatever Module1.main returns, which is 0 once the
    /// main form closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main entry point for application
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            return Module1.main(args);
        }
    }
}
