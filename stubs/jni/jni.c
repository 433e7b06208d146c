/* Stand-in for the Android host app's side of JNI (libjni.so): answers the entry points that
 * JavaVM.cs and JNI.cs call. The one Java class, com/tornevik/bridge/JavaBridge, has a shared
 * instance and the methods sendScriptString and sendErrorString; each string the game sends
 * through them is printed as one line on stdout, so what the game sends to the core can be read. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

#define BRIDGE_CLASS ((intptr_t)1)
#define BRIDGE_INSTANCE ((intptr_t)2)
enum { NO_METHOD = 0, GET_SHARED_BRIDGE = 1, SEND_SCRIPT_STRING = 2, SEND_ERROR_STRING = 3 };

int DestroyJavaVM(void) { return 0; }
int AttachCurrentThread(void) { return 0; }
int DetachCurrentThread(void) { return 0; }
int GetEnv(int version) { (void)version; return 0; }
int AttachCurrentThreadAsDaemon(void) { return 0; }

intptr_t FindClass(const char *name)
{
	return strcmp(name, "com/tornevik/bridge/JavaBridge") == 0 ? BRIDGE_CLASS : 0;
}

static int method_id(intptr_t clazz, const char *name)
{
	if (clazz != BRIDGE_CLASS) return NO_METHOD;
	if (strcmp(name, "getSharedBridge") == 0) return GET_SHARED_BRIDGE;
	if (strcmp(name, "sendScriptString") == 0) return SEND_SCRIPT_STRING;
	if (strcmp(name, "sendErrorString") == 0) return SEND_ERROR_STRING;
	return NO_METHOD;
}

int GetStaticMethodID(intptr_t clazz, const char *name, const char *signature)
{
	(void)signature;
	return method_id(clazz, name) == GET_SHARED_BRIDGE ? GET_SHARED_BRIDGE : NO_METHOD;
}

int GetMethodID(intptr_t clazz, const char *name, const char *signature)
{
	int id = method_id(clazz, name);
	(void)signature;
	return id == GET_SHARED_BRIDGE ? NO_METHOD : id;
}

intptr_t CallStaticObjectMethod(intptr_t clazz, int methodID)
{
	return (clazz == BRIDGE_CLASS && methodID == GET_SHARED_BRIDGE) ? BRIDGE_INSTANCE : 0;
}

intptr_t NewGlobalRef(intptr_t obj) { return obj; }

/* A Java string is kept as a C string until its local reference is deleted. */
intptr_t NewStringUTF(const char *bytes)
{
	return (intptr_t)strdup(bytes ? bytes : "");
}

void CallVoidMethod(intptr_t obj, int methodID, intptr_t arg)
{
	const char *text = (const char *)arg;
	if (obj != BRIDGE_INSTANCE || text == NULL) return;
	if (methodID == SEND_SCRIPT_STRING) printf("sendScriptString: %s\n", text);
	else if (methodID == SEND_ERROR_STRING) printf("sendErrorString: %s\n", text);
	fflush(stdout);
}

void DeleteLocalRef(intptr_t obj)
{
	free((void *)obj);
}
