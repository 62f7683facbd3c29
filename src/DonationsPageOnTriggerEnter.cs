/*
 * Shows a donations prompt while a "Player"-tagged collider is inside this trigger, by telling
 * that player's Player_Admin component on enter and exit. DisplayDonationLink switches the canvas
 * and the cursor together, and the donate button opens a web page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DonationsPageOnTriggerEnter : MonoBehaviour {
    public Canvas donationsCanvas;
    public Button donateButton;

    // Use this for initialization
    void Start() {

        donateButton.onClick.AddListener(OnButtonClick);

    }

    private void OnTriggerEnter(Collider _col) {

        if (_col.CompareTag("Player")) {

            _col.GetComponent<Player_Admin>().DisplayDonationsLink(true);

        }

    }


    private void OnTriggerExit(Collider _col) {

        if (_col.CompareTag("Player")) {

            _col.GetComponent<Player_Admin>().DisplayDonationsLink(false);

        }

    }

    public void DisplayDonationLink(bool _onOff) {

        // The isActiveAndEnabled checks make a repeated call with the same flag do nothing, so the
        // cursor changes only when the canvas actually switches.
        if (_onOff == true && donationsCanvas.isActiveAndEnabled == false) {

            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            donationsCanvas.enabled = true;


        } else if (_onOff == false && donationsCanvas.isActiveAndEnabled == true) {

            // Relocks and hides the cursor for play once the prompt closes.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            donationsCanvas.enabled = false;

        }//end if

    }//end DisplayDonationLink

    void OnButtonClick() {

        Application.OpenURL("http://www.game-studio.example/about.html");

    }


}//end class
