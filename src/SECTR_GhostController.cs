/*
 * Free-flying controller on top of SECTR_FPController. After the base update, it moves along the
 * transform's forward and right axes from the touch joystick or the Horizontal/Vertical axes. E or
 * Q moves it up or down at half speed. Shift scales FlySpeed by AccelerationRatio while held, and
 * Ctrl by SlowDownRatio.
 */
using UnityEngine;

[AddComponentMenu("SECTR/Demos/SECTR Ghost Controller")]
public class SECTR_GhostController : SECTR_FPController
{
  [SECTR_ToolTip("The speed at which to fly through the world.")]
  public float FlySpeed = 0.5f;

  [SECTR_ToolTip("The translation acceleration amount applied by keyboard input.")]
  public float AccelerationRatio = 1;

  [SECTR_ToolTip("The amount by which holding down Ctrl slows you down.")]
  public float SlowDownRatio = 0.5f;

  protected override void Update()
  {
    base.Update();

    if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift))
    {
      // Key-down multiplies and key-up divides, so speed returns after release; e.g. Ctrl takes
      // 0.5 to 0.25, and release takes it back to 0.5.
      FlySpeed *= AccelerationRatio;
    }
    if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift))
    {
      FlySpeed /= AccelerationRatio;
    }
    if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightControl))
    {
      FlySpeed *= SlowDownRatio;
    }
    if (Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightControl))
    {
      FlySpeed /= SlowDownRatio;
    }

    Vector2 movementAxis;
    // The screen joystick is used only on multitouch devices outside the Editor.
    if (Input.multiTouchEnabled && !Application.isEditor)
    {
      movementAxis = GetScreenJoystick(false);
    }
    else
    {
      movementAxis = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
    }
    transform.position += transform.forward * FlySpeed * Time.deltaTime * movementAxis.y;
    transform.position += transform.right * FlySpeed * Time.deltaTime * movementAxis.x;
    if (Input.GetKey(KeyCode.E))
    {
      transform.position += transform.up * FlySpeed * Time.deltaTime * 0.5f;
    }
    else if (Input.GetKey(KeyCode.Q))
    {
      transform.position -= transform.up * FlySpeed * Time.deltaTime * 0.5f;
    }
  }
}
