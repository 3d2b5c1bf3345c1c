namespace CloudWorx
{
    using System;
    using System.Collections.Generic;

    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Events;

    using CloudWorx.Log;
    using CloudWorx.Properties;
    using CloudWorx.UI;

    using SelviZa.CloudWorx;

    /// <summary>
    /// Queues scan-engine document callbacks and plain actions from any thread and runs them later
    /// on the Revit main thread through an ExternalEvent.
    /// </summary>
    public class ExternalRequestHandler : IExternalEventHandler
    {
        public class DocumentCallbackEvent
        {
            public int _cbType;
            public DCB_Data _cbData;

            public DocumentCallbackEvent(int cbType, ref DCB_Data cbData)
            {
                this._cbType = cbType;
                // DCB_Data is copied in here, so later changes to the caller's value do not reach
                // the queued event.
                this._cbData = cbData;
            }
        }

        private readonly ExternalEvent _ExtEvent;
        private readonly Queue<DocumentCallbackEvent> _events = new Queue<DocumentCallbackEvent>(16);
        private readonly Queue<Action> _callbacks = new Queue<Action>(4);

        /// <summary>
        /// Create an external events handler for processing requests.
        /// </summary>
        public ExternalRequestHandler()
        {
            this._ExtEvent = ExternalEvent.Create(this);
        }

        /// <summary>
        /// Add a callback which should be invoked at the next idle event.
        /// </summary>
        /// <param name="callback">Callback to invoke at next idle event.</param>
        public void AddCallback(Action callback)
        {
            lock (this._callbacks)
            {
                this._callbacks.Enqueue(callback);
            }
            this.DoEvent();
        }

        public void MakeEvent(int cbType, ref DCB_Data cbData)
        {
            lock (this._events)
            {
                this._events.Enqueue(new DocumentCallbackEvent(cbType, ref cbData));
            }
            this.DoEvent();
        }

        /// <summary>
        /// Signal that a handled should be executed. Call this
        /// to ask Revit to raise IdlingEvent.
        /// </summary>
        private void DoEvent()
        {
            // When no external event exists, the queues are drained at once on the calling thread.
            if (_ExtEvent != null)
                _ExtEvent.Raise();
            else
                CallEvent();
        }

        /// <summary>
        /// Process the queued document events and callbacks.
        /// </summary>
        /// <remarks>
        /// This method is called from Revit main thread. 
        /// All Revit API calls must be called under this context.
        /// </remarks>
        public void CallEvent()
        {
            // Document events are always drained before plain callbacks. Each queue stays locked
            // while its entries run, so threads enqueueing at that time wait until the drain
            // finishes.
            lock (this._events)
            {
                while (this._events.Count > 0)
                {
                    DocumentCallbackEvent docEvent = this._events.Dequeue();
                    if (docEvent != null)
                    {
                        try
                        {
                            CloudWorxProj.ExecuteCloudWorxCallback(docEvent._cbType, ref docEvent._cbData);
                        }
                        catch (Exception ex)
                        {
                            CrLog.MessageBox(ResManager.GetString(Resources.Exception),
                              "Exception in ExecuteCloudWorxCallback cbType=" + docEvent._cbType.ToString() + "\n\n" + ex);
                        }
                    }
                }
            }
            lock (this._callbacks)
            {
                while (this._callbacks.Count > 0)
                {
                    var proc = this._callbacks.Dequeue();
                    try
                    {
                        proc();
                    }
                    catch (Exception ex)
                    {
                        CrLog.MessageBox(ResManager.GetString(Resources.Exception), 
                            $"Exception in callback in ExecuteCloudWorxCallback: {ex}");
                    }
                }
            }
        }

        /// <summary>
        /// Get the name of this external event handler.
        /// </summary>
        public string GetName()
        {
            return "CwDocumentCallbackHandler";
        }

        public void Execute(UIApplication app)
        {
            CallEvent();
        }

        public void ClearEvents()
        {
            // This clears both queues without taking their locks.
            this._events.Clear();
            this._callbacks.Clear();
        }
    }
} // namespace CloudWorx
