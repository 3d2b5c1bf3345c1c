// Stand-in of the host's API (Autodesk.Revit.DB.Events): the arguments of the document and
// application events. The application raises them when the thing happens (a transaction commits,
// failures are processed, a document is created or opened).
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    /// <summary>What one committed transaction (or undo) changed in a document.</summary>
    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document m_document;
        private readonly List<ElementId> m_added;
        private readonly List<ElementId> m_modified;
        private readonly List<ElementId> m_deleted;

        internal DocumentChangedEventArgs(Document document, IEnumerable<ElementId> added, IEnumerable<ElementId> modified,
            IEnumerable<ElementId> deleted)
        {
            m_document = document;
            m_added = new List<ElementId>(added ?? new ElementId[0]);
            m_modified = new List<ElementId>(modified ?? new ElementId[0]);
            m_deleted = new List<ElementId>(deleted ?? new ElementId[0]);
        }

        public Document GetDocument() => m_document;

        public ICollection<ElementId> GetAddedElementIds() => new List<ElementId>(m_added);

        public ICollection<ElementId> GetModifiedElementIds() => new List<ElementId>(m_modified);

        public ICollection<ElementId> GetDeletedElementIds() => new List<ElementId>(m_deleted);
    }

    /// <summary>Raised while a transaction commits, before its failures are resolved.</summary>
    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor m_accessor;
        private FailureProcessingResult m_result = FailureProcessingResult.Continue;

        internal FailuresProcessingEventArgs(FailuresAccessor accessor)
        {
            m_accessor = accessor;
        }

        public FailuresAccessor GetFailuresAccessor() => m_accessor;

        public void SetProcessingResult(FailureProcessingResult result)
        {
            m_result = result;
        }

        public FailureProcessingResult GetProcessingResult() => m_result;
    }

    /// <summary>Arguments of the events raised after something happened to a document.</summary>
    public class RevitAPIPostDocEventArgs : EventArgs
    {
        internal RevitAPIPostDocEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentCreatedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentCreatedEventArgs(Document document)
            : base(document)
        {
        }
    }

    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs
    {
        internal DocumentOpenedEventArgs(Document document)
            : base(document)
        {
        }
    }
}
