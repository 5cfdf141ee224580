/*
 * Flags help as running while shown; on hiding, clears the flag and starts fun mode.
 */
using UnityEngine;

public class s_funModeInstruction : MonoBehaviour {
	void OnEnable () {
        s_classic_gameplay.isHelpRunning = true;
	}

    void OnDisable(){
        s_classic_gameplay.isHelpRunning = false;
        s_classic_gameplay.sInstance.startFunMode();
    }
}
