/*
 * Passes an integer request code from a dialog to a Revit external event handler through an atomic
 * slot, where -1 means nothing is pending.
 */
using System;
using System.Threading;
using Autodesk.Revit.UI;

namespace CloudWorx.UIDialog;

/// <summary>
/// Thread safe request for external service.
/// </summary>
public class IntRequest
{
    private int m_request = -1;

    public int Take()
    {
        // Reads and clears in one step, so each request is taken at most once; returns -1 when
        // none is pending.
        return Interlocked.Exchange(ref m_request, -1);
    }

    public void Make(int request)
    {
        // Overwrites any request not yet taken.
        Interlocked.Exchange(ref m_request, request);
        return;
    }
}

public abstract class IntRequestHandler : IExternalEventHandler
{
    private readonly IntRequest m_request = new IntRequest();

    private ModelessForm m_form = null;

    public IntRequest Request { get { return m_request; } }

    public ModelessForm Dialog { get { return m_form; } set { m_form = value; } }

    public abstract String GetName();

    public abstract void Execute(UIApplication uiapp);
}
