/*
 * Scales its own RectTransform up uniformly until it covers the root canvas in both height and
 * width, and it never scales down. The check runs once in Start. While the canvas is inactive or
 * still reports a size of exactly 100 by 100, the check is repeated in Update until neither
 * condition holds.
 */
using UnityEngine;

public class UIAutoScaleComponent : MonoBehaviour
{
    public bool bForUpdateTest;
    private Canvas _canvas;

    public Canvas canvas
    {
        get
        {
            // Unity's null check also treats a destroyed canvas as null, so the lookup runs again;
            // the first root canvas found is used.
            if (_canvas == null)
            {
                Canvas[] canvasList = FindObjectsOfType<Canvas>();
                for (int i = 0; i < canvasList.Length; i++)
                {
                    if (canvasList[i].isRootCanvas)
                    {
                        _canvas = canvasList[i];
                        break;
                    }
                }
            }

            return _canvas;
        }
    }

    private void Start()
    {
        if (canvas.isActiveAndEnabled == false)
        {
            bForUpdateTest = true;
        }

        if (canvas.GetComponent<RectTransform>().sizeDelta == new Vector2(100, 100))
        {
            bForUpdateTest = true;
        }

        RectTransform myrect = GetComponent<RectTransform>();
        if (myrect)
        {
            // Example: a 2400x1080 canvas and a 1280x720 rect give a height ratio of 1.5, so the
            // scale is 1.5. The width ratio is then 2400/(1280*1.5)=1.25, so the final scale is
            // 1.25*1.5=1.875. With a 1920x1080 canvas the width ratio is exactly 1 and the scale
            // stays 1.5.
            float heightratio = canvas.GetComponent<RectTransform>().sizeDelta.y / myrect.sizeDelta.y;
            float finalscale = 1;
            if (heightratio > 1.0f)
            {
                finalscale = heightratio;
                myrect.localScale = new Vector3(heightratio, heightratio, heightratio);
            }

            // Width is compared against the size already scaled for height, so the second factor
            // multiplies onto the first instead of replacing it.
            heightratio = canvas.GetComponent<RectTransform>().sizeDelta.x / (myrect.sizeDelta.x * finalscale);
            if (heightratio > 1.0f)
                myrect.localScale = new Vector3(heightratio, heightratio, heightratio) * finalscale;
        }
    }

    private void Update()
    {
        if (bForUpdateTest )
        {
            RectTransform myrect = GetComponent<RectTransform>();
            if (myrect )
            {
             
                float heightratio = canvas.GetComponent<RectTransform>().sizeDelta.y / myrect.sizeDelta.y;
                float finalscale = 1;
                if (heightratio > 1.0f)
                {
                    finalscale = heightratio;
                    myrect.localScale = new Vector3(heightratio, heightratio, heightratio);
                }

                heightratio = canvas.GetComponent<RectTransform>().sizeDelta.x / (myrect.sizeDelta.x * finalscale);
                if (heightratio > 1.0f)
                    myrect.localScale = new Vector3(heightratio, heightratio, heightratio) * finalscale;
                // The retry flag is recomputed after each pass and stays on only while the canvas
                // is inactive or 100 by 100.
                bForUpdateTest = canvas.isActiveAndEnabled == false;
                if (canvas.GetComponent<RectTransform>().sizeDelta == new Vector2(100, 100))
                {
                    bForUpdateTest = true;
                }
            }
        }
    }
}
