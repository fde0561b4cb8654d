/*
 * Creates PowerPoint custom task panes that host ComponentUserControl and looks them up again. It
 * forwards tab, suggestion, progress, reset and refresh requests to the control in the active
 * presentation's pane. Every forwarding method first resolves that pane through
 * GetCurrentTaskPane, and does nothing or returns null or false when none is found. Outside
 * Microsoft Office, the first stored pane is used for every presentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.OfficeApi;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.GlobalHelperModules;
using Quasaren.Minedex.PPT.Helper.Logger;
using Quasaren.Minedex.PPT.UI.Control;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Helper.Addin
{
    /// <summary>
    /// Keeps one custom task pane per presentation, found by the FullName that presentation has
    /// now, which changes when it is saved under another name.
    /// </summary>
    internal class TaskPaneHelper
    {
        private NetOffice.OfficeApi.ICTPFactory TaskPaneFactory;
        
        /// <summary>
        /// Keys are Presentation wrappers, but no lookup uses the dictionary's own key matching.
        /// Every search compares FullName strings instead.
        /// </summary>
        private Dictionary<Presentation, _CustomTaskPane> CustomTaskPaneDict = new Dictionary<Presentation, _CustomTaskPane>();

        public TaskPaneHelper(ICTPFactory taskPaneFactory)
        {
            TaskPaneFactory = taskPaneFactory;
        }

        /// <summary>
        /// Returns null when no pane is stored. Under Microsoft Office it returns the first pane
        /// whose presentation's current FullName equals the active one. If none matches, or the
        /// active name can't be read, the exception is swallowed and null is returned.
        /// </summary>
        public _CustomTaskPane GetCurrentTaskPane()
        {
            _CustomTaskPane taskPane = null;

            if (CustomTaskPaneDict.Values.Count == 0)
            {
                return taskPane;
            }

            if (!SystemInfoUtil.IsMSOffice())
            {
                return CustomTaskPaneDict.Values.First();
            }

            try
            {
                string fileName = GlobalModule.ActivePresentation.FullName;
                taskPane = CustomTaskPaneDict.First(item => GetFullName(item.Key) == fileName).Value;
                
            }
            catch
            {

            }

            return taskPane;
        }

        /// <summary>
        /// Creates a hidden pane for the active presentation, 340 wide and docked right with its
        /// dock position locked, and logs then swallows any failure. If a pane for a presentation
        /// with the same FullName is already stored, the new pane is created but not stored, so
        /// lookups keep returning the older one.
        /// </summary>
        public void CreateCustomTaskPane()
        {
            try
            {
                Log.Info(GetType(), "开始创建素材库边栏");

                _CustomTaskPane customTaskPane = TaskPaneFactory.CreateCTP(typeof(ComponentUserControl).FullName, "星光课堂", GlobalModule.ActivePresentation);
                customTaskPane.DockPosition = NetOffice.OfficeApi.Enums.MsoCTPDockPosition.msoCTPDockPositionRight;
                customTaskPane.Width = 340;
                customTaskPane.Visible = false;
                customTaskPane.DockPositionRestrict =
                    NetOffice.OfficeApi.Enums.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;
                Log.Info(GetType(), "创建素材库边栏成功");
                
                SetTaskPaneDict(customTaskPane);
                Log.Info(GetType(), "素材库边栏加入到列表中管理");
            }
            catch (Exception e)
            {
                Log.Error(GetType(), $"创建素材库边栏失败，错误.{Environment.NewLine}{Environment.NewLine}{e.Message}");
            }
            
        }

        public void SetCustomTaskPaneVisibility(bool visible)
        {
            var customTaskPane = GetCurrentTaskPane();

            if (customTaskPane == null)
            {
                return;
            }

            customTaskPane.Visible = visible;
        }

        public bool GetCustomTaskPaneVisibility()
        {
            var customTaskPane = GetCurrentTaskPane();

            if (customTaskPane == null)
            {
                return false;
            }

            return customTaskPane.Visible;
        }

        public ComponentUserControl GetComponentUserControl()
        {
            var customTaskPane = GetCurrentTaskPane();

            if (customTaskPane == null)
            {
                return null;
            }

            // Also null when the pane holds a control of another type.
            return customTaskPane.ContentControl as ComponentUserControl;
        }
        
        public void SetComponentTab(string ribbonComponentType)
        {
            var componentUserControl = GetComponentUserControl();

            if (componentUserControl == null)
            {
                return;
            }


            // ChooseComponentTab runs only when the requested tab differs from the one already
            // selected.
            if (ribbonComponentType.Equals(componentUserControl.selectTab))
            {
                return;
            }

            componentUserControl.ChooseComponentTab(ribbonComponentType);
        }

        public void SetSuggestionTab(string text)
        {
            var componentUserControl = GetComponentUserControl();
            if (componentUserControl == null)
            {
                return;
            }
            
            // The suggestions are set before the pane is made visible. With no control found,
            // nothing is shown.
            componentUserControl.ShowComponentSuggest(text);
            SetCustomTaskPaneVisibility(true);
        }

        private void SetTaskPaneDict(_CustomTaskPane customTaskPane)
        {
            Presentation presentation = GlobalModule.ActivePresentation;
            string fileName = presentation.FullName;
            // Duplicate check by FullName. A closed presentation's key yields null and never
            // matches.
            if (CustomTaskPaneDict.Keys.Any(item => GetFullName(item) == fileName))
            {
                return;
            }
            CustomTaskPaneDict.Add(presentation,customTaskPane);
        }

        /// <summary>
        /// Null once the presentation is closed, as its FullName can no longer be read.
        /// </summary>
        private static string GetFullName(Presentation presentation)
        {
            try
            {
                return presentation.FullName;
            }
            catch
            {
                return null;
            }
        }

        public void ShowProgress(string componentId)
        {
            var componentUserControl = GetComponentUserControl();
            if (componentUserControl == null)
            {
                return;
            }
            componentUserControl.ShowProgress(componentId);
        }

        public void HideProgress(string componentId)
        {
            var componentUserControl = GetComponentUserControl();
            if (componentUserControl == null)
            {
                return;
            }
            componentUserControl.HideProgress(componentId);
        }
        
        /// <summary>
        /// Clearing selectTab makes the next SetComponentTab call switch even to the tab that was
        /// selected before, and the browser is blanked.
        /// </summary>
        public void ResetSelectTab()
        {
            var componentUserControl = GetComponentUserControl();
            if (componentUserControl == null)
            {
                return;
            }

            componentUserControl.selectTab = string.Empty;
            componentUserControl.SetWebBrowserUrl(string.Empty);
        }

        public void RefreshWebview()
        {
            var componentUserControl = GetComponentUserControl();
            if (componentUserControl == null)
            {
                return;
            }

            componentUserControl.RefreshWeb();
        }
    }
}
