using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform playerToFollowTransform; 	// 	The transform which camera has to follow.
    private Transform aimTarget;
    private Vector3 followPoint;
    private Vector3 moveVelocity = Vector3.zero;

    [SerializeField] protected float m_ForwardThreshold = 5f;
    [SerializeField] protected float m_DampTime = 0.2f;			//	Sooths the camera movements.
    private Quaternion startRotation;

    private void Awake()
    {
        startRotation = transform.rotation;
    }

    public void SetTarget(GameObject target, bool invertedControl)
    {
        playerToFollowTransform = target.transform;
        // The inverted side sees the field turned 180 degrees about the vertical axis, as
        // BaseTankPVP.MoveTo and CalculateAngleTower assume for it.
        transform.rotation = Quaternion.Euler(0, invertedControl ? 180 : 0, 0) * startRotation;
    }

    private void LateUpdate()
    {
        // Camera moves with basic logic.
        if (playerToFollowTransform == null)
        {
            // Early out if we don't have a player
            return;
        }

        // The camera keeps its own height and follows the target across the field.
        followPoint = new Vector3(playerToFollowTransform.position.x, transform.position.y, playerToFollowTransform.position.z);

        // Unscaled time keeps the camera following at the same rate while the game's time scale is
        // changed.
        transform.position = Vector3.SmoothDamp(transform.position, followPoint, ref moveVelocity, m_DampTime, Mathf.Infinity, Time.unscaledDeltaTime);
    }
}
