/*
 * Renders a camera into a square render texture and publishes that texture, plus the camera's
 * position and orthographic size, as global shader values; it also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChocolateEffectController : MonoBehaviour
{
    [SerializeField]
    private Camera m_FxCamera;
    [SerializeField]
    private int m_renderTexPixelSize = 256;

    private RenderTexture m_Tex;

    private void OnEnable()
    {
        // The texture is created only once, so enabling the component again only refreshes the two
        // camera globals below.
        if (m_Tex == null)
        {
            m_Tex = new RenderTexture(m_renderTexPixelSize, m_renderTexPixelSize, 0);
            m_FxCamera.targetTexture = m_Tex;
            Shader.SetGlobalTexture("_ChocolateRenderTex", m_Tex);
        }

        Shader.SetGlobalVector("_CameraPosition", m_FxCamera.transform.position);
        Shader.SetGlobalFloat("_CameraSize", m_FxCamera.orthographicSize);
    }

    private void OnDestroy()
    {
        if (m_Tex != null)
        {
            m_Tex.Release();
            if (m_FxCamera != null)
            {
                m_FxCamera.targetTexture = null;
            }
            DestroyImmediate(m_Tex);
            m_Tex = null;
        }
    }
}
