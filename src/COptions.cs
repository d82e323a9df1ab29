/*
 * Serializable settings record of three volumes and an XInput switch; the constructor and
 * SetDefaults set volumes to 1 and the switch on.
 */
using UnityEngine;

[System.Serializable]
public class COptions
{
    public float masterVolume;
    public float musicVolume;
    public float fxVolume;

    public bool activateXInput;

    public COptions()
    {
        SetDefaults();
    }

    public void SetDefaults()
    {
        masterVolume = 1;
        musicVolume = 1;
        fxVolume = 1;

        activateXInput = true;
    }
}
