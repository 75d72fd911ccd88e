/*
 * Holds a build's environment, type, build number and svn number as an asset.
 */
using UnityEngine;

public class BuildSettings : ScriptableObject
{
    public string build_env = string.Empty;
    public string build_type = string.Empty;
    public int build_num = 0;
    public int svn_num = 0;
}
