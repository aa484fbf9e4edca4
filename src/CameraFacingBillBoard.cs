using UnityEngine;

/// <summary>
/// Turns a monster on the team screen to face the camera when asked (UITeamView.OnFaceMonsterToCamera,
/// after the monsters were moved or turned). Unlike Battle.CameraFacingBillboard it is not driven by the
/// battle's camera path each frame: the team screen has no battle GameController.
/// </summary>
public class CameraFacingBillBoard : MonoBehaviour
{
    /// <summary>The camera to face; the main camera when none is set.</summary>
    public Camera m_Camera;

    public void FaceToCamera()
    {
        Camera cam = m_Camera != null ? m_Camera : Camera.main;
        if (cam == null)
        {
            return;
        }
        transform.LookAt(transform.position + cam.transform.rotation * Vector3.forward, cam.transform.rotation * Vector3.up);
    }
}
