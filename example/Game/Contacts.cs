using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StackEyes.Example {
    /// <summary>
    /// The engine's contact detection for the game scene: boxes around the colliders, touching
    /// ones in contact; a meeting is reported once, a parting too, and a body falling onto a solid
    /// surface rests on it.
    /// </summary>
    public class Contacts {
        private readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        private readonly GameScene scene;

        public Contacts(GameScene scene) {
            this.scene = scene;
        }

        private static Rect Bounds(Collider2D collider) {
            var scale = collider.transform.lossyScale;
            var centre = (Vector2)collider.transform.position + Vector2.Scale(collider.offset, scale);
            var size = collider is BoxCollider2D box ? Vector2.Scale(box.size, scale) : Vector2.one * ((CircleCollider2D)collider).radius * 2 * scale.y;
            return new Rect(centre.x - size.x / 2, centre.y - size.y / 2, size.x, size.y);
        }

        private static bool Overlap(Rect a, Rect b) {
            return a.x <= b.x + b.width && b.x <= a.x + a.width && a.y <= b.y + b.height && b.y <= a.y + a.height;
        }

        /// <summary>Checks the player against every piece and the ground, and dead pieces against the ground.</summary>
        public void Update() {
            var player = scene.Player.GetComponent<Collider2D>();
            var colliders = scene.Root.GetComponentsInChildren<Collider2D>().Where(c => c != player && c != scene.Ground).ToList();
            //triggers first: a coin is passed through before the stone under it is reached
            foreach (var other in colliders.OrderBy(c => c.isTrigger ? 0 : 1).Append(scene.Ground))
                Check(player, other);
            foreach (var piece in colliders.Where(c => !c.isTrigger && c.attachedRigidbody.bodyType == RigidbodyType2D.Dynamic))
                Check(piece, scene.Ground);
        }

        private void Check(Collider2D mover, Collider2D other) {
            bool overlap = Overlap(Bounds(mover), Bounds(other));
            bool known = touching.Contains((mover, other));
            if (overlap && !other.isTrigger)
                Rest(mover, other);
            if (overlap && !known) {
                touching.Add((mover, other));
                Host.Contact(mover, other);
            } else if (!overlap && known) {
                touching.Remove((mover, other));
                Host.Separate(mover, other);
            }
        }

        /// <summary>A falling body whose bottom is above the surface's middle lands on top of it.</summary>
        private static void Rest(Collider2D mover, Collider2D surface) {
            var body = mover.attachedRigidbody;
            var moverBounds = Bounds(mover);
            var surfaceBounds = Bounds(surface);
            if (body.velocity.y > 0 || moverBounds.y < surfaceBounds.y + surfaceBounds.height / 2)
                return;
            body.velocity = new Vector2(body.velocity.x, 0);
            body.position = new Vector2(body.position.x, body.position.y + surfaceBounds.y + surfaceBounds.height - moverBounds.y);
        }
    }
}
