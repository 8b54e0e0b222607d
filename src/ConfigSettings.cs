/*
 * Copies the inspector's starting instrument into GlobalData.CurrInstrument on Awake.
 */
using UnityEngine;


public class ConfigSettings : MonoBehaviour
{
    /// <summary>
    /// 初始资源
    /// </summary>
    public Instrument startInstrument = Instrument.Guitar;

    private void Awake()
    {
        GlobalData.CurrInstrument = startInstrument;
    }
}
