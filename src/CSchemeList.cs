/* CSchemeList
 * Esta clase guarda y carga la lista de schemes de controles */

using UnityEngine;
using GartaLio;
using System.Collections.Generic;

/// <summary>
/// Persisted list of control schemes, loaded on first access and saved on demand.
/// </summary>
[System.Serializable]
public class CSchemeList : object {

    private static CSchemeList _inst;

    public List<CControllerScheme> list;


    /// <summary>
    /// First access loads from storage under the name Controllers. Later accesses return the same
    /// instance until Load runs again.
    /// </summary>
    public static CSchemeList Inst
    {
        get
        {
            if (_inst == null)
            {
                Load();
            }
            return _inst;
        }
    }

    public static void Load()
    {
        // Starts from a new instance passed by ref, so CSaveLoad.Load can fill or replace it. The
        // list field is not initialized here.
        _inst = new CSchemeList();
        CSaveLoad.Load<CSchemeList>(ref _inst, "Controllers");
    }

    public static void Save()
    {
        // Writes _inst as it stands, which is null before Inst or Load has run.
        CSaveLoad.Save<CSchemeList>(_inst, "Controllers");
    }
}
