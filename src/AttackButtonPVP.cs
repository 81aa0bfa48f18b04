using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Класс реализации кнопки атаки
/// </summary>
public class AttackButtonPVP : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Ссылка на танк героя
    /// </summary>
    [HideInInspector]
    public HeroTankPVP heroTank;

    /// <summary>
    /// Aims the tower at the press point and tries to fire in the same call. Nothing happens until
    /// heroTank is assigned.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        if (heroTank)
        {
            heroTank.CalculateAngleTower(data.position, true, true);
        }
    }
}
