/*
 * Switches a pet's animation through the Animator's AnimIndex integer and keeps the chosen index
 * in a public field.
 */
using UnityEngine;

namespace PetsDLC
{
    public class PetsAnimationController : MonoBehaviour
    {
        private static readonly int AnimIndex = Animator.StringToHash("AnimIndex");

        public int animIndex;

        public void PlayAnim(int index)
        {
            animIndex = index;
            GetComponent<Animator>().SetInteger(AnimIndex, index);
        }
    }
}
