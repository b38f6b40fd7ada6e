// Stand-in for Unity's 2D physics components. Physics is not simulated: a simulated body moves by
// its velocity each frame, and contacts reach scripts as the messages the host sends
// (OnTriggerEnter2D with a Collider2D, OnCollisionEnter2D with a Collision2D).
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // A body of unit mass: an impulse changes the velocity by the force itself.
            velocity += force;
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class Collision2D
    {
        /// <summary>Host side: the contact with the other object's collider.</summary>
        public Collision2D(Collider2D other)
        {
            _collider = other;
        }

        readonly Collider2D _collider;

        // The object of the body the collider belongs to, as in Unity, else the collider's own.
        public GameObject gameObject
        {
            get
            {
                for (Transform t = _collider.transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody2D>() != null)
                    {
                        return t.gameObject;
                    }
                }
                return _collider.gameObject;
            }
        }

        public Transform transform { get { return gameObject.transform; } }
    }
}
