/*
 * Relays this object's 2D trigger and collision callbacks as C# events. Each event carries true on
 * enter or false on exit, along with the other object.
 */
using UnityEngine;
using System;
using UnityEngine.Events;

namespace GallaTix.GarsaTo.Gameplay
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class PhysicsEventSensor2D : MonoBehaviour
    {
        public bool IsEnabled => gameObject.activeSelf;

        public event Action<bool, GameObject> OnTrigger;

        public event Action<bool, GameObject> OnCollision;

        /// <summary>
        /// Deactivating the GameObject stops its physics callbacks. IsEnabled reads activeSelf, so
        /// it reflects this call but not the state of inactive parents.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            gameObject.SetActive(enabled);
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            OnTrigger?.Invoke(true, other.gameObject);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            OnTrigger?.Invoke(false, other.gameObject);
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            OnCollision?.Invoke(true, collision.gameObject);
        }

        private void OnCollisionExit2D(Collision2D collision)
        {
            OnCollision?.Invoke(false, collision.gameObject);
        }
    }
}
