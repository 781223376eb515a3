/*
 * Runs a four-player stone game on a 25x25 grid. The inner 19x19 block, indices 3 to 21, is
 * playable, and a three-cell border marked -1 keeps checks that reach three cells away inside the
 * array. Player 1 places a stone by clicking or pressing A on the cell the cursor's ray hits, and
 * AI moves players 2 to 4, one move per Update. Every move runs through SetStone, which calls
 * SetScore, then InStack, then advances the turn and calls Flag. InStack queues open end cells of
 * lines in wait, Flag marks other players' queued cells with 9 for the new mover, and AI and
 * SetScore read both.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Bedone3D
{
    public class Map : Game
    {
        GraphicsDeviceManager graphics;
        Cursor cursor;
        MouseState lastMouse;
        GamePadState lastPad;
        /// <summary>
        /// The camera, which Cursor.CalculateCursorRay also takes.
        /// </summary>
        public Matrix view;
        public Matrix projection;

        /// <summary>
        /// Queue of Done entries, each an open cell at one end of a three-in-a-row made by the
        /// entry's player. A cell may be queued more than once, and InStack removes a cell's
        /// entries when a stone lands there.
        /// </summary>
        public System.Collections.ArrayList wait = new System.Collections.ArrayList();

        public Model mod_table;
        public Model mod_base;
        public Model mod_stone;
        public Model mod_insection;
        public Model mod_red;
        public Model mod_yellow;
        public Model mod_blue;
        public Model mod_green;
        public Model mod_room;
        public Texture2D tex_red;
        public Texture2D tex_white;
        
        /// <summary>
        /// Player objects for players 1 to 4, stored at index player number minus one.
        /// </summary>
        public System.Collections.ArrayList players = new System.Collections.ArrayList();
        /// <summary>
        /// Cell grid indexed [x, y]; p is -1 on the border, 0 when empty, 1 to 4 for the owning
        /// player, and 9 for an empty cell that Flag has marked.
        /// </summary>
        public Inter[,] inters = new Inter[25, 25];
        /// <summary>
        /// Player to move, 1 to 4; input drives player 1 and AI drives the others.
        /// </summary>
        public int player = 1;
        public int stone_count = 0;
        public int level = 0;
        /// <summary>
        /// Source of the 0 to 9 jitter added to AI's cell scores.
        /// </summary>
        private Random rd = new Random();

        /// <summary>
        /// Adds the four players and writes the cell codes. The cells must already exist, so the
        /// constructor builds them first. The second loop overwrites the inner block, which leaves
        /// a -1 ring three cells wide.
        /// </summary>
        public void init()
        {
            players.Add(new Player(false));
            players.Add(new Player(false));
            players.Add(new Player(false));
            players.Add(new Player(false));

            for (int i = 0; i < 25; i++)
                for (int j = 0; j < 25; j++)
                    inters[i, j].p = -1;
            for (int i = 3; i < 22; i++)
                for (int j = 3; j < 22; j++)
                    inters[i, j].p = 0;
        }

        public Map()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            cursor = new Cursor(this);
            Components.Add(cursor);
            for (int i = 0; i < 25; i++)
                for (int j = 0; j < 25; j++)
                {
                    // Cells lie 0.5 * 4.2 = 2.1 units apart on z = 0. Cell 12 sits at 0, cell 3 at
                    // (1.5 - 6) * 4.2 = -18.9 and cell 21 at 18.9, so the playable block is
                    // centred on the origin the camera looks at.
                    inters[i, j] = new Inter(new Vector3((i * 0.5f - 6) * 4.2f, (j * 0.5f - 6) * 4.2f, 0));
                }
            init();
        }

        protected override void LoadContent()
        {
            mod_room = Content.Load<Model>("room");
            mod_table = Content.Load<Model>("table");
            mod_base = Content.Load<Model>("base");
            mod_insection = Content.Load<Model>("insection");
            mod_stone = Content.Load<Model>("stone");
            mod_red = Content.Load<Model>("red");
            mod_yellow = Content.Load<Model>("yellow");
            mod_blue = Content.Load<Model>("blue");
            mod_green = Content.Load<Model>("green");
            tex_white = Content.Load<Texture2D>("tex_white");
            tex_red = Content.Load<Texture2D>("tex_red");

            // The board lies on z = 0; the camera looks at its centre from the front and above.
            view = Matrix.CreateLookAt(new Vector3(0, -40, 45), Vector3.Zero, Vector3.UnitZ);
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4,
                GraphicsDevice.Viewport.AspectRatio, 1.0f, 1000.0f);

            // Only playable cells get models and transforms; border cells keep null ones, and Draw
            // and CellAt never visit them.
            for (int i = 3; i < 22; i++)
                for (int j = 3; j < 22; j++)
                {
                    Inter c = inters[i, j];
                    c.panel = mod_insection;
                    c.ptransforms = new Matrix[mod_insection.Bones.Count];
                    mod_insection.CopyAbsoluteBoneTransformsTo(c.ptransforms);
                    c.ppos = Matrix.CreateTranslation(c.pos);
                    // The four stone models share mod_stone's layout.
                    c.stone = mod_stone;
                    c.stransforms = new Matrix[mod_stone.Bones.Count];
                    mod_stone.CopyAbsoluteBoneTransformsTo(c.stransforms);
                    c.spos = Matrix.CreateTranslation(c.pos);
                }
        }

        protected override void Update(GameTime gameTime)
        {
            MouseState mouse = Mouse.GetState();
            GamePadState pad = GamePad.GetState(PlayerIndex.One);
            // This check runs every frame, so holding R or Start resets the game on each frame it
            // is held.
            if (Keyboard.GetState().IsKeyDown(Keys.R) || pad.Buttons.Start == ButtonState.Pressed)
                reset();
            // When it is not player 1's turn, runn makes one AI move per frame, so players 2, 3
            // and 4 move on three consecutive frames before input is read again.
            if (player == 1)
            {
                // Player 1 moves on a press, not on every frame that the button is held.
                if ((mouse.LeftButton == ButtonState.Pressed && lastMouse.LeftButton == ButtonState.Released)
                    || (pad.Buttons.A == ButtonState.Pressed && lastPad.Buttons.A == ButtonState.Released))
                {
                    // If a click misses the board, or SetStone refuses it because the cell is
                    // taken, the turn stays with player 1.
                    int[] pos = CellAt(cursor.CalculateCursorRay(projection, view));
                    if (pos != null)
                        SetStone(pos[0], pos[1]);
                }
            }
            else
                runn();
            // These are saved after handling, so the next frame compares against this frame's
            // buttons.
            lastMouse = mouse;
            lastPad = pad;

            // Rebuilds the window title every frame, e.g. "Scores  1: 2  2: 0  3: 1  4: 0".
            string title = "Scores";
            for (int i = 0; i < 4; i++)
                title += "  " + (i + 1) + ": " + ((Player)players[i]).score;
            Window.Title = title;

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            // The cursor's SpriteBatch turns depth testing off, so the 3D states are set again.
            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            GraphicsDevice.BlendState = BlendState.Opaque;

            mod_room.Draw(Matrix.Identity, view, projection);
            mod_table.Draw(Matrix.Identity, view, projection);
            mod_base.Draw(Matrix.Identity, view, projection);
            for (int i = 3; i < 22; i++)
                for (int j = 3; j < 22; j++)
                {
                    Inter c = inters[i, j];
                    // Cells that Flag marked 9 get the red texture on their panel; the others get
                    // white.
                    DrawModel(c.panel, c.ptransforms, c.ppos, c.p == 9 ? tex_red : tex_white);
                    // reset leaves stone models in place, so only owned cells show theirs.
                    if (c.p >= 1 && c.p <= 4)
                        DrawModel(c.stone, c.stransforms, c.spos, null);
                }

            // The cursor draws last.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Draws each mesh with its bone's absolute transform followed by the cell translation. The
        /// mesh keeps its place inside the model, and the whole model moves to the cell. The
        /// foreach casts every effect to BasicEffect, and a null texture turns texturing off.
        /// </summary>
        void DrawModel(Model model, Matrix[] transforms, Matrix world, Texture2D texture)
        {
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = transforms[mesh.ParentBone.Index] * world;
                    effect.View = view;
                    effect.Projection = projection;
                    effect.TextureEnabled = texture != null;
                    effect.Texture = texture;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// Puts the board codes, scores, wait queue and turn back to their starting values, writing
        /// the same codes as init without adding players again.
        /// </summary>
        public void reset()
        {
            for (int i = 0; i < 25; i++)
                for (int j = 0; j < 25; j++)
                    inters[i, j].p = -1;
            for (int i = 3; i < 22; i++)
                for (int j = 3; j < 22; j++)
                    inters[i, j].p = 0;
            for (int i = 0; i < 4; i++)
            {
                Player p = (Player)players[i];
                p.score = 0;
            }
            wait.Clear();
            player = 1;
        }
        
        /// <summary>
        /// Called after the mover's stone is set on (x, y) and before the turn changes, so player
        /// is still the mover. It first drops every wait entry for (x, y). Then, for each way the
        /// new stone makes three in a row with two of the mover's stones, it queues each open end
        /// (code 0 or 9) for the mover. Several lines can queue the same cell.
        /// </summary>
        public void InStack(int x, int y)
        {
            stone_count++;
            int c = wait.Count;
            // j advances only when nothing is removed, because RemoveAt shifts the next entry into
            // slot j; c tracks the shrinking count.
            for (int j = 0; j < c; )
            {
                Done d = (Done)wait[j];
                if (d.x == x && d.y == y)
                {
                    wait.RemoveAt(j);
                    c--;
                }
                else
                    j++;
            }
            // The first eight checks put the new stone at one end of the three, one check per
            // direction. Here stones at x-1 and x-2 give the run x-2..x, so the ends x+1 and x-3
            // are queued. Example: the mover holds (9, 5) and (8, 5), and a new stone at (10, 5)
            // queues (11, 5) and (7, 5) if they are open.
            if (inters[x - 1, y].p == player && inters[x - 1, y].p == inters[x - 2, y].p)
            {
                if (inters[x + 1, y].p == 0 || inters[x + 1, y].p == 9)
                    wait.Add(new Done(player, level, x + 1, y));
                if (inters[x - 3, y].p == 0 || inters[x - 3, y].p == 9)
                    wait.Add(new Done(player, level, x - 3, y));
            }
            if (inters[x + 1, y].p == player && inters[x + 1, y].p == inters[x + 2, y].p)
            {
                if (inters[x - 1, y].p == 0 || inters[x - 1, y].p == 9)
                    wait.Add(new Done(player, level, x - 1, y));
                if (inters[x + 3, y].p == 0 || inters[x + 3, y].p == 9)
                    wait.Add(new Done(player, level, x + 3, y));
            }
            if (inters[x, y - 1].p == player && inters[x, y - 1].p == inters[x, y - 2].p)
            {
                if (inters[x, y + 1].p == 0 || inters[x, y + 1].p == 9)
                    wait.Add(new Done(player, level, x, y + 1));
                if (inters[x, y - 3].p == 0 || inters[x, y - 3].p == 9)
                    wait.Add(new Done(player, level, x, y - 3));
            }
            if (inters[x, y + 1].p == player && inters[x, y + 1].p == inters[x, y + 2].p)
            {
                if (inters[x, y - 1].p == 0 || inters[x, y - 1].p == 9)
                    wait.Add(new Done(player, level, x, y - 1));
                if (inters[x, y + 3].p == 0 || inters[x, y + 3].p == 9)
                    wait.Add(new Done(player, level, x, y + 3));
            }
            if (inters[x + 1, y + 1].p == player && inters[x + 1, y + 1].p == inters[x + 2, y + 2].p)
            {
                if (inters[x - 1, y - 1].p == 0 || inters[x - 1, y - 1].p == 9)
                    wait.Add(new Done(player, level, x - 1, y - 1));
                if (inters[x + 3, y + 3].p == 0 || inters[x + 3, y + 3].p == 9)
                    wait.Add(new Done(player, level, x + 3, y + 3));
            }
            if (inters[x - 1, y - 1].p == player && inters[x - 1, y - 1].p == inters[x - 2, y - 2].p)
            {
                if (inters[x + 1, y + 1].p == 0 || inters[x + 1, y + 1].p == 9)
                    wait.Add(new Done(player, level, x + 1, y + 1));
                if (inters[x - 3, y - 3].p == 0 || inters[x - 3, y - 3].p == 9)
                    wait.Add(new Done(player, level, x - 3, y - 3));
            }
            if (inters[x + 1, y - 1].p == player && inters[x + 1, y - 1].p == inters[x + 2, y - 2].p)
            {
                if (inters[x - 1, y + 1].p == 0 || inters[x - 1, y + 1].p == 9)
                    wait.Add(new Done(player, level, x - 1, y + 1));
                if (inters[x + 3, y - 3].p == 0 || inters[x + 3, y - 3].p == 9)
                    wait.Add(new Done(player, level, x + 3, y - 3));
            }
            if (inters[x - 1, y + 1].p == player && inters[x - 1, y + 1].p == inters[x - 2, y + 2].p)
            {
                if (inters[x + 1, y - 1].p == 0 || inters[x + 1, y - 1].p == 9)
                    wait.Add(new Done(player, level, x + 1, y - 1));
                if (inters[x - 3, y + 3].p == 0 || inters[x - 3, y + 3].p == 9)
                    wait.Add(new Done(player, level, x - 3, y + 3));
            }
            // The last four checks put the new stone in the middle, with the mover's stones on
            // both sides, and queue the cells two away on each side.
            if (inters[x + 1, y].p == player && inters[x - 1, y].p == inters[x + 1, y].p)
            {
                if (inters[x - 2, y].p == 0 || inters[x - 2, y].p == 9)
                    wait.Add(new Done(player, level, x - 2, y));
                if (inters[x + 2, y].p == 0 || inters[x + 2, y].p == 9)
                    wait.Add(new Done(player, level, x + 2, y));
            }
            if (inters[x, y - 1].p == player && inters[x, y + 1].p == inters[x, y - 1].p)
            {
                if (inters[x, y + 2].p == 0 || inters[x, y + 2].p == 9)
                    wait.Add(new Done(player, level, x, y + 2));
                if (inters[x, y - 2].p == 0 || inters[x, y - 2].p == 9)
                    wait.Add(new Done(player, level, x, y - 2));
            }
            if (inters[x - 1, y - 1].p == player && inters[x - 1, y - 1].p == inters[x + 1, y + 1].p)
            {
                if (inters[x + 2, y + 2].p == 0 || inters[x + 2, y + 2].p == 9)
                    wait.Add(new Done(player, level, x + 2, y + 2));
                if (inters[x - 2, y - 2].p == 0 || inters[x - 2, y - 2].p == 9)
                    wait.Add(new Done(player, level, x - 2, y - 2));
            }
            if (inters[x - 1, y + 1].p == player && inters[x - 1, y + 1].p == inters[x + 1, y - 1].p)
            {
                if (inters[x + 2, y - 2].p == 0 || inters[x + 2, y - 2].p == 9)
                    wait.Add(new Done(player, level, x + 2, y - 2));
                if (inters[x - 2, y + 2].p == 0 || inters[x - 2, y + 2].p == 9)
                    wait.Add(new Done(player, level, x - 2, y + 2));
            }
            level++;
        }
        
        /// <summary>
        /// Makes one move for the current player, unless it is player 1, placing a stone at the
        /// cell AI picks.
        /// </summary>
        public void runn()
        {
            if (player != 1)
            {
                int[] pos = AI();
                SetStone(pos[0], pos[1]);
            }
        }

        /// <summary>
        /// Gives the open cell (x, y) to the player to move and passes the turn on; both player 1's
        /// move and runn go through it. An occupied or border cell is left alone, so a full board,
        /// where AI returns (0, 0), takes no more moves.
        /// </summary>
        public void SetStone(int x, int y)
        {
            if (inters[x, y].p != 0 && inters[x, y].p != 9)
                return;
            inters[x, y].p = player;
            if (player == 1)
                inters[x, y].stone = mod_red;
            if (player == 2)
                inters[x, y].stone = mod_yellow;
            if (player == 3)
                inters[x, y].stone = mod_blue;
            if (player == 4)
                inters[x, y].stone = mod_green;
            // SetScore must come before InStack, because InStack removes this cell's wait entries,
            // which SetScore reads.
            SetScore(x, y);
            InStack(x, y);
            // Cycles 1, 2, 3, 4, 1, since 4 % 4 + 1 = 1.
            player = (player % 4) + 1;
            // Flag runs after the turn passes, so its marks are for the new mover: the cells other
            // players have queued.
            Flag();
        }

        /// <summary>
        /// The playable cell whose panel the ray hits on z = 0, or null where it misses the board.
        /// </summary>
        public int[] CellAt(Ray ray)
        {
            // The plane through the origin with normal +Z is z = 0, where the panels lie.
            // Intersects gives null when the ray runs parallel to it or points away from it.
            float? d = ray.Intersects(new Plane(Vector3.UnitZ, 0));
            if (d == null)
                return null;
            Vector3 hit = ray.Position + ray.Direction * d.Value;
            // Panels are 2 units wide, centred on their cell's pos.
            for (int i = 3; i < 22; i++)
                for (int j = 3; j < 22; j++)
                    if (Math.Abs(inters[i, j].pos.X - hit.X) <= 1 && Math.Abs(inters[i, j].pos.Y - hit.Y) <= 1)
                        return new int[] { i, j };
            // Cells are 2.1 apart but match within 1 unit, so a hit in a gap between panels ends
            // here. X = 0.95 falls on cell 12 at 0, while X = 1.05 is 1.05 from both cell 12 and
            // cell 13 at 2.1.
            return null;
        }

        /// <summary>
        /// Clears every 9 in the playable block back to 0, then marks with 9 each cell queued in
        /// wait by a player other than the one to move. SetStone and InStack accept 9 wherever they
        /// accept 0, and AI scores 9 cells as candidates.
        /// </summary>
        public void Flag()
        {
            // 19 playable cells per side, so these loops run over 3 to 21.
            int sx = 19;
            for (int m = 3; m < sx + 3; m++)
            {
                for (int n = 3; n < sx + 3; n++)
                {
                    if (inters[m, n].p == 9)
                        inters[m, n].p = 0;
                }
            }
            Done d;
            // A cell queued both by the mover and by another player is still marked, because of
            // the other player's entry.
            for (int i = 0; i < wait.Count; i++)
            {
                d = (Done)wait[i];
                if (d.player != player)
                {
                    inters[d.x, d.y].p = 9;
                }
            }
        }

        /// <summary>
        /// Scores every open cell (code 0 or 9) in the playable block for the player to move and
        /// returns the highest as {x, y}. Each score starts at 50000, gains bonuses for line shapes
        /// through the cell, and then takes a centre penalty and random jitter. If no cell is open,
        /// ans stays {0, 0}.
        /// </summary>
        public int[] AI()
        {
            int sx = 19;
            int[] ans = new int[2];
            int b_score = 50000;
            int ans_score = 0;
            for (int i = 3; i < sx + 3; i++)
            {
                for (int j = 3; j < sx + 3; j++)
                {
                    b_score = 50000;
                    if (inters[i, j].p == 0 || inters[i, j].p == 9)
                    {
                        // A cell the mover has already queued loses 9000 once, however many of its
                        // entries sit there, because of the break.
                        for (int k = 0; k < wait.Count; k++)
                        {
                            if (i == ((Done)wait[k]).x && j == ((Done)wait[k]).y && player == ((Done)wait[k]).player)
                            {
                                b_score = b_score - 9000;
                                break;
                            }
                        }
                        // Flagged cells gain 50000. Pattern bonuses add at most 12 * 2000 + 8 *
                        // 200 + 4 * 100 = 26000, plus 9 of jitter. So any flagged cell, scoring at
                        // least 100000 - 9000 - 90, beats any unflagged one, which scores at most
                        // 76009.
                        if (inters[i, j].p == 9)
                            b_score = b_score + 50000;
                        // These are the same twelve line shapes as in InStack, worth 1000 for each
                        // end cell that is exactly 0. An end marked 9 earns nothing here, though
                        // InStack would queue it.
                        if (inters[i - 1, j].p == player && inters[i - 1, j].p == inters[i - 2, j].p)
                        {
                            if (inters[i + 1, j].p == 0)
                                b_score += 1000;
                            if (inters[i - 3, j].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i + 1, j].p == player && inters[i + 1, j].p == inters[i + 2, j].p)
                        {
                            if (inters[i - 1, j].p == 0)
                                b_score += 1000;
                            if (inters[i + 3, j].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i, j - 1].p == player && inters[i, j - 1].p == inters[i, j - 2].p)
                        {
                            if (inters[i, j + 1].p == 0)
                                b_score += 1000;
                            if (inters[i, j - 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i, j + 1].p == player && inters[i, j + 1].p == inters[i, j + 2].p)
                        {
                            if (inters[i, j - 1].p == 0)
                                b_score += 1000;
                            if (inters[i, j + 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i + 1, j + 1].p == player && inters[i + 1, j + 1].p == inters[i + 2, j + 2].p)
                        {
                            if (inters[i - 1, j - 1].p == 0)
                                b_score += 1000;
                            if (inters[i + 3, j + 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i - 1, j - 1].p == player && inters[i - 1, j - 1].p == inters[i - 2, j - 2].p)
                        {
                            if (inters[i + 1, j + 1].p == 0)
                                b_score += 1000;
                            if (inters[i - 3, j - 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i + 1, j - 1].p == player && inters[i + 1, j - 1].p == inters[i + 2, j - 2].p)
                        {
                            if (inters[i - 1, j + 1].p == 0)
                                b_score += 1000;
                            if (inters[i + 3, j - 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i - 1, j + 1].p == player && inters[i - 1, j + 1].p == inters[i - 2, j + 2].p)
                        {
                            if (inters[i + 1, j - 1].p == 0)
                                b_score += 1000;
                            if (inters[i - 3, j + 3].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i + 1, j].p == player && inters[i - 1, j].p == inters[i + 1, j].p)
                        {
                            if (inters[i - 2, j].p == 0)
                                b_score += 1000;
                            if (inters[i + 2, j].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i, j - 1].p == player && inters[i, j + 1].p == inters[i, j - 1].p)
                        {
                            if (inters[i, j + 2].p == 0)
                                b_score += 1000;
                            if (inters[i, j - 2].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i - 1, j - 1].p == player && inters[i - 1, j - 1].p == inters[i + 1, j + 1].p)
                        {
                            if (inters[i + 2, j + 2].p == 0)
                                b_score += 1000;
                            if (inters[i - 2, j - 2].p == 0)
                                b_score += 1000;
                        }
                        if (inters[i - 1, j + 1].p == player && inters[i - 1, j + 1].p == inters[i + 1, j - 1].p)
                        {
                            if (inters[i + 2, j - 2].p == 0)
                                b_score += 1000;
                            if (inters[i - 2, j + 2].p == 0)
                                b_score += 1000;
                        }

                        // Adds 100 per side when a neighbour is the mover's stone and the two
                        // cells beyond are both empty, whether on the far side of the cell or past
                        // the neighbour.
                        if (inters[i - 1, j].p == player)
                        {
                            if (inters[i + 1, j].p == 0 && (inters[i + 2, j].p == 0))
                                b_score += 100;
                            if (inters[i - 2, j].p == 0 && (inters[i - 3, j].p == 0))
                                b_score += 100;
                        }
                        if (inters[i + 1, j].p == player)
                        {
                            if (inters[i - 1, j].p == 0 && (inters[i - 2, j].p == 0))
                                b_score += 100;
                            if (inters[i + 2, j].p == 0 && (inters[i + 3, j].p == 0))
                                b_score += 100;
                        }
                        if (inters[i, j - 1].p == player)
                        {
                            if (inters[i, j + 1].p == 0 && (inters[i, j + 2].p == 0))
                                b_score += 100;
                            if (inters[i, j - 2].p == 0 && (inters[i, j - 3].p == 0))
                                b_score += 100;
                        }
                        if (inters[i, j + 1].p == player)
                        {
                            if (inters[i, j - 1].p == 0 && (inters[i, j - 2].p == 0))
                                b_score += 100;
                            if (inters[i, j + 2].p == 0 && (inters[i, j + 3].p == 0))
                                b_score += 100;
                        }
                        if (inters[i + 1, j + 1].p == player)
                        {
                            if (inters[i - 1, j - 1].p == 0 && (inters[i - 2, j - 2].p == 0))
                                b_score += 100;
                            if (inters[i + 2, j + 2].p == 0 && (inters[i + 3, j + 3].p == 0))
                                b_score += 100;
                        }
                        if (inters[i - 1, j - 1].p == player)
                        {
                            if (inters[i + 1, j + 1].p == 0 && (inters[i + 2, j + 2].p == 0))
                                b_score += 100;
                            if (inters[i - 2, j - 2].p == 0 && (inters[i - 3, j - 3].p == 0))
                                b_score += 100;
                        }
                        if (inters[i + 1, j - 1].p == player)
                        {
                            if (inters[i - 1, j + 1].p == 0 && (inters[i - 2, j + 2].p == 0))
                                b_score += 100;
                            if (inters[i + 2, j - 2].p == 0 && (inters[i + 3, j - 3].p == 0))
                                b_score += 100;
                        }
                        if (inters[i - 1, j + 1].p == player)
                        {
                            if (inters[i + 1, j - 1].p == 0 && (inters[i + 2, j - 2].p == 0))
                                b_score += 100;
                            if (inters[i - 2, j + 2].p == 0 && (inters[i - 3, j + 3].p == 0))
                                b_score += 100;
                        }

                        // Adds 50 per empty end when both neighbours along an axis hold the same
                        // code other than the mover's. That includes two empty cells or two stones
                        // of one opponent.
                        if (inters[i - 1, j].p == inters[i + 1, j].p && inters[i - 1, j].p != player)
                        {
                            if (inters[i - 2, j].p == 0)
                                b_score += 50;
                            if (inters[i + 2, j].p == 0)
                                b_score += 50;
                        }
                        if (inters[i, j + 1].p == inters[i, j - 1].p && inters[i, j + 1].p != player)
                        {
                            if (inters[i, j + 2].p == 0)
                                b_score += 50;
                            if (inters[i, j - 2].p == 0)
                                b_score += 50;
                        }
                        if (inters[i - 1, j - 1].p == inters[i + 1, j + 1].p && inters[i - 1, j - 1].p != player)
                        {
                            if (inters[i + 2, j + 2].p == 0)
                                b_score += 50;
                            if (inters[i - 2, j - 2].p == 0)
                                b_score += 50;
                        }
                        if (inters[i - 1, j + 1].p == inters[i + 1, j - 1].p && inters[i - 1, j + 1].p != player)
                        {
                            if (inters[i + 2, j - 2].p == 0)
                                b_score += 50;
                            if (inters[i - 2, j + 2].p == 0)
                                b_score += 50;
                        }

                        // Centre penalty: sx / 2 + 3 = 9 + 3 = 12 with integer division, the
                        // middle index, so (12, 12) loses nothing and (3, 3) loses 5 * 9 + 5 * 9 =
                        // 90.
                        b_score = b_score - 5 * (Math.Abs(sx / 2 + 3 - i));
                        b_score = b_score - 5 * (Math.Abs(sx / 2 + 3 - j));

                        // Next(10) adds 0 to 9, so near-equal cells are picked at random.
                        b_score = b_score + rd.Next(10);
                        // With >=, a tie goes to the later cell in scan order. ans_score starts at
                        // 0, below any open cell's score, so the first open cell always replaces
                        // {0, 0}.
                        if (b_score >= ans_score)
                        {
                            ans_score = b_score;
                            ans[0] = i;
                            ans[1] = j;
                        }
                    }
                }
            }

            return ans;
        }

        /// <summary>
        /// Runs when the mover takes (i, j), before InStack drops that cell's entries. Each wait
        /// entry there owned by another player gives that player one point, so a cell one player
        /// queued twice scores two. The mover's own entries score nothing.
        /// </summary>
        public void SetScore(int i, int j)
        {
            foreach (Done a in wait)
            {
                if (a.x == i && a.y == j && a.player != player)
                {
                    Player p = (Player)players[a.player - 1];
                    p.score++;
                }
            }
        }
    }
}
