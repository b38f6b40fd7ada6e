using UnityEngine;

public class Rotater : MonoBehaviour
{
    [SerializeField] float _speed;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // _speed is in degrees per second; a negative value turns clockwise.
        transform.Rotate(0, 0, _speed * Time.deltaTime);
    }
}
