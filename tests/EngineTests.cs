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

        private static void Box(float x, float y, float width, float height)
        {
            var box = new GameObject("Box", typeof(BoxCollider2D));
            box.layer = 12;
            box.transform.position = new Vector3(x, y, 0);
            box.GetComponent<BoxCollider2D>().size = new Vector2(width, height);
        }

        [Fact]
        public void ABodyFallsOntoTheFloorAndStaysThere()
        {
            Empty();
            Box(0, 0, 20, 1);
            PhysicsObject_Raycast body = Body(0, 5);

            Frames(10);
            Assert.InRange(body.transform.position.y, 1.1f, 4.9f);
            Assert.True(body.GetYVel() < 0);

            Frames(50);
            Assert.Equal(1f, body.transform.position.y, 0.02f);
            Assert.True(body.GetComponent<RaycastController>().collisionsInfo.below);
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
            Assert.Equal(2f, body.transform.position.x, 0.02f);
            Assert.True(body.GetComponent<RaycastController>().collisionsInfo.right);
        }

        [Fact]
        public void TheCameraEasesTowardThePlayer()
        {
            Empty();
            var cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraFollow));
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            new GameObject("Player").transform.position = new Vector3(10, 4, 0);

            Frames(10);
            Assert.InRange(cam.transform.position.x, 0.5f, 9.5f);
            Assert.InRange(cam.transform.position.y, 0.2f, 3.8f);
            Frames(300);
            Assert.Equal(10f, cam.transform.position.x, 0.05f);
            Assert.Equal(4f, cam.transform.position.y, 0.05f);
            Assert.Equal(-10f, cam.transform.position.z, 0.01f);
        }

        [Fact]
        public void AOneShotObjectIsGoneTwoAndAHalfSecondsAfterStart()
        {
            Empty();
            var shot = new GameObject("Shot", typeof(OneShotAudioScript));

            Frames(144);
            Assert.True(shot != null);
            Frames(12);
            Assert.True(shot == null);
        }
    }
}
