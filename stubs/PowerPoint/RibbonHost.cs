// Stand-in for PowerPoint's ribbon: draws the add-in's customUI XML, calls the callbacks it names
// by name, and reads them again on Invalidate. A callback that throws is printed and ignored.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Native;

namespace PowerPoint
{
    public class RibbonHost : IRibbonUI
    {
        public string ActiveTab { get; set; }
        private readonly object addin;
        private readonly XElement customUI;
        private readonly FlowLayoutPanel panel;

        public RibbonHost(object addin, string customUI, FlowLayoutPanel panel)
        {
            this.addin = addin;
            this.customUI = XElement.Parse(customUI);
            this.panel = panel;
        }

        public void Load()
        {
            Callback(customUI, "onLoad", this);
            Draw();
        }

        /// <summary>
        /// Rebuilds every control at once and calls all their getters again; Office only marks the
        /// cached values stale and calls the getters when the controls are next shown.
        /// </summary>
        public void Invalidate()
        {
            if (panel.InvokeRequired)
            {
                panel.BeginInvoke((Action)Draw);
            }
            else
            {
                Draw();
            }
        }

        /// <summary>
        /// Only records the id, whose tab title Draw then marks; Office brings that tab to the
        /// front, while this stub draws every tab at once.
        /// </summary>
        public void ActivateTab(string ControlID)
        {
            ActiveTab = ControlID;
            Invalidate();
        }

        /// <summary>
        /// Answers the callback that the attribute names for the control with that id, or null.
        /// </summary>
        public object Get(string id, string attribute)
        {
            return Callback(Find(id), attribute);
        }

        /// <summary>
        /// Clicks the control: a toggle button is passed its new pressed state.
        /// </summary>
        public void Click(string id)
        {
            var element = Find(id);
            if (element.Name.LocalName == "toggleButton")
            {
                Callback(element, "onAction", !(Callback(element, "getPressed") as bool? ?? false));
            }
            else
            {
                Callback(element, "onAction");
            }
        }

        private XElement Find(string id)
        {
            // Every lookup calls getContent on each dynamicMenu to search its items; Office calls
            // getContent when a dynamic menu is opened.
            return customUI.Descendants().Concat(customUI.Descendants().Where(e => e.Name.LocalName == "dynamicMenu").SelectMany(e => MenuItems(e)))
                .First(e => (string)e.Attribute("id") == id);
        }

        private XElement[] MenuItems(XElement dynamicMenu)
        {
            var content = Callback(dynamicMenu, "getContent") as string;
            return content == null ? new XElement[0] : XElement.Parse(content).Elements().ToArray();
        }

        private object Callback(XElement element, string attribute, params object[] args)
        {
            var name = (string)element.Attribute(attribute);
            if (name == null)
            {
                return null;
            }

            var arguments = element == customUI ? args : new object[] { new RibbonControl((string)element.Attribute("id")) }.Concat(args).ToArray();
            try
            {
                return addin.GetType().GetMethod(name).Invoke(addin, arguments);
            }
            catch (Exception e)
            {
                Console.WriteLine($"ribbon: {name} threw {e.InnerException ?? e}");
                return null;
            }
        }

        private void Draw()
        {
            panel.SuspendLayout();
            panel.Controls.Clear();
            foreach (var tab in customUI.Descendants().Where(e => e.Name.LocalName == "tab"))
            {
                var title = (string)tab.Attribute("label") + ((string)tab.Attribute("id") == ActiveTab ? " (活动)" : string.Empty);
                panel.Controls.Add(new Label { Text = title, AutoSize = true, Font = new Font(panel.Font, FontStyle.Bold) });
                foreach (var group in tab.Elements())
                {
                    var box = new GroupBox { Text = (string)group.Attribute("label"), AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
                    var row = new FlowLayoutPanel { Location = new Point(4, 16), AutoSize = true, WrapContents = false };
                    row.Controls.AddRange(group.Elements().Select(MakeControl).ToArray());
                    box.Controls.Add(row);
                    panel.Controls.Add(box);
                }
            }
            panel.ResumeLayout();
        }

        private Control MakeControl(XElement element)
        {
            var id = (string)element.Attribute("id");
            var kind = element.Name.LocalName;
            ButtonBase control = kind == "toggleButton"
                ? new CheckBox { Appearance = Appearance.Button, Checked = Callback(element, "getPressed") as bool? ?? false }
                : (ButtonBase)new Button();
            control.Name = id;
            control.AutoSize = true;
            control.Text = (Callback(element, "getLabel") as string ?? (string)element.Attribute("label"))?.TrimEnd('\n');
            control.Image = Callback(element, "getImage") as Image;
            control.TextImageRelation = TextImageRelation.ImageAboveText;
            control.Visible = Callback(element, "getVisible") as bool? ?? true;
            control.Enabled = Callback(element, "getEnabled") as bool? ?? true;
            if (kind == "dynamicMenu")
            {
                control.Click += (sender, e) => ShowMenu(element, control);
            }
            else
            {
                control.Click += (sender, e) => Click(id);
            }
            return control;
        }

        private void ShowMenu(XElement dynamicMenu, Control under)
        {
            var menu = new ContextMenuStrip();
            foreach (var item in MenuItems(dynamicMenu))
            {
                var id = (string)item.Attribute("id");
                menu.Items.Add((string)item.Attribute("label"), Callback(item, "getImage") as Image, (sender, e) => Click(id));
            }
            menu.Show(under, 0, under.Height);
        }
    }

    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
