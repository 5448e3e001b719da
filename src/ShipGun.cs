/*
 * Fires volleys of bullets for an owner entity by cycling between a reloading state and a firing
 * state on a single millisecond timer. The gun starts in reloading, the enum's default, with a
 * 4000 ms timer, so the first volley comes after a delay. While firing, each time the timer runs
 * out it adds one Bullet built from startPos and endPos to the caller's entity list and plays the
 * gun sound. After VOLLEYAMOUNT shots it switches back to reloading for RELOADTIME.
 */
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace bounty1
{
    public class ShipGun
    {
        private BaseEntity owner; //The owner handling the shipgun

        protected int RELOADTIME = 1000; //Reload time in milliseconds
        protected int VOLLEYTIME = 100; //Time between each shot in a volley in milliseconds
        protected int VOLLEYAMOUNT = 6; //Amount of bullets in a volley before having to reload
        protected int BULLETSPEED = 24; //The bullet speed
        protected int BULLETSIZE = 32; //The bullet size

        private enum GunState
        {
            reloading,
            firing
        };

        private GunState gunState;
        private int gunTimer;
        private int volleyCounter;

        public ShipGun(BaseEntity _owner)
        {
            owner = _owner;
            gunTimer = 4000;
        }

        /// <summary>
        /// Takes effect at the next volley, because the count is copied into volleyCounter only
        /// when reloading ends.
        /// </summary>
        public void SetVolleyCount(int value)
        {
            VOLLEYAMOUNT = value;
        }

        public void Update(int elapsedTime, Vector2f startPos, Vector2f endPos, List<BaseEntity> entityList)
        {
            gunTimer -= elapsedTime;
            if (gunState == GunState.reloading)
            {
                if (gunTimer <= 0)
                {
                    gunState = GunState.firing;
                    gunTimer = VOLLEYTIME;
                    volleyCounter = VOLLEYAMOUNT;
                }
            }
            else if (gunState == GunState.firing)
            {
                gunTimer -= elapsedTime;
                if (gunTimer <= 0)
                {
                    gunTimer = VOLLEYTIME;

                    var newBullet = new Bullet(startPos, endPos);
                    newBullet.SetSpeed(BULLETSPEED);
                    newBullet.SetSize(BULLETSIZE);
                    entityList.Add(newBullet);
                    AudioManager.PlaySound("gun");

                    volleyCounter--;
                    if (volleyCounter <= 0)
                    {
                        gunState = GunState.reloading;
                        gunTimer = RELOADTIME;
                    }
                }
            }
        }
    }
}
