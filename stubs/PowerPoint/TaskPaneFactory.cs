// Stand-in for PowerPoint's task-pane factory: creates the pane's control by its type name and
// docks it right; only the active presentation's visible pane is shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi;
using Application = NetOffice.PowerPointApi.Application;

namespace PowerPoint
{
    public class TaskPaneFactory : ICTPFactory
    {
        public readonly List<TaskPane> Panes = new List<TaskPane>();
        private readonly Panel area;
        private readonly Application app;

        public TaskPaneFactory(Panel area, Application app)
        {
            this.area = area;
            this.app = app;
        }

        /// <summary>
        /// The title is ignored and the pane always docks right, whatever DockPosition holds;
        /// Office shows the title and docks where DockPosition says.
        /// </summary>
        public _CustomTaskPane CreateCTP(string CTPAxID, string CTPTitle, object CTPParentWindow)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(CTPAxID)).First(t => t != null);
            var pane = new TaskPane(this, (Control)Activator.CreateInstance(type), (Presentation)CTPParentWindow);
            Panes.Add(pane);
            area.Controls.Add(pane.Content);
            ShowActive();
            return pane;
        }

        public void ShowActive()
        {
            if (area.InvokeRequired)
            {
                area.BeginInvoke((Action)ShowActive);
                return;
            }

            foreach (var pane in Panes)
            {
                pane.Content.Visible = pane.Visible && pane.Window == app.ActivePresentation;
            }
        }
    }

    public class TaskPane : _CustomTaskPane
    {
        public readonly Control Content;
        public readonly Presentation Window;
        private readonly TaskPaneFactory factory;
        /// <summary>
        /// Starts shown, unlike Office, where a new pane stays hidden until Visible is set.
        /// </summary>
        private bool visible = true;

        public TaskPane(TaskPaneFactory factory, Control content, Presentation window)
        {
            this.factory = factory;
            Content = content;
            Content.Dock = DockStyle.Right;
            Window = window;
        }

        public object ContentControl => Content;

        public int Width
        {
            get => Content.Width;
            set => Content.Width = value;
        }

        public bool Visible
        {
            get => visible;
            set
            {
                visible = value;
                factory.ShowActive();
            }
        }

        public MsoCTPDockPosition DockPosition { get; set; }

        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
    }
}
