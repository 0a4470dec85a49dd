/*
 * Scales the object so its measured bounds width equals XMaxSize percent of the screen width. This
 * runs once in Awake and, unless calulateStartOnly is set, again every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class XScaleModifayer : MonoBehaviour
{
    public bool scaleDownOnly;
    public bool calulateStartOnly;

    // scale up to X% of screen

    public float XMaxSize = 10;
    void Awake()
    {

        Calculate();
    }
    private void FixedUpdate()
    {
        if (!calulateStartOnly)
        {
            Calculate();
        }
        
    }

    public void Calculate()
    {
        Rect r = PreviewScreenUtil.getObjectBounds(this.gameObject);
        
            // Example: a screen 1920 wide with XMaxSize 10 gives maxx 192, so a 96-wide object is
            // doubled. With scaleDownOnly set, narrower objects are left as they are.
            float maxx = ((float)Screen.width / 100f) * XMaxSize;
            if (r.width < maxx && scaleDownOnly) return;

            float scalex = maxx / r.width;
            transform.localScale = transform.localScale * scalex;
        
    }

}
