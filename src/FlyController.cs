/*
 * Implements a floating button that can be dragged with the first touch and is clamped inside
 * fixed world-space bounds. A short or motionless press counts as a click. StartFly turns dragging
 * and clicking on. OnPointerDown records the grab point and its offset from the transform, and
 * FixedUpdate moves the button while it is held. OnPointerUp chooses between a click and a drag,
 * then starts DelayFadeFly, which returns the image to alpha 137 after 3 seconds. The image is
 * opaque while held.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlyController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    /// <summary>
    /// Bounds use half-sizes: 2.85 by 4 for the screen and 0.4 for the button, scaled by 0.2 in
    /// battle. deltaMove is the drag distance threshold; deltaTimeClick is in seconds.
    /// </summary>
    const float TimeFadeFly = 3f;
    const float halfSizeFly = 0.4f;
    const float halfWidthScreen = 2.85f;
    const float halfHeightScreen = 4f;
    const float scaleSize = 0.2f;
    const float deltaMove = 0.15f;
    const float deltaTimeClick = 0.15f;
    float deltaTimeTemp = 0;
    public ModuleFlyChatViewModel mainController;
    bool IsHoldingFly = false;

    public RectTransform curTransform;
    Vector3 mousePos, worldPos;
    public Camera camera;
    bool CanMove = false;
    public Image flyImage;
    public AttachSound SoundOn;
    Vector3 startPosMoving, endPosMoving, deltaTouch;

    bool isMoved = false;

    void Awake() {
        flyImage.color = new Color32(255, 255, 255, 137);
    }

    public void StartFly(bool isMove) {
        CanMove = isMove;
    }

    public void OnPointerDown(PointerEventData eventData) {
        if(!CanMove)
            return;
        deltaTimeTemp = 0;
        // Cancels a pending fade by name, which works because OnPointerUp starts it by that same
        // string.
        StopCoroutine("DelayFadeFly");
        IsHoldingFly = true;
        flyImage.color = new Color32(255, 255, 255, 255);
        isMoved = false;

        // If no touch began this frame, worldPos keeps its previous value.
        if(Input.touchCount > 0) {
            if(Input.GetTouch(0).phase == TouchPhase.Began) {
                mousePos = Input.GetTouch(0).position;
                // z 1.5 is the distance from the camera that ScreenToWorldPoint projects to.
                mousePos.z = 1.5f;
                worldPos = camera.ScreenToWorldPoint(mousePos);
            }
        }
        startPosMoving = worldPos;
        // The grab offset keeps the button from jumping so its pivot sits under the finger.
        deltaTouch = startPosMoving - curTransform.position;
    }

    void FixedUpdate() {
        if(CanMove && IsHoldingFly) {
            if(Input.touchCount > 0) {
                if(Input.GetTouch(0).phase == TouchPhase.Moved) {
                    mousePos = Input.GetTouch(0).position;
                }
            }
            mousePos.z = 1.5f;
            worldPos = camera.ScreenToWorldPoint(mousePos);

            // Returns early, without adding hold time, when the transform's x and y already equal
            // the raw touch point.
            if(curTransform.position.x == worldPos.x && curTransform.position.y == worldPos.y) {
                return;
            }

            deltaTimeTemp += Time.deltaTime;

            // isMoved latches once the touch travels 0.15 on either axis from the start point;
            // OnPointerDown resets it.
            if(!isMoved)
                if(Mathf.Abs(startPosMoving.x - worldPos.x) >= deltaMove || Mathf.Abs(startPosMoving.y - worldPos.y) >= deltaMove)
                    isMoved = true;

            curTransform.position = RePos(worldPos - deltaTouch);
        }
    }

    Vector2 RePos(Vector2 temp) {
        float posX = temp.x;
        float posY = temp.y;
        // Outside battle the limits are x ±2.45, top 3.6 and bottom -3.85. In battle they are
        // ±0.49, top 0.72 and bottom -0.77.
        float sizeFly = mainController.IsInBattle ? scaleSize : 1f;
        float maxSizeX = (halfWidthScreen - halfSizeFly) * sizeFly;
        float maxSizeY = (halfHeightScreen - halfSizeFly) * sizeFly;
        if(temp.x < -maxSizeX)
            posX = -maxSizeX;
        else if(temp.x > maxSizeX)
            posX = maxSizeX;

        if(temp.y > maxSizeY)
            posY = maxSizeY;
        else if(temp.y < -(maxSizeY + 0.25f * sizeFly))
            posY = -(maxSizeY + 0.25f * sizeFly);

        return new Vector2(posX, posY);
    }

    public void OnPointerUp(PointerEventData eventData) {
        IsHoldingFly = false;
        // A release counts as a click if the threshold was never crossed, or if less than 0.15 s
        // of hold time built up, even after moving.
        if(!isMoved || deltaTimeTemp < deltaTimeClick) {            
            if(CanMove) {
                mainController.OnFlyClicK();
                SoundOn.Play();
            } 
        }
        // The fade restarts on every release, whether or not CanMove is set.
        StartCoroutine("DelayFadeFly");
    }

    IEnumerator DelayFadeFly() {
        yield return new WaitForSeconds(TimeFadeFly);
        flyImage.color = new Color32(255, 255, 255, 137);
    }

    void OnDestroy() {
        IsHoldingFly = false;
    }
}
