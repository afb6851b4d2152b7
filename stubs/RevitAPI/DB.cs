// Stand-in for Revit's API (Autodesk.Revit.DB, .DB.Events and .Exceptions): a document that
// keeps the family types loaded into it and the types its elements take. Names and signatures
// follow the Revit API reference; only what the add-in calls is here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Each element's own id, compared by reference.
    /// </summary>
    public class ElementId
    {
        internal ElementId() { }
    }

    public class Element
    {
        private ElementId _typeId;

        internal Element(Document document, string name)
        {
            Name = name;
            document.Elements.Add(this);
        }

        public ElementId Id { get; } = new ElementId();
        public string Name { get; }

        public static IDictionary<ElementId, ElementId> ChangeTypeId(Document document, ICollection<ElementId> elementIds, ElementId typeId)
        {
            foreach (var element in document.Elements.Where(t => elementIds.Contains(t.Id)))
                element._typeId = typeId;
            // Revit lists the elements it had to recreate; the stand-in recreates none.
            return new Dictionary<ElementId, ElementId>();
        }
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, string familyName, string name) : base(document, name)
        {
            FamilyName = familyName;
        }

        public string FamilyName { get; }
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Document document, string familyName, string name) : base(document, familyName, name) { }
    }

    public class Document
    {
        public Document(Application application) { Application = application; }

        public Application Application { get; }

        internal List<Element> Elements { get; } = new List<Element>();

        /// <summary>
        /// Loads one type of a family file: the family takes the file's name, as in Revit.
        /// </summary>
        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            symbol = null;
            if (!File.Exists(filename)) return false;
            symbol = new FamilySymbol(this, Path.GetFileNameWithoutExtension(filename), name);
            return true;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        public FilteredElementCollector(Document document) { _elements = document.Elements; }

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => _elements.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet { }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    public class Transaction : IDisposable
    {
        public Transaction(Document document, string name) { }

        public TransactionStatus Start() => TransactionStatus.Started;

        public TransactionStatus Commit() => TransactionStatus.Committed;

        public void Dispose() { }
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentCreatedEventArgs : EventArgs { }

    public class DocumentOpenedEventArgs : EventArgs { }

    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly Document _document;
        public DocumentChangedEventArgs(Document document) { _document = document; }
        public Document GetDocument() => _document;
    }

    public class DocumentClosingEventArgs : EventArgs { }

    public class DocumentClosedEventArgs : EventArgs { }

    public class DocumentSavedEventArgs : EventArgs
    {
        public DocumentSavedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class FamilyLoadedIntoDocumentEventArgs : EventArgs { }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>
    /// Thrown by Revit when the user cancels an operation, such as a placement ended with Esc.
    /// </summary>
    public class OperationCanceledException : Exception { }
}
