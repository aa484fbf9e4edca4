/*
 * Turns an object each frame so it faces along the game camera's view. Start registers it with the
 * GameController's CamPath only when no camera was assigned, and CamPath's LateUpdate then calls
 * DoUpdate.
 */
using UnityEngine;

namespace Battle
{
    public class CameraFacingBillboard : MonoBehaviour
    {
        public Camera m_Camera;
        public bool invertDirection = true;

        void Awake()
        {
        }

        void Start()
        {
            if (m_Camera == null)
            {
                m_Camera = ReferSingleton<GameController>.Instance.camPath.gameCamera;
                ReferSingleton<GameController>.Instance.camPath.AddBillboardObject(this);
            }
        }

        public void DoUpdate()
        {
            if (invertDirection)
            {
                // The look point works out to position plus camera forward, which matches the
                // camera's facing; the else branch faces the opposite way.
                transform.LookAt(2 * transform.position - (transform.position + m_Camera.transform.rotation * Vector3.back), m_Camera.transform.rotation * Vector3.up);
            }
            else
            {
                transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.back, m_Camera.transform.rotation * Vector3.up);
            }
        }
    }
}
