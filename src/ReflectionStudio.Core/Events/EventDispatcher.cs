/*
 * Carries status messages from documents to listeners: a caller passes a message and a
 * StatusEventType to RaiseStatus on the shared Instance, and each OnStatusChange handler gets them
 * in StatusEventArgs.
 */
using System;

namespace ReflectionStudio.Core.Events
{
    public enum StatusEventType
    {
        StartLoading,
        LoadingCompleted
    }

    public class StatusEventArgs : EventArgs
    {
        public StatusEventArgs(string message, StatusEventType type)
        {
            Message = message;
            Type = type;
        }

        public string Message { get; private set; }
        public StatusEventType Type { get; private set; }
    }

    /// <summary>
    /// Hands the documents' status messages on to the host that shows them.
    /// </summary>
    public class EventDispatcher
    {
        public static readonly EventDispatcher Instance = new EventDispatcher();

        public event EventHandler<StatusEventArgs> OnStatusChange;

        public void RaiseStatus(string message, StatusEventType type)
        {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot make it fail; with no handlers nothing happens.
            EventHandler<StatusEventArgs> handler = OnStatusChange;
            if (handler != null)
            {
                handler(this, new StatusEventArgs(message, type));
            }
        }
    }
}
