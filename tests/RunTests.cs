// Menu level, track, start a run, moving, spawners on tiles, tutorial and pause: through the booted game.
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Host.Scenes;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class RunTests : GameTest
    {
        private readonly HostRunner host = new HostRunner(TextWriter.Null);

        private static UdGameManager Game => UdGameManager.Instance;
        private static EsLevelManager Level => EsLevelManager.Instance;
        private static Vector3 Mover => Level.SplineMover.transform.position;

        // Boots to the main menu (on the plain straight tiles); a returning player gets the level past the tutorial zone.
        private void Boot(bool returning)
        {
            OnTrack("StraightLong", "AfterVan");
            if (returning)
            {
                BootReturning(host);
            }
            else
            {
                BootToMenu(host);
            }
            Assert.True(Game.PlayerArtIsLoaded);
        }

        // A run started with the play button on a track of those zones (the plain straight ones by default, their item
        // spawners laying nothing); a new player's (tutorial not done) when newPlayer.
        private void Start(bool newPlayer = false, params string[] onTrack)
        {
            OnTrack(onTrack.Length > 0 ? onTrack : new[] { "StraightLong", "AfterVan" });
            StartRun(host, newPlayer ? p => p.HasDoneTutorial = 0 : null, data =>
            {
                Pattern("straight", CombatRig.Lays(E_ItemType.None));
                Pattern("obstacles", CombatRig.Lays(E_ItemType.None));
            });
        }

        private static E_CameraType ActiveCamera => (E_CameraType)SceneKit.Get(EsCamera.ActiveInstance, "_cameraType");

        // The level and character wait in the menu; a new player faces the tutorial track with the first-time camera.
        [Theory]
        [InlineData(false, "tutorial Plain", E_CameraType.Menu_FTUE)]
        [InlineData(true, "straight Plain", E_CameraType.Menu)]
        public void MenuPlacesTheCharacterOnTheLevel(bool returning, string firstTile, E_CameraType camera)
        {
            Boot(returning);
            Assert.Equal(E_GameState.Menu, Game.currentGameState);
            Assert.Equal(firstTile, Level.Path.GetTile(0).TileGO.name);
            Assert.Equal(camera, ActiveCamera);
            Assert.Contains("CharacterName: Sheriff", HostRunner.Screen());
            Assert.Same(Camera.main.transform, VacuumShaders.CurvedWorld.CurvedWorld_Controller.get.pivotPoint);
        }

        // Tiles stream ahead and are recycled behind, the path staying at the level's start tile count.
        [Fact]
        public void TrackStreamsTilesAsThePlayerRuns()
        {
            Start();
            GameObject first = Level.Path.GetTile(0).TileGO;
            int count = Level.Path.TilesCount;
            host.Command("wait 10");
            Assert.Equal(count, Level.Path.TilesCount);
            Assert.True(first == null);
            Assert.True(Mover.z > Level.Path.GetTile(0).TileGO.transform.position.z);
        }

        // The play button starts the run: run camera, the run moves forward, speed ramps up, distance and score count.
        [Fact]
        public void PlayButtonStartsARun()
        {
            Start();
            Assert.Equal(E_CameraType.Run, ActiveCamera);
            float z = Mover.z, speed = Level.SplineMover.Speed;
            host.Command("wait 6");
            Assert.True(Mover.z - z > 60f);
            Assert.True(Level.SplineMover.Speed > speed);
            // Distance counts once the missions intro has faded out (about 3 s).
            Assert.True(UdScoreManager.Instance.TotalDistanceTraveled > 20f);
            Assert.True(UdScoreManager.Instance.TotalScore > 0);
        }

        // The runner goes on from tile to tile over the seams of their grounds, every ground staying under it.
        [Fact]
        public void RunnerCrossesTheTilesSeamsOnTheGround()
        {
            Start();
            for (int i = 0; i < 100; i++)
            {
                host.Command("wait 0.25");
                Assert.All(Object.FindObjectsOfType<Collider>().Where(c => c.gameObject.layer == LayerMask.NameToLayer("Ground")), c => Assert.True(c.enabled));
            }
            Assert.IsType<UdRunState>(Level.PlayerPhysic.State);
        }

        // Lane changes stop at the edge lane.
        [Fact]
        public void LaneChangeStopsAtTheEdgeLane()
        {
            Start();
            host.Command("left");
            host.Command("wait 0.5");
            Assert.Equal(-2.5f, Mover.x, 2);
            host.Command("left");
            host.Command("wait 0.5");
            Assert.Equal(-2.5f, Mover.x, 2);
            host.Command("right");
            host.Command("right");
            host.Command("wait 1");
            Assert.Equal(2.5f, Mover.x, 2);
        }

        // A jump while ducking leaves the duck and rises, then lands back into running.
        [Fact]
        public void JumpWhileDuckingJumps()
        {
            Start();
            EsPlayerPhysic body = Level.PlayerPhysic;
            host.Command("down");
            Assert.IsType<UdDuckState>(body.State);
            host.Command("up");
            Assert.IsType<UdJumpState>(body.State);
            host.Command("wait 0.2");
            Assert.True(body.transform.position.y > 0.5f);
            host.Command("wait 2");
            Assert.IsType<UdRunState>(body.State);
            Assert.Equal(E_GameState.Run, Game.currentGameState);
        }

        // The touch sources: a sideways swipe changes lane, an upward one jumps, a downward one ducks.
        [Fact]
        public void SwipesChangeLaneJumpAndDuck()
        {
            Start();
            host.Command("swipe left");
            host.Command("wait 0.5");
            Assert.Equal(-2.5f, Mover.x, 2);
            host.Command("swipe up");
            Assert.IsType<UdJumpState>(Level.PlayerPhysic.State);
            host.Command("wait 2");
            host.Command("swipe down");
            Assert.IsType<UdDuckState>(Level.PlayerPhysic.State);
        }

        // An obstacle met from the side while changing lane is a near miss, not a death: the obstacle tile's barrier,
        // met from the overhead bar's lane (the bar and the zombie stand further on).
        [Fact]
        public void ObstacleFromTheSideIsANearMiss()
        {
            Start(false, "Obstacles");
            GameObject tile = Level.Path.GetTile(2).TileGO;
            Collider barrier = Obstacle(tile, false);
            string side = Obstacle(tile, true).transform.position.x < 0f ? "left" : "right";
            host.Command(side);
            host.Command("wait 3");
            Assert.False(Level.PlayerPhysic.IsNearMissing);
            RunTo(barrier.transform, -1.9f);
            host.Command(side == "left" ? "right" : "left");
            host.Command("wait 0.5");
            Assert.Equal(E_GameState.Run, Game.currentGameState);
            Assert.True(Level.PlayerPhysic.IsNearMissing);
            Assert.False(barrier.enabled);
        }

        // The obstacle tile's barrier or (duck) its Duck-tagged overhead bar, both on the obstacle layer.
        private static Collider Obstacle(GameObject tile, bool duck)
        {
            return tile.GetComponentsInChildren<Collider>().Single(c => c.gameObject.layer == LayerMask.NameToLayer("Obstacle") && c.CompareTag("Duck") == duck);
        }

        // The obstacle tile (here right after the two start tiles) lays a barrier across the middle lane and a zombie in
        // the left one; running on into the barrier kills, a lane change to the right passes it.
        [Theory]
        [InlineData(false, E_GameState.Dead)]
        [InlineData(true, E_GameState.Run)]
        public void ObstacleTileKillsUnlessDodged(bool dodge, E_GameState after)
        {
            Start(false, "Obstacles");
            GameObject tile = Level.Path.GetTile(2).TileGO;
            Assert.StartsWith("obstacles", tile.name);
            Collider barrier = Obstacle(tile, false);
            Transform zombieSide = tile.GetComponentInChildren<UdZombieSpawner>().transform;
            Assert.Contains(Object.FindObjectsOfType<UdZombie>(), z => z.spawner.transform == zombieSide);
            if (dodge)
            {
                // Away from the zombie's lane (a mirrored tile has it on the right).
                host.Command(zombieSide.localPosition.x < 0f ? "right" : "left");
            }
            for (int i = 0; i < 60 && Game.currentGameState == E_GameState.Run && barrier.transform.position.z > Mover.z - 3f; i++)
            {
                host.Command("wait 0.25");
            }
            Assert.Equal(after, Game.currentGameState);
            Assert.Equal(!dodge, !barrier.enabled);
        }

        // The obstacle tile's barrier jumped (its jump trigger) and its overhead bar ducked under count for the first
        // missions, "Jump 5 times" and "Duck 5 times", shown on the pause screen.
        [Fact]
        public void JumpingTheBarrierAndDuckingTheBarCountForTheMissions()
        {
            Start(false, "Obstacles");
            GameObject tile = Level.Path.GetTile(2).TileGO;
            Transform barrier = Obstacle(tile, false).transform;
            Transform bar = Obstacle(tile, true).transform;
            RunTo(barrier, -6f);
            host.Command("up");
            RunTo(barrier, 2f);
            host.Command(bar.position.x < 0f ? "left" : "right");
            RunTo(bar, -3f);
            host.Command("down");
            host.Command("wait 1");
            Assert.Equal(E_GameState.Run, Game.currentGameState);

            host.Command("escape");
            Assert.Equal(2, HostRunner.Screen().Split("ProgressText: 1/5").Length - 1);
        }

        // Runs frame by frame until the player is that far past the thing (the world shifts back as tiles come).
        private void RunTo(Transform thing, float past)
        {
            for (int i = 0; i < 1200 && Mover.z < thing.position.z + past; i++)
            {
                host.Frames(1);
            }
        }

        // A spawner on a tile places its row of pick-ups from the named pool.
        [Fact]
        public void SpawnerOnATileLaysOutItsPoolRow()
        {
            Boot(true);
            EsStraightSpawner spawner = Level.Path.GetTile(0).TileGO.GetComponentInChildren<EsStraightSpawner>();
            KoPooledObject[] pawns = spawner.GetComponentsInChildren<KoPooledObject>();
            Assert.Equal(5, pawns.Length);
            Assert.All(pawns, p => Assert.Equal("Cash", p.gameObject.name.Replace("(Clone)", "")));
            Assert.Equal(2f, pawns[1].transform.position.z - pawns[0].transform.position.z, 3);
            Assert.Equal(spawner.transform.position.x, pawns[4].transform.position.x, 3);
        }

        // A tutorial step stops time until its own gesture; another gesture does nothing; the last step ends the tutorial.
        [Fact]
        public void TutorialStepWaitsForItsGesture()
        {
            Start(true);
            host.Command("wait 2");
            Assert.Equal(0f, Time.timeScale);
            host.Command("right");
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0f, Mover.x, 2);
            host.Command("left");
            Assert.Equal(1f, Time.timeScale);
            foreach (string gesture in new[] { "right", "up", "down" })
            {
                host.Command("wait 2");
                Assert.Equal(0f, Time.timeScale);
                host.Command(gesture);
            }
            host.Command("wait 6");
            Assert.Equal(1, UdPlayerData.Instance.HasDoneTutorial);
            Assert.Equal(E_GameState.Run, Game.currentGameState);
        }

        // Pausing (back button, pause button, or the app coming back) freezes the run; resuming counts down, then runs on.
        [Theory]
        [InlineData("escape", false)]
        [InlineData("app", false)]
        [InlineData("click PauseButton", true)]
        public void PauseFreezesTheRunAndResumeCountsDown(string pause, bool resume)
        {
            Start();
            host.Command("wait 3.5");
            if (pause == "app")
            {
                Engine.SetPaused(true);
                Engine.SetPaused(false);
            }
            else
            {
                host.Command(pause);
            }
            Assert.Equal(E_GameState.Paused, Game.currentGameState);
            float z = Mover.z;
            host.Command("wait 2");
            Assert.Equal(z, Mover.z);
            if (!resume)
            {
                return;
            }
            host.Command("click ResumeButton");
            host.Command("wait 2");
            Assert.Equal(E_GameState.Paused, Game.currentGameState);
            host.Command("wait 1.5");
            Assert.Equal(E_GameState.Run, Game.currentGameState);
            Assert.True(Mover.z > z);
        }
    }
}
