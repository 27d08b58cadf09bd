/*
 * Collects one purchase request into settable properties: the product, its price and currency,
 * quantities, the game server and role, order and user ids, and an extension string. It flattens
 * them into a single JSON object string. QuickAndroid.Pay sends that string, together with the
 * platform value, to the native pay method. No field is checked or required here.
 */
using System.Collections.Generic;

namespace DranoZa
{
    public class PayParams
    {

        public PayParams()
        {

        }
        /*iap ID*/
        public string  productID
        {
            get; set;
        }
        public string productName
        {
            get; set;
        }
        public string productDesc
        {
            get;set;
        }
        /*商品价*/
        public double price
        {
            set; get;
        }
        /*币种*/
        public string currency
        {
            set; get;
        }
        /*购买数量 一般为1*/
        public int buyNum
        {
            set; get;
        }
        /// <summary>
        /// An int, so the JSON carries it as a number, not as text.
        /// </summary>
        public int coinNum
        {
            set; get;
        }


        /// <summary>
        /// This is a string here, while StatData.serverID is an int. Code that fills both from one
        /// source has to convert between the two.
        /// </summary>
        public string serverID
        {
            set; get;
        }
        public string serverName
        {
            set; get;
        }
        public string roleID
        {
            set; get;
        }
        public string roleName
        {
            set; get;
        }
        /// <summary>
        /// Set as an int, unlike roleID and roleName, which are strings.
        /// </summary>
        public int roleLevel
        {
            set; get;
        }

        /// <summary>
        /// Kept as a string, so any VIP label or number text is passed on as given.
        /// </summary>
        public string vip
        {
            set; get;
        }

        public string orderID
        {
            set; get;
        }

        public string userID
        {
            set; get;
        }

        public string extension
        {
            set; get;
        }





        /// <summary>
        /// All sixteen keys are written whatever their values. Unset strings appear as null and
        /// unset numbers as 0, so the receiver sees a full object every time.
        /// </summary>
        public string ToJsonStr(){

            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("productID", productID);
            data.Add("productName", productName);
            data.Add("productDesc", productDesc);

            // price stays a double with no rounding, so a value such as 6.5 is sent as it is.
            data.Add("price", price);
            data.Add("currency", currency);
            data.Add("buyNum", buyNum);
            data.Add("coinNum", coinNum);

            data.Add("serverID", serverID);
            data.Add("serverName", serverName);
            data.Add("roleID", roleID);
            data.Add("roleName", roleName);
            data.Add("roleLevel", roleLevel);
            data.Add("vip", vip);

            data.Add("orderID", orderID);
            data.Add("userID", userID);
            data.Add("extension", extension);

            return Common.MiniJSON.Json.Serialize(data);

        }


    }
}
