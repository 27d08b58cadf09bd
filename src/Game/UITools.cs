/*
 * Gender sprites are kept in a three-slot cache that is filled asynchronously from the common
 * bundle, so GetGenderSprite returns null until its load has finished. SetIcon hides the image and
 * records the requested icon for it, then loads that icon's sprite from the SkinConfig bundle. The
 * sprite is applied only if it is still the latest request for that image. GetConstellationTxt
 * reads the client text table at a fixed offset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common.Res;

namespace Game
{
	class UITools
	{
        // for my change
        private static Sprite[] s_genderSprites = new Sprite[3]; 
        // The icon last asked for on each image, so a slower earlier load cannot overwrite it.
        private static Dictionary<Image, int> s_iconIDs = new Dictionary<Image, int>();
        public static void InitGenderSprites() {
            string p = ResPath.GetResUrl("sprites/ui/common.bundle");
            // Only empty slots are loaded, so repeated calls fetch just what is missing. A call
            // made while a load is still pending starts another load.
            if (!s_genderSprites[0]) {
                ResLoader.LoadRes<Sprite>("Secret", p, sp => {
                    s_genderSprites[0] = sp;        
                });
            }
            if (!s_genderSprites[1]) {
                ResLoader.LoadRes<Sprite>("Male", p, sp => {
                    s_genderSprites[1] = sp;        
                });
            }
            if (!s_genderSprites[2]) {
                ResLoader.LoadRes<Sprite>("Female", p, sp => {
                    s_genderSprites[2] = sp;        
                });
            }
        }
        

        public static Sprite GetGenderSprite(Gender gender) {
            // Indexes by the enum's integer value, and slots 0, 1 and 2 are filled with Secret,
            // Male and Female respectively.
            return s_genderSprites[(int)gender];
        }

        /// <summary>
        /// 设置头像
        /// </summary>
        /// <param name="iconID"></param>
        /// <param name="image"></param>
        public static void SetIcon (int iconID, Image image, bool setNativeSize = false) {
            SkinConfig item = SkinConfig.Dic.ContainsKey(iconID) ? SkinConfig.Dic[iconID] : null;
            // The image stays hidden until its sprite arrives; an iconID missing from SkinConfig
            // leaves it hidden.
            image.enabled = false;
            s_iconIDs[image] = iconID;
            if (item != null) {
                ResLoader.LoadRes<Sprite>(item.Head, ResPath.GetResUrl("sprites/snake/" + item.Bundle), (Sprite sp) => {
                    // After SetIcon(5, img) and then SetIcon(7, img), a late load for 5 finds 7
                    // recorded and is ignored.
                    if (sp && s_iconIDs[image] == iconID) {
                        image.sprite = sp;
                        image.enabled = true;
                        if (setNativeSize) {
                            image.SetNativeSize();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 获取星座文本
        /// </summary>
        /// <param name="constellation"></param>
        /// <returns></returns>
        public static string GetConstellationTxt (int constellation) {
            // The text id is the constellation plus 120, so constellation 0 reads entry 120.
            return ClientTextConfig.Dic[constellation + 120].Value;
        }
    }
}
