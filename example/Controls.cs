using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// A player's pad: calls the scripts' input handlers with contexts as the Input System makes them,
/// and steps frames while a stick is held.
/// </summary>
public static class Controls
{
    /// <summary>Runs one frame; the example sets it to watch the round as it goes.</summary>
    public static Action Frame = () => Engine.Step();

    /// <summary>A button press or a step of a direction: started, then performed.</summary>
    public static void Press(Action<InputAction.CallbackContext> handler, object value = null)
    {
        handler(new InputAction.CallbackContext(InputActionPhase.Started, value));
        handler(new InputAction.CallbackContext(InputActionPhase.Performed, value));
    }

    public static void Hold(Action<InputAction.CallbackContext> handler, Vector2 value) =>
        handler(new InputAction.CallbackContext(InputActionPhase.Performed, value));

    /// <summary>Steers with the move stick until the cart rests on the target.</summary>
    public static void DriveTo(Player player, Vector2 target)
    {
        for (var frame = 0; frame < 1000; frame++)
        {
            var offset = target - (Vector2)player.transform.position;
            if (offset.magnitude < 0.2f && player.rb2d.velocity.magnitude < 0.2f)
                break;
            var input = offset * 2 - player.rb2d.velocity * 0.5f;
            Hold(player.OnMove, input.magnitude > 1 ? input.normalized : input);
            Frame();
        }
        Hold(player.OnMove, Vector2.zero);
    }

    /// <summary>Turns the cart with the yaw stick until it faces the point.</summary>
    public static void TurnTo(Player player, Vector2 point)
    {
        var direction = point - (Vector2)player.transform.position;
        Hold(player.OnYaw, direction.normalized);
        for (var frame = 0; frame < 1000; frame++)
        {
            if (Vector2.Angle(player.transform.up, direction) < 2 && Mathf.Abs(player.rb2d.angularVelocity) < 10)
                break;
            Frame();
        }
        Hold(player.OnYaw, Vector2.zero);
    }
}
