// Stand-in for Revit's API (Autodesk.Revit.UI, .UI.Selection and .UI.Events): it keeps what the
// add-in hands Revit (ribbon panels and buttons, dockable panes and whether each is shown, event
// handlers, raised external events) so that the host example can show and run it. Names and
// signatures follow the Revit API reference; members marked "not in Revit's API" are the host
// example's way in.
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkElement = System.Windows.FrameworkElement;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public ControlledApplication ControlledApplication { get; } = new ControlledApplication();

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>
        /// The provider is never called here; Revit calls its SetupDockablePane to get the pane's
        /// content.
        /// </summary>
        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            DockablePane.Registered[id] = new DockablePane(title);
        }

        /// <summary>
        /// A second tab with the same name is added here; Revit throws an ArgumentException
        /// instead.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            Windows.ComponentManager.Ribbon.Tabs.Add(new Windows.RibbonTab { Id = tabName, Title = tabName });
        }

        /// <summary>
        /// A panel on Revit's own Add-Ins tab.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var tab = Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabName)
                      ?? throw new ArgumentException("There is no tab named " + tabName + ".");
            var panel = new RibbonPanel(panelName);
            tab.Panels.Add(panel.Source);
            _panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// The add-in's panels on that tab now, wherever they were first put.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            var tab = Windows.ComponentManager.Ribbon.Tabs.FirstOrDefault(t => t.Id == tabName);
            return _panels.Where(t => tab != null && tab.Panels.Contains(t.Source)).ToList();
        }

        /// <summary>
        /// Not in Revit's API: the host example activates a view through this.
        /// </summary>
        public void RaiseViewActivated(UIApplication uiApplication, Document document)
        {
            ViewActivated?.Invoke(uiApplication, new ViewActivatedEventArgs(document));
        }
    }

    public class UIApplication
    {
        public UIApplication(Application application) { Application = application; }

        public Application Application { get; }

        /// <summary>
        /// Settable, unlike Revit's, so that the host example can open a document.
        /// </summary>
        public UIDocument ActiveUIDocument { get; set; }

        /// <summary>
        /// Always zero here; Revit gives its main window's handle.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return DockablePane.Registered.TryGetValue(id, out var pane)
                ? pane
                : throw new InvalidOperationException("The pane is not registered.");
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>
        /// Does nothing here; Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }

        /// <summary>
        /// Revit lets the user place instances with the mouse; the stand-in says what would be placed.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            Console.WriteLine("Revit: place instances of " + familySymbol.FamilyName + " : " + familySymbol.Name);
        }
    }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }

        public Guid Guid { get; }

        public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();

        public static bool operator ==(DockablePaneId first, DockablePaneId second) => Equals(first, second);

        public static bool operator !=(DockablePaneId first, DockablePaneId second) => !Equals(first, second);
    }

    public class DockablePane
    {
        internal static Dictionary<DockablePaneId, DockablePane> Registered { get; } = new Dictionary<DockablePaneId, DockablePane>();

        private bool _isShown;

        internal DockablePane(string title) { Title = title; }

        internal string Title { get; }

        public bool IsShown() => _isShown;

        public void Show()
        {
            _isShown = true;
            Console.WriteLine("Revit: pane shown: " + Title);
        }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePaneProviderData
    {
        public FrameworkElement FrameworkElement { get; set; }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
            Source = new Windows.RibbonPanel { Source = new Windows.RibbonPanelSource { Title = name } };
        }

        public string Name { get; }

        /// <summary>
        /// The panel as the ribbon shows it.
        /// </summary>
        internal Windows.RibbonPanel Source { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Any item data other than PushButtonData throws InvalidCastException here; Revit also
            // takes other kinds of items.
            var data = (PushButtonData)itemData;
            var button = new PushButton(data.Name, data.Text, data.AssemblyName, data.ClassName);
            _items.Add(button);
            return button;
        }

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }
        public string Text { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(string name, string itemText)
        {
            Name = name;
            ItemText = itemText;
        }

        public string Name { get; }
        public string ItemText { get; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(string name, string itemText, string assemblyName, string className) : base(name, itemText)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest { Accepted, Pending, Denied, TimedOut }

    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Raised = new List<ExternalEvent>();

        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler) { _handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public ExternalEventRequest Raise()
        {
            if (Raised.Contains(this)) return ExternalEventRequest.Pending;
            Raised.Add(this);
            return ExternalEventRequest.Accepted;
        }

        /// <summary>
        /// Not in Revit's API: Revit calls the handlers of raised events when it is idle; the host
        /// example calls this instead.
        /// </summary>
        public static void ExecuteRaised(UIApplication app)
        {
            var raised = Raised.ToList();
            Raised.Clear();
            foreach (var externalEvent in raised)
            {
                Console.WriteLine("Revit: external event " + externalEvent._handler.GetName());
                externalEvent._handler.Execute(app);
            }
        }
    }

    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    [Flags]
    public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }

    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }

    /// <summary>
    /// Prints the dialog and answers as if the user closed it.
    /// </summary>
    public class TaskDialog
    {
        private readonly List<string> _commandLinks = new List<string>();

        public TaskDialog(string title) { Title = title; }

        public string Id { get; set; }
        public string Title { get; set; }
        public bool TitleAutoPrefix { get; set; }
        public bool AllowCancellation { get; set; }
        public TaskDialogIcon MainIcon { get; set; }
        public string MainInstruction { get; set; }
        public string MainContent { get; set; }
        public string ExpandedContent { get; set; }
        public string FooterText { get; set; }
        public string VerificationText { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; }
        public TaskDialogResult DefaultButton { get; set; }

        public void AddCommandLink(TaskDialogCommandLinkId id, string mainContent)
        {
            _commandLinks.Add(mainContent);
        }

        public TaskDialogResult Show()
        {
            Console.WriteLine("Revit dialog [" + Title + "] " + MainInstruction);
            foreach (var text in new[] { MainContent, ExpandedContent, FooterText }.Concat(_commandLinks).Where(t => !string.IsNullOrEmpty(t)))
                Console.WriteLine("  " + text);
            return TaskDialogResult.Cancel;
        }

        /// <summary>
        /// Always false here; Revit tells whether the user ticked the verification box.
        /// </summary>
        public bool WasVerificationChecked() => false;
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly List<ElementId> _elementIds = new List<ElementId>();

        /// <summary>
        /// Always empty here; Revit gives the elements the user has selected.
        /// </summary>
        public ICollection<ElementId> GetElementIds() => _elementIds.ToList();
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        public DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool shown)
        {
            PaneId = paneId;
            DockableFrameShown = shown;
        }

        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class IdlingEventArgs : EventArgs { }
}
