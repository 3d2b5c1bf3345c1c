// Stand-in of the host's API (Autodesk.Revit.DB): transactions, sub-transactions, transaction groups and failure handling.
// Rollback restores the document snapshot taken at Start (see Document.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's TransactionStatus also has Pending (4), which a commit returns while failures wait
    /// for modeless handling. This stub has no such value, so Commit ends only as Committed or
    /// RolledBack.
    /// </summary>
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3,
        Error = 5,
    }

    public class Transaction : IDisposable
    {
        private readonly Document m_document;
        private string m_name;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        private Document.DocSnapshot m_snapshot;
        private FailureHandlingOptions m_failureOptions = new FailureHandlingOptions();

        public Transaction(Document document)
        {
            m_document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public Transaction(Document document, string name) : this(document)
        {
            m_name = name;
        }

        public string GetName() => m_name;
        public TransactionStatus GetStatus() => m_status;

        public TransactionStatus Start(string transactionName)
        {
            m_name = transactionName;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (m_status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            if (m_document.m_openTransaction != null)
                throw new InvalidOperationException("Another transaction is already open in the document.");
            m_snapshot = m_document.TakeSnapshot();
            m_document.ClearChanges();
            m_document.m_pendingFailures.Clear();
            m_document.m_openTransaction = this;
            m_status = TransactionStatus.Started;
            return m_status;
        }

        public TransactionStatus Commit()
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            if (m_document.m_openSubTransaction != null)
                throw new InvalidOperationException("A sub-transaction is still open.");

            if (m_document.m_added.Count + m_document.m_modified.Count + m_document.m_deleted.Count > 0)
                UpdaterRegistry.Run(m_document, m_document.m_added.ToList(), m_document.m_modified.ToList(), m_document.m_deleted.ToList());

            var accessor = new FailuresAccessor(m_document, m_name);
            FailureProcessingResult result = FailureProcessingResult.Continue;
            IFailuresPreprocessor pre = m_failureOptions.Preprocessor;
            if (pre != null)
                result = pre.PreprocessFailures(accessor);
            if (result == FailureProcessingResult.Continue)
                result = m_document.Application?.RaiseFailuresProcessing(accessor) ?? FailureProcessingResult.Continue;
            if (result == FailureProcessingResult.ProceedWithRollBack || accessor.HasErrors)
            {
                RollBack();
                return m_status;
            }

            var added = new List<ElementId>();
            var modified = new List<ElementId>();
            var deleted = new List<ElementId>();
            foreach (long id in m_document.m_added) added.Add(new ElementId(id));
            foreach (long id in m_document.m_modified) modified.Add(new ElementId(id));
            foreach (long id in m_document.m_deleted) deleted.Add(new ElementId(id));
            m_document.ClearChanges();
            m_document.m_openTransaction = null;
            m_snapshot = null;
            m_status = TransactionStatus.Committed;
            m_document.Application?.RaiseDocumentChanged(m_document, m_name, added, modified, deleted);
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            m_snapshot.Restore(m_document);
            m_document.ClearChanges();
            m_document.m_openTransaction = null;
            m_document.m_openSubTransaction = null;
            m_snapshot = null;
            m_status = TransactionStatus.RolledBack;
            return m_status;
        }

        public FailureHandlingOptions GetFailureHandlingOptions() => m_failureOptions;

        public void SetFailureHandlingOptions(FailureHandlingOptions options) => m_failureOptions = options ?? new FailureHandlingOptions();

        public bool HasStarted() => m_status == TransactionStatus.Started;

        /// <summary>An unfinished transaction is rolled back.</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (m_status == TransactionStatus.Started)
                RollBack();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public class SubTransaction : IDisposable
    {
        private readonly Document m_document;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        private Document.DocSnapshot m_snapshot;

        public SubTransaction(Document document)
        {
            m_document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionStatus GetStatus() => m_status;

        public TransactionStatus Start()
        {
            if (m_document.m_openTransaction == null)
                throw new InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            m_snapshot = m_document.TakeSnapshot();
            m_document.m_openSubTransaction = this;
            m_status = TransactionStatus.Started;
            return m_status;
        }

        public TransactionStatus Commit()
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The sub-transaction has not been started.");
            m_snapshot = null;
            m_document.m_openSubTransaction = null;
            m_status = TransactionStatus.Committed;
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The sub-transaction has not been started.");
            m_snapshot.Restore(m_document);
            m_snapshot = null;
            m_document.m_openSubTransaction = null;
            m_status = TransactionStatus.RolledBack;
            return m_status;
        }

        public void Dispose()
        {
            if (m_status == TransactionStatus.Started && m_document.m_openTransaction != null)
                RollBack();
        }
    }

    public class TransactionGroup : IDisposable
    {
        private readonly Document m_document;
        private string m_name;
        private TransactionStatus m_status = TransactionStatus.Uninitialized;
        private Document.DocSnapshot m_snapshot;

        public TransactionGroup(Document document)
        {
            m_document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public TransactionGroup(Document document, string name) : this(document)
        {
            m_name = name;
        }

        public TransactionStatus GetStatus() => m_status;
        public string GetName() => m_name;

        public TransactionStatus Start(string name)
        {
            m_name = name;
            return Start();
        }

        public TransactionStatus Start()
        {
            if (m_status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction group has already been started.");
            if (m_document.m_openTransaction != null)
                throw new InvalidOperationException("A transaction group can't be started while a transaction is open.");
            m_snapshot = m_document.TakeSnapshot();
            m_document.m_openGroups++;
            m_status = TransactionStatus.Started;
            return m_status;
        }

        private void Finish(TransactionStatus status)
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction group has not been started.");
            if (m_document.m_openTransaction != null)
                throw new InvalidOperationException("A transaction inside the group is still open.");
            m_document.m_openGroups--;
            m_snapshot = null;
            m_status = status;
        }

        /// <summary>
        /// Does exactly what Commit does in this stub, since there is no undo history. Revit's
        /// Assimilate merges the group's transactions into one undo step under the group's name,
        /// while Commit keeps them as separate steps.
        /// </summary>
        public TransactionStatus Assimilate()
        {
            Finish(TransactionStatus.Committed);
            return m_status;
        }

        public TransactionStatus Commit()
        {
            Finish(TransactionStatus.Committed);
            return m_status;
        }

        public TransactionStatus RollBack()
        {
            if (m_status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction group has not been started.");
            if (m_document.m_openTransaction != null)
                m_document.m_openTransaction.RollBack();
            Document.DocSnapshot snapshot = m_snapshot;
            Finish(TransactionStatus.RolledBack);
            snapshot.Restore(m_document);
            m_document.ClearChanges();
            return m_status;
        }

        public void Dispose()
        {
            if (m_status == TransactionStatus.Started)
                RollBack();
        }
    }

    public class FailureHandlingOptions : IDisposable
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        internal bool ForcedModalHandling { get; private set; } = true;

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            Preprocessor = preprocessor;
            return this;
        }

        /// <summary>
        /// The forced-modal flag is only stored. Commit here reads only the preprocessor, whereas
        /// Revit uses the flag to decide whether failures are handled modally or may leave the
        /// transaction pending.
        /// </summary>
        public FailureHandlingOptions SetForcedModalHandling(bool value)
        {
            ForcedModalHandling = value;
            return this;
        }

        public void Dispose() { }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithRollBack = 1,
        ProceedWithCommit = 2,
        WaitForUserInput = 3,
    }

    public enum FailureSeverity
    {
        None = 0,
        Warning = 1,
        Error = 2,
        DocumentCorruption = 3,
    }

    /// <summary>The failures posted in the transaction being committed.</summary>
    public class FailuresAccessor : IDisposable
    {
        private readonly Document m_document;
        private readonly string m_transactionName;

        internal FailuresAccessor(Document document, string transactionName)
        {
            m_document = document; m_transactionName = transactionName;
        }

        public IList<FailureMessageAccessor> GetFailureMessages() => new List<FailureMessageAccessor>(m_document.m_pendingFailures);

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            if (failure.GetSeverity() != FailureSeverity.Warning)
                throw new InvalidOperationException("Only warnings can be deleted.");
            m_document.m_pendingFailures.Remove(failure);
        }

        public Document GetDocument() => m_document;
        public string GetTransactionName() => m_transactionName;
        /// <summary>
        /// Always true in this stub. Revit answers false where failures may not be resolved, such
        /// as during some updates.
        /// </summary>
        public bool IsFailureResolutionPermitted() => true;

        /// <summary>Unresolved errors left after the preprocessors make the commit roll back.</summary>
        internal bool HasErrors => m_document.m_pendingFailures.Exists(f => f.GetSeverity() >= FailureSeverity.Error);

        public void Dispose() { }
    }

    public class FailureMessageAccessor : IDisposable
    {
        private readonly FailureDefinitionId m_id;
        private readonly FailureSeverity m_severity;

        internal FailureMessageAccessor(FailureDefinitionId id, FailureSeverity severity, string description)
        {
            m_id = id; m_severity = severity; Description = description;
        }

        internal string Description { get; }
        public FailureSeverity GetSeverity() => m_severity;
        public FailureDefinitionId GetFailureDefinitionId() => m_id;
        public string GetDescriptionText() => Description;
        public void Dispose() { }
    }

    public class GuidEnum
    {
        protected GuidEnum(Guid guid) { Guid = guid; }

        public Guid Guid { get; }

        public override bool Equals(object obj) => obj is GuidEnum g && g.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(GuidEnum l, GuidEnum r) => l is null ? r is null : l.Equals(r);
        public static bool operator !=(GuidEnum l, GuidEnum r) => !(l == r);
    }

    public class FailureDefinitionId : GuidEnum
    {
        public FailureDefinitionId(Guid guid) : base(guid) { }
    }

    public partial class Document
    {
        /// <summary>Posts a failure into the open transaction (stand-in parts use it where the host would warn).</summary>
        internal void PostFailure(FailureDefinitionId id, FailureSeverity severity, string description) =>
            m_pendingFailures.Add(new FailureMessageAccessor(id, severity, description));
    }
}
