using System;
using UnityEngine;

namespace Cymetec.GDK
{
    public class AndroidChannel : MonoBehaviour, IJSONChannel
    {
        #region Settings

        private const string COMPLETION_TOKEN = "DONE";

        private const string BRIDGE_CLASS_NAME = "com/tornevik/bridge/JavaBridge";

        private int _sendScriptStringMethodId;
        private int _sendErrorStringMethodId;
        private int _provokeCallFromJavaMethodId;
        private IntPtr _sharedBridgeInstanceId;
        private bool _initialized;
        private string _message;

        #endregion

        #region CoreChannel interface members

        /// <summary>
        /// Setup only runs on Android; elsewhere the channel has no method ids and sending is not
        /// valid.
        /// </summary>
        public AndroidChannel()
        {
            if (Introspection.Android)
            {
                // A new instance always starts with _initialized false, so this return never fires
                // within the constructor.
                if (_initialized)
                {
                    return;
                }

                _message = string.Empty;

                JavaVM.AttachCurrentThread();
                // Find the com/tornevik/bridge/JavaBridge class
                IntPtr classId = JNI.FindClass(BRIDGE_CLASS_NAME);
                JNILog("classId = " + classId);
                // Get the getSharedBridge static method id from the com/tornevik/bridge/JavaBridge class
                int sharedInstanceMethodId = JNI.GetStaticMethodID(classId, "getSharedBridge", "()Lcom/tornevik/bridge/JavaBridge;");
                JNILog("sharedInstanceMethodId = " + sharedInstanceMethodId);

                // Get the shared bridge instance from the com/tornevik/bridge/JavaBridge class
                IntPtr sharedInstance = JNI.CallStaticObjectMethod(classId, sharedInstanceMethodId); 
                JNILog("sharedInstanceId = " + sharedInstance);

                // Create a global ref to the bridge instance to avoid scenarios where 
                // you get an error finding bridge instance in c# code
                _sharedBridgeInstanceId = JNI.NewGlobalRef(sharedInstance);
                JNILog("bridgeInstanceId = " + _sharedBridgeInstanceId);

               
                // Get the method ids from the com/tornevik/bridge/JavaBridge class
                _sendScriptStringMethodId = JNI.GetMethodID(classId, "sendScriptString", "(Ljava/lang/String;)V");
                JNILog("sendScriptStringMethodId = " + _sendScriptStringMethodId);

                _sendErrorStringMethodId= JNI.GetMethodID(classId, "sendErrorString", "(Ljava/lang/String;)V");
                JNILog("sendErrorStringMethodId = " + _sendErrorStringMethodId);

                _initialized = true;
            }
        }

        public event SimpleCallback OnUpdate;
        public event BoolCallback OnOnApplicationPause;
        public event CompleteMessageCallback OnMessageReceived;
        
        #endregion

        

        #region MonoDevelop events

        public void Awake()
        {
            // Kept across scene loads so the Java side can keep delivering to the same object.
            DontDestroyOnLoad(this);
            ChannelLog("Awake");
        }

        private void Update()
        {
            if (OnUpdate != null)
            {
                OnUpdate();
            }
        }

        private void OnApplicationPause(bool arg)
        {
            if (OnOnApplicationPause != null)
            {
                OnOnApplicationPause(arg);
            }
        }

        #endregion

        #region Private Methods

        private void JNILog(string s)
        {

            if (Configuration.DebugJNI)
            {
                Logger.Log("AndroidChannel.JNI: " + s, Logger.Channel.MESSAGING);
            }
        }

        private void ChannelLog(string s)
        {
            Logger.Log("AndroidChannel: " + s, Logger.Channel.MESSAGING);
        }

        #endregion

        #region IJSONChannel implementation

        public void SendErrorString(string s)
        {
            ChannelLog("sending: " + s);
            // Attach the current thread to the Java VM
            JavaVM.AttachCurrentThread();
            
            //instantiate the params to sendMessageToJavaMethod
            IntPtr param0 = JNI.NewStringUTF(s);

            // Call method from com/tornevik/bridge/JavaBridge class
            JNI.CallVoidMethod(_sharedBridgeInstanceId, _sendErrorStringMethodId,  param0);
            JNI.DeleteLocalRef(param0);
        }

        public void SendScriptString(string s)
        {
            ChannelLog("sending: " + s);
            // Attach the current thread to the Java VM
            JavaVM.AttachCurrentThread();

            //instantiate the params to sendMessageToJavaMethod
            IntPtr param0 = JNI.NewStringUTF(s);

            // Call method from com/tornevik/bridge/JavaBridge class
            JNI.CallVoidMethod(_sharedBridgeInstanceId, _sendScriptStringMethodId, param0);
            JNI.DeleteLocalRef(param0);
        }

        #endregion

        /// <summary>
        /// The host delivers a message in pieces; pieces are appended until a piece equal to
        /// COMPLETION_TOKEN arrives, which resets the buffer and fires the full message.
        /// </summary>
        public void PassString(string s)
        {
            // A payload piece exactly equal to the token would be taken as the end of a message.
            if (s == COMPLETION_TOKEN)
            {
                ChannelLog("receiving: " + s);
                string message = _message;
                _message = string.Empty;
                if (OnMessageReceived != null)
                {
                    OnMessageReceived(message);    
                }
            }
            else
            {
                _message += s;
            }
        }   
    }
}
