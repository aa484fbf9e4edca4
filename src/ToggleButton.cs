/*
 * A two-button toggle. Each button flips the state, shows either goOn or goOff, and reports the
 * new value through onChange.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour {

  public Button btnOn;
  public Button btnOff;

  public GameObject goOn;
  public GameObject goOff;

  public Action<bool> onChange;

  private bool isOn;
  public bool IsOn {
    get {
      return isOn;
    }
    set {
      // Every assignment refreshes both objects, even if the value has not changed.
      isOn = value;
      UpdateButton();
    }
    
  }


  void Start () {

    // Applies the starting state before either button can be pressed.
    UpdateButton();

    btnOn.onClick.AddListener(ChangeStatus);
    btnOff.onClick.AddListener(ChangeStatus);

  }

  public void ChangeStatus() {
    IsOn = !IsOn;
    UpdateButton();

    Battle.Utils.DoAction(onChange, IsOn);
  }

  /// <summary>
  /// Reports the value through onChange even when it matches the current state.
  /// </summary>
  public void ForceStatus(bool enable) {
    IsOn = enable;
    Battle.Utils.DoAction(onChange, IsOn);
  }

  void UpdateButton() {

    Battle.Utils.ActiveObject(goOn, isOn);
    Battle.Utils.ActiveObject(goOff, !isOn);

  }
}
