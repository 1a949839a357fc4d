/*
 * Shows a hint while something is inside this object's trigger, and invokes onActivation when the
 * configured key is released during that time. A coroutine polls the key every frame, while the
 * trigger callbacks set the inside flag and the hint's visibility together.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace GallaTix.GarsaTo.Gameplay
{
    [RequireComponent(typeof(Collider2D))]
    public class SimpleInteractionArea : MonoBehaviour
    {
        [SerializeField] private KeyCode key = KeyCode.None;
        [SerializeField] private TMP_Text text = null;
        [SerializeField] private GameObject hint = null;

        [SerializeField] private UnityEvent onActivation = null;

        private bool running;
        private bool isInside = false;

        // Start is called before the first frame update
        void Start()
        {
            running = true;
            // The label shows the KeyCode enum name.
            text.text = $"{key}";
            StartCoroutine(SimulateUpdate());
        }

        private IEnumerator SimulateUpdate()
        {
            while(running)
            {
                // GetKeyUp is true only on the frame the key is released, so holding the key
                // invokes nothing until it is let go.
                if(Input.GetKeyUp(key) && isInside)
                {
                    onActivation.Invoke();
                }
                yield return null;
            }
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            // Any collider counts here, because no tag or layer filter is applied.
            isInside = true;
            hint.SetActive(isInside);
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            isInside = false;
            hint.SetActive(isInside);
        }
    }
}
