/*
 * Declares health and armor image references, a ragdoll reference and two private fill targets,
 * none of which the methods shown here read or write.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
    #region Variable

    public Image imageHealth;
    public Image imageArmor;

    public Ragdoll ragdoll;

    /// <summary>
    /// Nothing in this class assigns these, so they stay at their default of zero.
    /// </summary>
    private float needFilledHealth;
    private float needFilledArmor;

    #endregion

    #region Init APA
    #region Mono
    private void Awake()
    {
    }

    public void RefreshHealthBar(float filled)
    {
    }
    #endregion
    #endregion

    #region Mono
    private void Update()
    {
    }
    #endregion

    #region Public
    public void SetRagdoll(Ragdoll value)
    {
    }

    public void Refresh()
    {
    }
    #endregion
}
