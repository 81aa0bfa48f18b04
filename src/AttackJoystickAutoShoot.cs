/*
 * Turret joystick that keeps shooting while held. A press schedules Shoot after half a second,
 * Shoot aims with true and reschedules itself every half second, and release cancels the chain.
 * Curved shells aim at transformAim2, and straight ones at the hero's screen position plus
 * lastPos.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Джойстик башни.
/// </summary>
public class AttackJoystickAutoShoot : AttackJoystick
{
    /// <summary>
    /// Kept between touches, so shots taken before the first drag of a new touch reuse the previous
    /// offset, which starts at zero.
    /// </summary>
    private Vector3 lastPos = Vector3.zero;

	//=======================================
	//            TouchBegan
	//=======================================
	public override void TouchBegan(PointerEventData data)
	{
        base.TouchBegan(data);

		// автоматический выстрел.
        Invoke("Shoot", 0.5f);
	}

	//=======================================
	//            TouchMoved
	//=======================================
	public override void TouchMoved(PointerEventData data, Vector2 axis)
	{
        base.TouchMoved(data, axis);
        // lastPos holds the knob's offset in pixels, as the base class aims with it.
        lastPos = centerJoystick.rectTransform.localPosition;
	}

	//=======================================
	//            TouchDragEnded
	//=======================================
	public override void TouchEnded(PointerEventData data, Vector3 pos)
	{
		// Marking the touch as moved stops the parent's TouchEnded from adding a tap shot on
		// release.
		isMoved = true;
		base.TouchEnded(data, pos);
		
        // отменяем автоматический выстрел.
        CancelInvoke("Shoot");
	}

    private void Shoot()
    {
        Vector3 heroPos = Camera.main.WorldToScreenPoint(heroTank.transform.position);
        if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.MineCurve)
        {
            heroTank.CalculateAngleTower(Camera.main.WorldToScreenPoint(heroTank.transformAim2.position), true);
        }
        else
        {
            heroTank.CalculateAngleTower(heroPos + lastPos, true);
        }

        Invoke("Shoot", 0.5f);
    }
}
