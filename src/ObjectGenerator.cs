using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of _object as children of this transform, first after _delay seconds and then
/// every _interval seconds, for as long as this object lives.
/// </summary>
public class ObjectGenerator : MonoBehaviour
{
    public GameObject _object;
    public float _interval;
    public float _delay;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        yield return new WaitForSeconds(_delay);

        while (true)
        {
            // Spawned objects are parented here, so destroying the generator also destroys every
            // copy still alive.
            Instantiate(_object, transform);
            yield return new WaitForSeconds(_interval);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
