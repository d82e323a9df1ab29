/*
 * Records how far a platform moved in each update so riders can add the same offset. APIInit
 * stores the start position, and each APIUpdate accelerates and translates, then records the new
 * position minus the stored one and stores the new position.
 */
using UnityEngine;


public class CMovingPlatform2D: CGameObject
{
    #region MEMBERS
    Vector3 _displacement;
    #endregion //MEMBERS

    #region UNITY
    public override void APIInit()
    {
        base.APIInit();

        SetPrevPos();
    }
    public override void APIUpdate()
    {
        ApplyAccel();
        Translate();

        // For example, a stored (1,0,0) and a current (1.2,0,0) give (0.2,0,0).
        _displacement = GetPos() - GetPrevPos();
        SetPrevPos();
    }
    #endregion //UNITY

    /*============================================================================================
                                                GET/SET
    ============================================================================================*/
    #region GET_SET
    public Vector3 GetDisplacement()
    {
        return _displacement;
    }
    public void SetDisplacement(Vector3 aDisp)
    {
        _displacement = aDisp;
    }
    #endregion //GET_SET
    /*============================================================================================
                                                MISC
    ============================================================================================*/
    #region MISC
    #endregion //MISC
}
