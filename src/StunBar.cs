/*
 * Draws a bar above a stunned player whose width shrinks to zero over the time passed to Stun.
 */
using UnityEngine;

public class StunBar : MonoBehaviour
{
    public Player player;
    float stunDuration;
    float stunTotal;
    public SpriteRenderer sprite;

    // Start is called before the first frame update
    void Start()
    {
        // Detached from its parent so that Update can place and scale the bar freely.
        transform.parent = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (player.stunned == true)
        {
            sprite.enabled = true;
            stunDuration -= Time.deltaTime;
            // With a 2-second stun, after 1 second the x scale is 1 / 2 / 2 = 0.25, and it starts
            // at 0.5.
            transform.localScale = new Vector3(stunDuration / stunTotal /2, 0.1f, 1);
            transform.position = player.transform.position + new Vector3(0, 1, 0);
        }
        else
        {
            sprite.enabled = false;
        }
    }

    public void Stun(float time)
    {
        stunTotal = time;
        stunDuration = time;
    }
}
