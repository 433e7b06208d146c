using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// What the tests of downloads, RPCs and the simulator link need from this machine: an HTTP server
/// on 127.0.0.1 that a test starts and stops, frames run while other threads work, a small PNG.
/// </summary>
public static class Loopback
{
	/// <summary>
	/// Runs frames, giving other threads time, until the condition holds; false if it didn't
	/// within about two seconds.
	/// </summary>
	public static bool Until(Func<bool> condition)
	{
		for (int i = 0; i < 200 && !condition(); i++)
		{
			Thread.Sleep(10);
			Core.Frames(1, 0.02f);
		}
		return condition();
	}

	/// <summary>
	/// The bytes of a w x h greyscale PNG.
	/// </summary>
	public static byte[] Png(int w, int h)
	{
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
		Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 0, 0, 0, 0 });
		MemoryStream pixels = new MemoryStream();
		using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
		{
			z.Write(new byte[(w + 1) * h], 0, (w + 1) * h);
		}
		Chunk(png, "IDAT", pixels.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	private static void Chunk(Stream png, string type, byte[] data)
	{
		byte[] body = new byte[4 + data.Length];
		Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
		data.CopyTo(body, 4);
		uint crc = 0xFFFFFFFF;
		foreach (byte b in body)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
			{
				crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
		}
		crc = ~crc;
		png.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length }, 0, 4);
		png.Write(body, 0, body.Length);
		png.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
	}
}

/// <summary>
/// An HTTP server on 127.0.0.1 and a free port: answers a path it holds with Status and its bytes,
/// any other with 404, and records each request as "METHOD /path?query body".
/// </summary>
public class LoopbackHttp : IDisposable
{
	public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
	public volatile int Status = 200;
	private readonly List<string> _requests = new List<string>();
	private readonly HttpListener _listener = new HttpListener();
	private readonly string _root;

	public LoopbackHttp()
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		_root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		_listener.Prefixes.Add(_root);
		_listener.Start();
		Thread serve = new Thread(Serve);
		serve.IsBackground = true;
		serve.Start();
	}

	public string Url(string path)
	{
		return _root + path;
	}

	public List<string> Requests
	{
		get { lock (_requests) return new List<string>(_requests); }
	}

	private void Serve()
	{
		try
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context = _listener.GetContext();
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				lock (_requests)
				{
					_requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + body);
				}
				byte[] file;
				lock (Files)
				{
					Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out file);
				}
				context.Response.StatusCode = file != null ? Status : 404;
				if (file != null)
				{
					context.Response.OutputStream.Write(file, 0, file.Length);
				}
				context.Response.Close();
			}
		}
		catch (HttpListenerException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	public void Dispose()
	{
		_listener.Close();
	}
}
