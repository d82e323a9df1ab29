/*
 * Types a message into the attached Text one character at a time, playing a sound for each step
 * and flagging the animator as talking while it types; the waits are unscaled, so it runs even
 * when time scale is 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[RequireComponent(typeof(AudioSource))]
public class CTyper : MonoBehaviour {

	private Text textComp;
	public string msg = "Replace";
	public float offDelay = 2.0f;
	public float typeDelay = 0.01f;
	public AudioClip putt;
    public Animator _animator;

    private AudioSource _audioSource;
    private Coroutine _coroutine;

    void Awake()
	{
		textComp    = GetComponent<Text>();
		_audioSource    = GetComponent<AudioSource>();
	}

    public void SetText(string pText)
    {
        msg = pText;
        // The running typing is stopped first so that two messages never write to the text in
        // turn.
        if(_coroutine != null)
            StopCoroutine(_coroutine);
        _coroutine = StartCoroutine(TypeIn());
    }

	public IEnumerator TypeIn() 
	{
        _animator.SetBool("IsTalking", true);
		// Steps run from 0 to Length inclusive, so the last step shows the whole message; a
		// 5-character message takes 6 steps and plays 6 sounds.
		for (int i = 0; i <= msg.Length; i++) 
		{
			textComp.text = msg.Substring(0, i);
			_audioSource.PlayOneShot(putt);
			yield return new WaitForSecondsUnscaled(typeDelay);
		}

        _animator.SetBool("IsTalking", false);
        yield return new WaitForSecondsUnscaled(3f);
	}

	public IEnumerator TypeOff() 
	{
		// Removes one character per step down to the empty string, without sound.
		for (int i = msg.Length; i >= 0; i--) 
		{
			textComp.text = msg.Substring(0, i);
			yield return new WaitForSecondsUnscaled(typeDelay);
		}
		yield return new WaitForSecondsUnscaled(1.0f);
	}

}
