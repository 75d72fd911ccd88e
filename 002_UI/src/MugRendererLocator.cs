/*
 * Exposes a public, serialized list of mesh renderers.
 */
using System.Collections.Generic;
using UnityEngine;

public class MugRendererLocator : MonoBehaviour
{
    public List<MeshRenderer> m_Renderers;
}
