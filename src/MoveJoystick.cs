using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Movement pad under touch control: a drag drives HeroTank.MoveTo and the release stops the tank.
/// </summary>
public class MoveJoystick : BaseJoystick
{
	protected HeroTank heroTank;

	private void Start()
	{
		heroTank = FindObjectOfType<HeroTank>();
		base.Start();
	}

	public override void TouchMoved(PointerEventData data, Vector2 axis)
	{
		heroTank.MoveTo(axis);
	}

	public override void TouchEnded(PointerEventData data, Vector3 pos)
	{
		heroTank.MoveTo(Vector2.zero);
	}
}
