/*
 * Keeps one local account's identity (uid, name, guid, pid and a best length) and persists it in
 * Unity PlayerPrefs as a MiniJSON object stored under ACCOUNT_PREFIX plus the uid. LoadAccountInfo
 * rebuilds an instance from that entry. Bind, SetUName, a rising LocalMaxLength and a short-URL
 * reply each write the whole object back through Save and ToString. The account also builds a
 * share link. LongUrl feeds both the asynchronous short-URL request and CreateQrCode, which draws
 * a ZXing QR code into a reused texture, optionally stamps the head sprite in its centre, and
 * wraps the result as a sprite. SaveQrImg depends on CreateQrCode having run first, because it
 * exports that texture as a PNG.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Common;
using Common.Res;
using Common.Utils;
using Common.MiniJSON;
using ZXing;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using Logger = Common.Log.Logger;

namespace Game
{
    public class AccountInfo
    {
        private string _uid;
        private string _uname;
        private string _guid;
        private string _pid;
        private string _shortUrl;
        /// <summary>
        /// Best length recorded on this device. It is persisted with the other fields and, after
        /// loading, is raised only through LocalMaxLength.
        /// </summary>
        private int _localMaxLength;

        /// <summary>
        /// The QR texture and its sprite are created and destroyed by this class. _sprHead is
        /// assigned from outside and is only read here, not destroyed.
        /// </summary>
        private Texture2D _texQRCode;
        private Sprite _sprCode;
        private Sprite _sprHead;

        /// <summary>
        /// Used by LoadAccountInfo, which fills the fields straight from the saved JSON. Unlike the
        /// public constructor, it leaves _shortUrl unset.
        /// </summary>
        AccountInfo () { }
        public AccountInfo(string uid,string uname,string guid,string pid)
        {
            _uid = uid;
            _uname = uname;
            _guid = guid;
            _pid = pid;
            _shortUrl = string.Empty;
        }

        public string UID
        {
            get { return _uid; }
        }

        public string UName
        {
            get { return _uname; }
        }

        public string GUID
        {
            get { return _guid; }
        }

        public string PID
        {
            get { return _pid; }
        }

        public string ShortUrl
        {
            get { return _shortUrl; }
        }

        public Sprite SqrCode {
            get { return _sprCode; }
        } 

        public Sprite SprHead
        {
            set { _sprHead = value; }
            get { return _sprHead; }
        }

        public int LocalMaxLength
        {
            get { return _localMaxLength; }
            // Acts as a high-water mark: a lower or equal value is ignored, and a higher one is
            // stored and saved at once. For example, with 120 stored, setting 90 changes nothing,
            // while setting 150 stores 150 and rewrites the PlayerPrefs entry.
            set
            {  
                if (value > _localMaxLength)
                {
                    _localMaxLength = value;
                    Save();
                }
            }
        } 

        public string LongUrl
        {
            // Names starting with '#' are replaced by the uid in the link. For uid 42 and name
            // #guest, the query becomes ?uid=42&username=42.
            get
            {
                string longUrl = string.Format("{0}?uid={1}&username={2}", ExportSetting.DownloadUrl, this.UID,
                        this.UName.StartsWith("#") ? UID : this.UName);
                return longUrl;
            }
        }

        /// <summary>
        /// Returns null when no entry exists for the uid, since PlayerPrefs then yields an empty
        /// string. It also returns null when parsing fails, after logging the exception. Keys
        /// absent from the JSON leave their fields at their defaults. The short URL is not part of
        /// the saved JSON, so it is not restored here.
        /// </summary>
        public static AccountInfo LoadAccountInfo(string uid)
        {

            string value = PlayerPrefs.GetString(PrefDefs.ACCOUNT_PREFIX + uid);
            if (!string.IsNullOrEmpty(value))
            {
                AccountInfo acc = new AccountInfo();
                try
                {
                    Dictionary<string, object> json = (Dictionary<string, object>)Json.Deserialize(value);
                    if (json.ContainsKey("uid")) acc._uid = (string)json["uid"];
                    if (json.ContainsKey("uname")) acc._uname = (string)json["uname"];
                    if (json.ContainsKey("guid")) acc._guid = (string)json["guid"];
                    if (json.ContainsKey("pid")) acc._pid = (string)json["pid"];
                    if (json.ContainsKey("localMaxLength")) acc._localMaxLength = (int)json["localMaxLength"];
                    return acc;
                }
                catch (Exception e)
                {
                    Logger.Exception("load accountInfo error", e);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each of these setters writes the whole account through Save straight away, so
        /// PlayerPrefs holds the new values as soon as the call returns.
        /// </summary>
        public void Bind(string pid,string guid)
        {
            _pid = pid;
            _guid = guid;
            Save();
        }

        public void SetUName(string uname)
        {
            _uname = uname;
            Save();
        }

        /// <summary>
        /// Overwrites the entry keyed by the current uid. An account with a different uid gets a
        /// separate entry.
        /// </summary>
        public void Save()
        {
            PlayerPrefs.SetString(PrefDefs.ACCOUNT_PREFIX + _uid, ToString());
        }
        /// <summary>
        /// Destroys the QR sprite and texture when present. Both checks use Unity's object
        /// truthiness, which is false for missing or destroyed objects.
        /// </summary>
        public void ClearQrCode()
        {
            if (_sprCode) {
                GameObject.Destroy (_sprCode);
            }

            if (_texQRCode) {
                GameObject.Destroy (_texQRCode);
            }
        }
        /// <summary>
        /// Serialises exactly the five persisted fields. This string is what Save stores and what
        /// LoadAccountInfo parses back.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("uid", _uid);
            json.Add("uname", _uname);
            json.Add("guid", _guid);
            json.Add("pid", _pid);
            json.Add("localMaxLength", _localMaxLength);
            return Json.Serialize(json);
        }

        /// <summary>
        /// Starts an asynchronous request. ShortUrl keeps its previous value until the reply
        /// arrives and is saved.
        /// </summary>
        public void CreateShortUrl()
        {
            CreateSinaShortUrl();
        }

        private void CreateSinaShortUrl()
        {
            // A fresh GUID is appended to the long link. The whole link is then URL-encoded so its
            // own ? and & characters travel inside the single url_long parameter.
            string longUrlEx = string.Format("{0}&guid={1}", LongUrl, Common.Utils.SysUtil.CreateGUID());
            string longUrl = Common.Utils.SysUtil.UrlEncode(longUrlEx);
            string url = string.Format("{0}?source={1}&url_long={2}", ExportSetting.ShortUrlServiceUrl, "YOUR_SINA_APP_KEY", longUrl);
            Common.Res.ResLoader.LoadTxt(url, (text) =>
            {
                // The reply is expected as a JSON array whose first object carries url_short. Any
                // other shape is logged, and ShortUrl stays unchanged.
                List<object> list = Json.Deserialize(text) as List<object>;
                if (list != null)
                {
                    Dictionary<string, object> json = (Dictionary<string, object>)list[0];
                    _shortUrl = (string)json["url_short"];
                    Save();
                }
                else
                {
                    Logger.Error("get short url error:" + text);
                }
            });
        }

        /// <summary>
        /// Posts the long link, with a fresh GUID appended, as the form field url to
        /// Constant.BAIDU_CREATE_URL. A reply is accepted only when its status is 0, in which case
        /// tinyurl is stored and saved. Other statuses and the second callback only log an error.
        /// </summary>
        private void CreateBaiduShortUrl()
        {
            WWWForm form = new WWWForm();
            string longUrl = string.Format("{0}&guid={1}", LongUrl, Common.Utils.SysUtil.CreateGUID());
            form.AddField("url", longUrl);

            Common.Res.ResLoader.LoadTxt(
                       Constant.BAIDU_CREATE_URL,
                        (text) =>
                        {
                            object json = Common.MiniJSON.Json.Deserialize(text);
                            Dictionary<string, object> dic = json as Dictionary<string, object>;
                            if (int.Parse(dic["status"].ToString()) == 0)
                            {
                                _shortUrl = dic["tinyurl"].ToString();
                                Save();
                            }
                            else
                            {
                                Logger.Error("get short url error:" + text);
                            }
                        },
                        () =>
                        {
                            Logger.Error("get short url error");
                        },
                        null,
                        form
                    );
        }

        /// <summary>
        /// Creates the 256×256 texture once, without mipmaps and in linear space, and reuses it on
        /// later calls. The encoded content comes from LongUrl.
        /// </summary>
        public void CreateQrCode(string url)
        {
            if (!_texQRCode){
                _texQRCode = new Texture2D(256, 256, TextureFormat.RGB24, false, true);
            }

            // SetPixels32 needs exactly width×height colours, which is why the texture's own size
            // is handed to the encoder.
            Color32[] pixels = Encode(this.LongUrl, _texQRCode.width, _texQRCode.height);
            _texQRCode.SetPixels32(pixels);

            if (_sprHead) {
                // Copies only the sprite's rectangle out of its source texture. GetPixels requires
                // that texture to be readable.
                Color[] headPixels = _sprHead.texture.GetPixels((int)_sprHead.textureRect.x, (int)_sprHead.textureRect.y, (int)_sprHead.textureRect.width, (int)_sprHead.textureRect.height, 0);
                Texture2D tex2d = new Texture2D ((int)_sprHead.textureRect.width, (int)_sprHead.textureRect.height, TextureFormat.RGBA32, false, true);
                tex2d.SetPixels (headPixels);
                tex2d = GameTools.ScaleTextureBilinear (tex2d, 0.5f, true);
                // Centres the scaled head. If it ends up 64 pixels wide, headStartX is 128 − 32 =
                // 96, and the head covers columns 96 to 159.
                int headStartX = _texQRCode.width / 2 - tex2d.width / 2;
                int headStartY = _texQRCode.height / 2 - tex2d.height / 2;
                for (int i = 0; i < tex2d.width; i++) {
                    for (int j = 0; j < tex2d.height; j++) {
                        Color color = tex2d.GetPixel (i, j);
                        // Only pixels with some opacity overwrite the code, so transparent edges
                        // of the head leave the QR modules visible.
                        if (color.a > 0f) {
                            _texQRCode.SetPixel (i + headStartX, j + headStartY, color);
                        }
                    }
                }
                GameObject.Destroy (tex2d);
            }

            // Apply uploads all the SetPixels32 and SetPixel changes. Without it, the sprite would
            // show stale pixels.
            _texQRCode.Apply();

            // The old sprite is destroyed before a new one wraps the same texture, while the
            // texture itself is kept. Vector3.zero converts to a pivot of (0,0), the bottom-left
            // corner.
            if (_sprCode) {
                GameObject.Destroy (_sprCode);
            }

            _sprCode = Sprite.Create(_texQRCode, new Rect(0, 0, _texQRCode.width, _texQRCode.height), Vector3.zero);


        }

        /// <summary>
        /// Reads a whole file into memory, returning null when the path does not exist.
        /// </summary>
        byte[] LoadQrImg(string path)
        {
            if (System.IO.File.Exists(path))
            {
                System.IO.FileStream _fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                _fs.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] bytes = new byte[_fs.Length];
                _fs.Read(bytes, 0, (int)_fs.Length);
                _fs.Close();
                _fs.Dispose();
                _fs = null;
                return bytes;
            }
            return null;
        }

        /// <summary>
        /// Writes the current QR texture as a PNG under Constant.IMAGEPATH, creating the folder
        /// first if needed, then hands the file to AidTool.SavePhoto. The result handler is
        /// assigned before that call and replaces any earlier handler. A reply of "0" shows client
        /// text 21, and any other reply shows text 22.
        /// </summary>
        public void SaveQrImg()
        {
            if (_texQRCode == null)
            {
                Logger.Error("Save image error: QRCode texture is null");
                return;
            }
            if (!System.IO.Directory.Exists(Constant.IMAGEPATH))
            {
                System.IO.Directory.CreateDirectory(Constant.IMAGEPATH);
            }
            byte[] bytes = _texQRCode.EncodeToPNG();
            string name = GameTools.CreateImgName();
            string path = Constant.IMAGEPATH + name;
            System.IO.File.WriteAllBytes(path, bytes);
            Logger.Log("save image path:" + path);
            AidTools.AidTool.Instance.OnSavePhoto = (msg) =>
            {
                if (msg == "0")
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[21].Value);
                }
                else
                {
                    App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);
                }
            };
            AidTools.AidTool.Instance.SavePhoto(path);
        }

        private static Color32[] Encode(string textForEncoding,
            int width, int height)
        {
            var writer = new MultiFormatWriter();
            // Level Q keeps roughly a quarter of the codewords recoverable, leaving room for the
            // head image drawn over the centre. MARGIN is the quiet zone, measured in modules.
            var hints = new Dictionary<EncodeHintType, object>
            {
                {EncodeHintType.CHARACTER_SET, "UTF-8"},
                {EncodeHintType.ERROR_CORRECTION, ErrorCorrectionLevel.Q},
                {EncodeHintType.MARGIN, 1},
            };
            var result = writer.encode(textForEncoding,
                BarcodeFormat.QR_CODE,
                width, height, hints);
            // BarcodeWriter renders the bit matrix into the Color32 array that the texture
            // receives.
            var barcodeWriter = new BarcodeWriter();
            return barcodeWriter.Write(result);
        }
    
    }
}
