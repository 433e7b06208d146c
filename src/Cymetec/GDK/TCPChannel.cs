/*
 * Runs a localhost TCP bridge. A background thread accepts connections on the receive port and
 * reads newline-terminated messages into a locked queue, and Update on the main thread drains that
 * queue and raises OnMessageReceived. Each outgoing script string opens a fresh connection to the
 * send port. Connects, reads and writes set or clear Introspection.SimulatorConnected as they
 * succeed or fail. When a connected peer closes or sends an empty line, the thread tears
 * everything down and starts a new listener and thread.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using UnityEngine;

namespace  Cymetec.GDK
{
    public class TCPChannel : MonoBehaviour, IJSONChannel
    {   
        public const string LOCAL_IP      = "127.0.0.1";  
        public const int    RECEIVE_PORT  = 3000;
        public const int    SEND_PORT     = 3001;
        
        private TcpListener _listener;
        private Thread      _thread;
        private bool        _running;

        /// <summary>
        /// Written by the listener thread and read by Update on the main thread, both under its lock.
        /// </summary>
        private Queue<string> _cachedMessages = new Queue<string>();
        
        public event SimpleCallback OnUpdate;
        public event BoolCallback OnOnApplicationPause;
        public event CompleteMessageCallback OnMessageReceived;

        /// <summary>
        /// _running is set before the thread starts so its loop does not exit at once. If the port
        /// cannot be bound, SimulatorConnected is cleared and Stop resets the fields, leaving no
        /// listener running.
        /// </summary>
        private void Restart()
        {
            try {
                _running = true;
                _listener = new TcpListener(IPAddress.Parse(LOCAL_IP), RECEIVE_PORT);
                _thread = new Thread(ListenForClients);
                
                _listener.Start();
                _thread.Start();
            }
            catch(Exception e) {
                Introspection.SimulatorConnected = false;
                ChannelError(string.Format("TCPServer: Failed to start listener {0}",e.Message));
                Stop();
            }
        }
        
        private void ListenForClients()
        {
            ChannelLog("Server Started");

            TcpClient client = null;
            NetworkStream clientStream = null;
            StreamReader clientReader = null;
            bool restart = false;
            try
            {
                while(_running)
                {
                    // Pending is polled instead of calling the blocking AcceptTcpClient, so with
                    // no client the loop checks _running again about every 25 ms. Once a client
                    // exists, each pass blocks in ReceiveMessage.
                    if(_listener.Pending() || client != null)
                    {
                         if(_listener.Pending())
                        {
                            client = _listener.AcceptTcpClient();
                            clientStream = client.GetStream();
                            clientReader = new StreamReader(clientStream);
                        }

                        //for some reason with xcode+sim the update loop is never called and this only works as a blocking call
                        string message = ReceiveMessage(clientReader);
                        // The message is queued before the end check, so a null from a closed peer
                        // or an empty line is also handed to Update. A queued null looks like an
                        // empty queue to Update, while an empty string still reaches PassString.
                        lock (_cachedMessages) _cachedMessages.Enqueue(message);

                        if(message == null || message.Length == 0)
                        {
                            restart = true;
                            break;
                        }
                    }
                    else
                    {
                        Thread.Sleep(25);
                    }
                }
            }
            catch(ThreadAbortException) {
                ChannelError("ThreadAbortException");
            }
            finally {
                if(clientStream != null) clientStream.Close();
                if(client       != null) client.Close();
                Stop();
                // Restart runs here on the listener thread itself, creating a new listener and a
                // new thread to wait for the next connection. A ThreadAbortException or a loop
                // ended by Stop leaves restart false, so no new thread starts.
                if (restart)
                {
                    Restart();
                }
            }
        }
        
        private void StopListening()
        {
            try {
                _running = false;
                
                if(_listener != null) {
                    _listener.Stop();
                    _listener = null;
                }
                
                _thread = null;
            }
            catch(Exception e) {
                ChannelError(string.Format("Exception in StopInternal: {0}",e.Message));
            }
        }
        
        public string GetCachedMessage()
        {
            lock (_cachedMessages) {
                if (_cachedMessages.Count > 0) {
                    return _cachedMessages.Dequeue();
                }
            }
            
            return null;
        }
        
        public void Stop()
        {
            StopListening();
        }

        public void SendOutboundMessage(string message)
        {
            // Each outgoing message uses its own short-lived connection: connect, write, close. If
            // the connect fails, nothing is written and the message is dropped.
            TcpClient client = new TcpClient();
            IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Parse(LOCAL_IP), SEND_PORT);
            
            try {
                client.Connect(serverEndPoint);
                Introspection.SimulatorConnected = true;
            }
            catch(Exception e) {
                ChannelError(string.Format("Exception in SendOutboundMessage: {0}",e.Message));
                Introspection.SimulatorConnected = false;
                return;
            }
            
            SendMessage(client.GetStream(), message);

            try {
                client.Close();
            }
            catch(Exception e) {
                ChannelError(string.Format("Exception in SendOutboundMessage: {0}",e.Message));
            }
        }
        
        private void SendMessage(NetworkStream stream, string message)
        {
            try {
                // ASCIIEncoding turns each non-ASCII character into '?', so "é" arrives as a
                // single '?' byte. No newline or length prefix is added; the string goes out as
                // one unframed write.
                byte[] messageBytes = new ASCIIEncoding().GetBytes(message);
                
                stream.Write(messageBytes, 0, messageBytes.Length);
                Introspection.SimulatorConnected = true;
            }
            catch(Exception e){
                Introspection.SimulatorConnected = false;
                ChannelError(string.Format("Exception in SendMessage: {0}",e.Message));
                return;
            }

            ChannelLog("(SEND) "+message);
        }
        
        private string ReceiveMessage(StreamReader reader)
        {
            string messageReceived = null;

            try {
                // ReadLine blocks until a newline or end of stream; it returns null when the peer
                // closes. The reader lives as long as the connection, so lines it has buffered are
                // read on the next call.
                messageReceived = reader.ReadLine();

                ChannelLog("(RECEIVE) "+messageReceived);
                Introspection.SimulatorConnected = true;
            }
            catch(Exception e){
                Introspection.SimulatorConnected = false;
                ChannelError(string.Format("Exception in ReceiveMessage: {0}",e.Message));
            }

            return messageReceived;
        }

        public void Awake ()
        {
            ChannelLog("Awake");
            Restart();
            DontDestroyOnLoad (this);
        }

        public void OnDisable ()
        {
            Stop ();
        }

        void Update ()
        {
            // check for some messages
            string message = GetCachedMessage();
            // At most one queued message is passed on per frame, so three lines received during
            // one frame reach listeners over the next three frames.
            if(message != null) PassString (message);
            
            if (OnUpdate != null)
                OnUpdate ();
        }

        void OnApplicationPause (bool arg)
        {
            if (OnOnApplicationPause != null)
                OnOnApplicationPause (arg);
        }

        void ChannelError (string s)
        {
        }

        void ChannelLog (string s)
        {
            Debug.Log ("TCPChannel: "+s);
        }

        public void SendErrorString (string s)
        {
            // Error strings are only logged here; nothing is sent over TCP.
            ChannelLog ("sending error: " + s);
        }

        public void SendScriptString (string s)
        {
            ChannelLog ("sending: " + s);
            SendOutboundMessage(s);
        }
		
        public void PassString (string s)
        {
            ChannelLog ("receiving: " + s);
            // Strings contained in Channels.Ignore are dropped before reaching listeners.
            if (OnMessageReceived != null && !Channels.Ignore.Contains(s))
                OnMessageReceived (s);
        }
    }
}
