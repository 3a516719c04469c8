// Stand-in of Revit's API (Autodesk.Revit.UI, Autodesk.Revit.Attributes, Autodesk.Revit.Exceptions):
// the ribbon, the commands and the external events that the host stand-in runs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Cancelled = 1,
        Succeeded = 0,
        Failed = -1
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        /// <summary>
        /// Places one instance, then ends as Revit does when the user presses Esc.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (Document.openTransaction != null)
            {
                throw new InvalidOperationException("Placement is not possible while a transaction is open.");
            }
            Document.Add(new FamilyInstance { Name = familySymbol.Name, Symbol = familySymbol });
            Console.WriteLine("Revit: placed an instance of " + familySymbol.Name);
            throw new Exceptions.OperationCanceledException("The user aborted the pick operation.");
        }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public class ExternalEvent
    {
        static readonly ConcurrentQueue<IExternalEventHandler> raised = new ConcurrentQueue<IExternalEventHandler>();
        IExternalEventHandler handler;

        public static ExternalEvent Create(IExternalEventHandler handler)
        {
            return new ExternalEvent { handler = handler };
        }

        /// <summary>
        /// Only queues the handler: the host runs it later on its UI thread.
        /// </summary>
        public void Raise()
        {
            raised.Enqueue(handler);
        }

        /// <summary>
        /// Stand-in only: what the host does on its UI thread, running each raised handler once and
        /// printing what it throws.
        /// </summary>
        public static void RunRaised(UIApplication app)
        {
            while (raised.TryDequeue(out IExternalEventHandler handler))
            {
                try
                {
                    handler.Execute(app);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Revit: " + handler.GetName() + " threw " + ex);
                }
            }
        }
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        List<RibbonPanel> panels = new List<RibbonPanel>();

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            RibbonPanel panel = new RibbonPanel { Name = panelName };
            panels.Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels()
        {
            return panels;
        }
    }

    public class RibbonPanel
    {
        List<PushButton> items = new List<PushButton>();

        public string Name { get; set; }

        public PushButton AddItem(PushButtonData itemData)
        {
            PushButton button = new PushButton { Name = itemData.Name, ItemText = itemData.Text, AssemblyName = itemData.AssemblyName, ClassName = itemData.ClassName };
            items.Add(button);
            return button;
        }

        public IList<PushButton> GetItems()
        {
            return items;
        }
    }

    public class PushButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Name { get; }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PushButton
    {
        // Held as object: under Mono a class with a field of a WPF type cannot load.
        object image;
        object largeImage;

        public string Name { get; set; }
        public string ItemText { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }

        public ImageSource Image
        {
            get { return (ImageSource)image; }
            set { image = value; }
        }

        public ImageSource LargeImage
        {
            get { return (ImageSource)largeImage; }
            set { largeImage = value; }
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1,
        ReadOnly = 2
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}
