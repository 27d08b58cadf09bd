/*
 * GameTools is a static set of helpers: pixel and scale conversion, a 0–360 angle, iTween scale
 * and move tweens, ShareSDK content building, texture scaling, digit drawing and merging, time
 * text, GBK-width truncation and URL parsing. The tweens report completion through ITweenHelper, a
 * component that iTween calls back by the method name "oncomplete" and that removes itself once it
 * has fired. Shake is a singleton with no timer of its own, so some caller must call Update every
 * frame for it to notice a sudden upward jump in acceleration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using cn.sharesdk.unity3d;
using Common;
using Common.Log;
using Common.Res;
using Common.MiniJSON;

using AidTools;

namespace Game
{
    static class GameTools
    {
        /// <summary>
        /// This is a linear scan that stops at the first match; an empty array returns false.
        /// </summary>
        public static bool ArrayContains (int[] arr, int v) {
            int i = 0;

            for (i = 0; i < arr.Length; i++) {
                if (arr[i] == v) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A zero input returns 0 straight away; any other value is divided by the shared
        /// Constant.PIXELS2SCALE ratio, and Scale2Pixels below does the inverse multiplication.
        /// </summary>
        public static float Pixels2Scale(float pixels) {
            float scale = 0f;

            if (pixels != 0) {
                scale = pixels / Constant.PIXELS2SCALE;
            }

            return scale;
        }

        public static float Scale2Pixels(float scale) {
            float pixels = 0f;
            
            if (scale != 0) {
                pixels = scale * Constant.PIXELS2SCALE;
            }

            return pixels;
        }

        /// <summary>
        /// 两个向量(360度角)
        /// </summary>
        /// <param name="from_"></param>
        /// <param name="to_"></param>
        /// <returns></returns>
        public static float Angle360(Vector3 from_, Vector3 to_) {
            // Vector3.Angle only gives 0–180, so the sign of the cross product's z picks the side.
            // For (1,0,0) to (0,-1,0), z is -1 and the result is 360-90=270. Parallel vectors give
            // z of 0 and take the else branch, so equal directions return 360 and opposite ones
            // return 180.
            if (Vector3.Cross(from_, to_).z > 0) {
                return Vector3.Angle(from_, to_);   
            }
            else {
                return 360 - Vector3.Angle(from_, to_);
            }
        }

        /// <summary>
        /// With toOne set, the object scales from zero up to one with an overshooting ease;
        /// otherwise it scales from one down to zero. Either way the tween lasts 0.2 s. A null or
        /// destroyed object gets no tween, but onCompleted is still invoked at once.
        /// </summary>
        public static void TweenScale(this GameObject go, bool toOne = true, Action<GameObject> onCompleted = null, bool resetOnStart = false) {
            if (!go) {
                if (onCompleted != null) {
                    onCompleted.Invoke(go);
                }

                return;
            }

            // The starting scale is forced first so the tween always covers the full range,
            // whatever the current scale is.
            go.transform.localScale = toOne ? Vector3.zero : Vector3.one;
            if (resetOnStart) {
                // Passing false to iTween.Stop stops tweens on this object only, not on its
                // children.
                iTween.Stop(go, false);
            }
            var ht = iTween.Hash(
                "time", 0.2f,
                "scale", toOne ? Vector3.one : Vector3.zero,               
                "easetype", toOne ? iTween.EaseType.easeOutBack : iTween.EaseType.easeInBack);

            if (onCompleted != null) {
                // iTween sends this method name to the GameObject when the tween ends, and
                // ITweenHelper.oncomplete receives it.
                ht.Add("oncomplete", "oncomplete");
                var helper = go.GetComponent<ITweenHelper>();
                if (!helper) {
                    helper = go.AddComponent<ITweenHelper>();
                }
                // This replaces any earlier callback on a reused helper, so only the latest caller
                // is notified.
                helper.OnTweenCompleted = g => {
                    UnityEngine.Object.Destroy(helper);
                    onCompleted.Invoke(go);
                };
            }
            iTween.ScaleTo(go, ht);
        }
    
        /// <summary>
        /// 缩略图名字，如：IMG_20160501_163355.png
        /// </summary>
        /// <returns></returns>
        public static string CreateImgName () {
            DateTime time = DateTime.Now;
            // The name has one-second resolution, so two calls in the same second produce the same
            // file name.
            string imageName = string.Format("IMG_{0}.png", time.ToString("yyyyMMdd_HHmmss"));
            return imageName;
        }

        /// <summary>
        /// 组装shareContent
        /// </summary>
        /// <param name="shareIconPath">分享的icon</param>
        /// <param name="shareBGPath">分享背景，存在则替代shareIconPath，用于微博等平台</param>
        /// <returns></returns>
        public static ShareContent GetContent (ShareConfig conf, string shareIconPath, string shareBGPath = null) {
            // Two contents are built. The default one carries the icon, and a second one carries
            // the short URL inside its text, the background image when one is given and a
            // different share type. The second one overrides selected platforms. A literal
            // backslash-n in the config text becomes a real line break.
            ShareContent shareContent = new ShareContent ();
            shareContent.SetText( conf.Text.Replace("\\n", "\n"));
            shareContent.SetComment( conf.Text.Replace("\\n", "\n"));
            shareContent.SetTitle( conf.Title.Replace("\\n", "\n") );
            // 与链接地址一致
            shareContent.SetTitleUrl (App.Game.AccountInfo.ShortUrl);
            shareContent.SetUrl(App.Game.AccountInfo.ShortUrl);
            shareContent.SetSite( conf.Title.Replace("\\n", "\n"));
            shareContent.SetSiteUrl (App.Game.AccountInfo.ShortUrl);
            shareContent.SetShareType(4);
            shareContent.SetImagePath (shareIconPath);

            ShareContent weiboContent = new ShareContent();
            // The short URL is appended on its own line, so the link survives on platforms that
            // keep only the text.
            weiboContent.SetText (conf.Text.Replace("\\n", "\n") + "\n" + App.Game.AccountInfo.ShortUrl);
            weiboContent.SetComment(conf.Text.Replace("\\n", "\n") + "\n" + App.Game.AccountInfo.ShortUrl);
            weiboContent.SetTitle( conf.Title.Replace("\\n", "\n") );
            weiboContent.SetTitleUrl (App.Game.AccountInfo.ShortUrl);
            weiboContent.SetSite( conf.Title.Replace("\\n", "\n"));
            weiboContent.SetSiteUrl (App.Game.AccountInfo.ShortUrl);
            weiboContent.SetUrl (App.Game.AccountInfo.ShortUrl);
            // 因为微博直接分享只能显示文字，在此换成图片（限制1M）
            weiboContent.SetImagePath (shareBGPath != null ? shareBGPath : shareIconPath);
            weiboContent.SetShareType(2);

            // The WeChat favorites, WeChat moments and QZone overrides are only set when a
            // background image exists; Weibo and Facebook always get the second content.
            if (shareBGPath != null) {
                // wechat favorites
                shareContent.SetShareContentCustomize (PlatformType.WeChatFavorites, weiboContent);
                // 图片分享需要选择appdata工程分享
                shareContent.SetShareContentCustomize (PlatformType.WeChatMoments, weiboContent);
                shareContent.SetShareContentCustomize (PlatformType.QZone, weiboContent);
            }
            // 微博
            shareContent.SetShareContentCustomize (PlatformType.SinaWeibo, weiboContent);
            // facebook
            shareContent.SetShareContentCustomize (PlatformType.Facebook, weiboContent);
            return shareContent;
        }

        /// <summary>
        /// 分享
        /// </summary>
        /// <param name="content">分享内容</param>
        public static void Share (ShareContent content) {
            // No platform list is passed, so ShareSDK shows its own list.
            App.ShareSdk.ShowPlatformList(null, content , 100, 100);
        }

        /// <summary>
        /// Maps the login platforms to LoginPIDs. Any other platform returns null, which callers
        /// must handle.
        /// </summary>
        public static string GetPid (this cn.sharesdk.unity3d.PlatformType type) {
            switch(type) {
                // from facebook
                // 弹出的分享列表没有FB...
                case PlatformType.Facebook:
                    return LoginPIDs.FACEBOOK;
                // form weibo
                case PlatformType.SinaWeibo:
                    return LoginPIDs.WEIBO;
                // from google+
                case PlatformType.GooglePlus:
                    return LoginPIDs.GOOGLE_PLUS;
                // from wechat
                case PlatformType.WeChat:
                    return LoginPIDs.WEIXIN;
                // from QQ
                case PlatformType.QQ:
                    return LoginPIDs.QQ;
                
                default:
                    return null;
            }
        }

        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="originalTexture"></param>
        /// <param name="scaleFactor"></param>
        /// <returns></returns>
        public static Texture2D ScaleTextureBilinear(this Texture2D originalTexture, float scaleFactor, bool destroyOrg = true) {
            // Each output side is the source side times the factor, rounded up; for a 10-pixel
            // width, 0.5 gives 5 and 1.5 gives 15.
            Texture2D newTexture = new Texture2D(Mathf.CeilToInt(originalTexture.width * scaleFactor), Mathf.CeilToInt(originalTexture.height * scaleFactor), TextureFormat.RGBA32, false);

            // Dividing by the factor maps each output pixel back to a source coordinate.
            float scale = 1 / scaleFactor;

            // The sample indices are clamped to the last row and column, so edge pixels reuse the
            // border instead of reading outside the texture.
            var maxX = originalTexture.width - 1;
            var maxY = originalTexture.height - 1;
 
            for (int y = 0; y < newTexture.height; y++)
            {
                for(int x = 0; x < newTexture.width; x++)
                {
                    // Bilinear Interpolation
                    float targetX = x * scale;
                    float targetY = y * scale;
                     
                    int x1 = Mathf.Min(maxX, Mathf.FloorToInt(targetX));
                    int y1 = Mathf.Min(maxY, Mathf.FloorToInt(targetY));
                    int x2 = Mathf.Min(maxX, x1 + 1);
                    int y2 = Mathf.Min(maxY, y1 + 1);
                     
                    // u and v are the fractional distances from the top-left sample, and the four
                    // weights sum to 1. For targetX 2.25, x1 is 2 and x2 is 3, so the left pixel
                    // weighs 0.75 and the right one 0.25 along that axis.
                    float u = targetX - x1;
                    float v = targetY - y1;
                    float w1 = (1 - u) * (1 - v);
                    float w2 = u * (1 - v);
                    float w3 = (1 - u) * v;
                    float w4 = u * v;
                    Color color1 = originalTexture.GetPixel(x1, y1);
                    Color color2 	= originalTexture.GetPixel(x2, y1);
                    Color color3 	= originalTexture.GetPixel(x1, y2);
                    Color color4 	= originalTexture.GetPixel(x2, y2);
                    Color color  = new Color(
                          Mathf.Clamp01(color1.r * w1 + color2.r * w2 + color3.r * w3 + color4.r * w4), 
                          Mathf.Clamp01(color1.g * w1 + color2.g * w2 + color3.g * w3 + color4.g * w4), 
                          Mathf.Clamp01(color1.b * w1 + color2.b * w2 + color3.b * w3 + color4.b * w4), 
                          Mathf.Clamp01(color1.a * w1 + color2.a * w2 + color3.a * w3 + color4.a * w4)
                     );
                    newTexture.SetPixel(x, y, color);
                }
            }

            // The original texture is destroyed by default, so callers that still need it must
            // pass false. Pixels here are written with SetPixel only, and Apply is never called,
            // so uploading the result to the GPU is left to the caller.
            if (destroyOrg) {
                UnityEngine.Object.Destroy(originalTexture);
            }
            return newTexture;
        }

        /// <summary>
        /// The PNG is written under Constant.IMAGEPATH, and the directory is created if it is
        /// missing. The returned path is available at once, before any album-save result comes
        /// back.
        /// </summary>
        public static string SaveSpriteToImage (Sprite sprite, string imageName, bool saveToAlbum = false) {
            if(!Directory.Exists(Constant.IMAGEPATH)) {
	            Directory.CreateDirectory(Constant.IMAGEPATH);
	        }
            string path = Constant.IMAGEPATH + imageName;

            // sprite.texture is the whole texture the sprite sits on, so for a packed sprite the
            // atlas is encoded, not just the sprite's own rectangle.
            File.WriteAllBytes(path, sprite.texture.EncodeToPNG());
            // 保存到相册
            if (saveToAlbum) {
                // 成功或者失败
                AidTools.AidTool.Instance.OnSavePhoto = msg => {
                    if (msg == "0") {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[21].Value);   
                    }
                    else {
                        App.Instance.ErrorTip.Show(ClientTextConfig.Dic[22].Value);   
                    }
                };
                AidTools.AidTool.Instance.SavePhoto(path);
            }
            return path;
        }

        /// <summary>
        /// 处理时间显示
        /// </summary>
        /// <param name="invervalSec"></param>
        /// <returns></returns>
        public static string GetShortTimeStr (long invervalSec, bool nearly = true) {
            // Splits seconds into units; 93784 s gives 1 day, 2 hours, 3 minutes and 4 seconds.
            int day = (int)(invervalSec / 86400L);
            int hour = (int)((invervalSec % 86400L) / 3600L);
            int minute = (int)((invervalSec % 3600L) / 60L);
            int second = (int)(invervalSec % 60L);

            // With nearly set, only the largest non-zero unit is shown; for 93784 s that is the
            // day text with 1.
            if (nearly) {
                if (day > 0) {
                    return string.Format(ClientTextConfig.Dic[50].Value, day);
                }

                if (hour > 0) {
                    return string.Format(ClientTextConfig.Dic[51].Value, hour);
                }

                if (minute > 0) {
                    return string.Format(ClientTextConfig.Dic[52].Value, minute);
                }

                return string.Format(ClientTextConfig.Dic[53].Value, second);
            }
            else {
                // The full form joins every non-zero unit from day downward with no separator.
                StringBuilder sb = new StringBuilder();

                if (day > 0) {
                    sb.Append(string.Format(ClientTextConfig.Dic[50].Value, day));
                }

                if (hour > 0) {
                    sb.Append(string.Format(ClientTextConfig.Dic[51].Value, hour));
                }

                if (minute > 0) {
                    sb.Append(string.Format(ClientTextConfig.Dic[52].Value, minute));
                }

                // The seconds part is always appended, so an input of 0 still yields the seconds
                // text with 0.
                sb.Append(string.Format(ClientTextConfig.Dic[53].Value, second));

                return sb.ToString();
            }
        }

    #region  for top5 - start
        /// <summary>
		/// 获取生成数字
		/// </summary>
		/// <param name="sp">用于提取数字像素值的碎片数字图</param>
		/// <param name="c"></param>
		/// <param name="p"></param>
		/// <returns></returns>
		public static Texture2D GetNumber (Sprite sp, Color c, int p, float size) {
			// Each character of p's decimal text must be a digit, which selects a slice from the
			// sprite's texture. Slice d starts at d*IMAGENUM_SIZE+4 and is 27 pixels wide. For
			// p=305, three slices are laid side by side into an 81-pixel-wide strip, which is then
			// scaled so its height becomes size.
			string op = p.ToString();
			char[] arr = op.ToCharArray();
			int len = 27;

			Texture2D tex = new Texture2D(op.Length * len, Constant.IMAGENUM_SIZE);
			for (int i = 0; i < arr.Length; i++) {
				Color[] colors = sp.texture.GetPixels(int.Parse(arr[i]+"") * Constant.IMAGENUM_SIZE + 4, 0, len, Constant.IMAGENUM_SIZE);
				for(int j = 0; j < colors.Length; j ++) {
					// Every pixel with any alpha is replaced whole by c, including c's alpha, so
					// soft edges take c's full opacity.
					if (colors[j].a != 0) {
						colors[j] = c;	
					}
				}
				tex.SetPixels(i * len, 0, len, Constant.IMAGENUM_SIZE, colors);
			}
            // false keeps tex alive inside the scaler, and tex is then destroyed explicitly just
            // below, once the scaled copy exists.
            Texture2D scaledTex = GameTools.ScaleTextureBilinear(tex, size/Constant.IMAGENUM_SIZE, false);

            if (tex) {
                UnityEngine.Object.Destroy(tex);
            }
			return scaledTex;
		}

        /// <summary>
        /// 合并两张图片
        /// </summary>
        /// <param name="bg"></param>
        /// <param name="bf"></param>
        /// <param name="px"></param>
        /// <param name="py"></param>
        /// <returns></returns>
        public static Texture2D MergeTexture (Texture2D bg, Texture2D bf, int px, int py) {
            // bg is changed in place and returned. Each pixel of bf with non-zero alpha overwrites
            // the bg pixel at (px+x, py+y) without blending, and fully transparent pixels are
            // skipped.
            for (int x = 0; x < bf.width; x++) 
			{
				for (int y = 0; y < bf.height; y++) 
				{
                    Color c = bf.GetPixel(x, y);
                    if (c.a != 0) {
					    bg.SetPixel(px + x, py + y, c);
                    }
				}
			}
            return bg;
        }

        /// <summary>
	    /// 长度 按 GBK-编码格式 截取字符串
	    /// </summary>
	    /// <param name="str">要截取的字符串</param>
	    /// <param name="limit">最大长度</param>
	    /// <returns>截取过后的字符串</returns>
	    public static string GetGBKLenLimitStr(string str, int limit)
	    {

		    // Characters below code 128 count as 1 and all others as 2. The string is cut before
		    // the first character that would go over the limit. For "ab中c", a limit of 3 gives
		    // "ab" and a limit of 4 gives "ab中".
		    int length = 0;
		    for (int i = 0; i < str.Length; i ++) 
		    {
			    int tempLen = 0;
			    if (((int) str[i]) < 128) 
			    {
				    // 英文
				    tempLen = 1;
			    }
			    else {
				    // 中文
				    tempLen = 2;
			    }

			    //如果越界则返回开始补全
			    if ((length + tempLen) > limit) 
			    {
                    // Substring(0, i) excludes the character that overflowed, so the result never
                    // exceeds the limit.
                    return str.Substring(0, i);
			    }

			    length += tempLen;
		    }

            return str;
    	}
        #endregion


        /// <summary>
        /// 获取一个完整的访问地址的各个组成部分.
        /// </summary>
        /// <param name="url">完整的访问地址,如:http://www.cnblogs.com?k1=v1&k1=v2&k2=v3&k3</param>
        /// <param name="baseUrl">完整地址中的基础地址部分,如http://www.cnblogs.com </param>
        /// <param name="nvc">完整地址中的参数部分,如k1=v1&k1=v2&k2=v3&k3 .
        ///     <remarks>
        ///     参数是一个Dictionary集合。例如：如果url值是“www.abc.com/MK_UfSearch/StockList.aspx?action=del&amp;secid=0.000547&amp;name=fff”，
        ///     那么调用后baseUrl的值就是“www.abc.com/MK_UfSearch/StockList.aspx”，而nvc的值是["action"]=del,["secid"]=0.000547,["name"]=fff
        ///     </remarks>
        /// </param>
        public static void ParseUrl(string url, out string baseUrl, out Dictionary<string, string> nvc)
        {
            // A null url throws, and an empty url gives an empty base and no parameters. For
            // "a.com?x=1&y=2", baseUrl is "a.com" and nvc holds x=1 and y=2.
            if (url == null)
                throw new ArgumentNullException("url");

            nvc = new Dictionary<string, string>();
            baseUrl = string.Empty;
            if (url == string.Empty)
                return;

            int questionMarkIndex = url.IndexOf('?');

            if (questionMarkIndex == -1)
            {
                baseUrl = url;
                return;
            }
            // A trailing '?' leaves the base set and the dictionary empty.
            baseUrl = url.Substring(0, questionMarkIndex);
            if (questionMarkIndex == url.Length - 1)
                return;
            string ps = url.Substring(questionMarkIndex + 1);

            // 开始分析参数对      
            Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.None);
            MatchCollection mc = re.Matches(ps);

            // Only key=value pairs with a word-character key and a non-empty value match, so a
            // bare "k3" is skipped. Values are not URL-decoded.
            foreach (Match m in mc)
            {
                // The indexer assigns, so a repeated key keeps its last value; in "k1=v1&k1=v2",
                // k1 ends up as v2.
                nvc[m.Result("$2")] = m.Result("$3");
            }
        }

        /// <summary>
        /// Moves the object in local space over the given time. The helper is always added, and the
        /// completion message is always requested, so the helper removes itself at the end of each
        /// move.
        /// </summary>
        public static void TweenMoveTo (GameObject obj, Vector3 localPosition, float time, Action<GameObject> onCompleted = null) {
            ITweenHelper helper = obj.GetComponent<ITweenHelper>();
            if (helper == null) {
                helper = obj.AddComponent<ITweenHelper>();
            }

            if (onCompleted != null) {
                // When onCompleted is null, an existing helper keeps whatever callback it already
                // had.
                helper.OnTweenCompleted = onCompleted;
            }

            Hashtable h = iTween.Hash();
            h.Add("oncomplete", "oncomplete");
            h.Add("time", time);

            h.Add("position", localPosition);
            h.Add("islocal", true);
            iTween.MoveTo(obj, h);
        }
    }

    /// <summary>
    /// iTween invokes oncomplete and onupdate by name through messages, which is why their
    /// lowercase names must match the hash values.
    /// </summary>
    public class ITweenHelper : MonoBehaviour
    {
        public Action<GameObject> OnTweenCompleted;
        public Action<float> OnTweenUpdate;

        /// <summary>
        /// The callback runs before the component destroys itself, and the next tween that needs a
        /// helper adds a fresh one.
        /// </summary>
        void oncomplete() {
            if (OnTweenCompleted != null) {
                OnTweenCompleted(gameObject);
            }

            Destroy(this);
        }

        void onupdate(float value) {
            if (OnTweenUpdate != null) {
                OnTweenUpdate(value);
            }
        }
    }

    /// <summary>
    /// Shake needs Update called once per frame from outside; it has no timer of its own.
    /// </summary>
    class Shake
    {
        private static Shake _instance;
        public static Shake Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Shake();
                }
                return _instance;
            }
        }

        public Action onShake;

        /// <summary>
        /// old_y carries the previous reading between calls, so the first call compares against 0.
        /// </summary>
        private float old_y = 0;
        private float new_y = 0;
        private float d_y = 0;

        public void Update()
        {
            // Only an upward jump of more than 0.8 in acceleration y between two calls counts. A
            // change from -0.9 to 0.1 is 1.0 and triggers; a downward change never does.
            new_y = Input.acceleration.y;
            d_y = new_y - old_y;
            old_y = new_y;

            if (d_y > 0.8f)
            {
                //震动
                Handheld.Vibrate();

                if (onShake != null)
                {
                    onShake();
                }
            }
        }
    }
}
