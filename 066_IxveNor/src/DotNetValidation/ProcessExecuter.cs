/*
 * Starts a program with the given arguments and collects each line it writes to standard output
 * asynchronously. It returns the lines once the process has exited.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IxveNor.DotNetValidation
{
    public static class ProcessExecuter
    {
        // Run a process and collect its output lines
        public static IEnumerable<string> RunProcess(FileInfo processFile, string processArguments)
        {
            List<string> outputs = new List<string>();

            using (Process process = new Process())
            {
                process.StartInfo.FileName = processFile.FullName;
                process.StartInfo.Arguments = processArguments;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                // At the end of the stream Data is null, so the list can end with a null entry;
                // ParseRuntimeVersions skips null and blank lines.
                process.OutputDataReceived += (sender, arguments) => outputs.Add(arguments.Data);
                process.BeginOutputReadLine();
                process.WaitForExit();
            }

            return outputs;
        }

    }
}
