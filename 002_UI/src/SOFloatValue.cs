/*
 * Menu-creatable asset holding a single float value.
 */
using UnityEngine;

[CreateAssetMenu]
public class SOFloatValue : SOValue<float>
{

}
