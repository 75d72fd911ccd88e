/*
 * Sets up the liquid effect at startup. A dedicated camera renders particles into a screen-sized
 * texture. Above Low quality, a second camera renders a normal texture. Both feed the liquid
 * material, which is shown on a quad placed m_LiquidDepth in front of the main camera and sized to
 * fill the view at that depth. On screens whose height-to-width ratio exceeds 1920/1080, it first
 * moves this object and scales the coffee machine to compensate. The instance is exposed
 * statically so other code can read the textures, and OnDestroy releases them.
 */
using UnityEngine;

using Core;

public class RenderTextureManager : MonoBehaviour
{
    /// <summary>
    /// Height-to-width reference ratio of about 1.778, compared against Screen.height /
    /// Screen.width in Awake.
    /// </summary>
    private static readonly float BASE_ASPECT_RATIO = 1920 / (float)1080;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; the static getters read it without a null check, so
    /// they need Awake to have run.
    /// </summary>
    private static RenderTextureManager s_Singleton = null;

    public static RenderTextureManager Instance
    {
        get { return s_Singleton; }
    }

    [SerializeField] private Transform m_CoffeeMachineCenter = null;
    [SerializeField] private Camera m_ParticleCamera = null;
    [SerializeField] private Camera m_ParticleNormalCamera = null;
    [SerializeField] private Material m_LiquidMaterial = null;
    [SerializeField] private Material m_LiquidMaterialNoNormals = null;
    [SerializeField] private Material m_ParticleNormalMaterial = null;
    [SerializeField] private Material m_RenderTextureDebugMaterial = null;
    [SerializeField] private Material m_RenderTextureNormalDebugMaterial = null;
    [SerializeField] private MeshRenderer m_SourceQuad = null;
    [SerializeField] private float m_LiquidDepth = 15;
    private RenderTexture m_RenderTexture = null;
    private RenderTexture m_NormalRenderTexture = null;

    public static RenderTexture GetParticleTexture()
    {
        return s_Singleton.m_RenderTexture;
    }

    /// <summary>
    /// Null at Low quality, where no normal texture is created.
    /// </summary>
    public static RenderTexture GetParticleNormalTexture()
    {
        return s_Singleton.m_NormalRenderTexture;
    }

