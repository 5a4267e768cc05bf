/*
 * A poolable pickup that fires once on trigger entry: OnPickup sets used, plays pickupInteraction
 * and disables the collider, so later entries are ignored. ResetAdapter clears used, sends the
 * animator a "Reset" trigger and re-enables the collider, so the pooled object can be picked up
 * again.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public abstract class BasePickup : PoolableAdapter, IInteractable
{
    [Header("Base Pickup")]
    public Animator animator;
    public RandomPickupSpawnLocator locator;
    public InteractionEffectsSet pickupInteraction = new InteractionEffectsSet();

    [SerializeField]
    protected bool used = false;

    protected void OnTriggerEnter(Collider other)
    {
        if (!used)
        {
            OnPickup();
        }
    }
    
    protected virtual void OnPickup()
    {
        // The second check of used keeps a direct call from a subclass from repeating the pickup.
        if (!used)
        {
            used = true;
            Interact(pickupInteraction);

            if (collider != null)
                collider.enabled = false;
        }
    }

    public override void ResetAdapter()
    {
        used = false;
        
        if (animator != null)
        {
            animator.SetTrigger("Reset");
        }

        if (collider != null)
            collider.enabled = true;
    }


    public void Interact(InteractionEffectsSet set)
    {
        if (set.soundEffect != string.Empty)
        {
            MasterAudio.PlaySound(set.soundEffect);
        }

        if (set.visualEffect != string.Empty)
        {
            // The first call with no override stores this transform in the set itself, so later
            // calls with the same set reuse it.
            set.visualEffectPositionOverride = (set.visualEffectPositionOverride == null) ? transform : set.visualEffectPositionOverride;
            EffectManager.effectManager.NewEffect(set.visualEffect, set.visualEffectPositionOverride);
        }

        // Unlike the sound and the effect, the self trigger is skipped when no animator is
        // assigned.
        if (set.selfAnimationTrigger != string.Empty && animator != null)
        {
            animator.SetTrigger(set.selfAnimationTrigger);
        }
    }  
}
