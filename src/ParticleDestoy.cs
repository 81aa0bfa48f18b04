/*
 * Destroys its GameObject timeBeforeDestroy seconds (3 by default) after Start.
 */
using UnityEngine;

public class ParticleDestoy : MonoBehaviour
{
    [SerializeField]
    private float timeBeforeDestroy = 3;

    private void Start()
    {
        Destroy(gameObject, timeBeforeDestroy);
    }
}
