/*
 * Starts inserting a component described by a JSON string. It parses the string into Component and
 * returns quietly if that yields null. It uses webFile when file is empty and shows progress for
 * the component id. It then hands the component to the message-channel sender and calls
 * ComponentApi.DownloadComponent with the id. The single instance is created on the first Instance
 * call.
 */
using System;
using Quasaren.Minedex.PPT.Entity;
using Quasaren.Minedex.PPT.Helper.Http;
using Quasaren.Minedex.PPT.Helper.MQ;
using Quasaren.Minedex.PPT.Util;
using RestSharp;

namespace Quasaren.Minedex.PPT.Helper.AliOSS
{
    public class ComponentInsertManager
    {
        private static ComponentInsertManager componentInsertManager;
        private ComponentInsertManager()
        {
           
        }

        public static ComponentInsertManager Instance()
        {
            if (componentInsertManager == null)
            {
                componentInsertManager = new ComponentInsertManager();
            }
            return componentInsertManager;
        }

        public void InsertComponent(string componentStr)
        {
            var component = JsonUtil<Component>.DeserializeObject(componentStr);
            if (component == null)
            {
                return;
            }

            if (String.IsNullOrEmpty(component.file))
            {
                component.file = component.webFile;
            }

            global::Quasaren.Minedex.PPT.Addin.ShowProgress(component.id);
            MQSender.GetInstance().DownloadComponent(component);
            ComponentApi.DownloadComponent(component.id);
        }
    }
}
