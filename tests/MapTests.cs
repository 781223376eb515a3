/*
 * Tests for Map. Each test opens a fresh game in a using block, sets cell owners, the wait queue
 * and the turn by hand, calls one step, and checks the result. A cell's p is 0 when free, 1 to 4
 * for an owner, and 9 when flagged. The border cells checked here, [0,0] and [2,2], hold -1; they
 * lie outside rows and columns 3 to 21, the area the full-board test fills. InStack, SetScore,
 * Flag and AI are tested one at a time. runn and SetStone each place a stone, score it and pass
 * the turn.
 */
using Microsoft.Xna.Framework;
using Xunit;

// Games in one process must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bedone3D.Tests
{
    public class MapTests
    {
        // Gives the cells to player p, as a placement does before InStack.
        static void Own(Map m, int p, params int[] xy)
        {
            // xy holds flat x,y pairs, so Own(m, 1, 5, 5, 6, 5) gives cells [5,5] and [6,5] to
            // player 1.
            for (int k = 0; k < xy.Length; k += 2)
                m.inters[xy[k], xy[k + 1]].p = p;
        }

        static void AssertQueued(Map m, int player, params int[] xy)
        {
            // The exact count makes leftover or extra queue entries fail the test, while the order
            // of the entries is not checked.
            Assert.Equal(xy.Length / 2, m.wait.Count);
            for (int k = 0; k < xy.Length; k += 2)
                Assert.Contains(m.wait.ToArray(), o => o is Done d && d.player == player && d.x == xy[k] && d.y == xy[k + 1]);
        }

        static int Score(Map m, int player)
        {
            // players is indexed from zero, so player p is at p - 1.
            return ((Player)m.players[player - 1]).score;
        }

        [Fact]
        public void Game_LoadsItsContentAndDrawsAFrame()
        {
            using (Map m = new Map())
            {
                Own(m, 2, 5, 5);
                m.inters[6, 6].p = 9;
                m.RunOneFrame();
                // Same checks for the very model instance that was loaded, which proves content
                // loaded during the single frame.
                Assert.Same(m.mod_insection, m.inters[21, 21].panel);
            }
        }

        [Fact]
        public void InStack_QueuesBothEnds_WhenTheNewStoneEndsALine()
        {
            using (Map m = new Map())
            {
                // Stones at x 5 to 7 make a line of three, so placing [7,5] should queue its open
                // ends [4,5] and [8,5].
                Own(m, 1, 5, 5, 6, 5, 7, 5);
                m.InStack(7, 5);
                AssertQueued(m, 1, 8, 5, 4, 5);
            }
        }

        [Fact]
        public void InStack_QueuesBothEnds_WhenTheNewStoneIsInTheMiddle_AndDropsItsOwnCell()
        {
            using (Map m = new Map())
            {
                // A player 2 entry already sits on the cell about to be taken; the exact count
                // below proves InStack removes it.
                m.wait.Add(new Done(2, 0, 10, 11));
                Own(m, 1, 10, 10, 10, 11, 10, 12);
                m.InStack(10, 11);
                AssertQueued(m, 1, 10, 9, 10, 13);
            }
        }

        [Fact]
        public void SetScore_PointsGoToOpponentsOnly()
        {
            using (Map m = new Map())
            {
                // Both players queued [8,8] and player 1 moves there, so only player 2, the
                // opponent, gains the point.
                m.wait.Add(new Done(2, 0, 8, 8));
                m.wait.Add(new Done(1, 0, 8, 8));
                m.player = 1;
                m.SetScore(8, 8);
                Assert.Equal(1, Score(m, 2));
                Assert.Equal(0, Score(m, 1));
            }
        }

        [Fact]
        public void Flag_MarksOpponentsQueuedCells_AndClearsOldMarks()
        {
            using (Map m = new Map())
            {
                // A stale flag that Flag must clear.
                m.inters[15, 15].p = 9;
                // With player 3 to move, only player 2's entry becomes flagged; player 3's own
                // queued cell stays 0.
                m.wait.Add(new Done(2, 0, 4, 4));
                m.wait.Add(new Done(3, 0, 5, 4));
                m.player = 3;
                m.Flag();
                Assert.Equal(9, m.inters[4, 4].p);
                Assert.Equal(0, m.inters[5, 4].p);
                Assert.Equal(0, m.inters[15, 15].p);
            }
        }

        [Fact]
        public void AI_TakesAFlaggedCell()
        {
            using (Map m = new Map())
            {
                m.player = 2;
                // These stones leave [12,12] open between them, yet AI still returns the flagged
                // [3,21].
                Own(m, 2, 11, 12, 13, 12);
                m.inters[3, 21].p = 9;
                Assert.Equal(new[] { 3, 21 }, m.AI());
            }
        }

        [Fact]
        public void Runn_PlaysTheComputersTurn_OnTheCellAIChose()
        {
            using (Map m = new Map())
            {
                // Flag marks player 1's queued [3,21] for player 2; runn then plays there, scores
                // player 1 and passes the turn to 3.
                m.wait.Add(new Done(1, 0, 3, 21));
                m.player = 2;
                m.Flag();
                m.runn();
                Assert.Equal(2, m.inters[3, 21].p);
                Assert.Equal(1, Score(m, 1));
                Assert.Equal(3, m.player);
            }
        }

        [Fact]
        public void Runn_DoesNothingOnPlayerOnesTurn()
        {
            using (Map m = new Map())
            {
                // A new game starts on player 1, and runn leaves the turn, the stone count and
                // every cell unchanged.
                m.runn();
                Assert.Equal(1, m.player);
                Assert.Equal(0, m.stone_count);
                foreach (Inter cell in m.inters)
                    Assert.True(cell.p <= 0);
            }
        }

        [Fact]
        public void SetStone_PlaysPlayerOnesMove_ThroughRunnsSteps()
        {
            using (Map m = new Map())
            {
                // Placing [9,9] completes 7 to 9. Player 2's entry there scores, the turn passes
                // to 2, and the ends [6,9] and [10,9] get queued and flagged.
                m.wait.Add(new Done(2, 0, 9, 9));
                Own(m, 1, 7, 9, 8, 9);
                m.SetStone(9, 9);
                Assert.Equal(1, m.inters[9, 9].p);
                Assert.Equal(1, Score(m, 2));
                Assert.Equal(2, m.player);
                AssertQueued(m, 1, 10, 9, 6, 9);
                Assert.Equal(9, m.inters[10, 9].p);
                Assert.Equal(9, m.inters[6, 9].p);
            }
        }

        [Fact]
        public void CellAt_FindsTheCellUnderARay_OrNoneOffTheBoard()
        {
            using (Map m = new Map())
            {
                // A ray from 10 units above the cell points straight down; the second ray, at x
                // 100, misses the board and returns null.
                Vector3 above = m.inters[5, 17].pos + new Vector3(0, 0, 10);
                Assert.Equal(new[] { 5, 17 }, m.CellAt(new Ray(above, -Vector3.UnitZ)));
                Assert.Null(m.CellAt(new Ray(new Vector3(100, 0, 10), -Vector3.UnitZ)));
            }
        }

        [Fact]
        public void FullBoard_EndsTheGameWithoutAMove()
        {
            using (Map m = new Map())
            {
                // 1 + (i + j) % 4 fills every playable cell with owners 1 to 4, so a frame finds
                // no move. The turn and the border stay unchanged.
                for (int i = 3; i < 22; i++)
                    for (int j = 3; j < 22; j++)
                        m.inters[i, j].p = 1 + (i + j) % 4;
                m.player = 2;
                m.RunOneFrame();
                Assert.Equal(0, m.stone_count);
                Assert.Equal(-1, m.inters[0, 0].p);
                Assert.Equal(2, m.player);
            }
        }

        [Fact]
        public void Reset_ClearsOwnersScoresQueueAndTurn()
        {
            using (Map m = new Map())
            {
                // Owners, a flag, a score, a queue entry and a later turn are all set, so reset
                // must restore each of them.
                Own(m, 3, 12, 12);
                m.inters[4, 4].p = 9;
                ((Player)m.players[3]).score = 5;
                m.wait.Add(new Done(4, 0, 4, 4));
                m.player = 4;
                m.reset();
                Assert.Equal(0, m.inters[12, 12].p);
                Assert.Equal(0, m.inters[4, 4].p);
                Assert.Equal(-1, m.inters[2, 2].p);
                Assert.Equal(0, Score(m, 4));
                Assert.Empty(m.wait);
                Assert.Equal(1, m.player);
            }
        }
    }
}
