/*
 * Drives one gamepad-controlled shooter in a stage. Each Update reads that pad's input group and
 * works in a fixed order: it eases the zoom, tracks breath holding, turns stick input into yaw and
 * pitch with weapon sway and recoil, and updates the held weapon. Then, depending on PlayerState,
 * it fires, reloads, switches or knifes. A shot becomes a ray from the global player position,
 * tested against every stage target, and the nearest hit is reported back to the Stage.
 * Sensitivity and inversion are static, so all Player instances share them.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.Input;
using static Quasar.Input.Gamepad;
using FiringRange2.Logic.Mode.Arcade;
using Microsoft.Xna.Framework.Graphics;
using Quasar.Meshes;
using Microsoft.Xna.Framework.Input;
using Quasar.Global;

namespace FiringRange2.Logic.Stage {
  internal class Player {
    #region Event Handlers
    public event Action<Weapon, Vector3> OnWeaponShoot;
    /// <summary>
    /// Each event receives the weapon involved; OnWeaponShoot also gets the direction the ray was
    /// cast in, spread included.
    /// </summary>
    public event Action<Weapon> OnWeaponReload, OnWeaponEmptyClick, OnWeaponSwitch;
    #endregion

    // FIELDS -------------------------------------------
    public enum PlayerState : int {
      /// <summary>
      /// Only Ready allows firing, reloading, switching and knifing; the other two states block
      /// them until their timers in Update return the player to Ready.
      /// </summary>
      Ready,
      SwitchingWeapons,
      Knifing
    };
    private Vector2 swayVector = Vector2.Zero;
    private PlayerState state;
    private PlayerIndex owner;
    /// <summary>
    /// yawPitch is the aim the ray uses; extraYawPitch only carries the recoil kick and is added
    /// solely through the YawPitch property.
    /// </summary>
    private Vector2 yawPitch, extraYawPitch;
    private Vector2 rotateSpeed;

    private DefaultXboxGamepadGroup inputGroup;
    private Stage stage;
    /// <summary>
    /// Static, so changing these options affects every Player at once.
    /// </summary>
    private static float sensitivity = 0.2f;
    private static bool invertHorizontal = false, invertVertical = false;
    private Weapon primaryWeapon, secondaryWeapon;
    private bool firingAuto, isZoomed;
    private Weapon currentWeapon;
    /// <summary>
    /// Stage timer TotalTime stamps of the last switch and knife, compared with TimeSince to end
    /// those timed states.
    /// </summary>
    private long switchTime, knifeTime;
    private float currentShootOffset, currentSway;
    private float zoomFactor = 1f, zoomProgress;
    /// <summary>
    /// Breath reserve from 0 to 1; holding breath drains it, and it refills whenever breath is not
    /// held.
    /// </summary>
    private float breathLeft = 1f;
    private bool holdingBreath;

    // PROPERTIES --------------------------------------
    public PlayerState State { get { return state; } }
    public PlayerIndex Owner { get { return owner; } }
    public Vector2 YawPitch { get { return yawPitch + extraYawPitch; } }
    public Vector2 RotateSpeed { get { return rotateSpeed; } }
    public Stage Stage { get { return stage; } }

    public Weapon PrimaryWeapon { get { return primaryWeapon; } }
    public Weapon SecondaryWeapon { get { return secondaryWeapon; } }

    public bool IsZoomed { get { return isZoomed; } }
    public Weapon CurrentWeapon { get { return currentWeapon; } }
    public long KnifeTime { get { return knifeTime; } }

    public static float Sensitivity { get { return sensitivity; } set { sensitivity = value; } }
    public static bool InvertHorizontal { get { return invertHorizontal; } set { invertHorizontal = value; } }
    public static bool InvertVertical { get { return invertVertical; } set { invertVertical = value; } }

    public float CurrentShootOffset { get { return currentShootOffset; } }
    public float ZoomFactor { get { return zoomFactor; } }
    public float ZoomProgress { get { return zoomProgress; } }

    public bool IsHoldingBreath { get { return holdingBreath; } }

    // CONSTRUCTOR ---------------------------------
    public Player(Stage stage, PlayerIndex owner) {
      this.stage = stage;
      this.owner = owner;

      inputGroup = Quasar.Input.InputManager.Instance.CreateXboxGamepadGroup(owner);
      inputGroup.SetDeadZone(new DeadZoneSetting(DeadZoneTypes.AccurateConvergent, 0.2f, 0.15f));

      primaryWeapon = new Weapon(this, true);
      secondaryWeapon = new Weapon(this, false);

      currentWeapon = primaryWeapon;
      PrepareRound();
    }

    public void StartRound() {

    }

    public void PrepareRound() {
      // Requires the persistent data to be ArcadePersistentGameData, since the cast result is used
      // without a null check.
      ArcadePersistentGameData data = Quasar.GameUtils.Logic.Mode.GameManager.PersistentData as ArcadePersistentGameData;

      // Primary comes from the category matching the stage's target manager weapon type; secondary
      // always comes from the pistol category.
      primaryWeapon.Reset(data.UnlockData.GetWeaponCategory(stage.TargetManager.WeaponType).CurrentWeapon.Weapon);
      secondaryWeapon.Reset(data.UnlockData.GetWeaponCategory(Weapon.WeaponTypes.Pistol).CurrentWeapon.Weapon);

      // Resetting to primary and Ready also drops any switch or knife still in progress from the
      // previous round.
      currentWeapon = primaryWeapon;
      zoomProgress = 0f;
      zoomFactor = 1f;
      firingAuto = false;

      state = PlayerState.Ready;
    }

    public void EndRound() {

    }

    // MAIN LOOP --------------------------------------------
    public void Update() {
      // check for zoom and adjust it if the current weapon is zoomable
      float targetZoomProgress = 0;
      isZoomed = false;

      // Zoom needs the left trigger held while Ready and not reloading; otherwise the target is 0
      // and zoom eases back out.
      if (state == PlayerState.Ready && currentWeapon.State != Weapon.WeaponState.Reloading && inputGroup.LeftTriggerState()) {
        targetZoomProgress = 1f;
        isZoomed = true;
      }

      zoomProgress = GameMath.Damping(zoomProgress, targetZoomProgress, currentWeapon.ZoomSpeed);

      // Sniper scopes snap to full magnification only once zoomProgress reaches 0.95; other
      // weapons magnify gradually with zoomProgress.
      if(currentWeapon.IsSniper) {
        zoomFactor = zoomProgress >= 0.95f ? currentWeapon.ZoomFactor : 1f;
      } else {
        zoomFactor = GameMath.Interpolate(1f, currentWeapon.ZoomFactor, zoomProgress);
      }

      // a sniper rifle can hold your breath to ajust a little better
      if(currentWeapon.IsSniper && zoomProgress >= 0.95f) {
        // A held breath lasts until the left stick button is released or breathLeft is no longer
        // above 0.5; starting a hold needs a press with more than 0.5 left.
        if (holdingBreath) {
          holdingBreath = breathLeft > 0.5f && !inputGroup.LeftStickButtonReleased();
        } else {
          holdingBreath = breathLeft > 0.5f && inputGroup.LeftStickButton();
        }

        if(holdingBreath) {
          breathLeft = GameMath.Approximate(breathLeft, 0f, 0.2f * stage.Timer.LastIntervalSeconds);
        }

        if(breathLeft == 0f) {
          holdingBreath = false;
        }
      } else {
        holdingBreath = false;
      }

      if(!holdingBreath) {
        breathLeft = GameMath.Approximate(breathLeft, 1f, 0.2f * stage.Timer.LastIntervalSeconds);
      }

      // check for a movement, then look around
      Vector2 _rotateSpeed;

      _rotateSpeed = inputGroup.Movement() + inputGroup.Aim();

      if(state == PlayerState.Knifing) {
        _rotateSpeed = Vector2.Zero;
      }

      // use polynomial interpolation for the rotate speed
      float len = _rotateSpeed.Length();

      // Capped so combined movement and aim input cannot exceed full deflection.
      if(len > 1f) {
        len = 1f;
      }

      // Squaring gives fine control near the centre: input 0.5 turns at 0.25, while full
      // deflection stays 1.
      len = (float)Math.Pow(Math.Abs(len), 2) * Math.Sign(len);
      _rotateSpeed = GameMath.VectorSetLength(_rotateSpeed, len);

      float sway = currentWeapon.Sway(isZoomed);

      // Sway eases toward the weapon's value for the current zoom state and is cancelled outright
      // while breath is held.
      currentSway = GameMath.Damping(currentSway, sway, 0.9f);

      if(holdingBreath) {
        currentSway = 0f;
      }

      // Two cosines of unrelated frequencies per axis give a wandering drift, scaled by the
      // frame's elapsed seconds.
      swayVector = new Vector2(
        currentSway * ((float)Math.Cos(1.2f * stage.Timer.TotalTimeSeconds) + 0.25f * (float)Math.Cos(1.9f * stage.Timer.TotalTimeSeconds)),
        currentSway * ((float)Math.Cos(0.85f * stage.Timer.TotalTimeSeconds) + 0.25f * (float)Math.Cos(1.7f * stage.Timer.TotalTimeSeconds))) * stage.Timer.LastIntervalSeconds;

      // These thresholds test the squared length: raw 1.0 gives 1 and then 1.25, raw 0.9 gives
      // 0.81 and then about 0.91, and raw input below about 0.84 gets no boost.
      if(len > 0.85) {
        _rotateSpeed *= 1.25f;
      } else if(len > 0.7) {
        _rotateSpeed *= 1.125f;
      }

      // invert if needed
      if (invertHorizontal) {
        _rotateSpeed.X = _rotateSpeed.X * -1f;
      }
      if (invertVertical) {
        _rotateSpeed.Y = _rotateSpeed.Y * -1f;
      }

      rotateSpeed = _rotateSpeed;

      // Sensitivity, clamped to 0..1, picks a turn rate between 0.5 and 2.5, divided by the
      // weapon's zoom factor while zoomed so magnified aim turns slower.
      float yawPitchStepFactor = GameMath.Interpolate(0.5f, 2.5f, GameMath.Clamp(0f, 1f, sensitivity)) / (isZoomed ? currentWeapon.ZoomFactor : 1f);

      // Stick X is negated for yaw; the clamps below limit aim, sway included, to -0.85..0.85 yaw
      // and -0.25..0.25 pitch.
      yawPitch += new Vector2(-rotateSpeed.X, rotateSpeed.Y) * yawPitchStepFactor * stage.Timer.LastIntervalSeconds;
      yawPitch += swayVector;
      yawPitch.X = GameMath.Clamp(-0.85f, 0.85f, yawPitch.X);
      yawPitch.Y = GameMath.Clamp(-0.25f, 0.25f, yawPitch.Y);

      // calculate shoot gun shake offset
      currentShootOffset = GameMath.Damping(currentShootOffset, 0f, 0.9f);

      extraYawPitch = new Vector2(0, currentShootOffset);

      currentWeapon.Update();

      if (state == PlayerState.Ready) {
        // check for shoot action
        if (currentWeapon.IsAutomatic) {
          if (firingAuto) {
            if (!inputGroup.ButtonAState() && !inputGroup.RightTriggerState()) {
              firingAuto = false;
            }
          } else {
            if (inputGroup.ButtonA() || inputGroup.RightTrigger()) {
              firingAuto = true;
            }
          }

          if (firingAuto) {
            TryShoot();
          }
        } else {
          if (inputGroup.ButtonA() || inputGroup.RightTrigger()) {
            TryShoot();
          }
        }

        // weapon switch handling
        if (primaryWeapon.WeaponType != Weapon.WeaponTypes.Pistol) {
          if (inputGroup.ButtonY() && currentWeapon.State != Weapon.WeaponState.Shooting) {
            SwitchWeapons();
          }
        }

        // reload handling
        if (currentWeapon.State == Weapon.WeaponState.Reloading) {
          if (stage.Timer.TimeSince(currentWeapon.ReloadStartTime) <= 250) {
            Quasar.Input.Gamepad.Instance(owner).vibrateFor(0.4f, 0.4f, 150);
          } else if (stage.Timer.TimeSince(currentWeapon.ReloadStartTime) >= currentWeapon.ReloadTime - 350) {
            Quasar.Input.Gamepad.Instance(owner).vibrateFor(0.4f, 0.4f, 150);
          }
        }

        if(inputGroup.ButtonX()) {
          // OnWeaponReload fires only when Reload accepts the request.
          if(currentWeapon.Reload()) {
            if(OnWeaponReload != null) {
              OnWeaponReload(currentWeapon);
            }
          }
        }

        // knife handling
        if (inputGroup.RightStickButton()) {
          Knife();
        }
      } else if(state == PlayerState.SwitchingWeapons) {
        // Switching locks input for 250 and knifing for 350 of the stage timer, then both return
        // to Ready.
        if(stage.Timer.TimeSince(switchTime) >= 250) {
          state = PlayerState.Ready;
        }
      } else if(state == PlayerState.Knifing) {
        if(stage.Timer.TimeSince(knifeTime) >= 350) {
          state = PlayerState.Ready;
        }
      }
    }

    // WEAPON HANDLING ------------------------------------
    private void SwitchWeapons() {
      if (state == PlayerState.SwitchingWeapons) return; // don't switch while in the middle of a switch

      // A reload in progress is cancelled before the weapon is put away.
      if (currentWeapon.State == Weapon.WeaponState.Reloading) {
        currentWeapon.CancelReload();
      }

      state = PlayerState.SwitchingWeapons;
      switchTime = stage.Timer.TotalTime;

      if (currentWeapon == primaryWeapon) {
        currentWeapon = secondaryWeapon;
      } else {
        currentWeapon = primaryWeapon;
      }

      if(OnWeaponSwitch != null) {
        OnWeaponSwitch(currentWeapon);
      }
    }

    private void Knife() {
      // Every target whose TryKnife succeeds is hit, not just the nearest, and is reported with
      // true, unlike the false used for shots.
      foreach(Target t in stage.Targets) {
        if(t.TryKnife()) {
          stage.TargetHit(t, true);
        }
      }

      knifeTime = stage.Timer.TotalTime;
      state = PlayerState.Knifing;
    }

    private void TryShoot() {
      // Only a shot the weapon accepts casts a ray, adds recoil and raises OnWeaponShoot; a
      // refused shot with zero bullets left raises OnWeaponEmptyClick instead.
      if(currentWeapon.Shoot()) {
        Quasar.Input.Gamepad.Instance(owner).vibrateFor(0.5f, 0.5f, 300);

        Vector3 shootDirection;
        bool intersects = Shoot(out shootDirection);

        currentShootOffset += 0.025f;

        if(OnWeaponShoot != null) {
          OnWeaponShoot(currentWeapon, shootDirection);
        }

        // update shown hit amount
        if(intersects) {
          // A shot counts as a hit whenever the ray meets a target, even if that target's Hit
          // returns false; otherwise Stage.ShotMissed is called.
          currentWeapon.IncHits();
        }

        // penalize a missed shot
        if(!intersects) {
          stage.ShotMissed();
        }
      } else {
        if (currentWeapon.RemainingBullets == 0) {
          if (OnWeaponEmptyClick != null) {
            OnWeaponEmptyClick(currentWeapon);
          }
        }
      }
    }

    private bool Shoot(out Vector3 forward) {
      // Uses yawPitch without the recoil kick, then adds spread: horizontal within plus or minus
      // currentShootOffset, vertical drawn with four times that bound.
      Vector2 currentDir = yawPitch;

      currentDir += new Vector2(GameMath.Random.NextFloat(-currentShootOffset, currentShootOffset), GameMath.Random.NextFloat(4f * currentShootOffset));

      Quaternion q = Quaternion.CreateFromYawPitchRoll(
        currentDir.X,
        currentDir.Y,
        0);

      forward = Vector3.Transform(Vector3.Forward, q);

      Ray ray = new Ray(
        GameGlobals.PlayerPosition,
        forward);

      // Keeps the intersection nearest to the player position, so a target behind another is not
      // hit.
      Target intersectionTarget = null;
      float intersectionDistance = float.MaxValue;

      Vector3 hitPointTemp = Vector3.Zero;
      Vector3 hitPoint;
      float hitDistance;

      // just check which target is hit first
      foreach (Target t in stage.Targets) {
        if (t.Intersects(ray, out hitPoint)) {
          hitDistance = (GameGlobals.PlayerPosition - hitPoint).Length();

          if (hitDistance < intersectionDistance) {
            intersectionTarget = t;
            intersectionDistance = hitDistance;
            hitPointTemp = hitPoint;
          }
        }
      }

      if (intersectionTarget != null) {
        if (intersectionTarget.Hit(currentWeapon, hitPointTemp)) {
          stage.TargetHit(intersectionTarget, false);
        }
        // True means the ray met a target; TargetHit is reported only when that target's Hit
        // accepts the hit.
        return true;
      } else {
        return false;
      }
    }
  }
}
