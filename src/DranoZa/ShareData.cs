/*
 * Describes one share request, with title, description, link and image URL. It serializes them
 * into the JSON string that QuickAndroid.Share hands to the native share method.
 */
using System.Collections.Generic;

namespace DranoZa
{
    public class ShareData
    {
        public ShareData()
        {

        }

        public string title
        {
            get;set;
        }
        public string desc
        {
            get; set;
        }
        public string shareUrl
        {
            get; set;
        }
        public string imageUrl
        {
            set; get;
        }

        /// <summary>
        /// Writes all four keys even when they are unset, so missing fields arrive as null.
        /// </summary>
        public string ToJsonStr(){

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("title", title);
            data.Add("desc", desc);
            data.Add("shareUrl", shareUrl);
            data.Add("imageUrl", imageUrl);
            return Common.MiniJSON.Json.Serialize(data);
        }
    }
}
