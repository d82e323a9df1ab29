/*
 * Singleton wrapper around the scene camera. Awake keeps the first instance, caches the Camera and
 * CCameraShake, and adds a Moments.Recorder if none is attached. Shake requests are scaled by the
 * player's options and passed to CCameraShake, and screen positions are projected onto the z = 0
 * plane.
 */
using UnityEngine;

public class CCamera : MonoBehaviour
{
    private CCameraShake _cameraShake;
    private Camera _camera;
    private Transform _transform;

    private Moments.Recorder _recorder;
    private GartaLio.CVibration _scaledShake;

    private static CCamera _inst;

    public static CCamera Inst { get { return _inst; } }

    #region mono
    void Awake()
    {
        // A duplicate destroys only this component, not its GameObject.
        if (_inst != null && _inst != this)
        {
            Destroy(this);
            return;
        }
        _inst = this;

        _cameraShake = GetComponent<CCameraShake>();

        _camera = GetComponent<Camera>();
        _transform = transform;
        _recorder = GetComponent<Moments.Recorder>();

        if (_recorder == null)
        {
            _recorder = gameObject.AddComponent<Moments.Recorder>();
        }
    }
    #endregion

    #region init
    public void APIInit()
    {
        _cameraShake.APIInit();
    }
    #endregion
	
	public Moments.Recorder GetRecorder()
    {
		return _recorder;
	}
    #region update
    public void APIUpdate()
    {
		_cameraShake.APIUpdate();
	}
    #endregion

    #region shake
    public void PlayerHitShake()
    {
        Shake(CGlobalValues.PlayerHitShake);
    }
    public void Shake(GartaLio.CVibration aShake)
    {
        // The scaled values go into the copy kept in _scaledShake: intensity 2 with a
        // screenShakeIntensity of 0.5 becomes 1, and decay is scaled the same way.
        _scaledShake = aShake.Copy();
        _scaledShake.intensity *= CGameOptions.Inst.screenShakeIntensity;
        _scaledShake.decay *= CGameOptions.Inst.screenShakeIntensity;

        _cameraShake.Shake(_scaledShake, CGameOptions.Inst.chromaticAberration);
    }

    public void Stop()
    {
        _cameraShake.Stop();
    }

    public void StartConstantShake(float aShake)
    {
        _cameraShake.StartConstantShake(aShake);
    }

    public void StopConstantShake()
    {
        _cameraShake.StopConstantShake();
    }

    #endregion
    #region utility
    /// <summary>
    /// aPos is in viewport coordinates (0 to 1) and is projected onto the plane through the origin.
    /// </summary>
    public Vector3 ScreenToWorld(Vector2 aPos, Vector3 aRef)
    {
		return GetPlaneIntersection(Vector3.zero, aPos);
    }

    /// <summary>
    ///  gets the known plane where the player move on (screen position is in viewportpoint)
    /// </summary>
    /// <param name="Pos">Position to get the plane on z value</param>
    /// <param name="screenPos">Position in screen space viewport point</param>
    /// <returns></returns>
	private Vector3 GetPlaneIntersection(Vector3 Pos, Vector2 screenPos)
	{
		Plane plane = new Plane(Vector3.forward, Pos);
		Ray ray = _camera.ViewportPointToRay(screenPos);
        float dist;
        // Plane.Raycast fails when the ray is parallel to the plane or meets it behind the camera,
        // which gives Vector3.zero.
        if (plane.Raycast(ray, out dist))
        {
            return ray.GetPoint(dist);
        }

        return Vector3.zero;
	}

	public Vector3 GetPos()
	{
		return _transform.position;
	}

    #endregion
}
