/*
 * Registration form that asks the player to pick a card and enter a nickname, then raises OnSubmit
 * with both. Selecting a card stores its id in SelectedCardId and relabels every card's button so
 * only the matching one reads Selected. The register click handler clears and hides ErrorLabel. It
 * then shows one message and stops at the first missing field.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class RegisterGUIViewPresenter : ViewPresenter
{
    public event EventHandler<RegisterEventArgs> OnSubmit;
    private List<CardViewPresenter> ListCardTexture;
    
    
    private TextFieldViewPresenter NicknameTextfield;
    public ButtonViewPresenter RegisterButton;
    public LabelViewPresenter ErrorLabel;
    private long SelectedCardId;

 

 
    public override void Load()
    {
    }

    private void RegisterButton_Clicked(object sender, ButtonPresenterEventArgs e) {
        ErrorLabel.Text = String.Empty;
        ErrorLabel.Hide();
        // Zero stands for no selection, so a card with id 0 cannot be submitted.
        if (SelectedCardId == 0) {
            ErrorLabel.Text = "Please select your monster";
            ErrorLabel.Show();
            return;
        }

        if (String.IsNullOrEmpty(NicknameTextfield.Text)) {
            ErrorLabel.Text = "Please enter nickname";
            ErrorLabel.Show();
            return;
        }

        OnSubmit(this, new RegisterEventArgs(SelectedCardId, NicknameTextfield.Text));
    }

    /// <summary>
    /// ErrorLabel is left as it is here; only a failed check shows it.
    /// </summary>
    public override void Show() {
        foreach (var card in ListCardTexture) {
            card.Show();
        }        
        NicknameTextfield.Show();
        RegisterButton.Show();
        base.Show();
    }

    public override void Hide() {
        foreach (var card in ListCardTexture) {
            card.Hide();
        }
        NicknameTextfield.Hide();
        RegisterButton.Hide();
        ErrorLabel.Hide();
        base.Hide();
    }


    private void CardTexture_Selected(object sender, CardViewPresenterEventArgs args) {
        SelectedCardId = args.CardId;
        foreach (var card in ListCardTexture) {
            // Comparing every card with the new id also resets the label of any earlier selection.
            if (card.CardId != SelectedCardId) {
                card.SelectCardButton.Text = "Select";
            } else {
                card.SelectCardButton.Text = "Selected";

            }
        }
    }
}
