/*
 * A kinematic plank that moves at constant speed along x or along y. It reverses whenever its
 * trigger touches an object on the "static" layer.
 */
using UnityEngine;

public class JKMovingPlank : MonoBehaviour
{
    public float speed;
    public bool horizontal;

    private Rigidbody2D rigidBody;
    private Collider2D plankCollider;
    private int staticmasklayer;

    private void Awake()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        plankCollider = GetComponent<Collider2D>();
        staticmasklayer = LayerMask.GetMask("static");
        // Kinematic, so the velocity set in ChangeSpeed is not altered by gravity or collisions.
        rigidBody.bodyType = RigidbodyType2D.Kinematic;
        ChangeSpeed();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("static"))
        {
            // Flipping the sign and reapplying it sends the plank back, for example from 2 to -2.
            speed *= -1f;
            ChangeSpeed();
        }
    }

    void ChangeSpeed()
    {
        if (horizontal)
            rigidBody.velocity = new Vector2(speed, 0);
        else
            rigidBody.velocity = new Vector2(0, speed);
    }

}
