/*
 * Declares native entry points exported by the "jni" library, each bound by its EntryPoint name
 * and returning an int; the class holds no state or logic.
 */
using System.Runtime.InteropServices;

public class JavaVM
{
	[DllImport ("jni", EntryPoint="DestroyJavaVM")] public static extern int DestroyJavaVM();
	[DllImport ("jni", EntryPoint="AttachCurrentThread")] public static extern int AttachCurrentThread();
	[DllImport ("jni", EntryPoint="DetachCurrentThread")] public static extern int DetachCurrentThread();
	[DllImport ("jni", EntryPoint="GetEnv")] public static extern int GetEnv(int version);
	[DllImport ("jni", EntryPoint="AttachCurrentThreadAsDaemon")] public static extern int AttachCurrentThreadAsDaemon();
}
