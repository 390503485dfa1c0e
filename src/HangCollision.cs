/*
 * On start, shrinks the capsule collider's radius and sets the object's layer.
 */
using UnityEngine;

public class HangCollision : Actor
{
    public HangCollision()
    {
    }

    private void Start()
    {
        (collider as CapsuleCollider).radius = 0.35f;
        this.gameObject.layer = 17;
    }
}
