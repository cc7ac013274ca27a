/*
 * Plays the assigned Animation when the object starts and hides the object four seconds later.
 */
using UnityEngine;

public class PhysicsSimulator : MonoBehaviour
{
    public Vector2 ExplosionForce = new Vector2(0, 150);
    public float ExplosionTorque = 200;

    public Rigidbody2D[] RigidBodies;

    private Transform myTransform;
    private bool record = false;
    public Animation anim;
    AnimationClip clip;
    AnimationCurve[] curveLocalPositionX;
    AnimationCurve[] curveLocalPositionY;
    AnimationCurve[] curveRotation;
    int frame = 0;
    float fps = 30;

    void Start()
    {
        anim.Play();
        // Invoke finds the method by its name, so renaming Destroy stops the delayed call; it
        // deactivates rather than destroys the object.
        Invoke("Destroy", 4);
    }

    void Destroy()
    {
        gameObject.SetActive(false);
    }
}
