/*
 * Tints an Image with the color ColorManager returns for a stored key, at Start and whenever
 * ChangeColor stores a new key; it also runs in the editor and does nothing when no Image is set.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpriteColorer : MonoBehaviour
{
  [SerializeField]
  private string m_ColorKey;
  [SerializeField]
  private Image m_Image;

  public SpriteColorer()
  {
  }

  private void Start()
  {
    this.SetColor();
  }

  public void ChangeColor(string colorKey)
  {
    this.m_ColorKey = colorKey;
    this.SetColor();
  }

  private void SetColor()
  {
    if (!((Object) this.m_Image != (Object) null))
      return;
    ((Graphic) this.m_Image).color = ColorManager.GetColor(this.m_ColorKey);
  }
}
