/*
 * Base form that, when given a handler, creates a Revit external event for it and registers itself
 * as the handler's dialog. MakeRequest stores a code, raises the event and disables the controls
 * until WakeUp is called. Without a handler the form acts as modal and never toggles its controls.
 */
using System.Windows.Forms;
using ExternalEvent = Autodesk.Revit.UI.ExternalEvent;

namespace CloudWorx.UIDialog;

public class ModelessForm : Form
{
    protected bool _Modal;
    protected IntRequestHandler m_Handler;
    protected ExternalEvent m_ExEvent;

    protected ModelessForm(IntRequestHandler handler)
    {
        if (null != handler)
        {
            _Modal = false;
            m_Handler = handler;
            m_ExEvent = ExternalEvent.Create(handler);
            m_Handler.Dialog = this;
        }
        else
        {
            _Modal = true;
            m_Handler = null;
            m_ExEvent = null;
        }
    }

    public void WakeUp()
    {
        EnableCommands(true);
    }

    public void DozeOff()
    {
        EnableCommands(false);
    }

    protected virtual void EnableCommands(bool status)
    {
        if (_Modal) return;
        // Covers only direct child controls; controls nested in containers follow their
        // container's Enabled state.
        foreach (Control button in Controls)
        {
            button.Enabled = status;
        }
    }

    protected void MakeRequest(int request)
    {
        // Requires a form built with a handler, since m_Handler and m_ExEvent are null otherwise.
        m_Handler.Request.Make(request);
        m_ExEvent.Raise();
        DozeOff();
    }
}
