/*
 * Packs three levels of report strings into a Msg and sends them through SDKManager.ReportEvent,
 * with lv1e as the event ID and lv2e as the key. Lv2 leaves the third level null, while Lv3 fills
 * it.
 */
using UnityEngine;

namespace UBDA
{
    public class Msg
    {
        public string lv1e;
        public string lv1c;
        public string lv2e;
        public string lv2c;
        public string lv3e;
        public string lv3c;
    }

    public class Sender
    {
        public Msg msg;
    }

    /// <summary>
    /// 传送信息
    /// </summary>
    public class Lv2 : Sender
    {
        public Lv2(string lv1e, string lv2e, string lv1c, string lv2c)
        {
            msg = new Msg
            {
                lv1e = lv1e,
                lv2e = lv2e,
                lv1c = lv1c,
                lv2c = lv2c
            };
        }
    }

    public class Lv3 : Sender
    {
        public Lv3(string lv1e, string lv2e, string lv3e, string lv1c, string lv2c, string lv3c)
        {
            msg = new Msg
            {
                lv1e = lv1e,
                lv2e = lv2e,
                lv3e = lv3e,
                lv1c = lv1c,
                lv2c = lv2c,
                lv3c = lv3c
            };
        }
    }

    public class ReportSender
    {
        public static void SendReport(Sender sender, bool bTop = false, string extraParam = "")
        {
            string report = string.Empty;
            if (bTop)
            {
                report = sender.msg.lv3e;
            }
            else
            {
                // Without bTop the value is lv3c, or extraParam when lv3c is empty. A Lv2 sender
                // always takes extraParam here, and with bTop it sends a null lv3e.
                report = string.IsNullOrEmpty(sender.msg.lv3c) ? extraParam : sender.msg.lv3c;
            }

            PSDK.SDKManager.Instance.ReportEvent(sender.msg.lv1e, sender.msg.lv2e, report, bTop);
        }
    }
}
