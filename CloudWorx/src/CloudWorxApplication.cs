/*
 * Revit external application that, on startup, turns on licensing and creates a session. It then
 * initializes the factories and the core library, registers a point cloud engine under the name
 * "CloudWorx", builds the ribbon, and hooks document-created and document-opened events.
 * _initPercent records how far startup got, so the failure path and OnShutdown undo only the
 * stages that finished, in reverse order. The constructor looks for the help file and icon folder
 * first beside the assembly, then in its parent folder.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.PointClouds;
using Autodesk.Revit.UI;
using CloudWorx.RevitApplication;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using CloudWorx.UI;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using SelviZa.Licensing;

namespace CloudWorx;

/// <summary>
/// A class implementing the Revit IExternalApplication interface. This is to create a ribbon tab to house our buttons
/// </summary>
[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
[SuppressMessage("ReSharper", "UnusedMember.Global")]
[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
[Obfuscation(Exclude = true, ApplyToMembers = false)]
[Regeneration(RegenerationOption.Manual)]
public class CloudWorxApplication : IExternalApplication, IDisposable
{
    // Current CloudWorx for Revit plug-in version.
    public const double VERSION = 2.4;

    /// <summary>
    /// Full path of the executing assembly; the base for locating the help file and the icons.
    /// </summary>
    private readonly string _addInPath;
    /// <summary>
    /// Help file path, or an empty string when the file exists in neither searched location.
    /// </summary>
    private readonly string _helpPath;
    /// <summary>
    /// Folder expected to contain the icons16 subfolder used by the ribbon buttons.
    /// </summary>
    private readonly string _buttonIconsFolder;
    /// <summary>
    /// Startup progress marker: 0 nothing, 1 session created, 2 factories created, 3 library
    /// initialized, 4 engine registered, 100 ribbon built. The teardown tests &gt;0, &gt;1 and
    /// &gt;2 pick which stages to undo.
    /// </summary>
    private int _initPercent;
    /// <summary>
    /// Created in OnStartup, reused when already set, and disposed only through Dispose(true).
    /// </summary>
    private ICwSession _session;
    
    public CloudWorxApplication()
    {
        _addInPath = Assembly.GetExecutingAssembly().Location;

        _helpPath = Path.Combine(Path.GetDirectoryName(_addInPath), "CloudWorx.chm");
        // For example, with the assembly at X\bin\CloudWorx.dll, it tries X\bin\CloudWorx.chm
        // first, then X\bin\..\CloudWorx.chm.
        if (!File.Exists(_helpPath))
        {
            _helpPath = Path.Combine(Path.GetDirectoryName(_addInPath), @"..\CloudWorx.chm");
            if (!File.Exists(_helpPath))
            {
                _helpPath = "";
            }
        }

        _buttonIconsFolder = Path.GetDirectoryName(_addInPath);
        // AboutUs.png serves as a probe to tell whether this folder holds the icons.
        var testIconFolder = Path.Combine(_buttonIconsFolder, @"icons16\AboutUs.png");
        if (!File.Exists(testIconFolder))
        {
            _buttonIconsFolder = Path.Combine(_buttonIconsFolder, @"..\");
            testIconFolder = Path.Combine(_buttonIconsFolder, @"icons16\AboutUs.png");
        }

        // A missing icon folder only shows a dialog; construction continues with the last folder
        // tried.
        if (!File.Exists(testIconFolder))
        {
            TaskDialog.Show(ResManager.GetString(Properties.Resources.CloudWorxError), 
                ResManager.GetString(Properties.Resources.FailLocateIcons));
        }
    }

    /// <summary>
    /// License registration runs before anything else; each later stage sets msg first, so a
    /// failure reports the stage that was running.
    /// </summary>
    public Result OnStartup(UIControlledApplication application)
    {
        // Turn on our license check!!
        LicenseUtilities.RegisterAssembly(Assembly.GetExecutingAssembly(), CloudWorxUtils.GetLicenseeKey());
        var msg = "";
        try
        {
            // A second call after a successful start returns at once; after a failure _initPercent
            // is back to 0, so startup can be retried.
            if (_initPercent > 0)
            {
                return Result.Succeeded;
            }
            msg = CwUtil.RscGetString(IDS.FailConnectServer);
            
            // Keeps an existing session instead of creating a new one.
            _session ??= CwUtils.CreateSession();

            msg = "Failed to create CwSession.";
            if (_session == null)
                throw new Exception(msg);

            _initPercent = 1; // factories are going to created.

            msg = "One or more factories are not licensed.";
            FactoryCreator.InitializeFactories(_session);

            _initPercent = 2; // factories are created successfully.

            msg = "Exception in CwApi_Initialize.";
            CloudWorxUtils.Init();

            _initPercent = 3; // basic library is ready.

            msg = "Failed to register BasicPointCloudEngine.";
            IPointCloudEngine engine = new BasicPointCloudEngine(PointCloudEngineType.CloudWorx);
            // Registered under "CloudWorx"; OnShutdown unregisters the same name.
            PointCloudEngineRegistry.RegisterPointCloudEngine("CloudWorx", engine, false);

            _initPercent = 4; // point cloud engine is registered.

            msg = "Failed to create ribbon panel.";

            CreateRibbonPanel(application);

            _initPercent = 100; // a enough done to create UI at least.

            // Logs the command line and a few linear algebra values, which confirms that the
            // library loads and can be used.
            foreach (var arg in System.Environment.GetCommandLineArgs())
            {
                CrLog.WriteLine("Command line args>{0}", arg);
            }

            CrLog.WriteLine("loaded - SelviZa.LinearAlgebra.Point3D: {0}", new SelviZa.LinearAlgebra.Point3D(1, 2, 3));
            CrLog.WriteLine("loaded - SelviZa.LinearAlgebra.Vector3D: {0}", SelviZa.LinearAlgebra.Vector3D.XAxis);
            
            // Event handlers are attached only after every other stage succeeded, so a failed
            // start leaves none attached.
            AttachAplicationEvents(application);
            
            return Result.Succeeded;
        }
        catch (Exception ex)
        {
            // Undoes completed stages in reverse order. For example, if InitializeFactories throws
            // while _initPercent is 1, only Dispose runs; if the ribbon fails at 4, Done, Reset
            // and Dispose all run.
            if (_initPercent > 2)
            {
                CloudWorxUtils.Done();
            }

            if (_initPercent > 1)
            {
                FactoryCreator.Reset();
            }
            
            if (_initPercent > 0)
            {
                Dispose();
            }

            // Reset so a later OnStartup starts from the beginning; msg falls back to the
            // exception text only when it is empty.
            _initPercent = 0;
            if (msg.Length == 0)
            {
                msg = ex.Message;
            }
            CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Error), msg, ex.ToString());
            return Result.Failed;
        }
    }

    /// <summary>
    /// Mirrors the startup failure path, adds unregistering the engine and removes the document
    /// event handlers.
    /// </summary>
    public Result OnShutdown(UIControlledApplication application)
    {
        DetachApplicationEvents(application);
        if (_initPercent > 2)
        {
            CloudWorxUtils.Done();
        }

        if (_initPercent > 1)
        {
            FactoryCreator.Reset();
        }
        PointCloudEngineRegistry.UnregisterPointCloudEngine("CloudWorx");
        
        if (_initPercent > 0)
        {
            Dispose();
        }

        _initPercent = 0;
        DeattachAplicationEvents(application);
        return Result.Succeeded;
    }

    private void CreateRibbonPanel(UIControlledApplication application)
    {
        var ribbonPanelsCreator = new RibbonPanelsCreator(application, _addInPath, _helpPath, _buttonIconsFolder);
        ribbonPanelsCreator.CreateRibbonPanels();
    }

    private void AttachAplicationEvents(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreated;
        application.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
    }

    private void DeattachAplicationEvents(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentCreated -= ControlledApplication_DocumentCreated;
        application.ControlledApplication.DocumentOpened -= ControlledApplication_DocumentOpened;
    }

    /// <summary>
    /// Newly created documents get CloudWorx storage.
    /// </summary>
    private void ControlledApplication_DocumentCreated(object sender, DocumentCreatedEventArgs e)
    {
        CloudWorxProj.CreateCloudWorxStorage(e.Document);
    }

    private void DetachApplicationEvents(UIControlledApplication application)
    {
        application.ControlledApplication.DocumentOpened -= ControlledApplication_DocumentOpened;
    }

    /// <summary>
    /// Opened documents load their CloudWorx project from the stored reference.
    /// </summary>
    private void ControlledApplication_DocumentOpened(object sender, DocumentOpenedEventArgs e)
    {
        CloudWorxProj.LoadCloudWorxProjectFromReference(e.Document);
    }

    /// <summary>
    /// Implement destructor that calls Dispose(false).  This is to avoid
    /// a FxCop warning/violation.
    /// </summary>
    ~CloudWorxApplication()
    {
        // The finalizer passes false, so the managed session is not touched from the finalizer
        // thread.
        Dispose(false);
    }

    /// <summary>
    /// Implementation of IDisposable.
    /// </summary>
    public void Dispose()
    {
        // Cleanup has already run, so finalization is suppressed.
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Guard that makes repeated Dispose calls do nothing after the first.
    /// </summary>
    private bool _Disposed;

    /// <summary>
    /// The virtual dispose method that allows 
    /// classes inherited from this one to dispose their resources.
    /// </summary>
    /// <param name="isDisposing"></param>
    protected virtual void Dispose(bool isDisposing)
    {
        if (_Disposed) return;
        _Disposed = true;
        // The session is released only on the explicit Dispose path and cleared, so it is never
        // disposed twice.
        if (isDisposing)
        {
            if ( _session != null)
            {
                // Call Dispose on your shared object.
                _session.Dispose();
                _session = null;
            }
        }
    }
}
