/*
 * Asset that names an Animator parameter or state; GetAnimationHash recomputes
 * Animator.StringToHash from that name on every call.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Animation", menuName = "ScriptableObjects/Animation/Parameter")]
public class AnimationParameterSO : ScriptableObject
{
	public string animationName;
	private int animationHash;

	public int GetAnimationHash()
	{
		animationHash = Animator.StringToHash(animationName);
		return animationHash;
	}
}
