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
        // Reads both streams before waiting, so a process that fills a redirected pipe buffer
        // cannot block before it exits.
        var errTask = proc.StandardError.ReadToEndAsync();
        string outstr = proc.StandardOutput.ReadToEnd();
        proc.WaitForExit();
        string errstr = errTask.Result;
        if (errstr != null && errstr != string.Empty)
        {
            UnityEngine.Debug.Log("ShellCommand " + filename + " error: " + errstr);
            UnityEngine.Debug.Log("ShellCommand arguments: " + arguments);
        }
        // Stdout is returned even when stderr had output; errors are only logged.

        return outstr;
    }
}
