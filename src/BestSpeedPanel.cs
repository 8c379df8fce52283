/*
 * Swaps the panel's standard background for the alternate one when SetIphoneX is called.
 */
using UnityEngine;

public class BestSpeedPanel : MonoBehaviour
{
    [SerializeField] GameObject standardBG, iphoneXBG;

    public void SetIphoneX()
    {
        standardBG.SetActive(false);
        iphoneXBG.SetActive(true);
    }
}
