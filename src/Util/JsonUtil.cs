/*
 * UserInfoUtil tests the result for null, so for a reference type T a malformed stored value reads
 * the same as an absent one.
 */
using System;
using Newtonsoft.Json;

namespace Quasaren.Minedex.PPT.Util
{
    public static class JsonUtil<T>
    {
        /// <summary>
        /// Gives default(T) when the JSON doesn't parse.
        /// </summary>
        public static T DeserializeObject(string json)
        {
            // A null string makes Json.NET throw, which is caught below, so a missing value also
            // gives default(T).
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
