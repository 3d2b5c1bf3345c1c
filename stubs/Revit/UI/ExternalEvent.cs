// Stand-in of the host's API (Autodesk.Revit.UI): external events. Raise only marks the event; its
// handler runs when the host is next idle (UIApplication.Idle), on the host's thread, with the
// host's UIApplication, as in the host.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted = 0,
        Pending = 1,
        Denied = 2
    }

    public class ExternalEvent : IDisposable
    {
        private static readonly List<ExternalEvent> s_raised = new List<ExternalEvent>();

        private readonly IExternalEventHandler m_handler;
        private bool m_disposed;

        private ExternalEvent(IExternalEventHandler handler)
        {
            m_handler = handler;
        }

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            return new ExternalEvent(handler);
        }

        /// <summary>Asks the host to run the handler at its next idle time.</summary>
        public ExternalEventRequest Raise()
        {
            lock (s_raised)
            {
                if (m_disposed)
                    return ExternalEventRequest.Denied;
                if (s_raised.Contains(this))
                    return ExternalEventRequest.Pending;
                s_raised.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        public void Dispose()
        {
            lock (s_raised)
            {
                m_disposed = true;
                s_raised.Remove(this);
            }
        }

        // Runs the handlers raised so far, each once; a handler that raises again runs next time.
        // As in the host, a handler's exception is reported and does not stop the others.
        internal static int RunRaised(UIApplication app)
        {
            ExternalEvent[] raised;
            lock (s_raised)
            {
                raised = s_raised.ToArray();
                s_raised.Clear();
            }
            foreach (ExternalEvent e in raised)
            {
                try
                {
                    e.m_handler.Execute(app);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[ExternalEvent] " + e.m_handler.GetName() + " failed: " + ex);
                }
            }
            return raised.Length;
        }
    }
}
