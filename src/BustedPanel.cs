/*
 * Scales this panel up uniformly along growCurve each frame once startGrowing is set, and hides
 * the hard currency panel on the first growing frame. ResetGrowing puts it back to zero scale and
 * its starting values so it can grow again.
 */
using UnityEngine;
using UnityEngine.UI;

public class BustedPanel : MonoBehaviour
{
    public int i = 0;
    public AnimationCurve growCurve;
    private float currentResizeTime;
    float time = 1.0f;
    float resizeTime = 10.0f;
    private float valueXYZ;
    public bool startGrowing = false;

    void Awake()
    {
        // Registers itself on the GameManager, so other code can reach this panel only after Awake
        // has run.
        GameManager.gameManager._bustedPanel = this;
    }

    void Update()
    {
        if(startGrowing)
        {
            GrowBusted();
            if(i<1)
            {
                GameManager.uISlideSystem.HardCurrencyPanelDeactivate();
                i=1;
            }
        }
    }

    public void GrowBusted()
    {
        // The curve input is read before time advances, so sampling starts at 1/10 = 0.1. It then
        // rises by 1 per second; after about 0.9 s it reaches 1.0.
        currentResizeTime = time / resizeTime;
        time = time + Time.deltaTime * 10f;
        valueXYZ = growCurve.Evaluate(currentResizeTime);
        Vector3 _resizeXYZ = transform.localScale;
        _resizeXYZ.x = valueXYZ;
        _resizeXYZ.y = valueXYZ;
        _resizeXYZ.z = valueXYZ;
        transform.localScale = _resizeXYZ;
    }

    public void ResetGrowing()
    {
        transform.localScale =new Vector3(0f,0f,0f);
        startGrowing = false;
        i=0;
        time = 1.0f;
        currentResizeTime =0f;
        resizeTime =10.0f;
        valueXYZ = 0f;
    }
}
