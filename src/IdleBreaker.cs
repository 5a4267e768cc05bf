using UnityEngine;

public class IdleBreaker : MonoBehaviour
{
    public float intervalMin = 3F;
    public float intervalMax = 10F;
    public int ChanceToPlay = 50;
    private float NextInterval;
    private float counter;

    public Animator AnimRef;

    // Use this for initialization
    void Start()
    {
        // Intervals are kept between 3 and 50 seconds, and the chance between 0 and 100 percent.
        intervalMin = Mathf.Clamp(intervalMin, 3f, 50f);
        intervalMax = Mathf.Clamp(intervalMax, 3f, 50f);
        ChanceToPlay = Mathf.Clamp(ChanceToPlay, 0, 100);
        NextInterval = Random.Range(intervalMin, intervalMax);
    }

    // Update is called once per frame
    void Update()
    {
        counter += Time.deltaTime;
        if (counter >= NextInterval)
        {
            counter = 0f;
            NextInterval = Random.Range(intervalMin, intervalMax);
            // The integer Range excludes its max, so this rolls 0 to 99 and a chance of 50 plays
            // 50 times in 100.
            if (Random.Range(0, 100) < ChanceToPlay)
            {
                AnimRef.SetTrigger("Action");
            }
        }

    }
}
