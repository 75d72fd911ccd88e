/*
 * Base menu component that keeps an open/close state and delegates animation to an optional
 * MenuAnimation. Setup stores the data, activates the object and runs subclass setup, then opens
 * the menu with or without animation. CloseMenu mirrors this and tells the MenuManager once
 * closing completes. The generic subclass registers itself with the manager in Awake, deactivates,
 * and casts incoming data to its own type before calling OnSetup.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(SafeZoneLayout))]
public abstract class GameMenu : MonoBehaviour
{
    #region Properties

    public enum MenuStateEnum
    {
        Closed,
        Closing,

        Open,
        Opening,

        Background
    }

    public virtual MenuManager.MenuTypes MenuType { get; protected set; }

    public MenuStateEnum MenuState
    {
        get { return m_MenuState; }
    }

    #endregion

    #region Vars

    private Canvas m_Canvas;

    [SerializeField]
    protected MenuAnimation m_Animation;

    private IMenuData m_Data;

    /// <summary>
    /// Uninitialized, so it starts as Closed, the first enum member.
    /// </summary>
    protected MenuStateEnum m_MenuState;

    #endregion

    #region Functions
    
    internal protected abstract void InternalSetup(IMenuData menuData);

    #endregion

    #region Setup
    
    /// <summary>
    /// Looked up lazily and cached; RequireComponent ensures a Canvas exists on this object.
    /// </summary>
    public Canvas Canvas
    {
        get
        {
            if (m_Canvas == null)
            {
                m_Canvas = transform.GetComponent<Canvas>();
            }
            return m_Canvas;
        }
    }

    /// <summary>
    /// The object is activated before InternalSetup; without an animation, or with skipAnim, the
    /// menu is already Open when this returns.
    /// </summary>
    public void Setup(IMenuData data, bool skipAnim = false)
    {
        m_Data = data;

        gameObject.SetActive(true);

        InternalSetup(m_Data);

        if (m_Animation != null && !skipAnim)
        {
            m_MenuState = MenuStateEnum.Opening;
			// State stays Opening until the animation invokes OpenFinished.
			m_Animation.PlayOpen(OpenFinished);
		}
        else
        {
            OpenFinished();
        }
    }

    public void OpenFinished()
    {
        m_MenuState = MenuStateEnum.Open;
    }

    protected virtual void Update()
    {
    }

    public virtual void CloseMenu()
    {
        if (m_Animation != null)
        {
            m_MenuState = MenuStateEnum.Closing;
			m_Animation.PlayClose(FinishClose);
		}
        else
        {
            FinishClose();
        }
    }

    /// <summary>
    /// Reports this menu's concrete type to the manager, then runs the OnClosed hook.
    /// </summary>
    void FinishClose()
    {
        m_MenuState = MenuStateEnum.Closed;
        StaticManager<MenuManager>.Instance.CloseMenu(this.GetType());
        OnClosed();
    }

    protected virtual void OnClosed()
    {
    }

    public virtual void HandleEscape()
    {
        CloseMenu();
    }

    // Menu is backgrounded because a new menu of equal priority or higher was spawned
    public void MenuBackgrounded(bool animate)
    {
        // Plays the close animation with no completion callback, so FinishClose does not run and
        // the manager is not asked to close the menu.
        if (animate && m_Animation != null)
        {
            m_Animation.PlayClose(null);
        }

        m_MenuState = MenuStateEnum.Background;
        OnBackgrounded();
    }

    protected virtual void OnBackgrounded()
    {
    }
    #endregion
}

public abstract class GameMenu<T> : GameMenu where T : class, IMenuData
{
    private T m_MenuData;

    #region Properties

    public T MenuData
    {
        get { return m_MenuData; }
    }

    #endregion

    public abstract void RegisterMenu();
    protected abstract void OnSetup(T menuData);

    #region Unity Functions

    public void Awake()
    {
        // Registers, then deactivates, so the menu stays hidden until Setup re-activates it.
        StaticManager<MenuManager>.Instance.RegisterMenu(this);
        gameObject.SetActive(false);
    }

    #endregion

    protected sealed override void Update()
    {
    }

    #region Setup

    protected internal sealed override void InternalSetup(IMenuData menuData)
    {
        // The as-cast yields null for data of another type, and OnSetup then receives null.
        m_MenuData = menuData as T;
        OnSetup(m_MenuData);
    }

    #endregion
}

public class NullMenuData : IMenuData
{

}
