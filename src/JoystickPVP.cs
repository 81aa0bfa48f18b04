/*
 * An on-screen stick. Pressing or dragging moves the knob toward the pointer, clamped to a circle
 * of half the control's width. The knob's offset divided by that radius becomes a vector of length
 * at most 1 passed to heroTank.MoveTo. Releasing recentres the knob and sends zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class JoystickPVP : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Image centerJoystick;

    protected RectTransform rectTransform;
    private Vector2 startCenterPosition;
    private Vector3 lastCenterPosition;
    private float maxRadius;

    private Vector2 axisMove = Vector2.zero;
    [HideInInspector]
    public HeroTankPVP heroTank;

    public void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        startCenterPosition = centerJoystick.rectTransform.position;
        lastCenterPosition = Vector2.zero;
        // Radius in screen pixels; for example, a width of 200 at scale 1.5 gives 150.
        maxRadius = rectTransform.sizeDelta.x * rectTransform.lossyScale.x / 2;
    }

    public void OnDrag(PointerEventData data)
    {
        Vector3 direction = data.position - startCenterPosition;
        float angle = Mathf.Atan2(direction.y, direction.x);
        // The pointer distance is capped at maxRadius: at 300 px with a radius of 150, the knob
        // sits 150 px out at the same angle, and the input length is 1.
        float radius = Mathf.Min(Vector2.Distance(startCenterPosition, data.position), maxRadius);

        centerJoystick.rectTransform.position = new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius) + startCenterPosition;

        // Each component ends up between -1 and 1.
        Vector2 inputVector = (new Vector2(centerJoystick.rectTransform.position.x - startCenterPosition.x, centerJoystick.rectTransform.position.y - startCenterPosition.y)) / maxRadius;
        lastCenterPosition = centerJoystick.rectTransform.localPosition;

        // heroTank stays unset until SpawnPointPVP assigns it; until then a drag only moves the
        // knob.
        if (heroTank)
        {
            heroTank.MoveTo(inputVector);
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        OnDrag(data);
    }

    public void OnPointerUp(PointerEventData data)
    {
        centerJoystick.rectTransform.position = startCenterPosition;

        if (heroTank)
        {
            heroTank.MoveTo(Vector2.zero);
        }
    }

}
