/*
 * Builds the main screen from button and label presenters, each on its own new GameObject, and
 * forwards Show, Hide, Enable and Disable to them. Load positions all seven controls with w, h and
 * u from the ViewPresenter base, so Awake must already have set those. It ends with base.Load, so
 * ViewDidLoad fires once every field is assigned. Show makes only five controls visible and leaves
 * TryAgainButton and ErrorLabel hidden, while Hide, Enable and Disable reach all seven.
 */
using UnityEngine;
using Foundation;
public class MainGUIViewPresenter : ViewPresenter
{
    public ButtonViewPresenter StartDownloadButton;
    public ButtonViewPresenter TryAgainButton;
    public ButtonViewPresenter ExportMasterButton;
    public ButtonViewPresenter ExportResourceButton;
    public ButtonViewPresenter ExportUserButton;
    public LabelViewPresenter ProgressLabel;
    public LabelViewPresenter ErrorLabel;
    public override void Load()
    {
        GameObject btnObj = new GameObject("StartDownloadButton");
        StartDownloadButton = btnObj.AddComponent<ButtonViewPresenter>();
        // Rect takes x, y, width and height. At 640x480 with u = 1 this is x = (640 - 200) / 2 =
        // 220 and y = (480 - 40) / 2 - 50 = 170, giving a 200x50 button.
        StartDownloadButton.Position = new Rect((w - 200 * u) / 2, (h - 40 * u) / 2 - 50 * u, 200 * u, 50 * u);
        StartDownloadButton.Text = "Start download";
        StartDownloadButton.IsEnable = true;

        GameObject labelObj = new GameObject("ProgressLabel");
        ProgressLabel = labelObj.AddComponent<LabelViewPresenter>();
        // At 640x480 with u = 1 the label sits at x = (640 - 500) / 3 ≈ 46.7 and y = (480 - 30) /
        // 2 - 200 = 25.
        ProgressLabel.Position = new Rect((w - 500 * u) / 3, (h - 30 * u) / 2 - 200 * u, 500 * u, 30 * u);
        ProgressLabel.Text = "Download";
        ProgressLabel.Alignment = TextAnchor.UpperCenter;

        GameObject labelObj2 = new GameObject("ErrorLabel");
        ErrorLabel = labelObj2.AddComponent<LabelViewPresenter>();
        // At 640x480 with u = 1 this places the error text at x = 170, y = 250, below the start
        // button.
        ErrorLabel.Position = new Rect((w - 300 * u) / 2, (h - 20 * u) / 2 + 20 * u, 300 * u, 50 * u);
        ErrorLabel.Text = "Error";
        ErrorLabel.Alignment = TextAnchor.UpperLeft;

        GameObject btnObj2 = new GameObject("TryAgainButton");
        TryAgainButton = btnObj2.AddComponent<ButtonViewPresenter>();
        // The retry button is created here, but Show does not display it, so other code has to
        // call its Show.
        TryAgainButton.Position = new Rect((w - 200 * u) / 2, (h - 50 * u) / 2 + 150 * u, 200 * u, 50 * u);
        TryAgainButton.Text = "Try again";

        GameObject btnMasterExportObj = new GameObject("ExportMasterButton");
        ExportMasterButton = btnMasterExportObj.AddComponent<ButtonViewPresenter>();
        ExportMasterButton.Position = new Rect(10 * u, 10 * u, 200 * u, 50 * u);
        ExportMasterButton.Text = "Export masterdata";


        GameObject btnResourceExportObj = new GameObject("ExportResourceButton");
        ExportResourceButton = btnResourceExportObj.AddComponent<ButtonViewPresenter>();
        // Each export button sits 60 * u below the one before, leaving 10 * u between 50 * u tall
        // buttons; with u = 1 they start at y = 10, 70 and 130.
        ExportResourceButton.Position = new Rect(10 * u, ExportMasterButton.Position.y + 60 * u, 200 * u, 50 * u);
        ExportResourceButton.Text = "Export resourcedata";

        GameObject btnUserExportObj = new GameObject("ExportUserButton");
        ExportUserButton = btnUserExportObj.AddComponent<ButtonViewPresenter>();
        ExportUserButton.Position = new Rect(10 * u, ExportResourceButton.Position.y + 60 * u, 200 * u, 50 * u);
        ExportUserButton.Text = "Export userdata";

        base.Load();
    }

    public override void Show()
    {
        StartDownloadButton.Show();
        ProgressLabel.Show();
        ExportMasterButton.Show();
        ExportResourceButton.Show();
        ExportUserButton.Show();
        base.Show();
    }

    public override void Hide()
    {
        TryAgainButton.Hide();
        StartDownloadButton.Hide();
        ProgressLabel.Hide();
        ErrorLabel.Hide();
        ExportMasterButton.Hide();
        ExportResourceButton.Hide();
        ExportUserButton.Hide();
        base.Hide();
    }

    public override void Disable()
    {
        TryAgainButton.Disable();
        StartDownloadButton.Disable();
        ExportMasterButton.Disable();
        ExportResourceButton.Disable();
        ProgressLabel.Disable();
        ErrorLabel.Disable();
        ExportUserButton.Disable();
        base.Disable();
    }

    public override void Enable()
    {
        TryAgainButton.Enable();
        StartDownloadButton.Enable();
        ExportMasterButton.Enable();
        ExportResourceButton.Enable();
        ProgressLabel.Enable();
        ErrorLabel.Enable();
        ExportUserButton.Enable();
        base.Enable();
    }
}
