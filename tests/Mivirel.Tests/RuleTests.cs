/*
 * Checks the game's line-crossing, runner, obstacle, save and definition-file rules by calling
 * those types directly. A sloped line and a wall, both shared, feed the crossing checks. At places
 * a Building holding given lines, NewStrider builds a runner from the Defs files at X 500, and Run
 * makes one UpdateRunning call on a fresh runner. Load writes tab-separated definition text to a
 * temporary file for a parser and removes it afterwards. The save check uses the real save path
 * and puts back whatever file was there before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sce.PlayStation.Core;
using Xunit;
using Mivirel;

namespace Mivirel.Tests
{
    /// <summary>
    /// Each fact builds its own objects, apart from the two shared lines, which the facts only
    /// read.
    /// </summary>
    public class RuleTests
    {
        // Sloped line from (20,10) to (120,60), dY/dX 0.5, and a vertical wall at x 50.
        static readonly PartCollision Slope = new PartCollision(20, 10, 120, 60);
        static readonly PartCollision Wall = new PartCollision(50, 0, 50, 100);

        static Vector3 V(float x, float y, float z = 0f) { return new Vector3(x, y, z); }

        /// <summary>
        /// The definition gets only the given lines, so the building has no models or obstacles;
        /// its position shifts those lines into world space, as the building fact shows.
        /// </summary>
        static Building At(float x, float y, params PartCollision[] colls)
        {
            BuildingDef def = new BuildingDef();
            def.Colls.AddRange(colls);
            Building b = new Building(def);
            b.Pos = V(x, y);
            return b;
        }

        /// <summary>
        /// The animation and part files are loaded by relative path, so Defs must be reachable from
        /// the working directory; Y 60 is the height the ground-landing numbers settle toward.
        /// </summary>
        static Strider NewStrider(float y = 60f, float vy = 0f)
        {
            AnimationList anims = new AnimationList();
            anims.LoadFromFile("Defs/Animations.txt");
            WorldObjDefList parts = new WorldObjDefList();
            parts.LoadFromFile("Defs/StriderParts.txt");
            Strider s = new Strider(anims, parts);
            s.Initialize();
            s.Pos = V(500f, y);
            s.Veloc.Y = vy;
            return s;
        }

        // One UpdateRunning call from height y with Y speed vy.
        static Strider Run(float y, float vy, List<Building> bs = null, float jumpOut = 0f, bool valid = true)
        {
            Strider s = NewStrider(y, vy);
            s.JumpOut = jumpOut;
            // With no list given an empty one is passed, so only the ground can catch the runner.
            s.UpdateRunning(valid, bs ?? new List<Building>());
            return s;
        }

        // Writes a definition file (spaces become tabs), loads it from its absolute path, deletes it.
        static void Load(Action<string> load, string text)
        {
            string path = Path.GetTempFileName();
            // Every space becomes a tab so the parsers see tab-separated fields; deleting in
            // finally removes the file even when loading throws.
            File.WriteAllText(path, text.Replace(' ', '\t'), Encoding.ASCII);
            try { load(path); }
            finally { File.Delete(path); }
        }

        [Fact]
        public void CheckCrossV_CrossesWithinXRangeOnly()
        {
            float y = 0f;
            // At X 60 the slope's height is 10 + (60 - 20) * 0.5 = 30, which lies between 40 and
            // 20, so a cross is reported with y set to 30.
            Assert.True(Slope.CheckCrossV(ref y, 40, 20, 60));
            Assert.Equal(30f, y);
            Assert.True(Slope.CheckCrossV(ref y, 30, 0, 60));    // touching Ya counts
            Assert.False(Slope.CheckCrossV(ref y, 60, 40, 60));  // line below the movement
            Assert.False(Slope.CheckCrossV(ref y, 25, 0, 60));   // line above the movement
            // X 121 is past the slope's right end at 120, so there is no cross even though the Y
            // span covers the line.
            Assert.False(Slope.CheckCrossV(ref y, 100, 0, 121));
            // Swapping the ends gives the same cross and the same height.
            Assert.True(new PartCollision(120, 60, 20, 10).CheckCrossV(ref y, 40, 20, 60));
            Assert.Equal(30f, y);
            Assert.False(Wall.CheckCrossV(ref y, 100, -100, 50));
        }

        [Fact]
        public void CheckCrossH_ByLineKind()
        {
            float x = 0f;
            // Moving from X 100 to 0 at height 40 passes the wall at X 50 inside its 0..100
            // height, so x becomes 50.
            Assert.True(Wall.CheckCrossH(ref x, 100, 0, 40));
            Assert.Equal(50f, x);
            // Height 101 is above the wall's top, and the spans 51..100 and 0..49 below both miss
            // X 50.
            Assert.False(Wall.CheckCrossH(ref x, 0, 100, 101));
            Assert.False(Wall.CheckCrossH(ref x, 51, 100, 40));
            Assert.False(Wall.CheckCrossH(ref x, 0, 49, 40));

            PartCollision flat = new PartCollision(0, 40, 100, 40);
            Assert.True(flat.CheckCrossH(ref x, 30, 130, 40));
            Assert.Equal(30f, x);                                   // start of the movement
            // One unit off the flat line's height gives no cross, and a start past its right end
            // at 100 misses too.
            Assert.False(flat.CheckCrossH(ref x, 30, 130, 41));
            Assert.False(flat.CheckCrossH(ref x, 101, 200, 40));

            // Height 30 lies on the slope at X 20 + (30 - 10) / 0.5 = 60, inside the 50..70 span.
            Assert.True(Slope.CheckCrossH(ref x, 50, 70, 30));
            Assert.Equal(60f, x);
            Assert.False(Slope.CheckCrossH(ref x, 61, 70, 30));
            Assert.False(Slope.CheckCrossH(ref x, 0, 59, 30));
            Assert.False(Slope.CheckCrossH(ref x, 0, 200, 61));
        }

        [Fact]
        public void GetPosOfXRatio_InterpolatesBetweenEnds()
        {
            float x = 0f, y = 0f;
            // Ratio 1 gives the second end and 0.5 the midpoint (70, 35); ratios outside 0..1 and
            // the vertical wall return false.
            Assert.True(Slope.GetPosOfXRatio(ref x, ref y, 1f));
            Assert.Equal(new[] { 120f, 60f }, new[] { x, y });
            Assert.True(Slope.GetPosOfXRatio(ref x, ref y, 0.5f));
            Assert.Equal(new[] { 70f, 35f }, new[] { x, y });
            Assert.False(Slope.GetPosOfXRatio(ref x, ref y, -0.1f));
            Assert.False(Slope.GetPosOfXRatio(ref x, ref y, 1.1f));
            Assert.False(Wall.GetPosOfXRatio(ref x, ref y, 0.5f));
        }

        [Fact]
        public void Building_ChecksInLocalSpaceAndKeepsCrossNearestStart()
        {
            Building b = At(500f, 20f,
                new PartCollision(0, 90, 1000, 90), new PartCollision(0, 100, 1000, 100),
                new PartCollision(0, 80, 1000, 80), new PartCollision(300, 0, 300, 200));
            float y = float.MaxValue;
            // Taking off the building's (500, 20), the drop runs from 130 to 70 at local X 100 and
            // crosses all three flat lines; the one at 100, nearest the start, wins and returns as
            // world height 120.
            Assert.True(b.CheckCrossV(ref y, 150f, 90f, 600f));
            Assert.Equal(120f, y);
            // World X 400 is local X -100, left of the lines' 0..1000 range.
            Assert.False(b.CheckCrossV(ref y, 150f, 90f, 400f));

            float x = float.MaxValue;
            // Locally the move runs from X 200 to 400 at height 50 and meets the wall at local
            // 300, world 800; the flat lines at 80, 90 and 100 are not at that height.
            Assert.True(b.CheckCrossH(ref x, 700f, 900f, 70f));
            Assert.Equal(800f, x);
            Assert.False(b.CheckCrossH(ref x, 900f, 1000f, 70f));
        }

        [Fact]
        public void Strider_ClampsRunSpeedAndDashTime()
        {
            Strider s = NewStrider();
            // Run speed is clamped to 0..17 and dash time to 0..600.
            s.SetRunSpeed(20f); Assert.Equal(17f, s.RunSpeed);
            s.SetRunSpeed(-3f); Assert.Equal(0f, s.RunSpeed);
            s.SetDashTime(700f); Assert.Equal(600f, s.DashTime);
            s.SetDashTime(-1f); Assert.Equal(0f, s.DashTime);
        }

        [Fact]
        public void Strider_SpeedChangesFollowLevel()
        {
            Strider s = NewStrider();
            // Level 1 gives 3.5 and -1; at level 12 the obstacle change is -5 + 4/3, about -3.667,
            // and at level 30 the sanma change is 2 + 3/11, about 2.273.
            Assert.Equal(3.5f, s.GetSpeedChangeWithSanma());
            Assert.Equal(-1f, s.GetSpeedChangeWithObstacle());
            s.Level = 6;
            Assert.Equal(3f, s.GetSpeedChangeWithSanma(), 4);
            Assert.Equal(-3f, s.GetSpeedChangeWithObstacle(), 4);
            s.Level = 12; Assert.Equal(-5f + 4f / 3f, s.GetSpeedChangeWithObstacle(), 4);
            s.Level = 30; Assert.Equal(2f + 3f / 11f, s.GetSpeedChangeWithSanma(), 4);
        }

        [Fact]
        public void Strider_PerFrameDecayAndActualSpeedFollowRunSpeed()
        {
            Strider s = NewStrider();
            s.SetRunSpeed(0f);
            // Sampled at 0, 8.5 and 17, the decay steps evenly from -0.005 to -0.01, while the
            // actual speed rises by 3 over the first half and by 12.4 over the second.
            Assert.Equal(-0.005f, s.GetSpeedChangePerFrame(), 6);
            Assert.Equal(5f, s.GetActualSpeed(), 4);
            s.SetRunSpeed(8.5f);
            Assert.Equal(-0.0075f, s.GetSpeedChangePerFrame(), 6);
            Assert.Equal(8f, s.GetActualSpeed(), 4);
            s.SetRunSpeed(17f);
            Assert.Equal(-0.01f, s.GetSpeedChangePerFrame(), 6);
            Assert.Equal(20.4f, s.GetActualSpeed(), 4);
        }

        [Fact]
        public void Strider_LevelRisesOn601stCall()
        {
            Strider s = NewStrider();
            bool up, anyUp = false;
            // Six hundred calls leave the level at 1 with no rise reported; the 601st reports a
            // rise to 2 and leaves LevelCount at 600.
            for (int i = 0; i < 600; i++) { s.UpdateLevel(out up); anyUp |= up; }
            Assert.False(anyUp);
            Assert.Equal(1, s.Level);
            s.UpdateLevel(out up);
            Assert.True(up);
            Assert.Equal(new[] { 2f, 600f }, new[] { s.Level, s.LevelCount });
        }

        [Fact]
        public void Strider_ScoreAddsOnEvery9thCallBySpeed()
        {
            Strider s = NewStrider();
            s.SetRunSpeed(17f);
            // The first eight calls at top speed add nothing, so the award comes only on the
            // ninth.
            for (int i = 0; i < 8; i++) s.UpdateScore();
            Assert.Equal(0, s.Score);
            s.UpdateScore();
            Assert.Equal(6, s.Score);           // 1 + (int)(17*17*0.02)
            s.SetRunSpeed(12f);
            // After the switch to speed 12, nine more calls give one award of 3, taking the score
            // from 6 to 9.
            for (int i = 0; i < 9; i++) s.UpdateScore();
            Assert.Equal(9, s.Score);           // count reset to 8: + 1 + (int)2.88 on the 9th call
        }

        [Fact]
        public void Running_FallsThenLandsOnGroundLine()
        {
            // In the air one call moves by the current Y speed, 100 - 10 = 90, then takes 2.5 off
            // that speed, giving -12.5.
            Strider s = Run(100f, -10f);
            Assert.Equal(new[] { 90f, -12.5f }, new[] { s.Pos.Y, s.Veloc.Y });
            Assert.False(s.OnGround);

            // From 65 the drop passes below 60; the height then sits 2.5 above 60, speed is zeroed
            // and LandCount starts at 9.
            s = Run(65f, -10f);
            Assert.True(s.OnGround);
            Assert.Equal(new[] { 62.5f, 0f, 9f }, new[] { s.Pos.Y, s.Veloc.Y, s.LandCount });
            s.UpdateRunning(true, new List<Building>());   // still on ground: LandCount is not reset
            // The gap to 60 halves again, from 2.5 to 1.25, while LandCount counts down to 8.
            Assert.Equal(new[] { 61.25f, 8f }, new[] { s.Pos.Y, s.LandCount });

            // The Y speed stays at -60 rather than becoming -62.5, so falling speed stops growing
            // there.
            s = Run(1000f, -60f);
            Assert.Equal(new[] { 940f, -60f }, new[] { s.Pos.Y, s.Veloc.Y });
        }

        [Fact]
        public void Running_LandsOnRoofUnlessRisingJumpOutOrCollisionOff()
        {
            List<Building> roof = new List<Building> { At(0f, 0f, new PartCollision(0, 200, 1000, 200)) };
            // Rising at 20, the runner passes up through the roof at 200 to 210 without landing,
            // and its speed drops to 17.5.
            Strider s = Run(190f, 20f, roof);
            Assert.Equal(new[] { 210f, 17.5f }, new[] { s.Pos.Y, s.Veloc.Y });
            Assert.False(s.OnGround);

            // Falling from 205 it lands on the roof and eases to 202.5, half the 5-unit gap, with
            // LandCount 9.
            s = Run(205f, -10f, roof);
            Assert.True(s.OnGround);
            Assert.Equal(new[] { 202.5f, 9f }, new[] { s.Pos.Y, s.LandCount });

            // A JumpOut of 5 lets it drop through the roof to 195 and counts JumpOut down by one.
            s = Run(205f, -10f, roof, 5f);
            Assert.False(s.OnGround);
            Assert.Equal(new[] { 195f, 4f }, new[] { s.Pos.Y, s.JumpOut });

            Assert.False(Run(205f, -10f, roof, 0f, false).OnGround);   // collision off
            s = Run(65f, -10f, roof, 5f);                               // JumpOut still lands on the ground
            Assert.True(s.OnGround);
            Assert.Equal(62.5f, s.Pos.Y);
        }

        [Fact]
        public void Running_HitRecoversWhenHitStopRunsOut()
        {
            Strider s = NewStrider();
            // With HitStop 2 the runner stays in Hit after one call and is back to Run after the
            // second.
            s.Action = Strider.ActionType.Hit;
            s.HitStop = 2;
            s.UpdateRunning(true, new List<Building>());
            Assert.Equal(Strider.ActionType.Hit, s.Action);
            s.UpdateRunning(true, new List<Building>());
            Assert.Equal(Strider.ActionType.Run, s.Action);
        }

        [Fact]
        public void Obstacle_HitsBoxOnLowerHalfOfRunnerOnly()
        {
            // The box spans X 1010..1050 and height 0..40 from the obstacle at (1000, 0); X 1020
            // is inside it and X 1100 is not.
            Obstacle o = new Obstacle(new ObstacleDef { HitLeft = 10, HitBottom = 0, HitWidth = 40, HitHeight = 40 });
            o.Pos = V(1000f, 0f);
            Assert.True(o.CheckObstacleCollision(V(1020f, 10f), V(1020f, 210f)));
            Assert.False(o.CheckObstacleCollision(V(1100f, 10f), V(1100f, 210f)));
            o.ObstDefRef.HitBottom = 150;       // only the halved span (0..100) is sampled
            Assert.False(o.CheckObstacleCollision(V(1020f, 0f), V(1020f, 200f)));
            // The runner's points span its box's width: a box right of its left edge is hit.
            Vector3 a, b;
            // The runner at (500, 0) supplies the two points, and a box from X 510 to 550 with
            // height 80 catches them.
            NewStrider(0f).GetCollisionPos(out a, out b);
            o = new Obstacle(new ObstacleDef { HitLeft = 10, HitBottom = 0, HitWidth = 40, HitHeight = 80 });
            o.Pos = V(500f, 0f);
            Assert.True(o.CheckObstacleCollision(a, b));
        }

        [Fact]
        public void Sanma_HitsWithinRadiusOfEitherPoint()
        {
            Sanma s = new Sanma(new WorldObjDef());
            s.Pos = V(0f, 320f);
            Vector3 far = V(1000f, 320f);
            // From (0, 320), the point (100, 419) is about 140.7 away and hits, while (100, 420)
            // is the square root of 20000, about 141.4, away and misses, so the radius lies
            // between them.
            Assert.True(s.CheckSanmaCollision(far, V(100f, 419f)));
            Assert.False(s.CheckSanmaCollision(far, V(100f, 420f)));
            // A Z of 5000 still hits, so only X and Y enter the distance; here the near point is
            // passed first.
            Assert.True(s.CheckSanmaCollision(V(0f, 320f, 5000f), far));
        }

        [Fact]
        public void SaveData_RoundTripsAndFallsBackToZero()
        {
            string path = "/Documents/SaveData.dat";
            // The real save path is used, so any existing file is held in memory and written back
            // in the finally block, or the file written here is deleted.
            byte[] kept = File.Exists(path) ? File.ReadAllBytes(path) : null;
            try
            {
                File.Delete(path);
                // BestScore starts at 5 so that loading with no file is seen to reset it to 0.
                SaveData d = new SaveData { BestScore = 5 };
                d.Load();
                Assert.Equal(0, d.BestScore);

                // The second save replaces the first, so only 1234 is read back.
                new SaveData { BestScore = 98765 }.Save();
                new SaveData { BestScore = 1234 }.Save();
                d.Load();
                Assert.Equal(1234, d.BestScore);

                File.WriteAllBytes(path, Encoding.Unicode.GetBytes("abc"));
                d.Load();
                Assert.Equal(0, d.BestScore);
            }
            finally
            {
                if (kept != null) File.WriteAllBytes(path, kept); else File.Delete(path);
            }
        }

        [Fact]
        public void BuildingDefs_ParseKeywordsAndStopAtUnknownToken()
        {
            BuildingDefList list = new BuildingDefList();
            // Parsing stops at Unknown, so the later PartName Never is not added and only two
            // definitions load.
            Load(list.LoadFromFile,
                "//comment\nPartName House1\nLayer 2\nLine Wall\nSlotSize M\n//roof\nColl 0 300 2000 300\n" +
                "Chip\nTexPath Image/Building.png\nUV 0 0 256 128\nPos 10 20 2000 300\nChip\nUVWH 64 0 32 32\n" +
                "Obstacle\nHitBox 10 0 50 40\nLine Ground/Roof\n" +
                "PartName Road1\nLine Ground\nSlotSize L\nUnknown\nPartName Never\n");
            Assert.Equal(2, list.Defs.Count);
            BuildingDef house = (BuildingDef)list.Defs["House1"];
            Assert.Equal(new[] { 2, Line.Wall, Slot.Middle }, new[] { house.Layer, house.Line, house.SlotSize });
            PartCollision c = Assert.Single(house.Colls);
            Assert.Equal(new[] { 0, 300, 2000, 300 }, new[] { c.X1, c.Y1, c.X2, c.Y2 });
            Assert.Equal(2, house.Models.Count);
            PartModel m = house.Models[0];
            Assert.Equal("Image/Building.png", m.TexPath);
            // Pos 10 20 2000 300 gives width 1990 and height 280, while UVWH on the second chip
            // keeps its left 64 and width 32 as written.
            Assert.Equal(new[] { 256, 128, 10, 20, 1990, 280 }, new[] { m.UVWidth, m.UVHeight, m.PosLeft, m.PosBottom, m.Width, m.Height });
            Assert.Equal(new[] { 64, 32 }, new[] { house.Models[1].UVLeft, house.Models[1].UVWidth });
            ObstacleDef ob = Assert.Single(house.ObstacleDefs);
            // The obstacle is named from its building's name, Obst and index 0, and HitBox 10 0 50
            // 40 gives width 40.
            Assert.Equal("House1_Obst_0", ob.ModelName);
            Assert.Equal(new[] { 10, 0, 40, 40 }, new[] { ob.HitLeft, ob.HitBottom, ob.HitWidth, ob.HitHeight });
            // The obstacle's own Line Ground/Roof gives Ground and House and leaves the building's
            // Wall line as it was.
            Assert.Equal(new List<int> { Line.Ground, Line.House }, ob.Lines);
            Assert.Same(house, Assert.Single(list.LineDefs[Line.Wall][Slot.Middle]));
            Assert.Same(list.Defs["Road1"], Assert.Single(list.LineDefs[Line.Ground][Slot.Long]));
        }

        [Fact]
        public void ObstacleDefs_ParseKeywordsAndListByLine()
        {
            ObstacleDefList list = new ObstacleDefList();
            Load(list.LoadFromFile,
                "//comment\nObstacleName Cone\nHitBoxWH 5 0 30 60\nLine Wall\nLayer 4\n" +
                "Junk\nObstacleName Bar\nHitBox 0 0 20 20\n//x\nLine Ground/Wire\n");
            // Unlike the building parser, this one reads past Junk, so Bar is still defined;
            // HitBoxWH takes width and height as written.
            ObstacleDef cone = list.Defs["Cone"];
            Assert.Equal("ConeModel", cone.ModelName);
            Assert.Equal(new[] { 5, 0, 30, 60, 4 }, new[] { cone.HitLeft, cone.HitBottom, cone.HitWidth, cone.HitHeight, cone.Layer });
            // Lists by line index: Ground, Wall, House, Wire.
            Assert.Equal("Bar|Cone||Bar", string.Join("|", list.DefNamesOnLine.ConvertAll(l => string.Join(",", l))));
        }

        [Fact]
        public void Animations_ParseKeyFramesAndRestart()
        {
            AnimationList list = new AnimationList();
            // Junk is passed over here as well, so Fall is still read, and Restart -1 is stored as
            // given.
            Load(list.LoadFromFile,
                "//comment\nAnimationName Walk\nPart A 8\n//mid\nPart B 12\nRestart 1\n" +
                "Junk\nAnimationName Fall\nPart C 20\nRestart -1\n");
            Animation walk = list.Animations["Walk"];
            Assert.Equal(2, walk.KeyFrames.Count);
            Assert.Equal(new object[] { "B", 12, 1 }, new object[] { walk.KeyFrames[1].PartID, walk.KeyFrames[1].Time, walk.RestartIndex });
            Animation fall = list.Animations["Fall"];
            Assert.Equal(new object[] { "C", -1 }, new object[] { Assert.Single(fall.KeyFrames).PartID, fall.RestartIndex });
        }
    }
}
