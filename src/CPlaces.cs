/*
 * Serves inspector-assigned spawn points for four finishing places, plus a separate list of 3D
 * face spots, by index. Awake packs the four place arrays into one jagged array so
 * GetPlacePositions can look them up by place.
 */
using UnityEngine;

public class CPlaces : MonoBehaviour {

	[SerializeField]
	CSpawnPoint[] _firstPlacePositions;
	[SerializeField]
	CSpawnPoint[] _secondPlacePositions;
	[SerializeField]
	CSpawnPoint[] _thirdPlacePositions;
	[SerializeField]
	CSpawnPoint[] _fourthPlacePositions;
    [SerializeField]
    CSpawnPoint[] _faces3d;

    CSpawnPoint[][] _placePositions;

    void Awake()
    {
        _placePositions = new CSpawnPoint[4][];
        _placePositions[0] = _firstPlacePositions;
        _placePositions[1] = _secondPlacePositions;
        _placePositions[2] = _thirdPlacePositions;
        _placePositions[3] = _fourthPlacePositions;
	}
	
	public CSpawnPoint[] GetPlacePositions(int aPlace)
    {
        // aPlace is zero-based, so 0 is first place; any value outside 0 to 3 throws.
        return _placePositions[aPlace];
	}

    public CSpawnPoint Get3Dfaces(int aFace)
    {
        return _faces3d[aFace];
    }

    public int Get3DfacesLength()
    {
        return _faces3d.Length;
    }

}
