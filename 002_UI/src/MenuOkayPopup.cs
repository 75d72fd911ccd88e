/*
 * Shows a modal message popup that freezes game time while it is open. OnSetup pauses time and
 * stores the caller's action. ButtonClicked runs that action before closing, and OnClosed resumes
 * time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OkayPopupData : IMenuData {
	public string m_Header;
	public string m_Desc;
	public string m_Image;
	public Action m_CloseAction;
}

public class MenuOkayPopup : PopupMenu<OkayPopupData> {
	[SerializeField] private Image m_Icon;
	[SerializeField] private Text m_Header;
	[SerializeField] private Text m_Desc;
	[SerializeField] private GameObject m_Button;

	private Action m_OnCloseAction;

	// Use this for initialization
	protected override void OnSetup(OkayPopupData menuData) {
		// Time is frozen until OnClosed restores it to LevelManager.s_MaxTimeScale, not to any
		// earlier value.
		Time.timeScale = 0f;

		m_Icon.gameObject.SetActive(!string.IsNullOrEmpty(menuData.m_Image));
		m_Icon.sprite = Resources.Load<Sprite>("Art/" + menuData.m_Image);
		m_Header.text = LocUtil.Localize(menuData.m_Header);
		m_Desc.text = LocUtil.Localize(menuData.m_Desc);
		m_OnCloseAction = menuData.m_CloseAction;

		// Without a close action there is no button, so this popup cannot be dismissed from its
		// own button.
		m_Button.SetActive(menuData.m_CloseAction != null);
	}

	protected override void OnClosed() {
		base.OnClosed();
		Time.timeScale = LevelManager.s_MaxTimeScale;
	}

	public void ButtonClicked() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);

		if (m_OnCloseAction != null) {
			m_OnCloseAction();
		}

		CloseMenu();
	}
}
