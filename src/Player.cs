/*
 * Drives a player's shopping cart from Input System callbacks and 2D physics. The input handlers
 * only record stick values or react to button phases; FixedUpdate turns the stored input into
 * torque and force, scaled by slip and rotated by the stink effect. Grabbing runs as a state
 * machine: OnGrab asks Pickup for one item, Grab picks the nearer arm, and FixedUpdate sends that
 * arm to the shelf and back before AddToInventory stores the item. The inventory is a linked list
 * whose first entry is the selected item, shown on the cart and used by throwing and checkout;
 * each held item adds its mass to the body. Start must run first, as it fetches the Rigidbody2D,
 * registers with the managers and starts the cooldown timers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Items;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Debug = UnityEngine.Debug;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Grabs are refused once the inventory holds this many items.
    /// </summary>
    private const int ItemLimit = 5;

    [HideInInspector]
    public GameManagement gm;

    [HeaderAttribute("Movement")]
    [SerializeField]
    public float acceleration;

    [SerializeField]
    private float turnSpeed;

    [SerializeField]
    [Range(1f, .001f)]
    private float secondsToReachTargetAngle = 0.3f;

    private Vector2 _movementInput = Vector2.zero;
    private Vector2 _yawInput = Vector2.zero;

    public float slipMod = 1;

    public Rigidbody2D rb2d;

    /// <summary>
    /// Slip can weaken control down to a tenth but can never remove or boost it.
    /// </summary>
    private float _slipMod => Mathf.Clamp(slipMod, 0.1f, 1f);

    private float _dragModLinear;

    public float dragModLinear
    {
        get => _dragModLinear;
        // Keeps the raw value but gives the body a drag clamped to 0..6, so rb2d must be set
        // before this is written.
        set
        {
            _dragModLinear = value;
            rb2d.drag = Mathf.Clamp(_dragModLinear, 0f, 6f);
        }
    }

    private float _dragModAngular;

    public float dragModAngular

    {
        get => _dragModAngular;
        set
        {
            _dragModAngular = value;
            // Angular drag is clamped to 0..60 in the same way.
            rb2d.angularDrag = Mathf.Clamp(_dragModAngular, 0f, 60f);
        }
    }

    public uint stuns = 0;

    /// <summary>
    /// Stuns act as a counter; the player counts as stunned while any remain.
    /// </summary>
    public bool stunned => stuns > 0;

    private int _stinks = 0;

    public int Stinks
    {
        get => _stinks;
        set
        {
            // Clearing all stinks also resets the accumulated stink progress that rotates movement
            // force.
            if (value == 0)
            {
                _stinkProgress = 0;
            }

            _stinks = value;
        }
    }

    private float _stinkProgress = 0;

    private bool stinky => _stinks > 0;

    [HideInInspector]
    public bool invunerable = false;

    [HeaderAttribute("Stats")]
    private float initialMass;

    /// <summary>
    /// Held items add their mass to the body, so the difference from the starting mass is the
    /// weight carried.
    /// </summary>
    public float InventoryWeight => rb2d.mass - initialMass;

    [HeaderAttribute("Throwing")]
    [SerializeField]
    private Pickup pickup;

    [SerializeField]
    private uint ThrowCooldownSetting = 1;

    /// <summary>
    /// Built from ThrowCooldownSetting in Start.
    /// </summary>
    private TimeSpan _throwCooldown;

    /// <summary>
    /// Started in Start without a reset, so even the first throw is held back until the cooldown
    /// has passed.
    /// </summary>
    private readonly Stopwatch _throwCooldownTimer = new Stopwatch();

    public float throwforce = 30;

    private GameObject throwablePrefab;

    public GameObject armPrefab;

    private GameObject checkoutPrefab;

    [HeaderAttribute("Inventory")]
    [SerializeField]
    private uint checkoutCooldownSeconds;

    private TimeSpan checkoutCooldown;
    private readonly Stopwatch checkoutCooldownTimer = new Stopwatch();
    /// <summary>
    /// Set and cleared by the CheckOut trigger; checkout input is ignored outside it.
    /// </summary>
    private bool _checkingOut = false;

    /// <summary>
    /// The first node is the selected item: throwing and checkout take it, new items go in front,
    /// and OnSelected rotates the list.
    /// </summary>
    public readonly LinkedList<Item> _inventory = new LinkedList<Item>();
    public InventoryManager inventoryManager;

    // See updateCartPeekDisplay
    [SerializeField]
    MeshRenderer _cartPeekMR;
    MeshFilter _cartPeekMF;
    
    [HeaderAttribute("Pickup")]
    public GameObject rightArm;
    
    [HeaderAttribute("Pickup")]
    public GameObject leftArm;
    
    [HeaderAttribute("Pickup")]
    public GameObject rightArmStart;
    
    [HeaderAttribute("Pickup")]
    public GameObject leftArmStart;

    [SerializeField, Range(0.01f, 5f)]
    private float _armTimeoutSetting = 0.4f;

    private TimeSpan _armTimeout;

    private Stopwatch _armTimer;


    [HideInInspector]
    public int score;

    /// <summary>
    /// Arm cycle: rest, init (detach), grabbing (travel to the shelf), returning (carry the item
    /// back), then rest again.
    /// </summary>
    public enum armStates
    {
        asRest,
        asInit,
        asGrabbing,
        asReturning,
    }

    [HeaderAttribute("Display stuff")]
    [Tooltip("This is a list of everything that should be \"player-coloured\".")]
    [SerializeField]
    public List<MeshRenderer> playerColouredThings;

    [HideInInspector]
    public Color ogColour;

    [HideInInspector]
    public float expectedFacingOffset = 0;

    /// <summary>
    /// Counts down only in FixedUpdate after the pre-game, and blocks crash sounds while positive.
    /// </summary>
    private float _crashCooldownRemaining = 0f;

    [SerializeField]
    private float crashCooldown = 0.7f;

    [HideInInspector]
    public float _zapTime = 0;
    
    [HideInInspector]
    private armStates armState = armStates.asRest;

    [HideInInspector]
    private Vector3 armTarget;
    
    [HideInInspector]
    private GameObject arm;
    
    [HideInInspector]
    private GameObject armItem;

    public ParticleSystem wadeEffect;
    
    public StunBar stunBar;

    void Start()
    {
        gm = GameManagement.Instance;
        
        
       


        var renderers = playerColouredThings.Select(x => x.material);
        PlayerManager.instance.SetUpPlayer(this, renderers);

        _armTimer = new Stopwatch();
        _armTimeout = TimeSpan.FromSeconds(_armTimeoutSetting);

        _throwCooldown = TimeSpan.FromSeconds(ThrowCooldownSetting);

        // rb2d must be fetched before the drag properties below, which write to it.
        rb2d = GetComponent<Rigidbody2D>();
        // Captured before any item is added, as the base for InventoryWeight.
        initialMass = rb2d.mass;
        dragModLinear = rb2d.drag;
        dragModAngular = rb2d.angularDrag;

        _throwCooldownTimer.Start();

        checkoutCooldown = TimeSpan.FromSeconds(checkoutCooldownSeconds);
        checkoutCooldownTimer.Start();
        
        gm.RegisterPlayer(this);

        // Replaces the serialized renderer with the first MeshRenderer on this object or its
        // children; the filter is found the same way.
        _cartPeekMR = GetComponentInChildren<MeshRenderer>();
        _cartPeekMF = GetComponentInChildren<MeshFilter>();
        inventoryManager.UpdateInventoryDisplay(_inventory);

        // Reads the first coloured renderer, so the list needs at least one entry.
        ogColour = playerColouredThings[0].material.color;

        if (rightArm == null)
            Debug.Log("Alex amputated my rightArm.");
        if (leftArm == null)
            Debug.Log("Alex amputated my leftArm.");
        armState = armStates.asRest;
    }

    public void OnMove(InputAction.CallbackContext context)
    {
        _movementInput = context.ReadValue<Vector2>();
    }

    public void OnYaw(InputAction.CallbackContext context)
    {
        _yawInput = context.ReadValue<Vector2>();
    }

    public void onUse(InputAction.CallbackContext context)
    {
        // Acts once per press, on the performed phase.
        if (!context.performed)
            return;
        
        if (_inventory.Count <= 0)
            return;

        if (stunned)
            return;

        if (_throwCooldownTimer.Elapsed < _throwCooldown)
            return;

        // Restarting here starts the next cooldown window from this throw.
        _throwCooldownTimer.Restart();

        // The selected front item leaves the inventory, and its mass leaves the body, before Use
        // runs.
        var heldItem = removeFirstFromInventory();
        heldItem.Use(this);

        SoundManager.Instance.PlaySound(Sounds.Throw);
    }

    public void onCheckout(InputAction.CallbackContext context)
    {
        if (!context.started)
            return;

        if (!_checkingOut)
            return;

        if (stunned)
            return;

        if (checkoutCooldownTimer.Elapsed < checkoutCooldown)
            return;
        // The front item is handed to the manager; whatever it returns goes back in front, and
        // AddToInventory ignores null.
        var heldItem = removeFirstFromInventory();
        var nextItem = gm.CheckoutItem(this, heldItem);
        AddToInventory(nextItem);
        // Only a null reply restarts the checkout cooldown and plays the sound.
        if (nextItem == null)
        {
            checkoutCooldownTimer.Restart();
            SoundManager.Instance.PlaySound(Sounds.Checkout);
        }
    }

    private void updateCartPeekDisplay()
    {
        inventoryManager.UpdateInventoryDisplay(_inventory);
        // With nothing held the cart preview is hidden; otherwise it shows the front item's mesh
        // and material.
        if (_inventory.Count <= 0)
        {
            _cartPeekMR.enabled = false;
            return;
        }

        _cartPeekMR.enabled = true;

        var info = _inventory.First.Value.info;
        _cartPeekMR.material = info.sharedMaterial;
        _cartPeekMF.mesh = info.sharedMesh;
    }

    public void OnGrab(InputAction.CallbackContext context)
    {
        if (!context.started)
        {
            return;
        }

        // A grab needs the arm at rest, a game loop state at or past Editing, and room below
        // ItemLimit.
        if (armState != armStates.asRest || gm._gameLoopState < GameManagement.GameLoopState.Editing || _inventory.Count >= ItemLimit)
            return;
        else
        {
            pickup.GrabSingle(Grab);
        }

    }

    public void OnSelected(InputAction.CallbackContext context)
    {
        if (!context.started)
        {
            return;
        }
        if (_inventory.Count <= 1)
            return;
        // The axis value is truncated to an int, so only exactly -1 or 1 rotates the list; other
        // values return without a refresh.
        switch ((int)context.ReadValue<float>())
        {
            case -1: //left
                // Example with A, B, C: left gives C, A, B; right (below) gives B, C, A.
                _inventory.AddFirst(_inventory.Last.Value);
                _inventory.RemoveLast();
                break;
            case 1: //right
                _inventory.AddLast(_inventory.First.Value);
                _inventory.RemoveFirst();
                break;
            default: return;
        }
        updateCartPeekDisplay();
    }

    public void OnStartPressed(InputAction.CallbackContext context)
    {
        if (context.started)
        {
            GameManagement.Instance.OnStartPressed();
        }
    }

    public void Grab(Item aItem, Shelf aShelf)
    {
        if (aItem == null)
        {
            return;
        }
        
        armItem = aItem.gameObject;
        // The item is placed on the shelf so the arm can fetch it from there.
        armItem.transform.position = aShelf.transform.position;
        
        if (armItem == null)
        {
            return;
        }
        armTarget = aShelf.transform.position;
        float rightArmDist = Vector2.Distance(armTarget, rightArm.transform.position);
        float leftArmDist = Vector2.Distance(armTarget, leftArm.transform.position);
        // The arm nearer the shelf in 2D is sent; on a tie the left arm goes.
        arm = (rightArmDist < leftArmDist) ? rightArm : leftArm;
        
        // FixedUpdate takes over from here; the arm state stays busy until the item is delivered,
        // which blocks new grabs.
        armState = armStates.asInit;
    }


    private void AddToInventory(Item item)
    {
        if (item == null)
        {
            return;
        }

        item.OnPickup();

        rb2d.mass += item.rb.mass;

        // Held items are inactive, so they neither render nor collide while carried.
        item.gameObject.SetActive(false);

        item.rb.bodyType = RigidbodyType2D.Dynamic;
        // New items go in front and become the selected one.
        _inventory.AddFirst(item);

        updateCartPeekDisplay();
    }

    private Item removeFirstFromInventory()
    {
        // An empty inventory gives null, which callers pass on.
        if (!_inventory.Any())
        {
            return null;
        }

        var item = _inventory.First.Value;

        rb2d.mass -= item.rb.mass;

        _inventory.RemoveFirst();

        updateCartPeekDisplay();

        return item;
    }

    void FixedUpdate()
    {
        // A stunned player gets no torque, force or arm progress unless invulnerable.
        if (stunned && !invunerable)
            return;

        rb2d.AddTorque(GetInputTorque());

        // Steering works in the pre-game, but movement force, timers and the arm wait until the
        // game proper.
        if (gm._gameLoopState <= GameManagement.GameLoopState.PreGame)
            return;

        _crashCooldownRemaining -= Time.fixedDeltaTime;

        if (stinky)
        {
            // Progress grows by a random 0.2 to 1.8 times the step, 1 on average.
            _stinkProgress += Time.fixedDeltaTime * UnityEngine.Random.Range(0.2f, 1.8f);
        }

        switch (armState)
        {
            case armStates.asInit:
                // Detaching lets the arm move in world space without following the cart.
                arm.transform.parent = null;
                armState = armStates.asGrabbing;
                break;
            case armStates.asGrabbing:
                // Moves 10 units per second toward the shelf, with Z held at the cart's Z minus
                // 1.2.
                arm.transform.position -= (arm.transform.position - armTarget).normalized * Time.fixedDeltaTime * 10f;
                arm.transform.position = new Vector3(arm.transform.position.x, arm.transform.position.y, this.transform.position.z-1.2f);
                if (Vector2.Distance(arm.transform.position, armTarget) <= 0.1f)
                {
                    // Parenting the item to the arm carries it back; its collider is off so it
                    // does not hit anything on the way.
                    armItem.transform.parent = arm.transform;
                    armItem.transform.localPosition = Vector3.zero;
                    armItem.GetComponent<BoxCollider2D>().enabled = false;
                    armState = armStates.asReturning;
                }
                break;
            case armStates.asReturning:
                arm.transform.position -= (arm.transform.position - transform.position).normalized * Time.fixedDeltaTime * 10f;
                // Within 0.1 units of the cart, the item is unparented, its collider is restored
                // and it is stored; both arms go back to their anchors, whichever one moved.
                if (Vector2.Distance(arm.transform.position, this.transform.position) <= 0.1f)
                {
                    armItem.transform.parent = null;
                    armItem.GetComponent<BoxCollider2D>().enabled = true;
                    AddToInventory(armItem.GetComponent<Item>());
                    rightArm.transform.position = rightArmStart.transform.position;
                    rightArm.transform.parent = rightArmStart.transform;
                    leftArm.transform.position = leftArmStart.transform.position;
                    leftArm.transform.parent = leftArmStart.transform;
                    armTarget = Vector2.zero;
                    armState = armStates.asRest;
                }
                break;
            case armStates.asRest:
                break;
        }

        rb2d.AddForce(GetInputForce());
    }

    Vector2 GetInputForce()
    {
        // Converting the world input to local space and rebuilding it along up and right keeps its
        // world direction whatever the cart's heading.
        Vector2 inputLoc = transform.InverseTransformDirection(_movementInput);
        var yAdd = Time.fixedDeltaTime * acceleration * _slipMod * inputLoc.y * transform.up;
        var xAdd = Time.fixedDeltaTime * acceleration * _slipMod * inputLoc.x * transform.right;
        // The sum is scaled by acceleration, slip and step time, then turned by the stink rotation
        // for the current progress.
        return StinkEffect.GetRotation(_stinkProgress) * (xAdd + yAdd);
    }

    float GetInputTorque()
    {
        Vector2 chosenInp;
        // The yaw stick wins once pushed past 0.05; otherwise the cart steers toward the movement
        // direction.
        if (_yawInput.magnitude < 0.05)
        {
            chosenInp = _movementInput;
        }
        else
        {
            chosenInp = _yawInput;
        }

        // Example: a stick pointing 90 degrees left of the nose gives 90, and turning left at 100
        // degrees per second with 0.3 seconds subtracts 30, leaving 60. With both sticks idle the
        // angle part is 0 and only the spin term remains, which brakes rotation.
        float targetAngle =
            -Vector2.SignedAngle(chosenInp, transform.up)
            - rb2d.angularVelocity * secondsToReachTargetAngle;

        float targetTorque = 0;

        if (targetAngle != 0)
        {
            // Torque grows with the log of the angle. For example, 64 degrees gives 6 and 2
            // degrees gives 1. Angles under 1 degree give no torque.
            targetTorque = Mathf.Max(0, Mathf.Log(Mathf.Abs(targetAngle), 2)) * Mathf.Sign(targetAngle);
        }

        return targetTorque * turnSpeed * _slipMod * Time.fixedDeltaTime;
    }

    void OnDestroy()
    {
        // gm is only set in Start, so a player destroyed before Start skips the teardown.
        if (gm == null)
            return;

        gm.UnregisterPlayer(this);
        CinemachineHelper.instance?.RemoveTarget(transform);
        PlayerManager.instance.ReenablePlayerJoining();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        string tag = other.tag;
        if (tag == "CheckOut")
        {
            // Being inside the CheckOut trigger enables onCheckout.
            _checkingOut = true;
            return;
        }

        if (tag == "Slip")
        {
            return;
        }

        if (tag == "Sticky")
        {
            return;
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        string tag = other.tag;
        if (tag == "CheckOut")
        {
            _checkingOut = false;
            return;
        }

        if (tag == "Slip")
        {
            return;
        }

        if (tag == "Sticky")
        {
            return;
        }
    }
    
    void OnCollisionEnter2D(Collision2D col)
    {
        // The cooldown keeps one impact from playing a burst of sounds.
        if (_crashCooldownRemaining > 0)
            return;
        
        if (col.gameObject.CompareTag("Wall"))
        {
            SoundManager.Instance.PlaySound(Sounds.SolidCrash);
            _crashCooldownRemaining = crashCooldown;
        }
        else if (col.gameObject.CompareTag("Player"))
        {
            // Only the cart farther from the world origin plays the sound, so two carts meeting
            // play it once. Example: carts at (1,0) and (3,0) have squared magnitudes 1 and 9, so
            // only the second plays; equal magnitudes play none.
            var mag = col.gameObject.transform.position.sqrMagnitude;
            if (mag < gameObject.transform.position.sqrMagnitude)
            {
                SoundManager.Instance.PlaySound(Sounds.CartCrash);
                _crashCooldownRemaining = crashCooldown;
            }
        }
    }


}
