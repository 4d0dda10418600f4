/*
 * Only exposes an Animator reference for other code and has no behaviour of its own.
 */
using UnityEngine;

public class SpinWheelCircle : MonoBehaviour
{
    public Animator animator;
}
