/*
 * On-screen stick. On touch controls, Start registers pointer events that move the knob image
 * inside a circle around its rest point and report to three overridable hooks. OnPointerDown
 * records the rest point and calls TouchBegan. OnDrag clamps the knob and calls TouchMoved with a
 * normalised axis. OnPointerUp snaps the knob back and calls TouchEnded with the knob's last local
 * offset. Subclasses act only through these hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseJoystick : MonoBehaviour
{
    public Image centerJoystick;
    protected RectTransform rectTransform;
    private Vector2 startCenterPosition;
    private Vector3 lastCenterPosition;
    private float maxRadius;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        // The knob's starting position is in screen space. Every drag is measured against this
        // point, taken again at each touch, since the pad may have moved to the other hand's side.
        startCenterPosition = centerJoystick.rectTransform.position;
        lastCenterPosition = Vector2.zero;
        // Half the pad's width times its world scale gives the reach in screen units: width 200 at
        // scale 1.5 allows 150.
        maxRadius = rectTransform.sizeDelta.x * rectTransform.lossyScale.x / 2f;

        if (OthersManager.IsTouchControl())
        {
            EventTrigger t = GetComponent<EventTrigger>();

            EventTrigger.Entry dragEntry = new EventTrigger.Entry();
            dragEntry.eventID = EventTriggerType.Drag;
            dragEntry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
            t.triggers.Add(dragEntry);

            EventTrigger.Entry downEntry = new EventTrigger.Entry();
            downEntry.eventID = EventTriggerType.PointerDown;
            downEntry.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
            t.triggers.Add(downEntry);

            EventTrigger.Entry upEntry = new EventTrigger.Entry();
            upEntry.eventID = EventTriggerType.PointerUp;
            upEntry.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
            t.triggers.Add(upEntry);
        }
    }

    //=======================================
    //            OnDragJoystick
    //=======================================
    public void OnDrag(PointerEventData data)
    {
        Vector2 deltaPos = data.position - startCenterPosition;
        float angle = Mathf.Atan2(deltaPos.y, deltaPos.x);
        // The knob follows the finger's direction but stops at maxRadius. A finger 300 to the
        // right of the rest point, with a radius of 150, puts the knob 150 to the right.
        float dist = Mathf.Min(Vector2.Distance(startCenterPosition, data.position), maxRadius);
        centerJoystick.rectTransform.position = new Vector2(Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist) + startCenterPosition;



        // Dividing by maxRadius keeps the axis length at most 1. The example above gives (1, 0).
        Vector2 axis = new Vector2(centerJoystick.rectTransform.position.x - startCenterPosition.x, centerJoystick.rectTransform.position.y - startCenterPosition.y) / maxRadius;

        // Stored as a position relative to the knob's parent. It is not reset on press, so a tap
        // with no drag reports the previous drag's offset.
        lastCenterPosition = centerJoystick.rectTransform.localPosition;

        TouchMoved(data, axis);
    }

    //=======================================
    //              OnPointerDown
    //=======================================
    public void OnPointerDown(PointerEventData data)
    {
        startCenterPosition = centerJoystick.rectTransform.position;
        TouchBegan(data);
    }

    //=======================================
    //              OnPointerUp
    //=======================================
    public void OnPointerUp(PointerEventData data)
    {
        // The knob returns to where this touch began before the hook runs.
        centerJoystick.rectTransform.position = startCenterPosition;
        TouchEnded(data, lastCenterPosition);
    }

    //								События
    //=======================================
    public virtual void TouchBegan(PointerEventData data)
    {
    }

    public virtual void TouchMoved(PointerEventData data, Vector2 axis)
    {
    }

    public virtual void TouchEnded(PointerEventData data, Vector3 pos)
    {
    }
}
