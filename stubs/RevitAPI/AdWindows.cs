// Stand-in for AdWindows (Autodesk.Windows), the ribbon that Revit shows: tabs holding panels.
// Names follow AdWindows; only what the add-in calls is here.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// Revit's ribbon, with its own Add-Ins tab from the start.
        /// </summary>
        public static RibbonControl Ribbon { get; } = new RibbonControl
        {
            Tabs = { new RibbonTab { Id = "Add-Ins", Title = "Add-Ins" } }
        };
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
    }
}
