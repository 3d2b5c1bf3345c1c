using System.Text;
using Autodesk.Revit.DB;

namespace CloudWorx
{
    /// <summary>
    /// Text description of an element for the clash manager's object data: category, name, id,
    /// type and level, one per line.
    /// </summary>
    public class ElementData
    {
        private readonly Element _element;
        private readonly Document _document;

        public ElementData(Element element, Document document)
        {
            _element = element;
            _document = document;
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.AppendLine("Category: " + _element.Category?.Name);
            text.AppendLine("Name: " + _element.Name);
            text.AppendLine("Id: " + _element.Id);
            text.AppendLine("Type: " + _document.GetElement(_element.GetTypeId())?.Name);
            text.Append("Level: " + _document.GetElement(_element.LevelId)?.Name);
            return text.ToString();
        }
    }
}
