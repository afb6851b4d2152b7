// Stand-in for Revit's API (Autodesk.Revit.ApplicationServices): the session and its document
// events. The host example raises the events that Revit would.
using System;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>
        /// The Autodesk sign-in, which cannot be had here: never signed in.
        /// </summary>
        public static bool IsLoggedIn => false;

        /// <summary>
        /// Empty, as Revit gives it when nobody is signed in.
        /// </summary>
        public string LoginUserId => string.Empty;
    }

    public class ControlledApplication
    {
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;
        public event EventHandler<DocumentClosedEventArgs> DocumentClosed;
        public event EventHandler<DocumentSavedEventArgs> DocumentSaved;
        public event EventHandler<FamilyLoadedIntoDocumentEventArgs> FamilyLoadedIntoDocument;

        /// <summary>
        /// Not in Revit's API: the host example creates a document through this.
        /// </summary>
        public void RaiseDocumentCreated()
        {
            DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs());
        }
    }
}
