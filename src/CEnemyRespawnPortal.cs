/*
 * Plays a one-shot portal animation at a given position and deactivates its own object once the
 * animator reaches the end state. Play moves the portal and fires the start trigger, while Update
 * watches layer 0 for the state named _endAnim.
 */
using UnityEngine;

//-------------------------------------------------------------------------------------------
public class CEnemyRespawnPortal : MonoBehaviour 
{

    [SerializeField]
    private string _startAnim;
    [SerializeField]
    private string _endAnim;

    private int _startHash;

    private Animator _animator;
    private Transform _transform;

    [SerializeField]
    private AudioClip[] _fx;

    //-------------------------------------------------------------------------------------------
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        // The start trigger name is hashed only once here, so _startAnim must be set before Awake
        // runs.
        _startHash = Animator.StringToHash(_startAnim);
        _transform = transform;
    }

    //-------------------------------------------------------------------------------------------
    private void Update()
    {
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName(_endAnim))
        {
            gameObject.SetActive(false);
        }
    }

    //-------------------------------------------------------------------------------------------
    public void Play(Vector3 aPos)
    {
        CAudioManager.Inst.PlayRandomFX(_fx);
        _transform.position = aPos;

        _animator.SetTrigger(_startHash);
    }

    //-------------------------------------------------------------------------------------------
    public void Rotate(float aAngle)
    {
        // Sets only the z rotation, in degrees, and replaces any previous rotation.
        _transform.rotation = Quaternion.Euler(Vector3.forward * aAngle);
    }
}
