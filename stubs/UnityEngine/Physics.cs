// Stand-in for the engine's 2D physics: bodies get gravity and move in the fixed step; there is no
// contact detection, the host reports contacts through Host.Contact and Host.Separate.
using System;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode2D { Force, Impulse }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    [Flags]
    public enum RigidbodyConstraints2D {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public static class Physics2D {
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        internal static void Step() {
            float dt = Time.fixedDeltaTime;
            foreach (var body in Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody2D>()).ToList()) {
                if (body.bodyType == RigidbodyType2D.Static)
                    continue;
                var velocity = body.velocity;
                if (body.bodyType == RigidbodyType2D.Dynamic)
                    velocity += gravity * body.gravityScale * dt;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                    velocity.x = 0;
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionY) != 0)
                    velocity.y = 0;
                body.velocity = velocity;
                body.position += velocity * dt;
                if ((body.constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
                    body.transform.Rotate(new Vector3(0, 0, body.angularVelocity * dt), Space.World);
            }
        }
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        public Vector2 position {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Pushes the body and spins it by the force's moment around the body's position.</summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) {
            if (mode == ForceMode2D.Force)
                force *= Time.fixedDeltaTime;
            velocity += force / mass;
            var arm = position - this.position;
            // The spin is the moment divided by mass, whereas Unity divides by the body's
            // rotational inertia, which also depends on its colliders' shapes.
            angularVelocity += (arm.x * force.y - arm.y * force.x) / mass * 180f / (float)Math.PI;
        }
    }

    public class Collider2D : Behaviour {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        /// <summary>
        /// Only the collider's own GameObject is searched, while Unity's attachedRigidbody also
        /// finds a body on a parent object.
        /// </summary>
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;
    }

    /// <summary>A contact seen from one side: collider is the other object's.</summary>
    public class Collision2D {
        public Collider2D collider { get; internal set; }
    }

    public static class LayerMask {
        public static int NameToLayer(string layerName) {
            return Host.Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}
