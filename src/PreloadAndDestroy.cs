/*
 * Removes its GameObject two seconds after it starts.
 */
using UnityEngine;

public class PreloadAndDestroy : MonoBehaviour
{
    void Start()
    {
        Destroy(gameObject, 2.0f);
    }
}
