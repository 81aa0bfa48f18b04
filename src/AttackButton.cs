/*
 * On touch controls only, passes the raw screen position of each press on this element to
 * HeroTank.CalculateAngleTower with the flag true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AttackButton : MonoBehaviour {
	[HideInInspector]
	public HeroTank heroTank;

	void Start()
	{
		heroTank = FindObjectOfType<HeroTank>();

		if (OthersManager.IsTouchControl())
		{
			EventTrigger t = GetComponent<EventTrigger>();

			EventTrigger.Entry downEntry = new EventTrigger.Entry();
			downEntry.eventID = EventTriggerType.PointerDown;
			downEntry.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
			t.triggers.Add(downEntry);
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		heroTank.CalculateAngleTower(data.position, true);
	}
}
