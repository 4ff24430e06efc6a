/*
 * Tracks one player's weapon as a state machine over Ready, Shooting and Reloading, timed against
 * the stage timer. Reset loads the weapon data, fills the clip and clears the counters. All
 * attribute properties, including ClipSize, read that data. Shoot and Reload move the weapon out
 * of Ready and record a start time. Update moves it back to Ready once ShootTime or ReloadTime has
 * passed since that time, and refills the clip after a reload. The shot, reload and hit counts
 * keep growing until the next Reset.
 */
using System;
using Microsoft.Xna.Framework;

namespace FiringRange2.Logic.Stage
{
    class Weapon
    {
        public enum WeaponTypes
        {
            Pistol,
            SMG,
            AssaultRifle,
            SniperRifle,
            /// <summary>
            /// Not a weapon type: its value equals the number of entries before it, 4.
            /// </summary>
            Count
        }

        public enum WeaponState
        {
            Ready,
            Shooting,
            Reloading
        }

        private WeaponTypes weaponType;
        private SkinManager.WeaponData weaponData;
        private WeaponState state;

        private int remainingBullets;

        private Player player;
        private bool isPrimary;

        /// <summary>
        /// Stage timer readings taken when the current reload or shot began. Update measures
        /// elapsed time from them with TimeSince.
        /// </summary>
        private long reloadStartTime, lastShootTime;

        private int reloads, shots, hits;

        public WeaponTypes WeaponType { get { return weaponType; } }
        public SkinManager.WeaponData WeaponData { get { return weaponData; } }
        public WeaponState State { get { return state; } }
        public int ClipSize { get { return weaponData.Attributes.ClipSize; } }
        public int ReloadTime { get { return weaponData.Attributes.ReloadTime; } }
        public int ShootTime { get { return weaponData.Attributes.ShootTime; } }
        public float Sway(bool isZoomed) { return isZoomed ? weaponData.Attributes.ZoomedSway : weaponData.Attributes.Sway; }
        public float ZoomFactor { get { return weaponData.Attributes.ZoomFactor; } }
        public float ZoomSpeed { get { return weaponData.Attributes.ZoomSpeed; } }
        public Boolean IsSniper { get { return weaponData.Attributes.IsSniper; } }
        public Boolean IsAutomatic { get { return weaponData.Attributes.IsAuto; } }

        public int RemainingBullets { get { return remainingBullets; } }
        public Player Player { get { return player; } }
        public bool IsPrimary { get { return isPrimary; } }

        public Weapon(Player player, Boolean isPrimary)
        {
            this.player = player;
            this.isPrimary = isPrimary;
        }

        public long ReloadStartTime { get { return reloadStartTime; } }
        public int Reloads { get { return reloads; } }
        public int Shots { get { return shots; } }
        public int Hits { get { return hits; } }


        /// <summary>
        /// Accepted from Ready or Shooting, so a reload can cut a shot's cooldown short. It is also
        /// counted even when the clip is full. Returns false only while already reloading. The clip
        /// refills later in Update, not here.
        /// </summary>
        public Boolean Reload()
        {
            if (state == WeaponState.Ready || state == WeaponState.Shooting)
            {
                ++reloads;
                reloadStartTime = player.Stage.Timer.TotalTime;
                state = WeaponState.Reloading;

                return true;
            }
            else
            {
                return false;
            }
        }

        public void IncHits()
        {
            ++hits;
        }

        /// <summary>
        /// Fires only from Ready with ammo left, so the Shooting cooldown caps the fire rate.
        /// Example: with ClipSize 3, three shots spaced at least ShootTime apart return true and
        /// the fourth returns false until a reload finishes.
        /// </summary>
        public Boolean Shoot()
        {
            if (state == WeaponState.Ready && remainingBullets > 0)
            {
                --remainingBullets;
                lastShootTime = player.Stage.Timer.TotalTime;
                state = WeaponState.Shooting;

                ++shots;

                return true;
            }
            else
            {
                return false;
            }
        }

        private void EndShoot()
        {
            state = WeaponState.Ready;
        }

        private void EndReload()
        {
            remainingBullets = ClipSize;
            state = WeaponState.Ready;
        }

        /// <summary>
        /// Returns to Ready without refilling, so remainingBullets keeps the count it had before
        /// the reload started.
        /// </summary>
        public void CancelReload()
        {
            state = WeaponState.Ready;
        }

        /// <summary>
        /// reloadStartTime is not cleared here, since it is read only while in Reloading and this
        /// method leaves the weapon in Ready.
        /// </summary>
        public void Reset(SkinManager.WeaponData weapon)
        {
            weaponData = weapon;
            weaponType = weapon.WeaponCategory;

            lastShootTime = 0L;

            reloads = 0;
            shots = 0;
            hits = 0;

            remainingBullets = ClipSize;
            state = WeaponState.Ready;
        }

        /// <summary>
        /// Checks the timer only for the current state. A Ready weapon falls through the switch
        /// unchanged. Example: with ShootTime 100 and a shot at time 1000, the weapon stays in
        /// Shooting until TimeSince(1000) reaches 100.
        /// </summary>
        public void Update()
        {
            switch (state)
            {
                case WeaponState.Reloading:
                    if (player.Stage.Timer.TimeSince(reloadStartTime) >= ReloadTime)
                    {
                        EndReload();
                    }
                    break;

                case WeaponState.Shooting:
                    if (player.Stage.Timer.TimeSince(lastShootTime) >= ShootTime)
                    {
                        EndShoot();
                    }
                    break;
            }
        }
    }
}
