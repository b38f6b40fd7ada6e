/*
 * Turns this object's per-frame z rotation into straight movement along _angle, either of itself
 * or of _obj when that is set.
 */
using UnityEngine;

public class RotationMove : MonoBehaviour
{
    Vector3 _preRotation;
    [SerializeField] GameObject _obj;
    [SerializeField] float _angle;
    [SerializeField] float value = 2f;

    // Start is called before the first frame update
    void Start()
    {
        _preRotation = transform.rotation.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 curRotation = transform.rotation.eulerAngles;
        // deltaZ is last frame's angle minus this frame's; jumps over 300 count as wrap-around,
        // for example 359 to 1 gives 358, corrected to -2.
        float deltaZ = _preRotation.z - curRotation.z;
        if (deltaZ > 300) {
            deltaZ -= 360;
        } else if (deltaZ < -300) {
            deltaZ += 360;
        }

        if (_obj == null) {
            // Without _obj the factor is fixed at 2 instead of value.
            transform.position += new Vector3(-Mathf.Cos(_angle * Mathf.Deg2Rad) * deltaZ * Time.deltaTime * 2, Mathf.Sin(_angle * Mathf.Deg2Rad) * deltaZ * Time.deltaTime * 2, 0);
        }
        else {
            _obj.transform.position += new Vector3(-Mathf.Cos(_angle * Mathf.Deg2Rad) * deltaZ * Time.deltaTime * value, Mathf.Sin(_angle * Mathf.Deg2Rad) * deltaZ * Time.deltaTime * value, 0);

        }

        _preRotation = curRotation;
    }
}
