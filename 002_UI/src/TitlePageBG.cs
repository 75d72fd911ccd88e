/*
 * Title screen background. Start shows the render of the world that holds the last level played,
 * treating anything below 1 as level 1. Update waits m_Timer seconds, then fires the animator's
 * "happy" trigger and a sound once. Emit starts both liquid emitters.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePageBG : MonoBehaviour
{
	[SerializeField]
	Image m_Render;

	[SerializeField]
	Animator m_Anim;

	public Transform m_CupRoot;
	public Camera m_3DCamera;

	[SerializeField]
	TitleEmitter m_MilkEmitter;
	[SerializeField]
	TitleEmitter m_CoffeeEmitter;

	[SerializeField]
	float m_Timer = 1.5f;

	void Start()
	{
		if (m_Render == null)
			return;

		int levelIndex = Mathf.Max(Player.CurrentUser.m_LastLevel, 1);

		LevelData data = LevelDataDB.ByLevelIndex(levelIndex);
		if (data == null)
			return;
		
		WorldData worldData = WorldDataDB.Get(data.WorldID);
		if(worldData == null)
			return;

		m_Render.sprite = Resources.Load<Sprite>(Core.Str.Build("Art/LocationRenders/", worldData.WorldRender));
	}

	void Update()
	{
		// The countdown runs only while positive, so the trigger and sound fire once, on the frame
		// it reaches zero or below.
		if (m_Timer > 0.0f)
		{
			m_Timer -= Time.deltaTime;
			if (m_Timer <= 0.0f)
			{
				m_Anim.SetTrigger("happy");
                Singleton<AudioManager>.Instance.PlaySound("ui_fillindicator_full");
            }
		}
	}

	public void Emit()
	{
		m_MilkEmitter.StartEmission();
		m_CoffeeEmitter.StartEmission();
	}
}
