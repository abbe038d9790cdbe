/*
 * Silences unused-variable and unused-field warnings for this file, then defines invulnerability
 * source codes.
 */
using UnityEngine;

#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

/// <summary>
/// No member is zero, so an unset value matches no named member.
/// </summary>
public enum InvulnerabilityType
{
    Shield = 1,
    Revive = 2,
    Weapon = 3,
    Van = 4,
    Other = 255,
}
