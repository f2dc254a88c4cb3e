/*
 * Entry point: hands the arguments to Run and returns its result as the exit code.
 */
using System;

namespace IxveNor.Setup.Engine
{
    public static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            return new Run(args).Start();
        }
    }
}
