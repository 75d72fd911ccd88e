/*
 * Shows a one-time intro card for a prop. It loads the image under "Intro/", localizes the title
 * and description when present, and records a wallet key named after the image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropIntroData : IMenuData {
	public string m_Image;
	public string m_Title;
	public string m_Description;
}

public class MenuPropIntro : PopupMenu<PropIntroData> {
	[SerializeField] private Image m_Image;
	[SerializeField] private Text m_Title;
	[SerializeField] private Text m_Description;

	// Use this for initialization
	protected override void OnSetup(PropIntroData menuData) {
		m_Image.sprite = Resources.Load<Sprite>("Intro/" + menuData.m_Image);
		// An empty or null title or description is shown as blank instead of being localized.
		m_Title.text = string.IsNullOrEmpty(MenuData.m_Title) ? string.Empty : LocUtil.Localize(MenuData.m_Title);
		m_Description.text = string.IsNullOrEmpty(MenuData.m_Description) ? string.Empty : LocUtil.Localize(MenuData.m_Description);
		// The image name doubles as the wallet key that marks this intro as seen.
		Player.UserWallet.AddKey(menuData.m_Image);
		Singleton<AudioManager>.Instance.PlaySound("ui_chalkboard", -1);
	}

	public void OnCloseButton() {
		Singleton<AudioManager>.Instance.PlayButtonSound(AudioManager.ButtonSoundType.BUTTON_GENERIC);
		CloseMenu();
	}
}
