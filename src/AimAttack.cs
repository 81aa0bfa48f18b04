/*
 * Aims the hero's turret each frame at the nearest enemy it can reach, and repeats that aim with
 * the flag true when the attached element is pressed. Update scans GameManager.instance.enemies,
 * keeps the closest one that IsRayCastEnemyTank accepts, and stores its position in
 * targetPositionWithRayCast. OnPointerDown reads that stored point instead of searching again.
 * With no target, both fall back to a point one unit to the hero's left, and both turn the world
 * point into screen coordinates for CalculateAngleTower.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Цель для боевой системы.
/// </summary>
public class AimAttack : MonoBehaviour
{
    [HideInInspector]
    public HeroTank heroTank;

    /// <summary>
    /// Vector3.zero here means the latest Update picked no enemy.
    /// </summary>
    private Vector3 targetPositionWithRayCast;

    public LayerMask maskEnemyTanksLayer;

    private void Start()
    {
        heroTank = FindObjectOfType<HeroTank>();

        EventTrigger t = GetComponent<EventTrigger>();

        EventTrigger.Entry optionsEntry = new EventTrigger.Entry();
        optionsEntry.eventID = EventTriggerType.PointerDown;
        optionsEntry.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        t.triggers.Add(optionsEntry);
    }

    //=======================================
    //             Update
    //=======================================
    private void Update()
    {
        if (heroTank)
        {
            targetPositionWithRayCast = Vector3.zero;

            foreach (var tank in GameManager.instance.enemies)
            {
                Vector3 startPos = heroTank.spawnerBulletTransform.position;
                Vector3 endPos = tank.transform.position;
                // Flattening the end point keeps the ray horizontal at the barrel's height.
                endPos.y = startPos.y;

                bool isRayCast = IsRayCastEnemyTank(startPos, endPos);
                // Curve and MineCurve shells skip the line-of-sight test, so every enemy counts as
                // reachable for them.
                if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.MineCurve)
                {
                    isRayCast = true;
                }

                if (isRayCast)
                {
                    if (targetPositionWithRayCast == Vector3.zero)
                    {
                        targetPositionWithRayCast = tank.transform.position;
                    }
                    else
                    {
                        // Distances are measured from the hero's body, not the spawner. A strictly
                        // nearer enemy replaces the stored one, and on a tie the earlier one
                        // stays.
                        float newDist = Vector3.Distance(heroTank.transform.position, tank.transform.position);
                        float currentDist = Vector3.Distance(heroTank.transform.position, targetPositionWithRayCast);
                        if (newDist < currentDist)
                        {
                            targetPositionWithRayCast = tank.transform.position;
                        }
                    }
                }
            }

            Vector3 targetPosition = targetPositionWithRayCast;
            if (targetPosition == Vector3.zero)
            {
                targetPosition = heroTank.transform.position - heroTank.transform.right;
            }

            Vector2 screenPosition = Camera.main.WorldToScreenPoint(targetPosition);
            heroTank.CalculateAngleTower(screenPosition, false);
        }
    }

    // Делаем raycast на найденных врагов для определения, есть ли пересечение с препятствиями (стенками).
    private bool IsRayCastEnemyTank(Vector3 startPos, Vector3 endPos)
    {
        RaycastHit hit;
        // Only the first collider in the mask within 100 units counts. Any Enemy-tagged hit gives
        // true, even when it is not the tank being tested. No hit leaves hit.transform null, which
        // gives false.
        Physics.Raycast(startPos, endPos - startPos, out hit, 100f, maskEnemyTanksLayer);
        if (hit.transform && hit.transform.tag == "Enemy")
        {
            return true;
        }
        return false;
    }

    //=======================================
    //             PointerDown
    //=======================================
    public void OnPointerDown(PointerEventData data)
    {
        if (heroTank)
        {
            Vector3 target = targetPositionWithRayCast;
            if (target == Vector3.zero)
            {
                target = heroTank.transform.position - heroTank.transform.right;
            }
            Vector2 screenPosition = Camera.main.WorldToScreenPoint(target);
            // Same aim point as Update, but this call passes true instead of false.
            heroTank.CalculateAngleTower(screenPosition, true);
        }
    }
}
