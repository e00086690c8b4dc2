/*
 * Builds small scenes in an empty engine and checks physics, camera following and timed removal
 * frame by frame. Body adds a raycast physics component on one layer, and Box adds a sized,
 * rotatable collider on another. Each test calls Empty, builds its objects, steps frames and then
 * asserts positions, velocities and collision flags.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class EngineTests : GameTest
    {
        private static PhysicsObject_Raycast Body(float x, float y)
        {
            var body = new GameObject("Body");
            body.layer = 13;
            body.transform.position = new Vector3(x, y, 0);
            return body.AddComponent<PhysicsObject_Raycast>();
        }

        /// <summary>
        /// The box gets only a collider and no body, so it stays where it is placed.
        /// </summary>
        private static void Box(float x, float y, float width, float height, float angle = 0)
        {
            var box = new GameObject("Box", typeof(BoxCollider2D));
            box.layer = 12;
            box.transform.position = new Vector3(x, y, 0);
            // Euler around z tilts the box in the 2D plane: a positive angle raises its right end
            // and a negative one lowers it.
            box.transform.rotation = Quaternion.Euler(0, 0, angle);
            box.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        }

        [Fact]
        public void ABodyFallsOntoTheFloorAndStaysThere()
        {
            Empty();
            Box(0, 0, 20, 1);
            PhysicsObject_Raycast body = Body(0, 5);

            // After 10 frames the body has left y=5 but not yet reached the floor, and it is still
            // moving down.
            Frames(10);
            Assert.InRange(body.transform.position.y, 1.1f, 4.9f);
            Assert.True(body.GetYVel() < 0);

            Frames(50);
            // The box is 1 high around y=0, so its top is at 0.5; the body settles at y=1, 0.5
            // above that, within 0.02.
            Assert.Equal(1f, body.transform.position.y, 0.02f);
            Assert.True(body.GetComponent<RaycastController>().collisionsInfo.below);
            // Thirty more frames check that it stays put with zero vertical speed rather than
            // bouncing or sinking.
            Frames(30);
            Assert.Equal(1f, body.transform.position.y, 0.02f);
            Assert.Equal(0f, body.GetYVel());
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void AMovingBodyStopsAtAWall()
        {
            Empty();
            Box(3, 0, 1, 5);
            PhysicsObject_Raycast body = Body(0, 0);
            body.SetGravityMultiplier(0);
            body.SetVelocity(10, 0);

            Frames(60);
            // The wall's left face is at 3 - 0.5 = 2.5; the body stops with its centre at x=2, 0.5
            // short of it.
            Assert.Equal(2f, body.transform.position.x, 0.02f);
            Assert.True(body.GetComponent<RaycastController>().collisionsInfo.right);
        }

        // A body without gravity at (-0.5, y) over a wide box turned by angle; slopes up to 45° are walkable.
        private static Controller2D OverSlope(float angle, float y)
        {
            Empty();
            Box(0, 0, 40, 1, angle);
            PhysicsObject_Raycast body = Body(-0.5f, y);
            body.SetGravityMultiplier(0);
            Controller2D controller = body.GetComponent<Controller2D>();
            Host.Set(controller, "maxSlopeAngle", 45f);
            // One frame lets the components start up before the test calls Move on the controller
            // directly.
            Frames(1);
            return controller;
        }

        [Fact]
        public void ABodyStepsDownAWalkableSlopeAndIsPushedOffASteepOne()
        {
            // A 30° slope falling to the right, the body resting on it with its left corner.
            Controller2D controller = OverSlope(-30, 1.655f);
            Vector3 start = controller.transform.position;
            controller.Move(new Vector2(0.2f, -0.05f));
            Vector3 step = controller.transform.position - start;
            RaycastController.CollisionInfo info = controller.GetComponent<RaycastController>().collisionsInfo;
            Assert.True(info.below);
            Assert.True(info.descendingSlope);
            // On the descending slope the drop follows the run: if step.x were 0.2, step.y should
            // be about -0.2 × tan 30° ≈ -0.115.
            Assert.Equal(-step.x * Mathf.Tan(30 * Mathf.Deg2Rad), step.y, 0.01f);

            // A 60° slope rising to the right, 0.2 under the body's right corner: the rest of a 0.5
            // drop, over tan 60°, pushes it left.
            controller = OverSlope(60, 1.7f);
            start = controller.transform.position;
            controller.Move(new Vector2(0, -0.5f));
            Assert.True(controller.GetComponent<RaycastController>().collisionsInfo.slidingDownSlope);
            Assert.Equal(-0.15f, controller.transform.position.x - start.x, 0.01f);
            Assert.Empty(Host.Exceptions);
        }

        [Fact]
        public void TheCameraEasesTowardThePlayer()
        {
            Empty();
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollow));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            // With no Player object the camera runs two frames without errors and stays where it
            // was.
            Frames(2);
            Assert.Empty(Host.Exceptions);
            Assert.Equal(new Vector3(0, 0, -10), cam.transform.position);
            new GameObject("Player").transform.position = new Vector3(10, 4, 0);

            Frames(10);
            // After 10 frames it is partway, between 5% and 95% of the way to (10, 4).
            Assert.InRange(cam.transform.position.x, 0.5f, 9.5f);
            Assert.InRange(cam.transform.position.y, 0.2f, 3.8f);
            Frames(300);
            Assert.Equal(10f, cam.transform.position.x, 0.05f);
            Assert.Equal(4f, cam.transform.position.y, 0.05f);
            // Only x and y follow the player; z keeps its -10.
            Assert.Equal(-10f, cam.transform.position.z, 0.01f);
        }

        [Fact]
        public void AOneShotObjectIsGoneTwoAndAHalfSecondsAfterStart()
        {
            Empty();
            var shot = new GameObject("Shot", typeof(OneShotAudioScript));

            // Alive after 144 frames and gone after 156, so the removal falls in that span;
            // Unity's == reports a destroyed object as null.
            Frames(144);
            Assert.True(shot != null);
            Frames(12);
            Assert.True(shot == null);
        }
    }
}
