/*
 * A pickup that, when collected, bounces the player with the jack-in-the-box bounce type. It also
 * attaches a pooled soft-currency arc at its own position. Resetting deactivates that arc and
 * returns it to the pool.
 */
using UnityEngine;

public class JackInTheBox : BasePickup {
    [Header("Jack In The Box")]
    public DynamicSoftCurrencyArc currencyLine;

    void Awake()
    {
        if (animator == null)
        {
            // Looks in the children only when no Animator was assigned.
            animator = GetComponentInChildren<Animator>();
        }

        if(animator != null)
        {
            animator.SetTrigger("Reset");
        }
    }

    protected override void OnPickup()
    {
        base.OnPickup();
        PlayerController.Bounce(BounceType.BOUNCE_JACK_IN_THE_BOX);

        this.SpawnJarLine();
    }

    public void SpawnJarLine()
    {
        // The as cast gives null if the pooled object under this key has no
        // DynamicSoftCurrencyArc.
        this.currencyLine = HRPool.ObtainAdapter("Engine/DynamicSoftCurrencyArc") as DynamicSoftCurrencyArc;
        if (this.currencyLine != null)
        {
            this.currencyLine.transform.position = this.transform.position;
            // Parenting makes the arc follow this pickup.
            this.currencyLine.transform.SetParent(this.transform);
            this.currencyLine.bounceType = BounceType.BOUNCE_JACK_IN_THE_BOX;
            this.currencyLine.origin = DynamicSoftCurrencyArc.Origin.START;
            this.currencyLine.UpdateLine();
        }else {
            HRPool.Free<DynamicSoftCurrencyArc>(this.currencyLine);
        }
    }


    public override void ResetAdapter()
    {
        base.ResetAdapter();

        if(this.currencyLine != null)
        {
            this.currencyLine.Deactivate();
            HRPool.Free<DynamicSoftCurrencyArc>(this.currencyLine);
            // Clearing the field keeps a second reset from freeing the same arc twice.
            this.currencyLine = null;
        }
    }
}
