/*
 * Each frame, slides this bar sideways in proportion to the player HP.
 */
using UnityEngine;
using GameEnv;

public class HealthBar : MonoBehaviour {
    private int _hpMaxPx;    // HPバーの最大Px値
    private int _hpMinPx = -200;     // HPバーの最小Px値

    void Start () {
	}
	
	void Update () {
        // HP 6 gives x 0, HP 3 gives -100, HP 0 gives -200.
        transform.localPosition = new Vector3(GamesEnvironment.PlayerHP() / 6f * 200f - 200f, 0f, 0f);
    }
}
