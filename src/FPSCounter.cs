/*
 * Removes its own GameObject on the first Update, so it never persists.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour
{
    void Update()
    {
        Destroy(gameObject); 
     }

}
