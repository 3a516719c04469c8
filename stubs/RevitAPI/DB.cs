// Stand-in of Revit's API (Autodesk.Revit.DB): a document that holds its elements in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id)
        {
            IntegerValue = id;
        }

        public int IntegerValue { get; }

        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.IntegerValue == IntegerValue;
        }

        public override int GetHashCode()
        {
            return IntegerValue;
        }
    }

    public class Element
    {
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public Document Document { get; internal set; }

        /// <summary>
        /// False once the element is deleted from its document.
        /// </summary>
        public bool IsValidObject
        {
            get { return Document.elements.Contains(this); }
        }
    }

    public class Family : Element
    {
        internal ISet<ElementId> symbolIds = new HashSet<ElementId>();

        public ISet<ElementId> GetFamilySymbolIds()
        {
            return symbolIds;
        }
    }

    public class FamilySymbol : Element
    {
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; internal set; }
    }

    public class Document
    {
        internal List<Element> elements = new List<Element>();
        internal Transaction openTransaction;
        int lastId;

        internal T Add<T>(T element) where T : Element
        {
            element.Id = new ElementId(++lastId);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        /// <summary>
        /// Deletes the element and what depends on it: a family's types, and the instances placed of them.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (openTransaction == null)
            {
                throw new InvalidOperationException("Modification of the document is forbidden outside of a transaction.");
            }
            ISet<ElementId> ids = new HashSet<ElementId> { elementId };
            if (GetElement(elementId) is Family family)
            {
                ids.UnionWith(family.symbolIds);
            }
            List<Element> deleted = elements.Where(e => ids.Contains(e.Id) || e is FamilyInstance instance && ids.Contains(instance.Symbol.Id)).ToList();
            elements.RemoveAll(deleted.Contains);
            return deleted.Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Loads the family of an existing .rfa file, named as the file without its extension, with one type.
        /// Returns false and a null family when a family of that name is already in the document.
        /// </summary>
        public bool LoadFamily(string filename, out Family family)
        {
            if (openTransaction == null)
            {
                throw new InvalidOperationException("Modification of the document is forbidden outside of a transaction.");
            }
            if (!File.Exists(filename))
            {
                throw new ArgumentException("The file does not exist: " + filename);
            }
            family = null;
            string name = Path.GetFileNameWithoutExtension(filename);
            if (elements.OfType<Family>().Any(f => f.Name == name))
            {
                return false;
            }
            family = Add(new Family { Name = name });
            family.symbolIds.Add(Add(new FamilySymbol { Name = name }).Id);
            Console.WriteLine("Revit: loaded family " + name + " from " + filename);
            return true;
        }

        public Element GetElement(ElementId id)
        {
            return elements.FirstOrDefault(e => e.Id.Equals(id));
        }
    }

    public class FilteredElementCollector
    {
        IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            elements = document.elements.ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public IList<Element> ToElements()
        {
            return elements.ToList();
        }
    }

    public class Transaction : IDisposable
    {
        Document document;

        public Transaction(Document document)
        {
            this.document = document;
        }

        public void Start(string name)
        {
            if (document.openTransaction != null)
            {
                throw new InvalidOperationException("Another transaction is already open.");
            }
            document.openTransaction = this;
        }

        public void Commit()
        {
            document.openTransaction = null;
        }

        public void Dispose()
        {
            if (document.openTransaction == this)
            {
                document.openTransaction = null;
            }
        }
    }

    public class ElementSet
    {
    }
}
