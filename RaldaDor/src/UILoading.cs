/*
 * Drives a loading panel with a caption and a progress slider. The Instance getter fetches the
 * panel from UIManager on first access and runs Init, which caches the child components and sizes
 * the two background halves. SetLoading then either shows the panel with new text and progress or
 * hides it.
 */
using RaldaDor;
using UnityEngine;
using UnityEngine.UI;

public class UILoading : BaseUI
{
	private static UILoading mInstance = null;
	private RectTransform mTopBG = null;
	private RectTransform mBottomBG = null;
	private Text mContent = null;
	private Slider mSlider = null;

	public static UILoading Instance
	{
		get 
		{
			if(null == mInstance)
			{
				mInstance = RaldaDor.Singleton<UIManager>.Instance.GetUI<UILoading>();
				mInstance.Init();
			}
			return mInstance;
		}
	}

	protected override void OnInit(params object[] parameters)
	{
		base.OnInit(parameters);

		mTopBG = GetComponentByName<RectTransform>("BG/Top");
		mBottomBG = GetComponentByName<RectTransform>("BG/Bottom");
		mContent = GetComponentByName<Text>("BG/Content");
		mSlider = GetComponentByName<Slider>("BG/Slider");

		mSlider.value = 0f;

		// Each half gets half the screen height and keeps its width. For example, a screen height
		// of 1920 gives 960 each, so together they fill the height.
		mTopBG.sizeDelta = new Vector2(mTopBG.sizeDelta.x, RaldaDor.Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2f);
		mBottomBG.sizeDelta = new Vector2(mBottomBG.sizeDelta.x, RaldaDor.Singleton<UIManager>.Instance.SCREEN_SIZE.y / 2f);
	}

	protected override void OnRecycle()
	{
		base.OnRecycle();
	}

	protected override void OnShown(params object[] parameters)
	{
		base.OnShown(parameters);
	}

	protected override void OnHiden(params object[] parameters)
	{
		base.OnHiden(parameters);
	}

	protected override void OnUpdate()
	{
		base.OnUpdate();
	}

	public void SetLoading(bool bShow, string content = "", float progress = 0f)
	{
		if(bShow)
		{
			mContent.text = content;
			// Slider clamps the value to its min–max range.
			mSlider.value = progress;
			Show();
		}
		else
		{
			Hide();
		}
	}
}
