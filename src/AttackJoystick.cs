/*
 * Turret joystick built on BaseJoystick's hooks. A drag aims the turret with the flag false, at
 * the hero's screen position plus the knob's offset. A press released without any drag aims with
 * true. For Curve and MineCurve shells, RefreshTransformAim also moves transformAim2 to set the
 * throw range.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Джойстик башни.
/// </summary>
public class AttackJoystick : BaseJoystick
{
	protected bool isMoved;
	protected HeroTank heroTank;

	private void Start()
	{
		heroTank = FindObjectOfType<HeroTank>();
		base.Start();
		RefreshTransformAim(new Vector2());
	}

	//=======================================
	//            TouchBegan
	//=======================================
	public override void TouchBegan(PointerEventData data)
	{
		isMoved = false;
	}

	//=======================================
	//            TouchMoved
	//=======================================
	public override void TouchMoved(PointerEventData data, Vector2 axis)
	{
		isMoved = true;

		Vector3 heroPos = Camera.main.WorldToScreenPoint(heroTank.transform.position);
		heroTank.CalculateAngleTower(heroPos + centerJoystick.rectTransform.localPosition, false);
		RefreshTransformAim(axis);
	}

	//=======================================
	//            TouchDragEnded
	//=======================================
	public override void TouchEnded(PointerEventData data, Vector3 pos)
	{
		// isMoved is cleared on each press and set by any drag, so only a plain tap gets here.
		// Straight shells use pos, the last drag's offset, which a tap keeps from the previous
		// touch.
		if (!isMoved)
		{
			Vector3 heroPos = Camera.main.WorldToScreenPoint(heroTank.transform.position);
			if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.MineCurve)
			{
				heroTank.CalculateAngleTower(Camera.main.WorldToScreenPoint(heroTank.transformAim2.position), true);
			}
			else
			{
				heroTank.CalculateAngleTower(heroPos + pos, true);
			}
		}
	}

	private void RefreshTransformAim(Vector2 axis)
	{
		if (heroTank.typeBullet == HeroTank.TypeBullets.Curve || heroTank.typeBullet == HeroTank.TypeBullets.MineCurve)
		{
			// Range is 20 units per unit of tilt, with a floor of 3. Tilt 0.5 gives 10, and tilt
			// 0.1 gives 2, raised to 3.
			float axisMagnitude = Mathf.Max(3f, axis.magnitude * 20f);
			heroTank.transformAim2.localPosition = new Vector3(-axisMagnitude, 0, 0);
		}
	}
}
