/*
 * Each frame, slides this bar sideways by the tagged Player's _guardtime and recolors its Image
 * near the ends: one color below 0.02, another above 2.98, unchanged in between.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuardBar : MonoBehaviour {
    GameObject _player;
    void Start () {
        _player = GameObject.FindWithTag("Player");
    }
	
	void Update () {
        if(_player.GetComponent<Player>()._guardtime < 0.02f)
        {
            gameObject.GetComponent<Image>().color = new Color(0.5f, 0.6f, 0f);
        }
        if(_player.GetComponent<Player>()._guardtime > 2.98f)
        {
            gameObject.GetComponent<Image>().color = new Color32(93, 238, 119, 255);
        }
        // A _guardtime of 3 gives x 0; a _guardtime of 0 gives x -190.
        transform.localPosition = new Vector3(_player.GetComponent<Player>()._guardtime / 3f * 190 - 190, -15, 0f);
    }
}
