/*
 * Wraps each Revit external command in a shared flow. Revit calls the three-argument Execute,
 * which records the UI document and thread, checks the document type and runs the PreExecute
 * checks. It then runs the subclass's Execute inside a TransactionGroup, which is assimilated, or
 * rolled back on failure, cancellation or a FailTransaction call, and finally calls PostExecute.
 * Subclasses adjust this flow only through SupportDocumentType, DisableInaccurateLineWarning and
 * overrides of PreExecute and PostExecute. SafeTransaction counts nested transactions in static
 * state and attaches ShareViolationSwallower, which deletes warnings and rolls back a set of
 * editing errors, marking the document after more than five retries. NoTransaction and
 * NoTransactionGroup offer the same calls but do no work, and AutoResetInaccurateLineWarning keeps
 * a global flag set while it lives.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using CloudWorx.UIDialog.Colors;
using CloudWorx.UI;

namespace CloudWorx
{
    /// <summary>
    /// Subclasses implement Execute(ExternalCommandData); this class supplies the IExternalCommand
    /// entry point that Revit calls.
    /// </summary>
    public abstract class CwExternalCommand : IExternalCommand
    {
        #region Members
        /// <summary>
        /// All skips the check in VerifyProjectOrFamily; Project and Family reject the other kind
        /// of document.
        /// </summary>
        protected enum DocumentType { All = 0, Project = 1, Family = 2 };
        protected DocumentType SupportDocumentType = DocumentType.Project;
        /// <summary>
        /// Passed to AutoResetInaccurateLineWarning, which sets
        /// CloudWorxProj.DisableInaccurateFailureWarning for the whole command.
        /// </summary>
        protected bool DisableInaccurateLineWarning = false;
        /// <summary>
        /// Starts as true and is set to false only by FailTransaction; after a normal return it
        /// decides between Assimilate and RollBack.
        /// </summary>
        private bool _CanAssimilate = true;
        #endregion

        #region IExternalCommand Members
        /// <summary>
        /// Holds the group that Execute creates in its using block.
        /// </summary>
        private TransactionGroup _TrGroup = null;
        /// <summary>
        /// Set at the start of Execute; PointCloudVisible, VerifyProjectOrFamily and the view
        /// checks dereference it, so they must run after that point.
        /// </summary>
        private ExternalCommandData _CommandData = null;
        /// <summary>
        /// Called inside the transaction group. Any exception it throws rolls the group back and
        /// turns the result into Cancelled.
        /// </summary>
        public abstract Result Execute(ExternalCommandData commandData);
        /// <summary>
        /// Used in the transaction group name ("_cw" + name) and in the log line written on entry.
        /// </summary>
        public virtual string CommandName()
        {
            return this.GetType().Name;
        }
        /// <summary>
        /// Fails when the document has no current point cloud instance or when that instance is
        /// hidden in the active view; the error box appears only when verbose is true.
        /// </summary>
        protected bool PointCloudVisible(bool verbose = false)
        {
            var uidoc = this._CommandData.Application.ActiveUIDocument;
            var rscInstance = CloudWorx.PointCloudInstanceMaintain.GetCurrentPointCloudInstance(uidoc.Document);
            if (rscInstance == null || rscInstance.IsHidden(uidoc.ActiveView))
            {
                if (verbose)
                {
                    CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error), ResManager.GetString(Properties.Resources.PointVisibilityOff));
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Treats a positive value from CloudWorxProj.ViewIsActive() as a loaded project.
        /// </summary>
        protected bool ProjectLoaded(bool verbose)
        {
            if (CloudWorxProj.ViewIsActive() > 0)
            {
                return true;
            }

            if (verbose)
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error), ResManager.GetString(Properties.Resources.OpenOrCreateProjectFirst));
            }
            return false;
        }

        /// <summary>
        /// Closes the CloudWorx project when a view is active but the document no longer has a
        /// point cloud instance, and only then checks that a project is loaded and its point cloud
        /// is visible. Both checks show their own error.
        /// </summary>
        public virtual bool PreExecute()
        {
            if (CloudWorxProj.ViewIsActive() > 0 &&
                PointCloudInstanceMaintain.GetCurrentPointCloudInstance(CommandData.Application.ActiveUIDocument.Document) == null)
            {
                CloudWorxProj.CloseProject(false);
            }

            if (!this.ProjectLoaded(true))
            {
                return false;
            }
            if (!this.PointCloudVisible(true))
            {
                return false;
            }
            return true;
        }

        public virtual void PostExecute()
        {
        }

        /// <summary>
        /// A null ActiveProjectLocation is taken to mean a family document; a DocumentType of All
        /// passes both tests.
        /// </summary>
        private bool VerifyProjectOrFamily()
        {
            if (SupportDocumentType == DocumentType.Family && 
              CommandData.Application.ActiveUIDocument.Document.ActiveProjectLocation != null)
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Operation), 
                  ResManager.GetString(Properties.Resources.NotFamilyDocument));
                return false;
            }
            if (SupportDocumentType == DocumentType.Project && 
              CommandData.Application.ActiveUIDocument.Document.ActiveProjectLocation == null)
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Operation), 
                  ResManager.GetString(Properties.Resources.NotRevitProject));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Throws System.OperationCanceledException, which the Revit-specific catch in Execute does
        /// not match. The general handler therefore rolls the group back and also shows an error
        /// box.
        /// </summary>
        public void GuaranteeView3DWithExceptionThrown()
        {
            if (!(this._CommandData.Application.ActiveUIDocument.Document.ActiveView is View3D))
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Operation), ResManager.GetString(Properties.Resources.RunsOn3DViewOnly));
                // When exception is thrown transaction group will be RolledBack
                throw new System.OperationCanceledException(ResManager.GetString(Properties.Resources.RunsOn3DViewOnly));
            }
        }

        /// <summary>
        /// Shows the same message but returns false, leaving it to the caller to stop.
        /// </summary>
        public bool GuaranteeView3DNoException()
        {
            if (!(this._CommandData.Application.ActiveUIDocument.Document.ActiveView is View3D))
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Operation), ResManager.GetString(Properties.Resources.RunsOn3DViewOnly));
                return false;
            }
            return true;
        }
        public bool CanAssimilate
        {
            get
            {
                return _CanAssimilate;
            }
        }
        /// <summary>
        /// Returns the same object as CommandData.
        /// </summary>
        protected ExternalCommandData CommonData
        {
            get
            {
                return _CommandData;
            }
        }
        /// <summary>
        /// Makes Execute roll the group back instead of assimilating it, but leaves the command's
        /// returned Result unchanged.
        /// </summary>
        public void FailTransaction()
        {
            _CanAssimilate = false;
        }

        public ExternalCommandData CommandData
        {
            get
            {
                return _CommandData;
            }
        }

        #endregion

        #region Execute with error coding

        #region Execute override
        /// <summary>
        /// Revit's entry point. It sets up global state, runs the checks, runs the subclass body
        /// inside a transaction group while tracking added elements, and then cleans up. The early
        /// returns happen before the DocumentChanged subscription and also skip PostExecute.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            // previously this was done in the execute where the document was not active
            // it probably doesn't matter, nothing happens before PreExecute which is the only thing that relies on the document
            // but on the off chance something did we could have an issue, it's a little bit hard to stumble upon
            CloudWorxProj.InitUIDocument(commandData.Application.ActiveUIDocument);

            // store thread id so we know we're on the correct thread in CwDb. This is done
            // in each revit command since that's where the thread is taken from the host
            CloudWorxProj._CurrentTid = Thread.CurrentThread.ManagedThreadId;
            // Must be set before VerifyProjectOrFamily, which reads CommandData.
            _CommandData = commandData;

            // either we're running a project or a family
            if (!this.VerifyProjectOrFamily())
            {
                return Result.Cancelled;
            }

            // do project specific checks
            if (!this.PreExecute())
            {
                return Result.Cancelled;
            }

            UIDocument uid = commandData.Application.ActiveUIDocument;
            // Set only after the checks pass; the parameterless CwCurrentUnit constructor reads
            // this field.
            CloudWorxProj._uidoc = uid;
            // Prepared before the DocumentChanged subscription, whose handler appends to
            // TemporaryHideModelTool.ElementsToShow.
            CloudWorx.Utils.PickTools.TemporaryHideModelTool.Init();

            uid.Document.Application.DocumentChanged += DocumentChangedCallback;
            Result returnResult = Result.Succeeded;
            // The warning flag stays set while the transaction group is open and is also kept
            // through the group's disposal.
            using (new AutoResetInaccurateLineWarning(DisableInaccurateLineWarning))
            {
                using (this._TrGroup = new TransactionGroup(uid.Document, "_cw" + CommandName()))
                {
                    CrLog.WriteLine("command entry: " + CommandName());
                    _TrGroup.Start();

                    try
                    {
                        // run command
                        ColorsManager.SetCloudWorxWindowsColorTheme();
                        returnResult = this.Execute(commandData);

                        // A group that is already rolled back is not finished a second time.
                        if (_TrGroup.GetStatus() != TransactionStatus.RolledBack)
                        {
                            if (_CanAssimilate)
                            {
                                // Assimilate merges the transactions inside the group into one
                                // undo entry.
                                _TrGroup.Assimilate();
                            }
                            else
                            {
                                _TrGroup.RollBack();
                            }
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        if (_TrGroup.GetStatus() != TransactionStatus.RolledBack)
                        {
                            _TrGroup.RollBack();
                        }
                        returnResult = Result.Cancelled;
                    }
                    catch (System.Exception ex)
                    {
                        if (_TrGroup.GetStatus() != TransactionStatus.RolledBack)
                        {
                            _TrGroup.RollBack();
                        }
                        // Other exceptions roll back, show the message and stack trace, and give
                        // Cancelled.
                        CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Exception), ex.Message, ex.StackTrace);
                        returnResult = Result.Cancelled;
                    }
                }
            }

            // Removed after the group is disposed; the handler is detached on every path that
            // reached the subscription, because all exceptions from the body are caught.
            uid.Document.Application.DocumentChanged -= DocumentChangedCallback;
            // Runs after the group has closed, whatever the result.
            PostExecute();
            return returnResult;
        }
        #endregion

        /// <summary>
        /// Records the id of each element added while the command runs; changes that only modify or
        /// delete elements add nothing.
        /// </summary>
        private void DocumentChangedCallback(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs args)
        {
            if (args != null)
            {
                CloudWorx.Utils.PickTools.TemporaryHideModelTool.ElementsToShow.AddRange(args.GetAddedElementIds());
            }
        }

        /// <summary>
        /// Verify command supported by RECAP file
        /// </summary>
        public bool VerifyRecap()
        {
            // Returns true after showing an error when CloudWorxProj.IsRecap() reports true, so a
            // caller should stop when the result is true.
            if (CloudWorxProj.IsRecap())
            {
                CrLog.ErrorBox(null, SelviZa.CloudWorx.CwUtil.RscGetString(SelviZa.CloudWorx.IDS.RecapNotSupport), null);
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// SetFailurePreprocessor creates a new instance on each Start, so _CommitRetry counts failure
    /// passes for one transaction start only.
    /// </summary>
    public class ShareViolationSwallower : IFailuresPreprocessor
    {
        int _CommitRetry;
        public ShareViolationSwallower()
        {
            _CommitRetry = 0;
        }

        /// <summary>
        /// Does nothing unless resolution is permitted. Warnings are deleted, and the first listed
        /// error returns at once, so later messages in the same pass are not examined. Example:
        /// passes 1 to 5 with a listed error return ProceedWithRollBack, and pass 6 marks the
        /// document and returns Continue.
        /// </summary>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            string name = failuresAccessor.GetTransactionName();
            // Inside event handler, query whether failure resolutions are permitted.
            if (failuresAccessor.IsFailureResolutionPermitted())
            {
                // delete any warnning
                var warns = failuresAccessor.GetFailureMessages();
                foreach (var warn in warns)
                {
                    var fdId = warn.GetFailureDefinitionId();
                    var severity = warn.GetSeverity();
                    switch (severity)
                    {
                        case FailureSeverity.Warning:
                            failuresAccessor.DeleteWarning(warn);
                            break;
                        case FailureSeverity.Error:
                            if (fdId == BuiltInFailures.GeneralFailures.TransactionFailed
                              || fdId == BuiltInFailures.EditingFailures.BorrowElementsAtRisk
                              || fdId == BuiltInFailures.EditingFailures.CannotEditEditingElements
                              || fdId == BuiltInFailures.EditingFailures.CannotBorrowBusyContention
                              || fdId == BuiltInFailures.EditingFailures.HaveNoPermissionToEdit
                              || fdId == BuiltInFailures.EditingFailures.CannotEditDeletedElements
                              || fdId == BuiltInFailures.EditingFailures.CannotEditDeletedWorkset
                              || fdId == BuiltInFailures.EditingFailures.BorrowElementsAtRisk
                              || fdId == BuiltInFailures.EditingFailures.CannotDeleteEditedElement
                              || fdId == BuiltInFailures.EditingFailures.DeleteElementsError
                              )
                            {
                                _CommitRetry++;
                                if (_CommitRetry == 1)
                                {
                                    // Logged only on the first retry, so repeated passes do not
                                    // fill the log.
                                    CrLog.WriteLine("Skip failed transaction name[{0}]", name);
                                }
                                if (_CommitRetry > 5)
                                {
                                    CrLog.WriteLine("Failed transaction name[{0}] - user cancel needed", name);
                                    // Marks the document in SafeTransaction's static table, keyed
                                    // by its hash code.
                                    SafeTransaction.SetShareModelViolation(failuresAccessor.GetDocument(), true);
                                    return FailureProcessingResult.Continue;
                                }
                                return FailureProcessingResult.ProceedWithRollBack;
                            }
                            // Errors not in the list are left untouched, and processing continues
                            // with the next message.
                            break;
                    }
                }
            }

            return FailureProcessingResult.Continue;
        }
    }
    /// <summary>
    /// State is static, shared by every SafeTransaction in every document. The new Start methods
    /// hide Transaction.Start, so calling Start through a Transaction reference skips the failure
    /// preprocessor.
    /// </summary>
    public class SafeTransaction : Transaction
    {
        /// <summary>
        /// Counts SafeTransactions that have been constructed and not yet disposed; Active()
        /// reports whether it is above zero.
        /// </summary>
        static int SafeTransactionCounter = 0;
        /// <summary>
        /// Holds one name per live SafeTransaction, pushed by the constructor and popped by
        /// Dispose.
        /// </summary>
        static Stack<string> SafeTrNames = new Stack<string>(8);
        /// <summary>
        /// Maps a document hash code to its share-violation flag.
        /// </summary>
        static Dictionary<int, bool> _ShareModelViolations = new Dictionary<int, bool>();
        public SafeTransaction(Document document, String name) : base(document, name)
        {
            SafeTransactionCounter++;
            SafeTrNames.Push(name);
            CrLog.WriteLine2("  >>start transaction [{0}]", name);
        }

        public SafeTransaction(Document document) : base(document)
        {
            SafeTransactionCounter++;
            SafeTrNames.Push("unnamed");
        }

        /// <summary>
        /// Each constructed instance must be disposed exactly once to keep the counter and the name
        /// stack in step; Pop on an empty stack throws InvalidOperationException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SafeTransactionCounter--;
            SafeTrNames.Pop();
            base.Dispose(disposing);
        }

        public static bool Active()
        {
            return SafeTransactionCounter > 0;
        }
        /// <summary>
        /// Stack&lt;T&gt; enumerates from the top, so the innermost name comes first. Example: an
        /// outer "A" with an inner "B" gives "B&gt;&gt;A".
        /// </summary>
        public static String NameStack()
        {
            StringBuilder builder = new StringBuilder(128);
            foreach (string name in SafeTrNames)
            {
                if (builder.Length == 0)
                {
                    builder.Append(name);
                }
                else
                {
                    builder.Append(">>");
                    builder.Append(name);
                }
            }
            return builder.ToString();
        }
        public new void Start()
        {
            base.Start();
            SetFailurePreprocessor();
        }
        public new void Start(String transName)
        {
            base.Start(transName);
            CrLog.WriteLine2("  >>start transaction [{0}]", transName);
            SetFailurePreprocessor();
        }
        /// <summary>
        /// Passing false starts the transaction without ShareViolationSwallower, so failures get
        /// Revit's normal handling.
        /// </summary>
        public void Start(Boolean bEnableSkipViolation)
        {
            base.Start();
            if (bEnableSkipViolation)
                SetFailurePreprocessor();
        }
        public void Start(Boolean bEnableSkipViolation, String transName)
        {
            base.Start(transName);
            CrLog.WriteLine2("  >>start transaction [{0}]", transName);
            if (bEnableSkipViolation)
            {
                SetFailurePreprocessor();
            }
        }

        /// <summary>
        /// Disabling forced modal handling allows Revit to process failures without blocking for a
        /// dialog.
        /// </summary>
        private void SetFailurePreprocessor()
        {
            FailureHandlingOptions failureHandlingOptions = base.GetFailureHandlingOptions();
            failureHandlingOptions.SetFailuresPreprocessor(new ShareViolationSwallower());
            failureHandlingOptions.SetForcedModalHandling(false);
            base.SetFailureHandlingOptions(failureHandlingOptions);
        }

        internal static void SetShareModelViolation(Document document, bool value)
        {
            _ShareModelViolations[document.GetHashCode()] = value;
        }

        /// <summary>
        /// Takes the raw key, so callers must pass the same document.GetHashCode() that
        /// SetShareModelViolation used.
        /// </summary>
        internal static void ResetShareModelViolation(int docId)
        {
            _ShareModelViolations.Remove(docId);
        }

        /// <summary>
        /// Gives false for any document that was never marked.
        /// </summary>
        internal static bool GetShareModelViolation(Document document)
        {
            bool result;
            if (_ShareModelViolations.TryGetValue(document.GetHashCode(), out result))
            {
                return result;
            }
            return false;
        }
    }

    /// <summary>
    /// Ignores the document and name, and each method returns a fixed status without touching any
    /// document.
    /// </summary>
    public class NoTransaction : IDisposable
    {
        private bool _Disposed = false;
        public NoTransaction(Document document, string name)
        {
        }

        /// <summary>
        /// The finalizer path only sets _Disposed; RollBack is called only from an explicit
        /// Dispose.
        /// </summary>
        ~NoTransaction()
        {
            Dispose(false);
        }

        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            return TransactionStatus.Committed;
        }
        public TransactionStatus Commit()
        {
            return TransactionStatus.Committed;
        }
        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            return TransactionStatus.RolledBack;
        }
        public TransactionStatus RollBack()
        {
            return TransactionStatus.RolledBack;
        }
        public void SetFailureHandlingOptions(FailureHandlingOptions options)
        {
        }
        public TransactionStatus Start(string name)
        {
            return TransactionStatus.Started;
        }
        public TransactionStatus Start()
        {
            return TransactionStatus.Started;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool isDisposing)
        {
            if (_Disposed)
            {
                // Don't dispose twice;
                return;
            }

            _Disposed = true;

            if (isDisposing)
            {
                // if not committed, it will be rolled back at dispose
                this.RollBack();
            }
        }
    }

    /// <summary>
    /// Like NoTransaction, but shaped like TransactionGroup; IsValidObject always reports true.
    /// </summary>
    public class NoTransactionGroup : IDisposable
    {
        private bool _Disposed = false;

        public NoTransactionGroup(Document document)
        {
        }
        public NoTransactionGroup(Document document, string transGroupName)
        {
        }

        ~NoTransactionGroup()
        {
            Dispose(false);
        }

        public bool IsValidObject
        {
            get { return true; }
        }
        public TransactionStatus Assimilate()
        {
            return TransactionStatus.Committed;
        }
        public TransactionStatus Commit()
        {
            return TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            return TransactionStatus.RolledBack;
        }
        public TransactionStatus Start(string transGroupName)
        {
            return TransactionStatus.Started;
        }
        public TransactionStatus Start()
        {
            return TransactionStatus.Started;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool isDisposing)
        {
            if (_Disposed)
            {
                // Don't dispose twice;
                return;
            }

            _Disposed = true;

            if (isDisposing)
            {
                // if not committed, it will be rolled back at dispose
                this.RollBack();
            }
        }
    }

    /// <summary>
    /// Sets CloudWorxProj.DisableInaccurateFailureWarning for its lifetime when disableWarning is
    /// true, and clears it on Dispose only if this instance was the one that first set it. Example:
    /// an outer scope sets it, a nested scope sees it already set and leaves it, and the flag is
    /// cleared only when the outer scope is disposed. When disableWarning is false, nothing
    /// changes.
    /// </summary>
    public class AutoResetInaccurateLineWarning : IDisposable
    {
        private readonly bool _disableWarning;
        private readonly bool _ignoreMyself;
        private bool _Disposed = false;
        public AutoResetInaccurateLineWarning(bool disableWarning)
        {
            _disableWarning = disableWarning;
            if (_disableWarning)
            {
                if (CloudWorxProj.DisableInaccurateFailureWarning)
                {
                    // may be a recursive command, leave the reset to the outer one
                    _ignoreMyself = true;
                }

                CloudWorxProj.DisableInaccurateFailureWarning = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool isDisposing)
        {
            if (_Disposed)
            {
                // Don't dispose twice;
                return;
            }
            _Disposed = true;
            if (isDisposing && _disableWarning && !_ignoreMyself)
            {
                CloudWorxProj.DisableInaccurateFailureWarning = false;
            }
        }
    }

    /// <summary>
    /// Only requires a loaded project; it skips the project close and the point cloud visibility
    /// check.
    /// </summary>
    public abstract class CwExternalCommandNoPoints : CwExternalCommand
    {
        public override bool PreExecute()
        {
            if (!this.ProjectLoaded(true))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Same checks as CwExternalCommandNoPoints, with the inaccurate-line warning suppressed.
    /// </summary>
    public abstract class CwExternalCommandModelingNoPoints : CwExternalCommandNoPoints
    {
        protected CwExternalCommandModelingNoPoints() : base()
        {
            // this is one of the few blanket ways we can avoid seeing this error when creating general model lines
            // ideally we would find a way to change the rounding that creates the error in the first place
            DisableInaccurateLineWarning = true;
        }
    }
    /// <summary>
    /// Keeps the full point cloud checks and suppresses the inaccurate-line warning.
    /// </summary>
    public abstract class CwExternalCommandModeling : CwExternalCommand
    {
        protected CwExternalCommandModeling() : base()
        {
            // this is one of the few blanket ways we can avoid seeing this error when creating general model lines
            // ideally we would find a way to change the rounding that creates the error in the first place
            DisableInaccurateLineWarning = true;
        }
    }

    /// <summary>
    /// Run command when rvt project is not opened or not defined.
    /// </summary>
    public abstract class CwExternalCommandProjectless : CwExternalCommand
    {
        protected CwExternalCommandProjectless() : base()
        {
            DisableInaccurateLineWarning = true;
        }

        /// <summary>
        /// Always lets the command run. When no project is loaded, it attaches CloudWorx's failure
        /// handler for the duration of the command.
        /// </summary>
        public override bool PreExecute()
        {
            if (!ProjectLoaded(false))
            {
                CommandData.Application.ActiveUIDocument.Document.Application.FailuresProcessing += CloudWorxProj.CloudworxFailuresProcessingHandler;
            }
            return true;
        }

        /// <summary>
        /// Detaches the handler only if no project is loaded at this point either, to mirror
        /// PreExecute.
        /// </summary>
        public override void PostExecute()
        {
            if (!ProjectLoaded(false))
            {
                CommandData.Application.ActiveUIDocument.Document.Application.FailuresProcessing -= CloudWorxProj.CloudworxFailuresProcessingHandler;
            }
        }
    }

    public abstract class CwExternalCommandProjectlessAll : CwExternalCommandProjectless
    {
        protected CwExternalCommandProjectlessAll()
        {
            // Accepts both project and family documents.
            SupportDocumentType = DocumentType.All;
        }
    }
    public abstract class CwExternalCommandProjectlessFamily : CwExternalCommandProjectless
    {
        protected CwExternalCommandProjectlessFamily()
        {
            // Accepts only family documents.
            SupportDocumentType = DocumentType.Family;
        }
    }
}
