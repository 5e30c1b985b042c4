/*
 * Static helpers for a Unity UI game: clamping numbers, formatting durations and large numbers,
 * relayering hierarchies, parsing hex colors and nested JSON integer arrays, placing two UI
 * elements side by side, and converting between DateTime and Unix seconds. The methods share no
 * state, and JsonToDListForInt only calls TryJsonToDListForInt and drops its success flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace P.Tools
{
    public class GameUtils
    {
        public static float NumberLimit(float val, float min, float max)
        {
            if (val < min) return min;
            if (val > max) return max;
            return val;
        }

        /// <summary>
        /// 把时间转换成00:11:12形式 /或者11:12
        /// </summary>
        /// <param name="second"></param>
        /// <param name="bForceHour"></param>
        /// <param name="bForceMin"></param>
        /// <returns></returns>
        public static string ConvertTime2(long second, bool bForceHour = true, bool bForceMin = true)
        {
            // Splits the total into hours, minutes and leftover seconds, so 3725 gives h=1, m=2,
            // s=5 and prints "1:02:05". With bForceHour false, 125 gives "02:05", but any nonzero
            // hour is still printed. Hours are never zero-padded.
            long h = second / 3600;
            long m = (second - h * 3600) / 60;
            long s = second - h * 3600 - m * 60;
            string str = string.Empty;

            if (bForceHour || h > 0)
            {
                str += h + ":";
            }
            if (bForceMin || m > 0)
            {
                if (m < 10)
                {
                    str += "0" + m + ":";
                }
                else
                {
                    str += m + ":";
                }
            }
            if (s < 10)
            {
                str += "0" + s;
            }
            else
            {
                str += s;
            }
            return str;
        }

        /// <summary>
        /// 修改层级
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="layer"></param>
        /// <param name="force"></param>
        public static void ChangeLayer(Transform tran, int layer, bool force = false)
        {
            if (tran == null)
            {
                return;
            }
            // Unless force is set, nothing is done when the root already has the layer, so
            // children on other layers keep them in that case.
            if (!force && tran.gameObject.layer == layer)
            {
                return;
            }
            tran.gameObject.layer = layer;

            // Passing true includes inactive children, and the returned array also holds the root
            // itself, so the whole hierarchy ends on the new layer.
            Transform[] childArray = tran.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < childArray.Length; i++)
            {
                Transform t = childArray[i];
                if (t.gameObject.layer != layer)
                {
                    t.gameObject.layer = layer;
                }
            }
        }

        /// <summary>
        /// 解析颜色字符串
        /// </summary>
        /// <param name="hexStr"></param>
        /// <returns></returns>
        public static Color ConverHexToColor(string hexStr)
        {
            // Prefixes "#" so bare hex digits such as FF8800 parse too; the success flag of
            // TryParseHtmlString is not checked.
            if (!hexStr.StartsWith("#"))
            {
                hexStr = "#" + hexStr;
            }
            Color color = Color.white;
            ColorUtility.TryParseHtmlString(hexStr, out color);
            return color;
        }

        /// <summary>
        /// 从json格式的多维数组[[1101001,2000,21005,1],[11,22,3]]中获取int数组
        /// </summary>
        public static bool TryJsonToDListForInt(string jsonStr, out List<List<int>> dList)
        {
            // dList is created before any parsing, so it is never null on return; outer elements
            // that are not arrays are skipped, and each inner element is cast to int.
            dList = new List<List<int>>();
            var json = LitJson.JsonMapper.ToObject(jsonStr);
            if (json != null && json.IsArray)
            {
                foreach (LitJson.JsonData son in json)
                {
                    if (son.IsArray)
                    {
                        var sList = new List<int>();
                        foreach (LitJson.JsonData e in son)
                            sList.Add((int)e);
                        dList.Add(sList);

                    }
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// 数字转换
        /// </summary>
        /// <param name="d">值</param>
        /// <param name="units">换算单位</param>
        /// <param name="triggerNum">超过多少后触发换算</param>
        /// <param name="bit">以进制增加单位</param>
        /// <returns></returns>
        public static string ConverNumber(decimal d, string[] units, int triggerNum, int bit)
        {
            // Values below triggerNum get thousands separators and no decimals. Otherwise the
            // first unit i with d < 10^((i+1)*bit) is chosen, and d is divided by 10^(i*bit). With
            // bit 3 and units {"", "K", "M"}, 1500000 fails 10^3 and 10^6 but passes 10^9 at i=2,
            // so it becomes 1500000/10^6, which prints as "1.5M". Values beyond the last unit give
            // an empty string.
            if (d < triggerNum)
            {
                return d.ToString("N0");
            }
            for (int i = 0; i < units.Length; i++)
            {
                if ((double)d < System.Math.Pow(10, (i + 1) * bit))
                {
                    return (d / (decimal)Mathf.Pow(10, i * bit)).ToString("#0.##") + units[i];
                }
            }
            return string.Empty;
        }

        public static List<List<int>> JsonToDListForInt(string jsonStr)
        {
            List<List<int>> result;
            TryJsonToDListForInt(jsonStr, out result);
            return result;
        }
        public static void SetUI2Center(MaskableGraphic ui1, MaskableGraphic ui2, int spacing)
        {
            var text1 = ui1 as Text;
            var text2 = ui2 as Text;

            // A Text element uses its preferred width when that is positive; any other element, or
            // a Text with no preferred width, uses sizeDelta.x. The width is then scaled by
            // localScale.x.
            float width1 = text1 == null || text1.preferredWidth <= 0 ? ui1.rectTransform.sizeDelta.x : text1.preferredWidth;
            width1 *= ui1.rectTransform.localScale.x;
            float width2 = text2 == null || text2.preferredWidth <= 0 ? ui2.rectTransform.sizeDelta.x : text2.preferredWidth;
            width2 *= ui2.rectTransform.localScale.x;

            // The spacing is split in proportion to the widths, and the pair is laid out around x
            // = 0. For widths 100 and 300 with spacing 40, spacing1 is 10 and spacing2 is 30. That
            // puts ui1 at -200+50-10 = -160 and ui2 at 200-150+30 = 80. Only x changes; y keeps
            // its value.
            float spacing1 = spacing * width1 / (width1 + width2);
            float spacing2 = spacing * width2 / (width1 + width2);

            float width = width1 + width2;

            ui1.rectTransform.anchoredPosition = new Vector2(-width / 2 + width1 / 2 - spacing1, ui1.rectTransform.anchoredPosition.y);
            ui2.rectTransform.anchoredPosition = new Vector2(width / 2 - width2 / 2 + spacing2, ui2.rectTransform.anchoredPosition.y);
        }

        public static void SetImageGray(GameObject buttonGo, bool isGray, bool canClick)
        {
            var image = buttonGo.GetComponent<Image>();
            image.color = isGray ? Color.gray : Color.white;
            image.raycastTarget = canClick;
        }

        /// <summary>
        /// 获取文件名
        /// </summary>
        /// <param name="path">文件绝对路径或相对路径</param>
        /// <returns>文件名</returns>
        public static string GetFileName(string path)
        {
            // Backslash is tried before slash, and a path with neither separator is returned
            // whole; "a/b.txt" gives "b.txt".
            var index = path.LastIndexOf('\\');
            if (index == -1)
                index = path.LastIndexOf('/');
            if (index >= 0)
            {
                return path.Substring(index + 1);
            }
            return path;
        }

        /// <summary>
        /// 基准时间 UTC 1970:1:1 0:0:0
        /// 把DateTime转化为unix时间戳, 计算时间间隔
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static long ToUnixTimestamp(DateTime target)
        {
            //将目标时间转化为UTC时间，然后与原基准时间UTC 1970:1:1 0:0:0 相减， 得到tick数；
            //再除以10000000，得到秒数
            return (target.ToUniversalTime().Ticks - 621355968000000000) / 10000000;
        }

        public static DateTime ToLocalDateTime(long target)
        {
            // Reverses ToUnixTimestamp with the same tick offset and ticks per second, building a
            // UTC DateTime before converting it to local time.
            var d = new DateTime(621355968000000000 + target * 10000000, DateTimeKind.Utc);
            return d.ToLocalTime();
        }

        public static GameObject GetGameObjectByName(string name, Transform root)
        {
            // Transform.Find also accepts slash-separated paths below root; a null root or no
            // match gives null.
            Transform tran = root == null ? null : root.Find(name);
            return tran == null ? null : tran.gameObject;
        }

        public static T GetComponentByName<T>(string name, Transform root) where T : Component
        {
            Transform tran = root == null ? null : root.Find(name);
            return tran == null ? null : tran.GetComponent<T>();
        }
    }
}
