// Stand-in of the host's API (Autodesk.Revit.DB): element queries. Class filters match subclasses; results come in
// ascending id order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementFilter : IDisposable
    {
        private readonly Func<Element, bool> m_test;
        internal ElementFilter(Func<Element, bool> test) { m_test = test; }
        public bool PassesFilter(Element element) => element != null && m_test(element);
        public void Dispose() { }
    }

    public class ElementClassFilter : ElementFilter
    {
        public ElementClassFilter(Type type) : base(e => type.IsInstanceOfType(e)) { }
    }

    public class ElementCategoryFilter : ElementFilter
    {
        public ElementCategoryFilter(BuiltInCategory category) : this(new ElementId(category)) { }
        public ElementCategoryFilter(ElementId categoryId) : base(e => e.m_categoryId == categoryId.Value) { }
    }

    public class LogicalOrFilter : ElementFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(e => filters.Any(f => f.PassesFilter(e))) { }
    }

    public class LogicalAndFilter : ElementFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(e => filters.All(f => f.PassesFilter(e))) { }
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly Document m_document;
        private readonly ElementId m_viewId;
        private readonly List<Func<Element, bool>> m_filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document)
        {
            m_document = document ?? throw new ArgumentNullException(nameof(document));
        }

        /// <summary>Elements visible in the view: model elements not hidden in it (no types, no views).</summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            View view = document.GetElement(viewId) as View ?? throw new ArgumentException("The id is not a view.", nameof(viewId));
            m_viewId = viewId;
            m_filters.Add(e => !(e is ElementType) && !(e is View) && !(e is Family) && !(e is SketchPlane) && e.m_categoryId != (long)BuiltInCategory.INVALID
                && !view.IsElementHidden(e.Id));
        }

        public FilteredElementCollector OfClass(Type type)
        {
            m_filters.Add(e => type.IsInstanceOfType(e));
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            m_filters.Add(e => e.m_categoryId == (long)category);
            return this;
        }

        public FilteredElementCollector OfCategoryId(ElementId categoryId)
        {
            m_filters.Add(e => e.m_categoryId == categoryId.Value);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            m_filters.Add(filter.PassesFilter);
            return this;
        }

        public FilteredElementCollector WhereElementIsElementType()
        {
            m_filters.Add(e => e is ElementType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            m_filters.Add(e => !(e is ElementType));
            return this;
        }

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude)
        {
            var set = new HashSet<ElementId>(idsToExclude);
            m_filters.Add(e => !set.Contains(e.Id));
            return this;
        }

        /// <summary>
        /// With no filter added this yields every element of the document, unlike Revit, which
        /// throws InvalidOperationException when a collector that has no filter applied is iterated
        /// or its elements are extracted.
        /// </summary>
        private IEnumerable<Element> Query()
        {
            var filters = m_filters.ToList();
            return m_document.AllElements().Where(e => filters.All(f => f(e)));
        }

        public IList<Element> ToElements() => Query().ToList();
        public ICollection<ElementId> ToElementIds() => Query().Select(e => e.Id).ToList();
        public Element FirstElement() => Query().FirstOrDefault();
        public ElementId FirstElementId() => Query().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public int GetElementCount() => Query().Count();

        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(Query().ToList());

        public IEnumerator<Element> GetEnumerator() => Query().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public class FilteredElementIterator : IEnumerator<Element>
    {
        private readonly List<Element> m_items;
        private int m_index = -1;

        internal FilteredElementIterator(List<Element> items) { m_items = items; }

        public bool MoveNext() => ++m_index < m_items.Count;
        public void Reset() => m_index = -1;
        public Element Current => m_index >= 0 && m_index < m_items.Count ? m_items[m_index] : null;
        object IEnumerator.Current => Current;
        public void Dispose() { }
    }
}
