/*
 * Serializable server payload that adds a social link string and a max level to the base payload.
 */
using System;

[Serializable]
public class ServerGetUserPayload : BaseServerPayload
{
    public string social_link;
    public int max_level;
}
