/*
 * Language choice button. It is drawn yellow when its language is the current setting, and a click
 * stores the language, applies it to I2 localization and reloads through LoadVelcro.
 */
using I2.Loc;
using UnityEngine;

public class LanguageMenuButton : MonoBehaviour
{
	[SerializeField]
	SpriteColorer m_Colorer;
	[SerializeField]
	string m_Language;


	void Start ()
	{
		m_Colorer.ChangeColor(Player.CurrentUser.Settings.m_Language == m_Language ? "ButtonYellow" : "HeaderBlue");
	}

	public void ClickButton()
	{
		Player.CurrentUser.Settings.m_Language = m_Language;
		LocalizationManager.CurrentLanguage = m_Language;
		GameStateManager.Instance.LoadVelcro();
	}
}