    void Awake()
    {
        s_Singleton = this;

        var mainCamera = Camera.main;

        // This is to account for unique apsect rations on mobile
        var screenAspectRatio = Screen.height / (float)Screen.width;
        // Only proportionally taller screens are adjusted; for example, 2340x1080 gives 2.167,
        // which is above 1.778.
        if (screenAspectRatio > (BASE_ASPECT_RATIO + Util.EPSILON)) // 16:9
        {
            // Scale Coffee Machine
            var projectionAspectRatio = screenAspectRatio / BASE_ASPECT_RATIO;
            var angleTan = Util.Tan(0.5f * mainCamera.fieldOfView);
            var screenHeight = 1 / angleTan;
            var centerDistance = angleTan * transform.localPosition.z;
            var distanceDelta = projectionAspectRatio * centerDistance - centerDistance;
            // angleTan cancels out here, so deltaPos equals (projectionAspectRatio - 1) *
            // localPosition.z; for example, 0.219 * 10 ≈ 2.19 when z is 10.
            var deltaPos = distanceDelta / angleTan;
            transform.localPosition += deltaPos * transform.forward;
            m_CoffeeMachineCenter.localScale = projectionAspectRatio * Vector3.one;
            // The liquid plane depth shrinks by the same deltaPos, for example from 15 to about
            // 12.81.
            m_LiquidDepth -= deltaPos;
        }

        // Matches the screen resolution, with no depth buffer and 8 bits per RGBA channel.
        m_RenderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
        m_RenderTexture.Create();
        m_ParticleCamera.targetTexture = m_RenderTexture;
        m_ParticleCamera.enabled = true;
        m_ParticleCamera.gameObject.SetActive(true);
        // Lower depth renders earlier, so the particle texture (main - 2) and the normal texture
        // (main - 1) are filled before the main camera draws the quad that samples them.
        m_ParticleCamera.depth = mainCamera.depth - 2f;

        // Above Low quality, the material that also reads normals is chosen; otherwise the
        // no-normals variant is used, and it only receives _RenderTex1.
        var liquidMaterial = QualityManager.Setting > QualityManager.QualitySetting.Low ? m_LiquidMaterial : m_LiquidMaterialNoNormals; ;
        liquidMaterial.SetTexture("_RenderTex1", m_RenderTexture);
        if (QualityManager.Setting > QualityManager.QualitySetting.Low)
        {
            m_NormalRenderTexture = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            m_NormalRenderTexture.Create();
            m_ParticleNormalCamera.targetTexture = m_NormalRenderTexture;
            m_ParticleNormalCamera.enabled = true;
            m_ParticleNormalCamera.gameObject.SetActive(true);
            m_ParticleNormalCamera.depth = mainCamera.depth - 1f;

            liquidMaterial.SetTexture("_RenderTex2", m_NormalRenderTexture);
            m_ParticleNormalMaterial.SetTexture("_RenderTex1", m_RenderTexture);
        }
        else
        {
            // Without a normal texture, the normal camera is switched off and
            // m_NormalRenderTexture stays null.
            m_ParticleNormalCamera.enabled = false;
        }

        // Viewport (1,1) is the top-right corner. Dividing m_LiquidDepth by the cosine between
        // that corner ray and the camera forward gives the ray length at which the ray meets the
        // plane m_LiquidDepth ahead.
        var upperRightViewportRay = mainCamera.ViewportPointToRay(Vector3.one);
        var normal = mainCamera.transform.forward;
        var cosTheta = Vector3.Dot(normal, upperRightViewportRay.direction);
        var dist = 1 / cosTheta * m_LiquidDepth;
        // Vector from the plane's centre to that corner; doubling its right and up components
        // gives the visible width and height at that depth, which become the quad's scale.
        var offsetDirection = dist * upperRightViewportRay.direction - m_LiquidDepth * normal;
        var size = new Vector3(2 * Vector3.Dot(mainCamera.transform.right, offsetDirection),
                               2 * Vector3.Dot(mainCamera.transform.up, offsetDirection), 1);



        var liquidQuad = Instantiate(m_SourceQuad);
        liquidQuad.name = "LiquidQuad";
        liquidQuad.material = liquidMaterial;
        // The quad is centred on the camera axis at the liquid depth; SetParent afterwards keeps
        // this world position.
        liquidQuad.transform.position = mainCamera.transform.position + m_LiquidDepth * normal;
        liquidQuad.transform.localScale = size;
        liquidQuad.transform.SetParent(transform);
        liquidQuad.gameObject.SetActive(true);

        // In the editor only, side-by-side quads show the raw particle texture and, above Low
        // quality, the normal texture, offset by 1.25 and 2.5 quad widths along world right.
        if (Application.isEditor)
        {
            m_RenderTextureDebugMaterial.SetTexture("_MainTex", m_RenderTexture);
            var debugQuad01 = Instantiate(m_SourceQuad);
            debugQuad01.name = "DebugQuad01";
            debugQuad01.material = m_RenderTextureDebugMaterial;
            debugQuad01.transform.position = mainCamera.transform.position + m_LiquidDepth * normal;
            debugQuad01.transform.position += 1.25f * size.x * Vector3.right;
            debugQuad01.transform.localScale = size;
            debugQuad01.transform.SetParent(transform);
            debugQuad01.gameObject.SetActive(true);


            if (QualityManager.Setting > QualityManager.QualitySetting.Low)
            {
                m_RenderTextureNormalDebugMaterial.SetTexture("_MainTex", m_NormalRenderTexture);
                var debugQuad02 = Instantiate(m_SourceQuad);
                debugQuad02.name = "DebugQuad02";
                debugQuad02.material = m_RenderTextureNormalDebugMaterial;
                debugQuad02.transform.position = mainCamera.transform.position + m_LiquidDepth * normal;
                debugQuad02.transform.position += 2.5f * size.x * Vector3.right;
                debugQuad02.transform.localScale = size;
                debugQuad02.transform.SetParent(transform);
                debugQuad02.gameObject.SetActive(true);
            }
        }
    }

    void OnDestroy()
    {
        // Awake creates m_RenderTexture unconditionally, while the normal texture exists only
        // above Low quality, hence the null check below.
        m_RenderTexture.Release();
        m_RenderTexture = null;

        if (m_NormalRenderTexture != null)
        {
            m_NormalRenderTexture.Release();
            m_NormalRenderTexture = null;
        }

        if (s_Singleton != null)
        {
            s_Singleton = null;
        }
    }
}
