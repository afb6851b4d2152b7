// Host example: a stand-in for Revit itself, doing Revit's part and no more. It reads an add-in
// manifest, loads the add-in, calls OnStartup with the Revit stand-in, prints the ribbon it got,
// activates a view of a new document, runs the commands of the buttons named on its command line
// and the external events they raised, then calls OnShutdown.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Windows;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: RevitHost.exe <manifest.addin> [button name ...]");
            return 2;
        }

        // Revit reads the assembly path relative to the manifest.
        var manifestPath = Path.GetFullPath(args[0]);
        // Only the single AddIn entry of type Application is loaded, and Single throws if there
        // are none or several; Revit loads every AddIn entry of a manifest, Command entries
        // included.
        var addIn = XDocument.Load(manifestPath).Descendants("AddIn").Single(t => (string)t.Attribute("Type") == "Application");
        var assemblyPath = Path.Combine(Path.GetDirectoryName(manifestPath), (string)addIn.Element("Assembly"));
        var className = (string)addIn.Element("FullClassName");
        Console.WriteLine("Loading " + className + " from " + assemblyPath);

        var application = new UIControlledApplication();
        IExternalApplication externalApplication;
        try
        {
            externalApplication = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance(className, false);
            // A failed OnStartup ends this host at once, while Revit goes on running without the
            // add-in.
            var result = externalApplication.OnStartup(application);
            if (result != Result.Succeeded)
            {
                Console.WriteLine("The add-in did not start: OnStartup returned " + result + ".");
                return 1;
            }
        }
        catch (Exception e)
        {
            var cause = e.GetBaseException();
            Console.WriteLine("The add-in failed to initialize: " + cause.GetType().Name + ": " + cause.Message);
            return 1;
        }

        PrintRibbon(application);

        var uiApp = new UIApplication(new Application());
        var document = new Document(uiApp.Application);
        uiApp.ActiveUIDocument = new UIDocument(document);
        application.ControlledApplication.RaiseDocumentCreated();
        application.RaiseViewActivated(uiApp, document);

        foreach (var buttonName in args.Skip(1))
            RunButton(application, uiApp, buttonName);

        Console.WriteLine("OnShutdown: " + externalApplication.OnShutdown(application));
        return 0;
    }

    private static void PrintRibbon(UIControlledApplication application)
    {
        foreach (var tab in ComponentManager.Ribbon.Tabs)
        {
            Console.WriteLine("Tab " + tab.Title);
            foreach (var panel in application.GetRibbonPanels(tab.Id))
            {
                Console.WriteLine("  Panel " + panel.Name);
                foreach (var button in panel.GetItems().OfType<PushButton>())
                    Console.WriteLine("    " + button.Name + " (" + button.ItemText.Replace("\n", " ") + ")");
            }
        }
    }

    private static void RunButton(UIControlledApplication application, UIApplication uiApp, string buttonName)
    {
        var button = ComponentManager.Ribbon.Tabs
            .SelectMany(t => application.GetRibbonPanels(t.Id))
            .SelectMany(t => t.GetItems().OfType<PushButton>())
            .FirstOrDefault(t => string.Equals(t.Name, buttonName, StringComparison.OrdinalIgnoreCase));
        if (button == null)
        {
            Console.WriteLine("There is no button " + buttonName + ".");
            return;
        }

        try
        {
            var command = (IExternalCommand)Assembly.LoadFrom(button.AssemblyName).CreateInstance(button.ClassName, false);
            string message = null;
            var result = command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet());
            Console.WriteLine(button.Name + ": " + result + (string.IsNullOrEmpty(message) ? "" : " " + message));
            ExternalEvent.ExecuteRaised(uiApp);
        }
        catch (Exception e)
        {
            var cause = e.GetBaseException();
            Console.WriteLine(button.Name + " failed: " + cause.GetType().Name + ": " + cause.Message);
        }
    }
}
