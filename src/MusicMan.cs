using UnityEngine;

public class MusicMan : MonoBehaviour {

    public Transform musicMansArmsTrans;
    public bool isArmPumpUp;

    // Use this for initialization
    void Start () {

    }

    // Update is called once per frame
    void Update () {

        float armPumpSpeed = 0.6f;

        //arm is going down
        if (isArmPumpUp == false) {

            // Y scale swings between about 0.78 and 1.05 at 0.6 per second, about 0.45 s each way,
            // and may overshoot by one frame's step.
            if (musicMansArmsTrans.localScale.y > 0.780f) {

                musicMansArmsTrans.localScale -= new Vector3(0, (armPumpSpeed * Time.deltaTime), 0);

            } else {
                //arm is now up
                isArmPumpUp = true;

            }

        } else {

            if (musicMansArmsTrans.localScale.y < 1.050f) {

                musicMansArmsTrans.localScale += new Vector3(0, (armPumpSpeed * Time.deltaTime), 0);

            } else {
                //arm is down now
                isArmPumpUp = false;
            }

        }



	}//end Update
}
