/*
 * Routes runtime errors to a game controller. The constructor subscribes to the app domain's
 * unhandled-exception event and to Unity's log callback. Both handlers reduce what they receive to
 * an error text and a stack text, which ForwardError joins with a newline and passes to the
 * controller. ErrorContainer is a separate holder for such an error and stack pair.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Cymetec.GDK;

namespace Cymetec
{
    public class ErrorContainer
    {
        public string Stack;
        public string Error;

        /// <summary>
        /// The default instance holds empty strings rather than null in both fields.
        /// </summary>
        public ErrorContainer()
        {
            Stack = string.Empty;
            Error = string.Empty;
        }

        public ErrorContainer(string error, string stack)
        {
            Stack = stack;
            Error = error;
        }
    }


    public class ExceptionForwarding<ConfigType, StateType, ResultsType, PlayerType> 
    where ConfigType            : TurnConfig<PlayerType>, new()
    where StateType             : TurnState, new()
    where ResultsType           : TurnResults, new()
    where PlayerType            : Player, new()

    {
        private GameController<ConfigType, StateType, ResultsType, PlayerType> _gameController;

        /// <summary>
        /// Subscriptions are made on construction, so every instance created adds another pair of
        /// handlers that forward the same errors.
        /// </summary>
        public ExceptionForwarding(GameController<ConfigType, StateType, ResultsType, PlayerType> controller)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.UnhandledExceptionCallback);
            Application.RegisterLogCallback(new Application.LogCallback(this.LogCallback));
            _gameController = controller;
        }

        private void UnhandledExceptionCallback(object sender, UnhandledExceptionEventArgs args)
        {
            Debug.Log("ExceptionForwarding: UnhandledExceptionCallback: Exception Caught");

            try
            {
                // The cast throws if the thrown object is not an Exception; the catch below
                // absorbs that, so the handler itself does not throw.
                var e           = (Exception)args.ExceptionObject;
                var err         = e.ToString();
                var message     = e.Message;
                var stackTrace  = e.StackTrace;

                this.ForwardError(err + "\n" + message, stackTrace);
            }
            // dont let this function crash
            catch
            {
                Debug.Log("ExceptionForwarding: UnhandledExceptionCallback: Exception Inception");
            }
        }

        private void LogCallback(string name, string stack, LogType type)
        {
            // Only exception and assert entries are forwarded. The Debug.Log calls in this class
            // log as ordinary messages, so they do not loop back in here.
            if (type == LogType.Exception || type == LogType.Assert)
            {
                Debug.Log("ExceptionForwarding: LogCallback: Exception Caught");
                this.ForwardError(name, stack);
            }
        }

        private void ForwardError(string error, string stack)
        {
            Debug.Log("ExceptionForwarding: LogCallback: ForwardError: " + stack);

            _gameController.ForwardExceptionJSON(error + "\n" + stack);
        }
    }
}
