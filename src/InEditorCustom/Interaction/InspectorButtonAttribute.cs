/*
 * Field-only attribute that carries a method name and a button size for a property drawer to read.
 */
using System;
using UnityEngine;

namespace InEditorCustom.Interaction
{
    [AttributeUsage(AttributeTargets.Field)]
    public class InspectorButtonAttribute : PropertyAttribute
    {
        private const float BUTTON_WIDTH = 80f;
        private const float BUTTON_HEIGHT = 20f;

        public readonly string methodName;
        public readonly float buttonHeight;

        /// <summary>
        /// Defaults to 80; as a settable property it can be given as a named argument, such as
        /// ButtonWidth = 120.
        /// </summary>
        public float ButtonWidth { get; set; } = BUTTON_WIDTH;

        public InspectorButtonAttribute(string methodName)
        {
            this.methodName = methodName;
            // The one-argument form uses the default height of 20.
            buttonHeight = BUTTON_HEIGHT;
        }

        public InspectorButtonAttribute(string methodName, float buttonHeight)
        {
            this.methodName = methodName;
            this.buttonHeight = buttonHeight;
        }
    }
}
