/*
 * Holds Inspector-assigned UI references for a status bar with numeric readout.
 */
using UnityEngine;
using UnityEngine.UI;

public class CStatus : MonoBehaviour
{
    public Image barImage;
    public RectTransform bar;
    public Text num;
    public Image numCircle;
    public Image numBg;
    public Image barBg;
}
