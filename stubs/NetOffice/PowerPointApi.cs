// Stand-in for NetOffice's PowerPoint API (NetOffice is not served here): the application, its
// presentations and selection, the global module and the COM add-in base, with only the members
// the add-in calls and the calls a host makes.
using System;

namespace NetOffice.PowerPointApi
{
    public class Presentation
    {
        public Presentation(string fullName)
        {
            FullName = fullName;
        }

        /// <summary>
        /// Changes when the presentation is saved under another name.
        /// </summary>
        public string FullName { get; set; }
    }

    public class TextRange
    {
        public string Text { get; set; }
    }

    public class Selection
    {
        public TextRange TextRange { get; } = new TextRange();
    }

    public class Application
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public Presentation ActivePresentation { get; set; }

        public event Action<Presentation> PresentationOpenEvent;
        public event Action<Presentation> AfterNewPresentationEvent;
        public event Action<Selection> WindowSelectionChangeEvent;

        public void RaisePresentationOpen(Presentation presentation, bool isNew)
        {
            ActivePresentation = presentation;
            (isNew ? AfterNewPresentationEvent : PresentationOpenEvent)?.Invoke(presentation);
        }

        public void RaiseWindowSelectionChange(Selection selection)
        {
            WindowSelectionChangeEvent?.Invoke(selection);
        }
    }
}

namespace NetOffice.PowerPointApi.GlobalHelperModules
{
    public static class GlobalModule
    {
        internal static Application Instance;

        public static string Name => Instance.Name;
        public static string Version => Instance.Version;
        public static Presentation ActivePresentation => Instance.ActivePresentation;
    }
}

namespace NetOffice.PowerPointApi.Tools
{
    /// <summary>
    /// Base of a PowerPoint add-in. The host calls Connect, CTPFactoryAvailable, GetCustomUI,
    /// StartupComplete and Disconnect in that order.
    /// </summary>
    public abstract class COMAddin
    {
        public Application Application { get; private set; }

        public event Action OnConnection;
        public event Action OnStartupComplete;
        public event Action OnDisconnection;

        public abstract void CTPFactoryAvailable(object CTPFactoryInst);

        public abstract string GetCustomUI(string RibbonID);

        public void Connect(Application application)
        {
            Application = application;
            GlobalHelperModules.GlobalModule.Instance = application;
            OnConnection?.Invoke();
        }

        public void StartupComplete()
        {
            OnStartupComplete?.Invoke();
        }

        public void Disconnect()
        {
            OnDisconnection?.Invoke();
        }
    }
}
