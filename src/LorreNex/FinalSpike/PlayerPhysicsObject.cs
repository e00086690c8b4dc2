/*
 * Applies gravity and moves the player on each physics step, using the collision flags from the
 * previous move to switch between airborne and landed states. A top or bottom hit zeroes vertical
 * velocity. On the ground it also returns FALLING, FASTFALLING, AIRSPIKING, and SETTING entered
 * from FALLING to IDLE. With no vertical contact, ground or jump states moving downward become
 * FALLING. Gravity is then added and the displacement handed to cont2D.Move.
 */
using UnityEngine;
using DG.Tweening;

namespace LorreNex.FinalSpike {
    [RequireComponent(typeof(PlayerState))]
    public class PlayerPhysicsObject : PhysicsObject_Raycast {

        protected PlayerState playerStateCtrl;

        protected override void Awake() {
            base.Awake();
            playerStateCtrl = GetComponent<PlayerState>();
        }

        protected override void FixedUpdate() {
            // If the character falls onto the ground //
            if(raycastCont.collisionsInfo.above || raycastCont.collisionsInfo.below) {
                if(raycastCont.collisionsInfo.below && playerStateCtrl.isGrounded) {
                    switch(playerStateCtrl.currentState) {
                        case PlayerStates.FALLING:
                        case PlayerStates.FASTFALLING:
                        case PlayerStates.AIRSPIKING:
                            playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                            break;
                        case PlayerStates.SETTING:
                            if(playerStateCtrl.previousState == PlayerStates.FALLING) {
                                playerStateCtrl.SetCurrentState(PlayerStates.IDLE);
                            }
                            break;
                    }
                }
                // Because y restarts from zero on contact, each grounded step moves down by only
                // one step of gravity, so the downward rays still run and keep below set.
                currentVelocity.y = 0;
            } else {
                switch(playerStateCtrl.currentState) {
                    case PlayerStates.NONE:
                    case PlayerStates.IDLE:
                    case PlayerStates.RUNNING:
                    case PlayerStates.JUMPING:
                        if(currentVelocity.y < 0) {
                            playerStateCtrl.SetCurrentState(PlayerStates.FALLING);
                        }
                        break;
                }
            }

            // Gravity, scaled by its multiplier, changes velocity by one step's worth; velocity
            // times deltaTime then gives the displacement passed to Move.
            currentVelocity.y += gravity * currentGravityMultiplier * Time.deltaTime;
            cont2D.Move(currentVelocity * Time.deltaTime);
        }
    }
}
