/*
 * Hosts a WebBrowser showing the material pages and a label listing materials still being
 * inserted. The page gets this control as its script object, so page script can call public
 * methods such as InsertComponent, which hands the JSON to ComponentInsertManager. Tab choices and
 * suggestions build a page address carrying the user token and go through SetWebBrowserUrl, which
 * records PageUrl. Every change to the browser or the progress list runs on the control's UI
 * thread through OnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Quasaren.Minedex.PPT.Config;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Helper.AliOSS;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.UI.Control
{
    /// <summary>
    /// Content of the task pane: the material pages, which call InsertComponent through
    /// window.external, and a progress line for the materials being inserted.
    /// </summary>
    [ComVisible(true)]
    public class ComponentUserControl : UserControl
    {
        /// <summary>
        /// Last tab passed to ChooseComponentTab, or empty after ShowComponentSuggest.
        /// </summary>
        public string selectTab = string.Empty;

        /// <summary>
        /// The address the page was last sent to.
        /// </summary>
        public string PageUrl { get; private set; }

        private readonly WebBrowser webBrowser = new WebBrowser { Dock = DockStyle.Fill };
        private readonly Label progressLabel = new Label { Dock = DockStyle.Top, Visible = false };
        /// <summary>
        /// Ids of inserts under way, in order; duplicates are kept, so an id shown twice needs two
        /// HideProgress calls to leave the list.
        /// </summary>
        private readonly List<string> progressIds = new List<string>();

        public ComponentUserControl()
        {
            // Page script reaches this object's public methods; this needs the class to stay
            // ComVisible.
            webBrowser.ObjectForScripting = this;
            // The fill-docked browser is added before the top-docked label, so the label keeps its
            // strip and the browser takes the rest.
            Controls.Add(webBrowser);
            Controls.Add(progressLabel);
            // The pane starts on a blank page.
            SetWebBrowserUrl(string.Empty);
        }

        public void ChooseComponentTab(string componentTab)
        {
            // Recorded before the page loads, unknown ids included.
            selectTab = componentTab;
            switch (componentTab)
            {
                case "collection":
                    LoadComponentPage(UrlConfig.ComponentCollectionWebUrl, CommonConstant.ComponentCollection);
                    break;
                case "downloadList":
                    LoadComponentPage(UrlConfig.ComponentDownloadWebUrl, CommonConstant.ComponentDownloadList);
                    break;
                // Any other id, empty or null included, opens the material library.
                default:
                    LoadComponentPage(UrlConfig.ComponentLibWebUrl, CommonConstant.ComponentLib);
                    break;
            }
        }

        /// <summary>
        /// The suggest page is no tab, so the next tab click always loads its page.
        /// </summary>
        public void ShowComponentSuggest(string text)
        {
            selectTab = string.Empty;
            // A null segmentation result becomes an empty q parameter; the segmented text is
            // escaped before it goes into the query.
            var segText = ComponentApi.ComponentSegText(text, string.Empty);
            SetWebBrowserUrl($"{UrlConfig.ComponentSuggestWebUrl}?token={UserInfoUtil.GetUserToken()}&q={Uri.EscapeDataString(segText ?? string.Empty)}");
        }

        public void InsertComponent(string componentJson)
        {
            ComponentInsertManager.Instance().InsertComponent(componentJson);
        }

        public void ShowProgress(string componentId)
        {
            OnUiThread(() =>
            {
                // The list is only changed inside OnUiThread, so these two methods never touch it
                // from two threads at once.
                progressIds.Add(componentId);
                UpdateProgress();
            });
        }

        public void HideProgress(string componentId)
        {
            OnUiThread(() =>
            {
                // Remove drops only the first match and ignores an id that is not in the list.
                progressIds.Remove(componentId);
                UpdateProgress();
            });
        }

        /// <summary>
        /// An empty url blanks the page.
        /// </summary>
        public void SetWebBrowserUrl(string url)
        {
            // PageUrl holds the target at once, before navigation has finished; null and empty
            // both give about:blank.
            PageUrl = string.IsNullOrEmpty(url) ? "about:blank" : url;
            OnUiThread(() => webBrowser.Navigate(PageUrl));
        }

        public void RefreshWeb()
        {
            OnUiThread(() => webBrowser.Refresh());
        }

        private void LoadComponentPage(string url, string category)
        {
            // For example, the collection tab with token tok-u1001 gives the collection address
            // followed by ?token=tok-u1001&category=collectionBox.
            SetWebBrowserUrl($"{url}?token={UserInfoUtil.GetUserToken()}&category={category}");
        }

        private void UpdateProgress()
        {
            // With ids m1 and m2 the text ends in "m1, m2"; once the list is empty the label is
            // hidden and its stale text is not seen.
            progressLabel.Text = "正在插入素材 " + string.Join(", ", progressIds);
            progressLabel.Visible = progressIds.Count > 0;
        }

        private void OnUiThread(Action action)
        {
            // Invoke blocks until the UI thread has run the action. Before the handle exists
            // InvokeRequired is false, so calls like the one in the constructor run directly on
            // the caller.
            if (InvokeRequired)
            {
                Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
