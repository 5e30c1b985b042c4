/*
 * Shows short localized tip messages that rise on screen. The first read of Instance fetches the
 * UI from UIManager, initializes it, and shows or hides it according to the static mIsUsePopupTips
 * flag. ShowQuickTips turns a localization key into text, takes a pooled item and parents it under
 * QuickTipsRoot.
 */
using RaldaDor;
using UnityEngine;

public class UIPopupTips : BaseUI
{
    private static UIPopupTips mInstance;
    public static UIPopupTips Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = Singleton<UIManager>.Instance.GetUI<UIPopupTips>();
                mInstance.Init();
                if (mIsUsePopupTips)
                    mInstance.Show();
                else
                    mInstance.Hide();
            }
            return mInstance;
        }
    }
    private Transform mQuickTipsRoot;
    protected override void OnInit(params object[] parameters)
    {
        base.OnInit(parameters);
        mQuickTipsRoot = GetComponentByName<Transform>("QuickTipsRoot");
    }
    public void ShowQuickTips(string content)
    {
        content = Singleton<DataConfig>.Instance.GetLocalization(content);
        PopupTipsItem item = Singleton<GameObjectManager>.Instance.GetObject<PopupTipsItem>("ViewItem/PopupTipsItem");
        item.SetRoot(mQuickTipsRoot);
        // With a screen height of 1920, the two positions passed are y = 480 and y = 580.
        Vector3 startPos = Vector3.up * Singleton<UIManager>.Instance.SCREEN_SIZE.y / 4;
        item.SetData(content, startPos, startPos + Vector3.up * 100);
    }
    private static bool mIsUsePopupTips = true;
}
