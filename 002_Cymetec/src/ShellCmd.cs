using System.Diagnostics;
using UnityEngine;

public class ShellCmd
{
    // set up a shell process
    public static Process ShellProcess(string filename, string arguments)
    {
        // All three standard streams are redirected, which requires UseShellExecute to be false.
        Process p = new Process();
        p.StartInfo.Arguments = arguments;
        p.StartInfo.CreateNoWindow = true;
        p.StartInfo.UseShellExecute = false;
        p.StartInfo.RedirectStandardOutput = true;
        p.StartInfo.RedirectStandardInput = true;
        p.StartInfo.RedirectStandardError = true;
        p.StartInfo.FileName = filename;
        p.Start();
        return p;
    }

    // execute a shell command and returns stdout
    public static string Run(string filename, string arguments)
    {
        Process proc = ShellProcess(filename, arguments);
        // Waits before reading the streams, so a process that fills a redirected pipe buffer can
        // block before it exits.
        proc.WaitForExit();
        string errstr = proc.StandardError.ReadToEnd();
        if (errstr != null && errstr != string.Empty)
        {
            UnityEngine.Debug.Log("ShellCommand " + filename + " error: " + errstr);
            UnityEngine.Debug.Log("ShellCommand arguments: " + arguments);
        }
        // Stdout is returned even when stderr had output; errors are only logged.
        string outstr = proc.StandardOutput.ReadToEnd();

        return outstr;
    }
}
