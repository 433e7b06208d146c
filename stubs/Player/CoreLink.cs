// Stand-in for the core app's end of the JNI link: stubs/jni prints each string the game sends on
// fd 1, which points at a file while the link is open, so the core can read back what the game sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Newtonsoft.Json.Linq;

public static class CoreLink
{
	private const string SentPrefix = "sendScriptString: ";

	[DllImport("libc")] private static extern int dup(int fd);
	[DllImport("libc")] private static extern int dup2(int oldFd, int newFd);

	private static string _path;
	private static long _read;
	private static int _stdout = -1;

	/// <summary>
	/// The process's own stdout, which fd 1 no longer reaches while the link is open.
	/// </summary>
	public static TextWriter Stdout;

	public static void Open()
	{
		_path = Path.GetTempFileName();
		_stdout = dup(1);
		Stdout = new StreamWriter(new FileStream(new SafeFileHandle((IntPtr)_stdout, false), FileAccess.Write)) { AutoFlush = true };
		using (FileStream file = File.OpenWrite(_path))
		{
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 1);
		}
	}

	public static void Close()
	{
		Console.Out.Flush();
		dup2(_stdout, 1);
		File.Delete(_path);
	}

	/// <summary>
	/// The complete lines printed on fd 1 since the last call.
	/// </summary>
	public static List<string> ReadLines()
	{
		Console.Out.Flush();
		List<string> lines = new List<string>();
		using (FileStream file = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			file.Position = _read;
			byte[] bytes = new byte[file.Length - _read];
			int count = file.Read(bytes, 0, bytes.Length);
			int end = count > 0 ? Array.LastIndexOf(bytes, (byte)'\n', count - 1) + 1 : 0;
			_read += end;
			lines.AddRange(System.Text.Encoding.UTF8.GetString(bytes, 0, end).Split('\n', StringSplitOptions.RemoveEmptyEntries));
		}
		return lines;
	}

	/// <summary>
	/// The message a line carries if it is one the game sent to the core, else null.
	/// </summary>
	public static JObject SentMessage(string line)
	{
		return line.StartsWith(SentPrefix) ? JObject.Parse(line.Substring(SentPrefix.Length)) : null;
	}
}
