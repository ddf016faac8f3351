/*
 * Moves a 3D rigidbody from stored Input System move values: OnMove records the stick and
 * FixedUpdate applies force along the object's up and right axes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController3D : MonoBehaviour
{
    [SerializeField]
    private float acceleration;


    public float speed;
    public Rigidbody rb;

    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        movePlayer();
    }

    private Vector2 move;

    public void OnMove(InputAction.CallbackContext context)
    {
        move = context.ReadValue<Vector2>();
    }

    public void movePlayer()
    {
    }

    void FixedUpdate()
    {
        rb.AddForce(Time.fixedDeltaTime * acceleration * move.y * transform.up);
        // The sideways push is half the forward strength.
        rb.AddForce(Time.fixedDeltaTime * acceleration / 2 * move.x * transform.right);
    }
}
