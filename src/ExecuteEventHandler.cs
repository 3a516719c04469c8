using System;
using Autodesk.Revit.UI;

namespace TechRevitPlugins
{
    /// <summary>
    /// The external event handler that every window hands its model changes to.
    /// </summary>
    public class ExecuteEventHandler : IExternalEventHandler
    {
        public Action<UIApplication> ExecuteAction { get; set; }

        public void Execute(UIApplication app)
        {
            ExecuteAction?.Invoke(app);
        }

        public string GetName()
        {
            return "ExecuteEventHandler";
        }
    }
}
