/*
 * Moves a character through a CharacterController with a four-state machine: idle, walking,
 * jumping and falling. Each APIUpdate first runs the base step, which applies acceleration and
 * moves. It then reads input and the controller's grounded flag to choose the next state. SetState
 * sets vertical velocity and acceleration on entering a state, and MoveHorizontal rebuilds the
 * horizontal velocity from input in every state but falling.
 */
using UnityEngine;

public class CCharacter : CGameObject
{
  private CharacterController _controller;

  private int STATE_IDLE = 0;
  private int STATE_WALKING = 1;
  private int STATE_JUMPING = 2;
  private int STATE_FALLING = 3;

  private int _state;

  public float _jumpSpeed = 20.0F;
  public float _gravity = 10.0F;
  public float _walkSpeed = 5.0F;

  public override void Awake()
  {
    base.Awake();
    _controller = GetComponent<CharacterController>();    
  }
  
  void Start()
  {
    SetState(STATE_IDLE);
  }

  protected override void Translate()
  {
    // Moving through the controller resolves collisions and refreshes isGrounded, which the state
    // checks read.
    _controller.Move(GetVel() * Time.deltaTime);
  }

  private void SetState(int aState)
  {
    _state = aState;
    if (_state == STATE_IDLE)
    {
      print("STATE_IDLE");

      // A downward speed keeps the controller pressed on the ground: after a move with no
      // vertical part it would not report the character grounded.
      SetVel(Vector3.down * _gravity);
      SetAccelY(0.0f);
    }
    else if (_state == STATE_WALKING)
    {
      print("STATE_WALKING");

      // Only Y is set, so the horizontal velocity that caused the switch to walking is kept.
      SetVelY(-_gravity);
      SetAccelY(0.0f);
    }
    else if (_state == STATE_JUMPING)
    {
      print("STATE_JUMPING");

      // With the defaults 20 and 10, the upward speed reaches zero after about 2 seconds, and the
      // jumping branch then switches to falling.
      SetVelY(_jumpSpeed);
      SetAccelY(-_gravity);
    }
    else if(_state == STATE_FALLING)
    {
      print("STATE_FALLING");

      // Velocity is left as it was, so falling from idle or walking starts at -_gravity.
      SetAccelY(-_gravity);
    }
  }

  public override void APIUpdate()
  {
    base.APIUpdate();

    if (_state == STATE_IDLE)
    {
      MoveHorizontal();

      // The first matching branch wins: movement beats the jump key, and the jump key beats
      // falling.
      if (GetVelX() != 0.0f || GetVelZ() != 0.0f)
      {
        SetState(STATE_WALKING);
      }
      else if(TryJump())
      {
        SetState(STATE_JUMPING);
      }
      else if(!_controller.isGrounded)
      {
        SetState(STATE_FALLING);
      }
    }
    else if (_state == STATE_WALKING)
    {
      MoveHorizontal();

      if (GetVelX() == 0.0f && GetVelZ() == 0.0f)
      {
        SetState(STATE_IDLE);
      }
      else if (TryJump())
      {
        SetState(STATE_JUMPING);
      }
      else if (!_controller.isGrounded)
      {
        SetState(STATE_FALLING);
      }
    }
    else if(_state == STATE_JUMPING)
    {
      MoveHorizontal();

      if (GetVelY() < 0.0f)
      {
        SetState(STATE_FALLING);
      }
    }
    else if(_state == STATE_FALLING)
    {
      // Falling never calls MoveHorizontal, so the horizontal speed from takeoff carries through
      // and decides walking or idle on landing.
      if (_controller.isGrounded)
      {
        if (GetVelX() != 0.0f || GetVelZ() != 0.0f)
          SetState(STATE_WALKING);
        else
          SetState(STATE_IDLE);
      }
    }
  }

  private void MoveHorizontal()
  {
    Vector3 lMoveDir = new Vector3(CInput.Horizontal(), 0.0f, CInput.Vertical());

    // Diagonal input such as (1,0,1) has length 1.414 and is normalized to (0.707,0,0.707), then
    // scaled to (3.54,0,3.54); analog input under length 1 is kept.
    if (lMoveDir.magnitude > 1.0f)
      lMoveDir.Normalize();

    lMoveDir *= _walkSpeed;
    lMoveDir += Vector3.up * GetVelY();

    SetVel(lMoveDir);
  }

  private bool TryJump()
  {
    return Input.GetKeyDown(KeyCode.Space);
  }
}
