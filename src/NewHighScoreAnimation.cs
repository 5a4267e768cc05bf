/*
 * Plays a new-high-score celebration. PlayAnim restarts both confetti systems, shows the crown and
 * the label at zero scale, plays the white flash and starts the timer. Update advances that timer
 * with unscaled time, so the animation also runs while the time scale is zero. It scales the crown
 * and the text by their own curves over their own durations and calls FinishAnim once AnimDuration
 * has passed. The N key starts the animation and the M key clears it.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewHighScoreAnimation : MonoBehaviour
{
    public Image CrownImage;
    public Text NewScoreAchievedLabel;
    public ParticleSystem ConfettiRightSFX;
    public ParticleSystem ConfettiLeftSFX;
    public Animator WhiteFlashSFX;

    public float AnimDuration = 2f;
    public float CrownDuration = 0.5f;
    public float TextDuration = 0.6f;

    float counter = 0;
    public AnimationCurve CrownTweenEaseType;
    public AnimationCurve TextTweenEaseType;

    public bool animating = false;

    void Start()
    {
        // The crown is shown at its prefab scale before any animation has run.
        CrownImage.gameObject.SetActive(true);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.N))
        {
			PlayAnim();
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
			ClearAnim();
        }

        // The keys are read before this check, so M can clear and N can restart at any time, even
        // when nothing is animating.
        if (animating == false)
            return;

        counter += Time.unscaledDeltaTime;

        if (counter >= AnimDuration)
        {
            animating = false;
            FinishAnim();
        }

        // After CrownDuration the crown keeps the scale of its last evaluated frame. For example,
        // with 0.5 s, a frame at counter 0.48 sets t = 0.96, and no frame past 0.5 sets anything.
        if (counter <= CrownDuration)
        {
            AnimateCrown(counter / CrownDuration);
        }

        if (counter <= TextDuration)
        {
            AnimateText(counter / TextDuration);
        }

    }

    public void PlayAnim()
    {
        ConfettiLeftSFX.Clear();
        ConfettiLeftSFX.Play();

        ConfettiRightSFX.Clear();
        ConfettiRightSFX.Play();
        
        CrownImage.transform.localScale = Vector3.zero;
        CrownImage.gameObject.SetActive(true);

        NewScoreAchievedLabel.transform.localScale = Vector3.zero;
        NewScoreAchievedLabel.gameObject.SetActive(true);

        WhiteFlashSFX.gameObject.SetActive(true);
        WhiteFlashSFX.Play("Flash");

        animating = true;
        // Resetting counter restarts the timeline even if an animation is already running.
        counter = 0;
    }

    public void AnimateCrown(float t)
    {
        CrownImage.transform.localScale = Vector3.one * CrownTweenEaseType.Evaluate(t);
    }

    public void AnimateText(float t)
    {
        NewScoreAchievedLabel.transform.localScale = Vector3.one * TextTweenEaseType.Evaluate(t);
    }

    /// <summary>
    /// The crown stays active at its last scale; only ClearAnim hides it.
    /// </summary>
    public void FinishAnim()
    {
        ConfettiLeftSFX.Stop();
        ConfettiRightSFX.Stop();
        WhiteFlashSFX.gameObject.SetActive(false);
        NewScoreAchievedLabel.gameObject.SetActive(false);
        animating = false;
    }

    public void ClearAnim()
    {
        ConfettiLeftSFX.Stop();
        ConfettiRightSFX.Stop();
        WhiteFlashSFX.gameObject.SetActive(false);
        CrownImage.gameObject.SetActive(false);
        NewScoreAchievedLabel.gameObject.SetActive(false);
        animating = false;
    }



}
