// Stand-in of the host's API (Autodesk.Revit.ApplicationServices): the host application (documents, library paths,
// version and language, document events) and the view of it an add-in gets at start-up.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public enum LanguageType
    {
        Unknown = -1,
        English_USA = 0,
        German = 1,
        Spanish = 2,
        French = 3,
        Italian = 4,
        Dutch = 5,
        Chinese_Simplified = 6,
        Chinese_Traditional = 7,
        Japanese = 8,
        Korean = 9,
        Russian = 10,
        Czech = 11,
        Polish = 12,
        Hungarian = 13,
        Brazilian_Portuguese = 14,
        English_GB = 15,
    }

    public partial class Application : IDisposable
    {
        /// <summary>Shortest curve the host accepts, in feet.</summary>
        internal const double ShortCurveToleranceValue = 0.00256026455729167;

        private readonly List<Document> m_documents = new List<Document>();

        /// <summary>Stand-in entry point: a host session. Library paths default to folders under the program's directory.</summary>
        public Application()
        {
            ControlledApplication = new ControlledApplication(this);
            Create = new Creation.Application();
            LibraryRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Libraries");
        }

        public Creation.Application Create { get; }

        public ControlledApplication ControlledApplication { get; }

        public LanguageType Language { get; set; } = LanguageType.English_USA;

        public string VersionNumber => "2022";

        public double ShortCurveTolerance => ShortCurveToleranceValue;

        /// <summary>Stand-in setting: the folder named "Libraries" that the library paths lie in.</summary>
        public string LibraryRoot { get; set; }

        public IDictionary<string, string> GetLibraryPaths() => new Dictionary<string, string>
        {
            { "Imperial Library", Path.Combine(LibraryRoot, "English-Imperial") },
            { "Metric Library", Path.Combine(LibraryRoot, "English") },
        };

        public IList<Document> Documents => m_documents.AsReadOnly();

        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        /// <summary>Stand-in entry point: a new project document with the default content; raises DocumentCreated.</summary>
        public Document NewProjectDocument(string title, DisplayUnit unitSystem = DisplayUnit.IMPERIAL)
        {
            var doc = new Document(this, title, false, unitSystem);
            m_documents.Add(doc);
            ControlledApplication.RaiseDocumentCreated(doc);
            return doc;
        }

        /// <summary>A family document (no project location) of the template's kind: a mass template gives a mass family.</summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            string title = Path.GetFileNameWithoutExtension(templateFileName ?? "Family");
            var doc = new Document(this, "Family1", true, DisplayUnit.IMPERIAL);
            if (title.IndexOf("Mass", StringComparison.OrdinalIgnoreCase) >= 0)
                doc.m_familyCategoryId = HostCategories.Mass;
            m_documents.Add(doc);
            ControlledApplication.RaiseDocumentCreated(doc);
            return doc;
        }

        /// <summary>
        /// Opens a project file: a new document with the default content plus the families and point clouds the file
        /// holds (see Files.cs). A family file (.rfa) opens as a family document of the family's category.
        /// </summary>
        public Document OpenDocumentFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The file does not exist.", fileName);
            bool family = string.Equals(Path.GetExtension(fileName), ".rfa", StringComparison.OrdinalIgnoreCase);
            var doc = new Document(this, Path.GetFileNameWithoutExtension(fileName), family, DisplayUnit.IMPERIAL)
            {
                PathName = Path.GetFullPath(fileName)
            };
            if (family)
                doc.m_familyCategoryId = FamilyFile.ReadCategory(fileName);
            else
                FamilyFile.ReadProject(doc, fileName);
            doc.ClearChanges();
            m_documents.Add(doc);
            ControlledApplication.RaiseDocumentOpened(doc);
            return doc;
        }

        internal void DocumentClosed(Document doc) => m_documents.Remove(doc);

        internal void RaiseDocumentChanged(Document doc, string transactionName, IList<ElementId> added, IList<ElementId> modified, IList<ElementId> deleted) =>
            DocumentChanged?.Invoke(this, new DocumentChangedEventArgs(doc, added, modified, deleted));

        internal FailureProcessingResult RaiseFailuresProcessing(FailuresAccessor accessor)
        {
            EventHandler<FailuresProcessingEventArgs> handler = FailuresProcessing;
            if (handler == null)
                return FailureProcessingResult.Continue;
            var args = new FailuresProcessingEventArgs(accessor);
            handler(this, args);
            return args.GetProcessingResult();
        }

        public void Dispose() { }
    }

    public class ControlledApplication : IDisposable
    {
        private readonly Application m_application;

        internal ControlledApplication(Application application) { m_application = application; }

        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;

        internal void RaiseDocumentCreated(Document doc) => DocumentCreated?.Invoke(m_application, new DocumentCreatedEventArgs(doc));
        internal void RaiseDocumentOpened(Document doc) => DocumentOpened?.Invoke(m_application, new DocumentOpenedEventArgs(doc));

        public void Dispose() { }
    }
}
