/*
 * A component with empty Start and Update callbacks and no fields.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

public class IcicleGenerator : MonoBehaviour {

	void Start () {
		
	}
	
	void Update () {
		
	}
}
