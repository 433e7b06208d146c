using System;
using System.Runtime.InteropServices;

/// <summary>
/// P/Invoke bindings into the native "jni" library for the JNI calls the Android channel makes;
/// like JavaVM, each call returns the native result unchanged.
/// </summary>
public class JNI
{
	[DllImport ("jni", EntryPoint="FindClass")] public static extern IntPtr FindClass(string name);
	[DllImport ("jni", EntryPoint="GetStaticMethodID")] public static extern int GetStaticMethodID(IntPtr clazz, string name, string signature);
	[DllImport ("jni", EntryPoint="CallStaticObjectMethod")] public static extern IntPtr CallStaticObjectMethod(IntPtr clazz, int methodID);
	[DllImport ("jni", EntryPoint="NewGlobalRef")] public static extern IntPtr NewGlobalRef(IntPtr obj);
	[DllImport ("jni", EntryPoint="GetMethodID")] public static extern int GetMethodID(IntPtr clazz, string name, string signature);
	[DllImport ("jni", EntryPoint="NewStringUTF")] public static extern IntPtr NewStringUTF(string bytes);
	[DllImport ("jni", EntryPoint="CallVoidMethod")] public static extern void CallVoidMethod(IntPtr obj, int methodID, IntPtr arg);
	[DllImport ("jni", EntryPoint="DeleteLocalRef")] public static extern void DeleteLocalRef(IntPtr obj);
}
