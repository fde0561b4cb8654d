// Stand-in for PowerPoint's window: loads the add-in and makes the host's calls in PowerPoint's
// order, draws its ribbon, hosts its task panes docked right and has a slide with a text box.
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NetOffice.PowerPointApi;
using Quasaren.Minedex.PPT;
using Application = NetOffice.PowerPointApi.Application;

namespace PowerPoint
{
    public class HostForm : Form
    {
        public readonly Application App = new Application { Name = "Microsoft PowerPoint", Version = "16.0" };
        public readonly Addin Addin = new Addin();
        public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
        public RibbonHost Ribbon { get; private set; }
        public TaskPaneFactory Panes { get; private set; }
        public readonly TextBox Slide = new TextBox { Multiline = true, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 18) };

        private readonly FlowLayoutPanel ribbonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 120 };
        private readonly Panel paneArea = new Panel { Dock = DockStyle.Right, AutoSize = true };
        private readonly ToolStripComboBox presentations = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 400 };
        private string lastSelection = string.Empty;
        private int newCount = 1;

        public HostForm(string presentationPath)
        {
            Text = "PowerPoint (stand-in)";
            ClientSize = new Size(1100, 700);
            var menu = new MenuStrip();
            menu.Items.Add("打开…", null, (sender, e) => OpenFromDialog());
            menu.Items.Add("新建", null, (sender, e) => OpenPresentation("演示文稿" + ++newCount + ".pptx", true));
            menu.Items.Add(presentations);
            presentations.SelectedIndexChanged += (sender, e) => Activate((Presentation)presentations.SelectedItem);
            presentations.ComboBox.DisplayMember = nameof(Presentation.FullName);
            Slide.MouseUp += (sender, e) => RaiseSelectionChange();
            Slide.KeyUp += (sender, e) => RaiseSelectionChange();
            Controls.Add(Slide);
            Controls.Add(paneArea);
            Controls.Add(ribbonPanel);
            Controls.Add(menu);
            App.ActivePresentation = new Presentation(Path.GetFullPath(presentationPath));
        }

        /// <summary>
        /// Opens (or creates) a presentation: it becomes the active one and the add-in hears of it.
        /// </summary>
        public void OpenPresentation(string path, bool isNew)
        {
            // A new presentation gets a full path here as well; in PowerPoint an unsaved
            // presentation's FullName is just its name, with no folder.
            var presentation = new Presentation(Path.GetFullPath(path));
            presentations.Items.Add(presentation);
            App.RaisePresentationOpen(presentation, isNew);
            presentations.SelectedItem = presentation;
        }

        public void Activate(Presentation presentation)
        {
            // Only the active presentation changes and the panes are reshown; PowerPoint would
            // also raise WindowActivate for the window switched to, which this stub never raises.
            App.ActivePresentation = presentation;
            Panes.ShowActive();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Addin.Connect(App);
            Panes = new TaskPaneFactory(paneArea, App);
            Addin.CTPFactoryAvailable(Panes);
            Ribbon = new RibbonHost(Addin, Addin.GetCustomUI("Microsoft.PowerPoint.Presentation"), ribbonPanel);
            Ribbon.Load();
            Addin.StartupComplete();
            presentations.Items.Add(App.ActivePresentation);
            App.RaisePresentationOpen(App.ActivePresentation, false);
            presentations.SelectedItem = App.ActivePresentation;
            Started.Set();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Addin.Disconnect();
            base.OnFormClosed(e);
        }

        private void OpenFromDialog()
        {
            using (var dialog = new OpenFileDialog { Filter = "演示文稿|*.pptx;*.ppt|所有文件|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenPresentation(dialog.FileName, false);
                }
            }
        }

        public void RaiseSelectionChange()
        {
            if (Slide.SelectedText == lastSelection)
            {
                return;
            }

            lastSelection = Slide.SelectedText;
            var selection = new Selection();
            selection.TextRange.Text = lastSelection;
            App.RaiseWindowSelectionChange(selection);
        }
    }
}
