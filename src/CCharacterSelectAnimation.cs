/*
 * Flips an Image through sprite lists at a fixed scaled-time interval: NORMAL loops
 * _normalAnimation, PRESSED plays _selectAnimation once and holds its last frame. Select and
 * UnSelect switch mode and rewind the list being left, so the next time a mode is entered it
 * starts from its first frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GartaLio.ObmeLio;
using GartaLio.UiManagement;

public class CCharacterSelectAnimation : MonoBehaviour
{
    private enum State
    {
        NORMAL,
        PRESSED
    }
    ///States
    private State _state;

    //Components
    private Image _actualImage;

    private int _actualNormalFrame;
    public List<Sprite> _normalAnimation;

    private int _actualSelectedFrame;
    public List<Sprite> _selectAnimation;

    private float _timer;
    public float _frameTime;

    // Use this for initialization
    private void Start()
    {
        _state = State.NORMAL;
        _actualImage = GetComponent<Image>();
        _actualNormalFrame = 0;
        _actualSelectedFrame = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // _timer is not reset on a mode switch, so the first frame after Select or UnSelect may
        // show immediately.
        _timer += Time.deltaTime;
        if (_state == State.NORMAL)
        {
            if (_timer >= _frameTime)
            {
                _actualImage.sprite = _normalAnimation[_actualNormalFrame];
                _timer = 0;

                ++_actualNormalFrame;

                if (_actualNormalFrame == _normalAnimation.Count)
                {
                    _actualNormalFrame = 0;
                }
            }
        }
        else if (_state == State.PRESSED)
        {
            // Once the index reaches Count no more frames are drawn, leaving the last select
            // sprite on screen.
            if (_actualSelectedFrame != _selectAnimation.Count && _timer >= _frameTime)
            {
                _actualImage.sprite = _selectAnimation[_actualSelectedFrame];
                _timer = 0;

                ++_actualSelectedFrame;
            }
        }
    }

    public void Select()
    {
        _state = State.PRESSED;
        _actualNormalFrame = 0;
    }

    public void UnSelect()
    {
        _state = State.NORMAL;
        _actualSelectedFrame = 0;
    }
}
