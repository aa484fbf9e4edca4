/*
 * Turns the text passed in args[0] into a QR code image, shows it in QRCodeOutput and hides when
 * OK is pressed.
 */
using UnityEngine.UI;
using UnityEngine;

public class DialogQRCodeViewModel : DialogContext
{
    public Image QRCodeOutput;

    [UnityEngine.SerializeField] private string _qrcodeInput = string.Empty;

    public string QRCodeInput
    {
        get
        {
            return _qrcodeInput;
        }
        set
        {
            _qrcodeInput = value;
            NotifyProperty("QRCodeInput", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        QRCodeInput = args[0].ToString();
        QRCodeHelper qr = new QRCodeHelper();
        // The helper writes its result to qrcodeGenaralOutput; when that stays null, the Image
        // keeps whatever sprite it had.
        qr.GenaralQRCode(QRCodeInput);
        if (qr.qrcodeGenaralOutput != null)
        {
            // The sprite covers a fixed 256 by 256 rect from the texture's corner with a centred
            // pivot, so the generated texture must be at least that size.
            Sprite sprite = Sprite.Create(qr.qrcodeGenaralOutput, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
            QRCodeOutput.sprite = sprite;
        }


    }

    public void OnOKBtnClick()
    {

        // Inside a evrario room, closing the dialog asks the room scene to check whether it is
        // full.
        if (SceneManager.Instance.CurrentState != null && (SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_EVRARIO_ROOM))
        {
            SceneEvrarioRoom scene = SceneManager.Instance.CurrentState.Context as SceneEvrarioRoom;
            scene.CheckFull();
        }
        Hide();
    }
}
