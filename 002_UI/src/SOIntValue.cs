/*
 * Menu-creatable asset holding a single int value.
 */
using UnityEngine;

[CreateAssetMenu]
public class SOIntValue : SOValue<int>
{

}
