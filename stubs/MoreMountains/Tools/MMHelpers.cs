// Stand-in for MoreMountains.Tools' small helpers: MMMaths, MMGetComponentNoAlloc, MMAnimatorExtensions.
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMMaths
    {
        /// <summary>x mapped from the range A..B to the range C..D (not clamped).</summary>
        public static float Remap(float x, float A, float B, float C, float D) => C + (x - A) / (B - A) * (D - C);
        public static float RoundToDecimal(float value, int numberOfDecimals)
        {
            float f = Mathf.Pow(10f, numberOfDecimals);
            return Mathf.Round(value * f) / f;
        }
    }

    public static class MMGameObjectExtensions
    {
        public static T MMGetComponentNoAlloc<T>(this GameObject gameObject) where T : Component => gameObject.GetComponent<T>();
    }

    /// <summary>Animator parameter helpers: a parameter is set only when it was registered in the list (when the sanity check is on).</summary>
    public static class MMAnimatorExtensions
    {
        /// <summary>Registers the parameter's hash. The stand-in animator has no controller to ask, so every named parameter counts as existing.</summary>
        public static void AddAnimatorParameterIfExists(Animator animator, string parameterName, out int parameter, AnimatorControllerParameterType type, HashSet<int> parameterList)
        {
            parameter = string.IsNullOrEmpty(parameterName) ? -1 : Animator.StringToHash(parameterName);
            if (animator != null && parameter != -1) parameterList?.Add(parameter);
        }

        static bool Allowed(Animator animator, int parameter, HashSet<int> parameterList, bool performSanityCheck) =>
            animator != null && (!performSanityCheck || (parameterList != null && parameterList.Contains(parameter)));

        public static bool UpdateAnimatorBool(this Animator animator, int parameter, bool value, HashSet<int> parameterList, bool performSanityCheck = true)
        {
            if (!Allowed(animator, parameter, parameterList, performSanityCheck)) return false;
            animator.SetBool(parameter, value);
            return true;
        }

        public static bool UpdateAnimatorFloat(this Animator animator, int parameter, float value, HashSet<int> parameterList, bool performSanityCheck = true)
        {
            if (!Allowed(animator, parameter, parameterList, performSanityCheck)) return false;
            animator.SetFloat(parameter, value);
            return true;
        }

        public static bool UpdateAnimatorInteger(this Animator animator, int parameter, int value, HashSet<int> parameterList, bool performSanityCheck = true)
        {
            if (!Allowed(animator, parameter, parameterList, performSanityCheck)) return false;
            animator.SetInteger(parameter, value);
            return true;
        }

        public static bool SetAnimatorTrigger(this Animator animator, int parameter, HashSet<int> parameterList, bool performSanityCheck = true)
        {
            if (!Allowed(animator, parameter, parameterList, performSanityCheck)) return false;
            animator.SetTrigger(parameter);
            return true;
        }
    }
}
