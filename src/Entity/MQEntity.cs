/*
 * Envelope and payload types for messages sent over a message channel. MQSubscribeMessage
 * registers a client id for an event name. MQPublishMessage carries one event, and its body is
 * held as a string in event_body. The *EventBody classes hold the payload fields for ribbon
 * actions, new windows, logins and insert results. Every field except the envelope's broadcast
 * flag, call id and reply flag is a string, so numbers such as window sizes are stored as text.
 */
using System;
using Newtonsoft.Json;
using NetOffice.PowerPointApi.GlobalHelperModules;
using Quasaren.Minedex.PPT.Constant;
using Quasaren.Minedex.PPT.Util;

namespace Quasaren.Minedex.PPT.Entity
{
    /// <summary>
    /// Insert result fields. percent and state are strings, and nothing here parses them.
    /// </summary>
    internal class MQMinedexInsertResultEventBody 
    {
        public string sortid;
        public string id;
        public string percent;
        public string state;
        public string msg;
    }

    /// <summary>
    /// Login body with one extra field, status, which this class sets itself. The other arguments
    /// pass through to MQLoginEventBody.
    /// </summary>
    internal class MQDaiteLoginEventBody : MQLoginEventBody
    {
        public string status;
        public string centerid;

        /// <summary>
        /// The status argument sits between password and userid here, which differs from the base
        /// constructor's order, so positional calls must follow this list.
        /// </summary>
        public MQDaiteLoginEventBody(string sortId, string type,string account, string password, string status, string userid, string minedex_id) : base(sortId, type, account, password, userid, minedex_id)
        {
            this.status = status;
        }
    }

    internal class MQLoginEventBody
    {
        public string userid;
        public string minedex_id;
        public string sortid;
        public string type;
        public string account;
        public string password;

        public MQLoginEventBody(string sortId, string type, string account, string password, string userid, string minedex_id)
        {
            this.sortid = sortId;
            this.type = type;
            this.account = account;
            this.password = password;
            this.userid = userid;
            this.minedex_id = minedex_id;
        }
    }

    internal class MQNewWindowEventBody
    {
        public string sortid;
        public string load_url;
        public string window_x;
        public string window_y;
        public string window_width;
        public string window_height;
        public string window_title;
        public string show_header;
        public string title_bar_color;
        public string window_insert_after;
        public string no_mask;
        
        /// <summary>
        /// Sets only the sort id, URL, title and size, so position, header, colour, insert-after
        /// and mask stay null. Width and height become decimal text, so 320 becomes "320".
        /// </summary>
        public MQNewWindowEventBody(string url, string title, int width, int height)
        {
            sortid = MQRibbonConstant.SortIdNewWindow;
            load_url = url;
            window_title = title;
            window_width = Convert.ToString(width);
            window_height = Convert.ToString(height);
        }
    }

    internal class MQRibbonEventBody
    {
        public string sortid;
        public string restype;
        public string is_office;
        public string office_version;
        public string ppt_full_name;
        public string minedex_id;
        public string client_caller;
        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        public string data = "";

        /// <summary>
        /// Reads the host each time a body is built. is_office is "1" under Microsoft Office and
        /// "0" otherwise. The version and the converted full name of the active presentation come
        /// from the running application, and the user id comes from stored user info. Because it
        /// reads ActivePresentation, a presentation is expected to be open.
        /// </summary>
        public MQRibbonEventBody(string sortId, string resType)
        {
            this.sortid = sortId;
            this.restype = resType;
            if (SystemInfoUtil.IsMSOffice())
            {
                this.is_office = "1";
            }
            else
            {
                this.is_office = "0";
            }

            this.office_version = GlobalModule.Version;
            this.ppt_full_name = CommonUtil.ConvertFilePath(GlobalModule.ActivePresentation.FullName);
            this.minedex_id = UserInfoUtil.GetUserId();
            this.client_caller = "minedex_ppt";

        }
    }

    internal class MQPublishMessage
    {
        public string action;
        public bool broad_cast;
        public int call_id;
        public bool need_return;
        public string client_id;
        public string event_name;
        public string event_body;

        /// <summary>
        /// Defaults are: not broadcast, call id 0, a reply requested, and an empty body. event_body
        /// is a string, so a payload object has to be serialized before it is stored there.
        /// </summary>
        public MQPublishMessage(string action,string eventName, string clientId)
        {
            this.action = action;
            this.event_name = eventName;
            this.client_id = clientId;
            this.broad_cast = false;
            this.call_id = 0;
            this.need_return = true;
            this.event_body = "";
        }
    }

    internal class MQSubscribeMessage
    {
        public string action;
        public string client_id;
        public string event_name;

        /// <summary>
        /// action is always the subscribe constant. Only the event name and the client id vary.
        /// </summary>
        public MQSubscribeMessage(string eventName, string clientId)
        {
            this.action = MQActionConstant.Subscribe;
            this.event_name = eventName;
            this.client_id = clientId;
        }

    }
}
