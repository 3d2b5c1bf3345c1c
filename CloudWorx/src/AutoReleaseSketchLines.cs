using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CloudWorx
{
    /// <summary>
    /// Dispose sketch line using Auto Release pattern
    /// </summary>
    public class AutoReleaseSketchLines
        : IDisposable
    {
        /// <summary>
        /// These elements are deleted from the document when the object is disposed, so add only
        /// temporary elements here.
        /// </summary>
        public List<Element> Lines { get; } = [];

        /// <summary>
        /// A flag indicating whether the sketch lines have been disposed.
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// Revit UI document reference
        /// </summary>
        private readonly UIDocument _UIDoc;

        public AutoReleaseSketchLines(UIDocument uiDoc)
            => _UIDoc = uiDoc;

        /// <summary>
        /// Class finalizer
        /// </summary>
        ~AutoReleaseSketchLines() => Dispose(false);

        /// <summary>
        /// Null entries are skipped, so DeleteAll never needs a null check.
        /// </summary>
        public void AddLine(Element line) 
        {
            if (null != line)
                Lines.Add(line);
        }

        public void AddLines(List<Element> lines) 
        {
            if (lines == null) return;
            foreach (var line in lines)
                if (null != line) 
                    Lines.Add(line);
        }

        /// <summary>
        /// All lines are deleted in a single transaction. The list is cleared only after the
        /// commit, so a second call finds nothing to do.
        /// </summary>
        public void DeleteAll()
        {
            // An empty list returns early so that no transaction is opened.
            if (Lines.Count == 0)
                return;

            var doc = _UIDoc.Document;
            using (var trans = new SafeTransaction(doc, "clear sketch lines"))
            {
                trans.Start();
                
                for (int i=0; i<Lines.Count; i++)
                    doc.Delete(Lines[i].Id);

                trans.Commit();
            }

            Lines.Clear();
        }

        /// <summary>
        /// Dispose object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected dispose with disposing parameter
        /// </summary>
        /// <param name="isDisposing">indicating whether the disposing is initiated by "dispose, or by finalizer"</param>
        protected void Dispose(bool isDisposing)
        {
            // The flag makes disposal run once, so an explicit Dispose followed by the finalizer
            // deletes nothing twice.
            if ( _Disposed )
            {
                return;
            }

            _Disposed = true;

            if ( isDisposing )
            {
                // only delete the lines when disposing explicitly;
                // other objects must not be accessed from the finalizer
                DeleteAll();
            }
        }
    }
}
